/*
 * Lets the user set one custom sample name prefix for each sample type except the regular sample,
 * beside that type's default prefixes, and stores the result in the view model's
 * CurrentSampleNamePrefixList. ShowAndEditCustomSampleNamePrefixes applies the theme, fills the
 * warning text, rebuilds EditorList from the view model and refreshes the grid, then blocks in
 * ShowDialog. ButtonOk_Click sets HasMadeChanges only after ValidateInput passes, and
 * ButtonCancel_Click leaves it false. After the dialog, that flag decides whether the rows become
 * a dictionary applied to a new prefix list. Closing hides the window unless IsExitAppClosing is
 * set, so the instance is reused.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using EvteRia.ViewModel;
using static WelmeTia.Devices.Types;
using Syncfusion.UI.Xaml.Grid;
using WelmeTia.Devices;

namespace EvteRia.Views;

public partial class CustomSampleNamePrefixEditorView : BaseView
{
    public int DefaultWindowWidth { get; } = 800;
    public int DefaultWindowHeight { get; } = 630;
    public int MinWindowWidth { get; } = 600;
    public int MinWindowHeight { get; } = 450;
    public string CurrentTitle { get; } = "Custom Sample Name Prefixes Editor";
    public string WarningInformationHeader { get; } = "Important Information:";
    public string WarningInformationParagraph1 { get; } = 
        "1. The built-in sample name prefixes have higher priorites " +
        "than custom sample name prefixes. " +
        "Custom sample name prefix definitions that are same as built-in ones will be ignored";
    public string WarningInformationParagraph2 { get; } =
        "2. If an existing custom sample name prefix has been changed, " +
        "all the existing sample rows that are with the previous sample name prefix " +
        "will be recognized as different sample type. " +
        "Please proceed with caution.";
    public string WarningInformationParagraph3 { get; } =
        "3. It is generally Not recommended to set custom sample name prefix, " +
        "but it could come in handy for some situations.";
    public string WarningMargin { get; } = "5, 5, 5, 5";

    public CustomSampleNamePrefixEditorView(MainWindowViewModel viewModel)
    {
        this.InitializeComponent();
        this.CurrentViewModel = viewModel;  
    }

    private BaseViewModel CurrentViewModel { get; }
    /// <summary>
    /// Two points larger than the trace font: a trace size of 12 gives 14.
    /// </summary>
    public int WarningFontSize { get { 
            return BaseViewModel.TraceInformationFontSize + 2; 
        } }
    public string WarningFontFamily
    {
        get
        {
            return BaseViewModel.TraceInformationFontFamily;
        }
    }
    public int WarningParagraphMargin { get {
            return BaseViewModel.TraceInformationParagraphMargin;
        } }

    // The editor list, one row per sample type
    public List<SampleNamePrefixEditorRow> EditorList { get; } = new();
    /// <summary>
    /// The three column widths add up to 378 + 150 + 250 = 778, a little under the 800 default
    /// window width; RefreshAll raises change notices for all three.
    /// </summary>
    public double ColumnWidth_SampleType { 
        get { 
            return 378; 
        } }
    public double ColumnWidth_DefaultPrefix
    {
        get
        {
            return 150;
        }
    }
    public double ColumnWidth_CustomPrefix
    {
        get
        {
            return 250;
        }
    }

    /// <summary>
    /// One grid row. SampleType is the key used when the rows are turned into the result
    /// dictionary. The three strings are what the grid shows, and only CustomPrefix can be set from
    /// outside the row.
    /// </summary>
    public class SampleNamePrefixEditorRow
    {
        public SampleNamePrefixEditorRow(
            SampleTypeOf26002700 sampleType, 
            string sampleTypeName,
            string customPrefix, 
            string defaultPrefix)
        {
            this.SampleType = sampleType;
            this.SampleTypeName = sampleTypeName;
            this.DefaultPrefix = defaultPrefix;
            this.CustomPrefix = customPrefix;
        }

        public SampleTypeOf26002700 SampleType { get; private set; }
        [DisplayAttribute(Name = "Sample Type")]
        public string SampleTypeName { get; private set; }

        [DisplayAttribute(Name = "Default Sample Name Prefix")]
        public string DefaultPrefix { get; private set; }

        [DisplayAttribute(Name = "Custom Sample Name Prefix")]
        [System.ComponentModel.DataAnnotations.RegularExpression("a-zA-Z")]
        [System.ComponentModel.DataAnnotations.StringLength(10, MinimumLength = 0,
            ErrorMessage = "The custom prefix must be less than 10 characters")]
        public string CustomPrefix { get; set; }
    }
    public double MaxTextInputLength { get { return 10; } }
    public string CustomPrefixColumnHeaderText
    {
        get
        {
            // MaxTextInputLength is 10, so the header reads "Custom Prefix (max 10 a-z letters)".
            return $"Custom Prefix (max {this.MaxTextInputLength} a-z letters)";
        }
    }

    /// <summary>
    /// Set to true only by ButtonOk_Click after ValidateInput passes, and reset to false at the
    /// start of each showing.
    /// </summary>
    public bool HasMadeChanges { get; private set; } = false;

    public void ShowAndEditCustomSampleNamePrefixes(string currentTheme, out bool madeChanged)
    {
        this.HasMadeChanges = false;
        madeChanged = false;
        // Without a view model the dialog is not shown and madeChanged stays false.
        if(this.CurrentViewModel is null)
        {
            return;
        }
        //-------------------------------------------------
        // Theme
        bool themeChanged = !this.CurrentTheme.Equals(currentTheme);
        this.CurrentTheme = currentTheme;
        if(this.IsLoaded && themeChanged)
        {
            this.SwitchTheme(this.CurrentTheme);
        }
        //-------------------------------------------------
        // Init
        this.InitWarningInformation();
        // Rebuilding the rows on each showing drops edits from a canceled earlier showing, since
        // those were never written to the view model.
        this.GenerateEditorList();
        this.RefreshAll();
        //-------------------------------------------------
        // Show and get result
        this.ShowDialog();
        //-------------------------------------------------
        // Handle result
        if(this.HasMadeChanges)
        {
            madeChanged = true;
            // convert editor list to dictionary
            Dictionary<SampleTypeOf26002700, ReadOnlyCollection<string>> resultDict = new();
            // Every row goes into the dictionary, blank ones included, so a cleared custom prefix
            // is passed on as an empty string rather than skipped.
            for (int i = 0; i < this.EditorList.Count; i++)
            {
                SampleNamePrefixEditorRow row = this.EditorList[i];
                // ValidateInput skips whitespace-only entries without trimming them, so they are
                // turned into empty strings here.
                if(string.IsNullOrWhiteSpace(row.CustomPrefix))
                {
                    row.CustomPrefix = string.Empty;
                }
                // Each sample type gets a one-element list; Dictionary.Add throws if two rows
                // carry the same sample type.
                resultDict.Add(row.SampleType, new ReadOnlyCollection<string>(new List<string>() { row.CustomPrefix }));
            }

            // make the change to the sample name prefix list
            SampleNamePrefixList result = new(this.CurrentViewModel.CurrentSampleNamePrefixList);
            result.SetCustomPrefixOfSampleList(resultDict.AsReadOnly());
            this.CurrentViewModel.CurrentSampleNamePrefixList = result;
        }
    }

    /// <summary>
    /// Blocks are cleared first so repeated showings do not stack the paragraphs. The header has no
    /// margin, and the three paragraphs use WarningParagraphMargin on all sides.
    /// </summary>
    protected void InitWarningInformation()
    {
        // Rich text
        this.flowDocWarning.Blocks.Clear();
        this.flowDocWarning.Blocks.Add(new Paragraph(new Run(this.WarningInformationHeader))
        {
            FontWeight = FontWeights.Bold,
            TextDecorations = TextDecorations.Underline,
            Margin = new Thickness(0)
        });
        this.flowDocWarning.Blocks.Add(new Paragraph(new Run(this.WarningInformationParagraph1))
        {
            Margin = new Thickness(this.WarningParagraphMargin)
        });
        this.flowDocWarning.Blocks.Add(new Paragraph(new Run(this.WarningInformationParagraph2))
        {
            Margin = new Thickness(this.WarningParagraphMargin)
        });
        this.flowDocWarning.Blocks.Add(new Paragraph(new Run(this.WarningInformationParagraph3))
        {
            Margin = new Thickness(this.WarningParagraphMargin)
        });
    }

    protected void GenerateEditorList()
    {
        if (this.CurrentViewModel is null)
        {
            return;
        }

        // Cleared first because the same List instance is kept for the view's lifetime and
        // refilled on each showing.
        this.EditorList.Clear();

        // All sample types except the regular sample
        WelmeTia.Devices.Types.ListOfSampleTypesExceptRegularSample.ForEach((sampleType) =>
        {
            List<string> customPrefixes = 
                this.CurrentViewModel.CurrentSampleNamePrefixList.GetCustomSampleNamePrefixesBySampleType(sampleType);
            string customPrefix;
            // Only the first custom prefix is shown and edited; a type with none gets an empty
            // cell.
            if (customPrefixes.Count > 0)
            {
                customPrefix = customPrefixes[0];
            }
            else
            {
                customPrefix = string.Empty;
            }

            List<string> defaultPrefix = 
                this.CurrentViewModel.CurrentSampleNamePrefixList.GetDefaultSampleNamePrefixesBySampleType(sampleType);
            StringBuilder sb = new();
            // Default prefixes are joined with ", ", so ["A", "B"] becomes "A, B", and an empty
            // list gives an empty string.
            for(int i = 0; i < defaultPrefix.Count; i++)
            {
                sb.Append(defaultPrefix[i]);
                if (i < defaultPrefix.Count - 1)
                {
                    sb.Append(", ");
                }
            }
            
            this.EditorList.Add(new SampleNamePrefixEditorRow(
                    sampleType,
                    sampleType.GetFriendlyName_SampleType(),
                    customPrefix,
                    sb.ToString())
            );
        });
    }

    /// <summary>
    /// Raises change notices for the list and the column widths, then refreshes the grid's view
    /// directly; the null-conditional calls let it run before the grid or its view exists. Called
    /// on each showing, on load, on size change and on column resize.
    /// </summary>
    protected void RefreshAll()
    {
        this.OnPropertyChanged(nameof(this.EditorList));
        this.OnPropertyChanged(nameof(this.ColumnWidth_SampleType));
        this.OnPropertyChanged(nameof(this.ColumnWidth_DefaultPrefix));
        this.OnPropertyChanged(nameof(this.ColumnWidth_CustomPrefix));

        this.sfDataGrid?.View?.Refresh();
    }

    /// <summary>
    /// Matches any single character that is not an ASCII letter, so one hit anywhere rejects the
    /// prefix.
    /// </summary>
    [GeneratedRegex("[^a-zA-Z]")]
    private static partial Regex RegexNonLetterCharacters();

    /// <summary>
    /// Checks rows in order and trims each non-blank prefix in place, so the trimmed value is what
    /// gets saved. It stops at the first invalid row with a single message box. " QC " passes as
    /// "QC"; "Q C" fails on the space.
    /// </summary>
    protected bool ValidateInput()
    {
        bool result = true;

        for (int i = 0; i < this.EditorList.Count; i++)
        {
            SampleNamePrefixEditorRow row = this.EditorList[i];
            if (!string.IsNullOrWhiteSpace(row.CustomPrefix))
            {
                row.CustomPrefix = row.CustomPrefix.Trim();
                Match match = RegexNonLetterCharacters().Match(row.CustomPrefix);
                if (match.Success)
                {
                    MessageBox.Show($"The custom prefix for '{row.SampleTypeName}' " +
                                    $"must be no more than '{this.MaxTextInputLength}' of 'a-z' letters only, " +
                                    $"no spaces in between.",
                        "Invalid Input",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    result = false;
                    break;
                }
            }
        }
        return result;
    }

    //******************************************************************************
    // 
    // UI Event
    // 
    //******************************************************************************
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        this.SwitchTheme(this.CurrentTheme);
        this.RefreshAll();
    }

    private void OnClosing(object sender, CancelEventArgs e)
    {
        if (!this.IsExitAppClosing)
        {
            e.Cancel = true;
            this.Hide();
        }
    }

    private void OnStateChanged(object sender, EventArgs e)
    {
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        this.RefreshAll();
    }
    private void sfDataGrid_ResizingColumns(object sender, ResizingColumnsEventArgs e)
    {
        this.RefreshAll();
    }

    private void ButtonOk_Click(object sender, RoutedEventArgs e)
    {
        // On invalid input the window stays open so the user can correct the entry.
        if(!this.ValidateInput())
        {
            return;
        }
        this.HasMadeChanges = true;
        this.Close();
    }

    private void ButtonCancel_Click(object sender, RoutedEventArgs e)
    {
        // With HasMadeChanges false, the edited rows are not applied after the dialog returns.
        this.HasMadeChanges = false;
        this.Close();
    }
}
