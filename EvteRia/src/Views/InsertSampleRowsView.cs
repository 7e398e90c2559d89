/*
 * A modal dialog that asks how many sample rows to insert and, for aqueous methods, the sample
 * parameters those rows should carry. ShowAndInsertSampleRows keeps the caller's values as
 * fallbacks and fills the text boxes with them, then blocks in ShowDialog. OnOkClick checks the
 * row count, replaces any bad parameter with its fallback and, once accepted, records the results
 * in the final_ fields. After the dialog ends, those fields are copied back through the ref
 * parameters. Closing is turned into hiding, so the same instance can be shown again, and a row
 * count of 0 tells the caller the dialog was not accepted.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using static WelmeTia.Devices.Types;
using DevicesTypes = WelmeTia.Devices.Types;
using WelmeTia.Utilities;

namespace EvteRia.Views
{
    public partial class InsertSampleRowsView : BaseView
    {
        /// <summary>
        /// Upper bound checked in OnOkClick; a count of 0 or 101 is refused and the dialog stays
        /// open.
        /// </summary>
        private const int Max_Rows_ToInsert_Allowed = 100;

        /// <summary>
        /// The gaseous height is smaller because the aqueous parameter row is set to zero height
        /// for those methods.
        /// </summary>
        private const int Width_For_GaseousMethod = 660;
        private const int Height_For_GaseousMethod= 150;
        private const int Width_For_AqueousMethod = 660;
        private const int Height_For_AqueousMethod = 280;


        public string ViewTitle { get; } = Localization.lang.SpreadsheetPanel_Worksheet_ContextMenuItem_InsertRows;
        private int NumberOfRows { get; set; } = 1;

        /// <summary>
        /// Snapshots of the caller's values, taken on every show; OnOkClick falls back to these
        /// when a field is empty, not a number, or not positive.
        /// </summary>
        private double original_analysisVolume_Aqueous { get; set; } = 1.0;
        private double original_aliquot_Aqueous { get; set; } = 1.0;
        private double original_sample_mass_Aqueous { get; set; } = 1.0;
        private double original_externalDilutionFactor_Aqueous { get; set; } = 1.0;
        private double original_digestVolume_Aqueous { get; set; } = 1.0;
        private double original_brClLevelPercent_Aqueous { get; set; } = 1.0;

        /// <summary>
        /// Accepted values, written only by OnOkClick just before it closes;
        /// ShowAndInsertSampleRows copies them to the caller only when IsClickedOk is true.
        /// </summary>
        private double final_analysisVolume_Aqueous { get; set; } = 1.0;
        private double final_aliquot_Aqueous { get; set; } = 1.0;
        private double final_sample_mass_Aqueous { get; set; } = 1.0;
        private double final_externalDilutionFactor_Aqueous { get; set; } = 1.0;
        private double final_digestVolume_Aqueous { get; set; } = 1.0;
        private double final_brClLevelPercent_Aqueous { get; set; } = 1.0;


        public InsertSampleRowsView()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Reset to false on every show and set true only on an accepted OK, so any other way of
        /// closing counts as a cancel.
        /// </summary>
        private bool IsClickedOk { get; set; } = false;
        private MethodType CurrentMethodType { get; set; }
        /// <summary>
        /// Always Collapsed, so the BrCl level panel is never shown, though OnOkClick still parses
        /// and checks its text box.
        /// </summary>
        public Visibility SampleBrClLevelVisibility
        {
            get
            {
                return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Blocks until the dialog is dismissed. The ref values change only on OK, while
        /// numberOfRows always gets a value: the accepted count, or 0 after Cancel or a plain
        /// close.
        /// </summary>
        public void ShowAndInsertSampleRows(string currentTheme,
                                                MethodType methodType,
                                                out int numberOfRows,
                                                ref double analysisVolume_Aqueous,
                                                ref double aliquot_Aqueous,
                                                ref double sample_mass_Aqueous,
                                                ref double externalDilutionFactor_Aqueous,
                                                ref double digestVolume_Aqueous,
                                                ref double brClLevelPercent_Aqueous)
        {
            CurrentMethodType = methodType;
            this.wrapPanelForBrClLevel.Visibility = SampleBrClLevelVisibility;

            this.Width = DevicesTypes.IsAqueousMethod(methodType) ? Width_For_AqueousMethod : Width_For_GaseousMethod;
            this.Height = DevicesTypes.IsAqueousMethod(methodType) ? Height_For_AqueousMethod : Height_For_GaseousMethod;
            // Collapses the parameter row to zero height for non-aqueous methods, which hides
            // those fields.
            this.rowDefinitionLine1.Height = DevicesTypes.IsAqueousMethod(methodType) ? new GridLength(AqueousMethodViewExtraHeight) : new GridLength(0.0);

            this.original_aliquot_Aqueous = aliquot_Aqueous;
            this.original_analysisVolume_Aqueous = analysisVolume_Aqueous;
            this.original_sample_mass_Aqueous = sample_mass_Aqueous;
            this.original_externalDilutionFactor_Aqueous = externalDilutionFactor_Aqueous;
            this.original_digestVolume_Aqueous = digestVolume_Aqueous;
            this.original_brClLevelPercent_Aqueous = brClLevelPercent_Aqueous;

            this.textBoxAliquot.Text = aliquot_Aqueous.ToString();
            this.textBoxAnalysisVolume.Text = analysisVolume_Aqueous.ToString();
            this.textBoxSampleMass.Text = sample_mass_Aqueous.ToString();
            this.textBoxExternalDilutionFactor.Text = externalDilutionFactor_Aqueous.ToString();
            this.textBoxDigestVolume.Text = digestVolume_Aqueous.ToString();
            // Fixed three decimals, so a value of 1.0 shows as 1.000.
            this.textBoxSampleBrClLevel.Text = brClLevelPercent_Aqueous.ToString("F3");

            // Compared before the field is overwritten, so the theme is reapplied only when it
            // differs from the last show.
            bool themeChanged = !CurrentTheme.Equals(currentTheme);
            CurrentTheme = currentTheme;

            this.IsClickedOk = false;

            // A previous cancel leaves NumberOfRows at 0; this puts it back to 1, while an
            // accepted count is kept and offered again next time.
            if (this.NumberOfRows < 1)
                this.NumberOfRows = 1;

            this.textBoxNumberOfRows.Text = this.NumberOfRows.ToString();

            // The first show is themed by OnLoaded; only a reused, already loaded window needs
            // switching here.
            if (this.IsLoaded && themeChanged)
                this.SwitchTheme(CurrentTheme);

            ShowDialog();
            if (this.IsClickedOk == true)
            {
                analysisVolume_Aqueous = this.final_analysisVolume_Aqueous;
                aliquot_Aqueous = this.final_aliquot_Aqueous;
                sample_mass_Aqueous = this.final_sample_mass_Aqueous;
                externalDilutionFactor_Aqueous = this.final_externalDilutionFactor_Aqueous;
                digestVolume_Aqueous = this.final_digestVolume_Aqueous;
                brClLevelPercent_Aqueous = this.final_brClLevelPercent_Aqueous;
            }

            numberOfRows = this.NumberOfRows;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.SwitchTheme(CurrentTheme);
        }

        /// <summary>
        /// Runs for both OK and Cancel, since each calls Close.
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Any close without an accepted OK, including the window's close button, reports zero
            // rows.
            if (!this.IsClickedOk)
                this.NumberOfRows = 0;

            // Unless the application is exiting, closing is cancelled and the window is hidden, so
            // the same instance is kept for the next show.
            if (!IsExitAppClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // Errors on the row count keep the dialog open and return focus to the field; nothing
            // else is checked until it is valid.
            if (int.TryParse(this.textBoxNumberOfRows.Text, out int x) == false)
            {
                MessageBox.Show(this, "Number of sample rows must be a number.", "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Error);
                this.textBoxNumberOfRows.Focus();
                return;
            }

            if (x < 1 || x > Max_Rows_ToInsert_Allowed)
            {
                MessageBox.Show(this, $"Number of sample rows must be between 1 and {Max_Rows_ToInsert_Allowed}.", "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Error);
                this.textBoxNumberOfRows.Focus();
                return;
            }

            // Stored before the parameters are checked, so it stays set even if the user then
            // answers No below.
            this.NumberOfRows = x;

            // Collects one line per bad field, so all problems are reported in a single prompt.
            // For example, with an aliquot text of "abc" and a fallback of 2.5, the line ends "abc
            // - will be replaced to 2.5" and 2.5 is used.
            StringBuilder textBuilder = new StringBuilder();
            // Zero and negative values count as invalid, just like text that cannot be parsed.
            if (StringTools.TryParseDoubleWithOrWithoutCulture(this.textBoxAliquot.Text, out double aliquot_Aqueous) == false || aliquot_Aqueous <= 0.0)
            {
                textBuilder.AppendLine($"{AliquotVolumeLabel} {this.textBoxAliquot.Text.Trim()} "
                                     + $"- will be replaced to {this.original_aliquot_Aqueous}");
                aliquot_Aqueous = this.original_aliquot_Aqueous;
            }
            if (StringTools.TryParseDoubleWithOrWithoutCulture(this.textBoxAnalysisVolume.Text, out double analysisVolume_Aqueous) == false || analysisVolume_Aqueous <= 0.0)
            {
                textBuilder.AppendLine($"{AnalysisVolumeLabel} {this.textBoxAnalysisVolume.Text.Trim()} "
                                     + $"- will be replaced to {this.original_analysisVolume_Aqueous}");
                analysisVolume_Aqueous = this.original_analysisVolume_Aqueous;
            }
            if (StringTools.TryParseDoubleWithOrWithoutCulture(this.textBoxDigestVolume.Text, out double digestVolume_Aqueous) == false || digestVolume_Aqueous <= 0.0)
            {
                textBuilder.AppendLine($"{DigestVolumeLabel} {this.textBoxDigestVolume.Text.Trim()} "
                                     + $"- will be replaced to {this.original_digestVolume_Aqueous}");
                digestVolume_Aqueous = this.original_digestVolume_Aqueous;
            }
            if (StringTools.TryParseDoubleWithOrWithoutCulture(this.textBoxExternalDilutionFactor.Text, out double externalDilutionFactor_Aqueous) == false || externalDilutionFactor_Aqueous <= 0.0)
            {
                textBuilder.AppendLine($"{ExternalDilutionFactorLabel} {this.textBoxExternalDilutionFactor.Text.Trim()} "
                                     + $"- will be replaced to {this.original_externalDilutionFactor_Aqueous}");
                externalDilutionFactor_Aqueous = this.original_externalDilutionFactor_Aqueous;
            }
            if (StringTools.TryParseDoubleWithOrWithoutCulture(this.textBoxSampleMass.Text, out double sample_mass_Aqueous) == false || sample_mass_Aqueous <= 0.0)
            {
                textBuilder.AppendLine($"{SampleMassLabel} {this.textBoxSampleMass.Text.Trim()} "
                                     + $"- will be replaced to {this.original_sample_mass_Aqueous}");
                sample_mass_Aqueous = this.original_sample_mass_Aqueous;
            }
            if (StringTools.TryParseDoubleWithOrWithoutCulture(this.textBoxSampleBrClLevel.Text, out double brClLevelPercent_Aqueous) == false || brClLevelPercent_Aqueous <= 0.0)
            {
                textBuilder.AppendLine($"{SampleBrClLevelLabel} {this.textBoxSampleBrClLevel.Text.Trim()} "
                                     + $"- will be replaced to {this.original_brClLevelPercent_Aqueous}");
                brClLevelPercent_Aqueous = this.original_brClLevelPercent_Aqueous;
            }

            // No is the only way to go back and edit. Yes, the default, accepts the fallbacks.
            if (textBuilder.Length > 0)
            {
                string message = $"The following inputs are invalid:"
                               + $"\n\n{textBuilder.ToString()}\n\n"
                               + $"Do you want to continue?";
                if (MessageBox.Show(message, "Invalid Inputs", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.No)
                {
                    return;
                }
            }

            // Reached only when every field is valid or the user accepted the replacements.
            // Gaseous methods pass through here too, so the caller gets back the values it passed
            // in unless the text was changed.
            this.final_aliquot_Aqueous = aliquot_Aqueous;
            this.final_analysisVolume_Aqueous = analysisVolume_Aqueous;
            this.final_digestVolume_Aqueous = digestVolume_Aqueous;
            this.final_externalDilutionFactor_Aqueous = externalDilutionFactor_Aqueous;
            this.final_sample_mass_Aqueous = sample_mass_Aqueous;
            this.final_brClLevelPercent_Aqueous = brClLevelPercent_Aqueous;


            this.IsClickedOk = true;
            this.Close();
        }

        /// <summary>
        /// Clears the count and the OK flag before Close, so the caller sees 0 rows and its ref
        /// values stay unchanged.
        /// </summary>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.NumberOfRows = 0;
            this.IsClickedOk = false;

            this.Close();
        }
    }

}
