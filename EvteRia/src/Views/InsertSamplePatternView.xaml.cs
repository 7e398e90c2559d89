/*
 * A modal dialog lets the user pick a sample pattern and edit five aqueous parameters, and the
 * same instance can be shown again and again. ShowAndInsertSamplePattern sets up the dialog for
 * the method type and fills the text boxes from the caller's values, which it keeps as fallbacks.
 * It then rebuilds the pattern list and blocks in ShowDialog. OnOkClick validates the text boxes
 * into the final values and sets IsClickedOk. After the dialog ends, the final values are written
 * back through the ref parameters, and a clone of the chosen pattern is returned through the out
 * parameter. Closing is turned into hiding unless the application is exiting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using WelmeTia.Devices;
using WelmeTia.Devices.AS;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Repository;
using static WelmeTia.Devices.Types;
using WelmeTia.Utilities;
using WelmeTia.WPFUI.Syncfusion;
using static WelmeTia.Devices.EvteRia.Repository.IDataContextEvteRia;

using Drawing = System.Drawing;
using DV = System.Windows.Forms.DataVisualization.Charting;
using Interop = System.Windows.Forms.Integration;

namespace EvteRia.Views
{
    /// <summary>
    /// Interaction logic for InsertSamplePatternView.xaml
    /// </summary>
    public partial class InsertSamplePatternView : BaseView
    {
        public InsertSamplePatternView()
        {
            InitializeComponent();
        }

        //XAML screens SIZES (width, height)
        const int
            Width_For_GaseousMethod = 860,
            Height_For_GaseousMethod = 150,
            Width_For_AqueousMethod = 860,

            Height_For_AqueousMethod = 280;


        //////////////////////////////////////////////////////////////
        public string ViewTitle { get { return (!IsWithPosition) ? "Insert Sample Pattern without Preset Positions" : "Insert Sample Pattern with Preset Positions"; } }
        /// <summary>
        /// Decides ViewTitle and whether the returned pattern's sample and rinse positions are
        /// replaced with wash-station positions.
        /// </summary>
        private bool IsWithPosition { get; set; }
        /// <summary>
        /// Reset to false at the start of each ShowAndInsertSamplePattern call and set to true only
        /// by OnOkClick once the inputs are accepted; it is read after ShowDialog returns.
        /// </summary>
        private bool IsClickedOk { get; set; }

        //DataContext Repository that points to the Database
        private IDataContextEvteRia DataContextEvteRia { get; set; }

        //  Combo lists 
        private ObservableCollection<SyncfusionComboBoxItem> _CurrentSamplePatternList { get; } =
               new ObservableCollection<SyncfusionComboBoxItem>();

        //List of IDs (that appear in the database)
        public List<int> CurrentSamplePatternIdList { get; } = new List<int>();

        /// <summary>
        /// Every read of this getter reloads from the repository, so a change notification for it
        /// reloads the combo box. The display list and the ID list are filled in the same order, so
        /// a combo index is also an index into CurrentSamplePatternIdList. For example, with 3
        /// built-in and 2 custom patterns, index 3 maps to the ID of the first custom pattern.
        /// </summary>
        public ObservableCollection<SyncfusionComboBoxItem> CurrentSamplePatternList
        {
            get
            {
                // Both lists are cleared together so they stay the same length. If
                // DataContextEvteRia is null, both stay empty.
                _CurrentSamplePatternList.Clear();
                CurrentSamplePatternIdList.Clear();

                // "Sample Pattern List"
                if (DataContextEvteRia != null)
                {
                    // Only built-in patterns are filtered by CurrentMethodType, so that value must
                    // be set before this getter runs.
                    List<SamplePatternRecord> builtInList =
                        DataContextEvteRia.GetBuiltInListOfSamplePatterns(CurrentMethodType);
                    List<SamplePatternRecord> generatedByUserList =
                        DataContextEvteRia.GetCustomListOfSamplePatterns();

                    List<SamplePatternRecord> combinedList = new List<SamplePatternRecord>();
                    combinedList.AddRange(builtInList);
                    combinedList.AddRange(generatedByUserList);

                    foreach (SamplePatternRecord samplePatternRecord in combinedList)
                    {
                        _CurrentSamplePatternList.Add(new SyncfusionComboBoxItem(samplePatternRecord.SamplePatternName));
                        CurrentSamplePatternIdList.Add(samplePatternRecord.SamplePatternId);
                    }

                }


                return _CurrentSamplePatternList;
            }
        }

        /////////

        // Current methodType, needed to show relevant item of the sample pattern
        // Viewing items of the sample pattern (that are related to methodType)
        private MethodType CurrentMethodType { get; set; }


        ///////////////////////////////////////////////////

        //Current chosen SamplePattern (from query the DB )
        private SamplePattern _CurrentChosenSamplePattern { get; set; }
        /// <summary>
        /// The guard checks the index against the display list, while the ID is taken from
        /// CurrentSamplePatternIdList; this works because both are filled together. Each read
        /// queries the repository, so the checks after ShowDialog and the clone each run their own
        /// query.
        /// </summary>
        public SamplePattern CurrentChosenSamplePattern
        {
            get
            {
                ObservableCollection<SyncfusionComboBoxItem> samplePatternList = _CurrentSamplePatternList;

                if (samplePatternList.Count > 0 && //There is at least one Sample Pattern in the List 
                      DataContextEvteRia != null &&  //There an access to the database
                      CurrentChosenSamplePattern_Index > -1 &&  //Anything is Chosen in the comboBox
                      CurrentChosenSamplePattern_Index < samplePatternList.Count // Valid index  0 .. count-1
                   )
                {
                    // The chosen pattern is fetched fresh from the repository on every read. If
                    // the guard fails, null is returned.
                    _CurrentChosenSamplePattern =
                        DataContextEvteRia.GetASamplePattern(CurrentChosenSamplePatternId);
                }
                else
                {
                    _CurrentChosenSamplePattern = null;
                }

                return _CurrentChosenSamplePattern;
            }
        }

        /// <summary>
        /// Turns the combo index into a repository ID and returns -1 when the index is out of
        /// range. For example, index 5 with 5 IDs gives -1.
        /// </summary>
        private int CurrentChosenSamplePatternId
        {
            get
            {
                List<int> idList = CurrentSamplePatternIdList;
                if (CurrentChosenSamplePattern_Index > -1 && //Chosen index in the Combo Box
                     CurrentChosenSamplePattern_Index < idList.Count) //inside the List
                {
                    return CurrentSamplePatternIdList[CurrentChosenSamplePattern_Index];
                }
                return -1;
            }
        }

        /////////ComboBox , item is chosen . i.e. index of item in the combobox
        private int _CurrentChosenSamplePattern_Index { get; set; }

        /// <summary>
        /// Notifying for CurrentChosenSamplePattern as well makes bound controls read it again,
        /// which queries the repository for the new selection.
        /// </summary>
        public int CurrentChosenSamplePattern_Index
        {
            get { return _CurrentChosenSamplePattern_Index; }
            set
            {
                _CurrentChosenSamplePattern_Index = value;
                OnPropertyChanged("CurrentChosenSamplePattern_Index");
                OnPropertyChanged("CurrentChosenSamplePattern");
            }
        }
        #region Functions

        //Refresh the list in the combo box and unselect it.
        private void RefreshList()
        {
            // Raising this notification makes bindings read the getter again, which rebuilds both
            // lists from the repository.
            OnPropertyChanged("CurrentSamplePatternList");
            OnPropertyChanged("_CurrentSamplePatternList");
            // ViewTitle depends on IsWithPosition, which may change between calls.
            OnPropertyChanged("ViewTitle");
            // Selects the first entry rather than leaving nothing selected. With an empty list,
            // the Count guard in CurrentChosenSamplePattern still yields null.
            CurrentChosenSamplePattern_Index = 0;
            OnPropertyChanged("CurrentChosenSamplePattern_Index");
        }

        // ***************** Original values

        //Set their original value, if the Hint becomes invalid, we restore value to the original
        private double original_analysisVolume_Aqueous { get; set; } = 1;
        /// <summary>
        /// The default of 1 applies only until ShowAndInsertSamplePattern runs, because that call
        /// overwrites all five original values.
        /// </summary>
        private double original_aliquot_Aqueous { get; set; } = 1;
        private double original_sample_mass_Aqueous { get; set; } = 1;
        private double original_externalDilutionFactor_Aqueous { get; set; } = 1;
        private double original_digestVolume_Aqueous { get; set; } = 1;


        // ******************** Final values
        //Set their final value after  Hint checked for valid status.
        private double final_analysisVolume_Aqueous { get; set; } = 1;
        /// <summary>
        /// Written only when OnOkClick is accepted, and copied to the caller only when OK was
        /// clicked and the chosen pattern has items. Otherwise the caller's ref values are left
        /// unchanged.
        /// </summary>
        private double final_aliquot_Aqueous { get; set; } = 1;
        private double final_sample_mass_Aqueous { get; set; } = 1;
        private double final_externalDilutionFactor_Aqueous { get; set; } = 1;
        private double final_digestVolume_Aqueous { get; set; } = 1;


        #endregion

        //Shows the dialog and returns a copy of the chosen sample pattern when the user clicks OK
        public void ShowAndInsertSamplePattern(string currentTheme, MethodType methodType,
            bool withPosition,
            IDataContextEvteRia dataContextEvteRia,
            out SamplePattern samplePattern,
            ref double analysisVolume_Aqueous,
            ref double aliquot_Aqueous,
            ref double sample_mass_Aqueous,
            ref double externalDilutionFactor_Aqueous,
            ref double digestVolume_Aqueous
            )
        {
            #region Extra
            // Aqueous methods get an 860 x 280 window; any other method gets 860 x 150.
            Width = WelmeTia.Devices.Types.IsAqueousMethod(methodType) ? Width_For_AqueousMethod : Width_For_GaseousMethod;
            Height = WelmeTia.Devices.Types.IsAqueousMethod(methodType) ? Height_For_AqueousMethod : Height_For_GaseousMethod;

            // The first extra grid row gets AqueousMethodViewExtraHeight for aqueous methods and
            // is collapsed to zero height otherwise.
            rowDefinitionLine1.Height = WelmeTia.Devices.Types.IsAqueousMethod(methodType) ?
                new System.Windows.GridLength(AqueousMethodViewExtraHeight) :
                new System.Windows.GridLength(0);

            // The incoming values are stored before the dialog opens so that OnOkClick can replace
            // any invalid entry with them.
            original_aliquot_Aqueous = aliquot_Aqueous;
            original_analysisVolume_Aqueous = analysisVolume_Aqueous;
            original_sample_mass_Aqueous = sample_mass_Aqueous;
            original_externalDilutionFactor_Aqueous = externalDilutionFactor_Aqueous;
            original_digestVolume_Aqueous = digestVolume_Aqueous;

            // Written with the default culture's ToString; OnOkClick reads them back with
            // TryParseDoubleWithOrWithoutCulture.
            this.textBoxAliquot.Text = aliquot_Aqueous.ToString();
            this.textBoxAnalysisVolume.Text = analysisVolume_Aqueous.ToString();
            this.textBoxSampleMass.Text = sample_mass_Aqueous.ToString();
            this.textBoxExternalDilutionFactor.Text = externalDilutionFactor_Aqueous.ToString();
            this.textBoxDigestVolume.Text = digestVolume_Aqueous.ToString();

            // The out parameter must be assigned on every path. It stays null on Cancel, with no
            // selection, or for a pattern without items.
            samplePattern = null; // initial

            // Must be set before RefreshList, because the built-in list is filtered by it.
            CurrentMethodType = methodType;
            var themeChanged = !CurrentTheme.Equals(currentTheme);
            CurrentTheme = currentTheme;
            IsWithPosition = withPosition;
            IsClickedOk = false;
            // Also must be set before RefreshList; with a null context the list stays empty and no
            // pattern can be chosen.
            DataContextEvteRia = dataContextEvteRia;
            // If the window has not loaded yet, OnLoaded applies the theme instead, so it is
            // applied only once either way.
            if (IsLoaded & themeChanged)
            {
                SwitchTheme(CurrentTheme);
            }
            // Reloads the list and selects index 0 before the dialog becomes visible.
            RefreshList();

            // Blocks until the dialog ends; everything after it reads the state left by the button
            // handlers.
            ShowDialog();

            // All three conditions must hold. If any fails, the caller's ref values stay unchanged
            // and samplePattern stays null.
            if (IsClickedOk == true && CurrentChosenSamplePattern != null &&
                 CurrentChosenSamplePattern.ItemsOfPattern.Count > 0)
            {
                // Update values
                analysisVolume_Aqueous = final_analysisVolume_Aqueous;
                aliquot_Aqueous = final_aliquot_Aqueous;
                sample_mass_Aqueous = final_sample_mass_Aqueous;
                externalDilutionFactor_Aqueous = final_externalDilutionFactor_Aqueous;
                digestVolume_Aqueous = final_digestVolume_Aqueous;

                // The position rewrite below works on the result of Clone, not on the instance
                // fetched from the repository.
                samplePattern = (SamplePattern)CurrentChosenSamplePattern.Clone();
                // Without preset positions, every item's sample and rinse positions become
                // wash-station positions.
                if (!IsWithPosition)
                {
                    foreach (var item in samplePattern.ItemsOfPattern)
                    {
                        item.SamplePosition = SamplePosition.CreateWashStationPosition();
                        item.RinsePosition = SamplePosition.CreateWashStationPosition();
                    }
                }
            }
            #endregion
        }

        #region Events

        /// <summary>
        /// Covers the first showing: ShowAndInsertSamplePattern skips SwitchTheme while IsLoaded is
        /// false, so the theme and the list are applied here.
        /// </summary>
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            SwitchTheme(CurrentTheme);
            RefreshList();
        }

        /// <summary>
        /// Unless the application is exiting, the close is cancelled and the window is hidden. This
        /// keeps the instance and its state available for the next ShowAndInsertSamplePattern call.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (!IsExitAppClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        //OK: validates the inputs, replacing invalid ones with their original values
        private void OnOkClick(object sender, System.Windows.RoutedEventArgs e)
        {

            // Collects one line for each invalid field; an empty builder means every input was
            // accepted.
            StringBuilder sb = new StringBuilder();

            // A field is invalid if it does not parse or is zero or negative. For example, text
            // "abc" with an original of 2.5 adds "<label> abc - will be replaced to 2.5", and 2.5
            // is used.
            if (!StringTools.TryParseDoubleWithOrWithoutCulture(this.textBoxAliquot.Text, out double aliquot_Aqueous) || aliquot_Aqueous <= 0)
            {
                sb.AppendLine($"{AliquotVolumeLabel} {this.textBoxAliquot.Text.Trim()} " +
                    "- will be replaced to " +
                    $"{original_aliquot_Aqueous}");
                aliquot_Aqueous = original_aliquot_Aqueous;
            }

            if (!StringTools.TryParseDoubleWithOrWithoutCulture(this.textBoxAnalysisVolume.Text, out double analysisVolume_Aqueous) || analysisVolume_Aqueous <= 0)
            {
                sb.AppendLine($"{AnalysisVolumeLabel} {this.textBoxAnalysisVolume.Text.Trim()} " +
                    $"- will be replaced to " +
                    $"{original_analysisVolume_Aqueous}");
                analysisVolume_Aqueous = original_analysisVolume_Aqueous;

            }


            if (!StringTools.TryParseDoubleWithOrWithoutCulture(this.textBoxDigestVolume.Text, out double digestVolume_Aqueous) || digestVolume_Aqueous <= 0)
            {
                sb.AppendLine($"{DigestVolumeLabel} {this.textBoxDigestVolume.Text.Trim()} " +
                    "- will be replaced to " +
                    $"{original_digestVolume_Aqueous}");
                digestVolume_Aqueous = original_digestVolume_Aqueous;

            }

            if (!StringTools.TryParseDoubleWithOrWithoutCulture(this.textBoxExternalDilutionFactor.Text, out double externalDilutionFactor_Aqueous) || externalDilutionFactor_Aqueous <= 0)
            {
                sb.AppendLine($"{ExternalDilutionFactorLabel} {this.textBoxExternalDilutionFactor.Text.Trim()} " +
                    "- will be replaced to " +
                    $"{original_externalDilutionFactor_Aqueous}");
                externalDilutionFactor_Aqueous = original_externalDilutionFactor_Aqueous;
            }

            if (!StringTools.TryParseDoubleWithOrWithoutCulture(this.textBoxSampleMass.Text, out double sample_mass_Aqueous) || sample_mass_Aqueous <= 0)
            {
                sb.AppendLine($"{SampleMassLabel} {this.textBoxSampleMass.Text.Trim()} " +
                    "- will be replaced to " +
                    $"{original_sample_mass_Aqueous}");
                sample_mass_Aqueous = original_sample_mass_Aqueous;
            }

            // The user is asked only when at least one field was invalid; Yes is the default
            // button.
            if (sb.Length > 0)
            {
                var res = System.Windows.MessageBox.Show(
                    $"The following inputs are invalid:" +
                    $"\n\n{sb.ToString()}\n\n" +
                    $"Do you want to continue?",
                        "Invalid Inputs",
                        System.Windows.MessageBoxButton.YesNo,
                        System.Windows.MessageBoxImage.Question,
                        System.Windows.MessageBoxResult.Yes);

                // Answering No returns with the dialog still open, so the user can correct the
                // inputs; the final values and IsClickedOk are left untouched.
                if (res == System.Windows.MessageBoxResult.No)
                {
                    return;
                }
            }

            // We record On OK button only those validated in case
            final_aliquot_Aqueous = aliquot_Aqueous;
            final_analysisVolume_Aqueous = analysisVolume_Aqueous;
            final_digestVolume_Aqueous = digestVolume_Aqueous;
            final_externalDilutionFactor_Aqueous = externalDilutionFactor_Aqueous;
            final_sample_mass_Aqueous = sample_mass_Aqueous;

            // Set only after all five final values are written, so the caller never sees OK
            // together with values that were not validated.
            IsClickedOk = true;
            Close();
        }

        // Cancel 
        private void OnCancelClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Final values from an earlier accepted run may remain, but with IsClickedOk false
            // they are not copied to the caller.
            IsClickedOk = false;
            Close();
        }

        #endregion
    };
}
