/*
 * Supplies the worksheet editor's bindable display values and the handlers for its buttons and
 * check boxes. Most values are worked out again on each read from CurrentWorksheetLocal,
 * CurrentWorksheet, CurrentMethodLocal or CurrentViewModel, and each falls back to 0, an empty or
 * default text, a hidden visibility or the aqueous wording when its source is null. Run progress
 * arrives through the SequenceCountingInformation setter, which raises change notifications. The
 * counting text, progress percentage, runner margins and area heights are then derived from that
 * stored event. The end-time estimate parses one sequence for each distinct ETF/ETFX file among
 * unfinished rows. The settings buttons run a licence check first, open a dialog service and store
 * a clone of what the dialog returns.
 */
namespace EvteRia.Views;

using System.Printing;

using Syncfusion.UI.Xaml.Grid;


using WelmeTia;
using WelmeTia.Data.DataProcess;


using UserControl = System.Windows.Controls.UserControl;

/// <summary>
/// Interaction logic for UC_WorksheetEditor.xaml
/// </summary>
/// <seealso cref="System.Windows.Markup.IComponentConnector" />
public partial class UC_WorksheetEditor : BaseUserControl, IDisposable
{
    /// <summary>
    /// Forwards the base view model's static text box height, so this control follows the shared
    /// value.
    /// </summary>
    public override int GeneralTextBoxHeight => EvteRia.ViewModel.BaseViewModel.GeneralTextBoxHeight;

    /// <summary>
    /// Link text here is one point larger than the shared hyperlink size. For example, a shared
    /// size of 12 gives 13.
    /// </summary>
    public static int HyperLinkTextSize => EvteRia.ViewModel.BaseViewModel.HyperLinkTextSize + 1;

    /// <summary>
    /// Width of a column that shows all peak areas side by side. It falls back to the single-column
    /// width when there is no worksheet, no peak-detect parameters or no preset list, or when the
    /// list holds one position or none.
    /// </summary>
    public int PeakAreaColumnWidthForPeakAreasInOneColumn
    {
        get
        {
            if (CurrentWorksheetLocal != null)
            {
                var ParametersDetectPeak = CurrentWorksheetLocal.ParametersDetectPeak;
                if(ParametersDetectPeak != null && ParametersDetectPeak.PresetPeakAreaPositions != null && ParametersDetectPeak.PresetPeakAreaPositions.Count > 1)
                {
                    // Each preset peak position gets one base column width plus 50. For example, 3
                    // positions give 3 * (90 + 50) = 420. A single position keeps 90.
                    return  ParametersDetectPeak.PresetPeakAreaPositions.Count * (PeakAreaColumnWidthForOneColumn + 50);
                }
            }
            return PeakAreaColumnWidthForOneColumn;
        }
    }

    /// <summary>
    /// Base width of one peak-area column. It is both the fallback above and the unit that each
    /// preset position is scaled from.
    /// </summary>
    public static int PeakAreaColumnWidthForOneColumn
    {
        get
        {
            return 90;
        }
    }

    /// <summary>
    /// The null-conditional access returns null when no worksheet is loaded.
    /// </summary>
    public string PeakAreaColumnName
    {
        get
        {
            return this.CurrentWorksheetLocal?.PeakAreaColumnName;
        }
    }

    /// <summary>
    /// Fixed corner radius for the progress bar indicator.
    /// </summary>
    public static double ProgressBarIndicatorCornerRadius
    {
        get
        {
            return 5.0;
        }
    }

    /// <summary>
    /// Height of the progress bar drawn above the worksheet.
    /// </summary>
    public static double HeightOfLinearProgressBarAboveTheWorksheet
    {
        get
        {
            return 10.0;
        }
    }

    /// <summary>
    /// This width is also the track length used by MarginForBlueWalkingManAboveWorksheet, so
    /// changing it moves the runner icon along with the bar.
    /// </summary>
    public static double WidthOfLinearProgressBarAboveTheWorksheet
    {
        get
        {
            return 300.0;
        }
    }

    /// <summary>
    /// Left margin that places the runner icon on the bar above the worksheet. It is worked out on
    /// each read from SequenceCountingProgressInteger, so the icon only moves when a change for
    /// this property is raised.
    /// </summary>
    public System.Windows.Thickness MarginForBlueWalkingManAboveWorksheet
    {
        get
        {
            double totalWidth = UC_WorksheetEditor.WidthOfLinearProgressBarAboveTheWorksheet;
            // The runner icon is offset by the progress share of the 300-unit bar, plus 5. For
            // example, 40% gives 0.4 * 300 + 5 = 125.
            double marginLeft = (this.SequenceCountingProgressInteger / 100d) * totalWidth;
            // The extra 5 is added after scaling, so at 0% the icon still sits 5 units in from the
            // left.
            return new System.Windows.Thickness(marginLeft + 5d, 0, 0, 0);
        }
    }

    /// <summary>
    /// Places the runner icon inside the in-cell progress bar of the IsRunning column, scaled to
    /// that column's rendered width rather than to a fixed track.
    /// </summary>
    public System.Windows.Thickness MarginForBlueWalkingMan
    {
        get
        {
            double leftMargin = 0;
            // Without a running row, the icon stays at the left edge.
            if (this.RunningItem != null)
            {
                // The column is looked up by name. When the lookup gives null, the margin stays 0.
                var isRunningColumn = this.sfDataGridWorksheetItems.Columns["IsRunning"];
                if (isRunningColumn != null)
                {
                    // Only the space inside the in-cell bar's left and right margins counts as the
                    // track. The left margin is added back, so 0% sits at the bar's start.
                    double totalWidth = isRunningColumn.ActualWidth - (DefaultMarginForInCellProgressBar.Left + DefaultMarginForInCellProgressBar.Right);
                    // For example, an ActualWidth of 200 with left and right margins of 10 gives a
                    // 180 track, so 50% gives 0.5 * 180 + 10 = 100.
                    leftMargin = (this.SequenceCountingProgressInteger / 100d) * totalWidth + DefaultMarginForInCellProgressBar.Left;
                }
            }
            return new System.Windows.Thickness(leftMargin, 0, 0, 0);
        }
    }

    /// <summary>
    /// Static width for the runner image, read from the _Fat_Runner_Width field. TextBoxHeight
    /// returns the same field.
    /// </summary>
    public static int Fat_Runner_Width
    {
        get
        {
            return UC_WorksheetEditor._Fat_Runner_Width;
        }
    }

    public string FatRunnerGif
    {
        get
        {
            // Asks the base view model for the runner image path, with its flag set to false.
            return EvteRia.ViewModel.BaseViewModel.GetFatRunnerGif(false);
        }
    }

    /// <summary>
    /// A plain settable flag with no change notification and no logic in this part of the class.
    /// </summary>
    public bool IsChoosing2600PeakDetectMethod { get; set; }

    /// <summary>
    /// A plain settable flag, like the 2600 one, with no change notification of its own.
    /// </summary>
    public bool IsChoosing2700PeakDetectMethod { get; set; }

    #region sample name

    /// <summary>
    /// Five spaces indent every example line under the sample name tips header, including the
    /// regular sample line.
    /// </summary>
    private static string SampleNamePrefixSpaces => "     ";

    /// <summary>
    /// Returns the first custom prefix that the view model holds for the sample type, followed by "
    /// or ". It returns an empty string when there is no view model, no prefix list or no custom
    /// prefix, so the default pattern then appears alone. For example, a custom Clean prefix "blk"
    /// gives the line "     blk or clean or c".
    /// </summary>
    private string GetCustomSampleNamePrefix(WelmeTia.Devices.Types.SampleTypeOf26002700 sampleType)
    {
        if (this.CurrentViewModel != null && this.CurrentViewModel.CurrentSampleNamePrefixList != null)
        {
            var prefixes = this.CurrentViewModel.CurrentSampleNamePrefixList.GetCustomSampleNamePrefixesBySampleType(sampleType);
            if (prefixes.Count > 0)
            {
                // Only the first custom prefix is shown, followed by "or" so that the default
                // example can come after it.
                return prefixes[0] + " or ";
            }
        }
        return string.Empty;
    }

    public string SampleName_Tips_Header
    {
        get
        {
            return "Sample Name Tips:";
        }
    }

    /// <summary>
    /// Starts with the calibration unit line, then adds two naming rules, each on its own line.
    /// Because the unit line follows IsAqueousMethod, this text changes with the worksheet's method
    /// type.
    /// </summary>
    public string SampleName_Tips_HeaderExtra
    {
        get
        {
            return $"{SampleCalibrationUnit_Tips_HeadExtrar}\n"
            + $"  - An extra name can be added at the end, e.g. std_1ng => std_1ng_No1 will still be recongnized as Standard\n"
            + $"  - Extra name of Regular Sample will be ignored when relate to MS/MD/MSD, e.g. MS of samp_01 will be MS_samp_1ng/L (not MS_samp_01_1ng/L)";
        }
    }

    /// <summary>
    /// Lists the accepted calibration units. With no worksheet loaded, IsAqueousMethod is true, so
    /// the aqueous list is shown.
    /// </summary>
    public string SampleCalibrationUnit_Tips_HeadExtrar
    {
        get
        {
            if (!this.IsAqueousMethod)
            {
                return "  - Gaseous calibration units can be: 1. pg   2. ng   3. uL (or μL)";
            }
            else
            {
                return "  - Aqueous calibration units can be: 1. pg   2. ng   3. ng/L   4. ng/g   5. ug/g (or mcg/g, μg/g)";
            }
        }
    }


    /// <summary>
    /// Each example property joins three parts in this order: the indent, an optional custom prefix
    /// for its sample type, and the default pattern.
    /// </summary>
    public string Clean_Tips_Example
    {
        get
        {
            return $"{SampleNamePrefixSpaces}{this.GetCustomSampleNamePrefix(WelmeTia.Devices.Types.SampleTypeOf26002700.Clean)}{DefaultClean_Tips_Example}";
        }
    }

    /// <summary>
    /// The default clean pattern is fixed text and does not depend on the method type.
    /// </summary>
    private static string DefaultClean_Tips_Example
    {
        get
        {
            return "clean or c";
        }
    }

    /// <summary>
    /// The calibration blank example looks up prefixes for the Blank_Calibration sample type.
    /// </summary>
    public string CalBlank_Tips_Example
    {
        get
        {
            return $"{SampleNamePrefixSpaces}{this.GetCustomSampleNamePrefix(WelmeTia.Devices.Types.SampleTypeOf26002700.Blank_Calibration)}{DefaultCalBlank_Tips_Example}";
        }
    }

    private static string DefaultCalBlank_Tips_Example
    {
        get
        {
            return "calblk or calblank";
        }
    }

    /// <summary>
    /// The prepared blank example uses the Blank_Prepared sample type, which is separate from the
    /// calibration blank.
    /// </summary>
    public string PrepareBlank_Tips_Example
    {
        get
        {
            return $"{SampleNamePrefixSpaces}{this.GetCustomSampleNamePrefix(WelmeTia.Devices.Types.SampleTypeOf26002700.Blank_Prepared)}{DefaultPrepareBlank_Tips_Example}";
        }
    }

    private static string DefaultPrepareBlank_Tips_Example
    {
        get
        {
            return "prepblk or prepblank";
        }
    }

    public string STD_Tips_Example
    {
        get
        {
            return $"{SampleNamePrefixSpaces}{this.GetCustomSampleNamePrefix(WelmeTia.Devices.Types.SampleTypeOf26002700.Standard)}{DefaultSTD_Tips_Example}";
        }
    }

    /// <summary>
    /// Gaseous standards name a mass or a volume, and aqueous ones a mass or a concentration. The
    /// IPR, OPR, MS and LCS/CRM defaults below use the same split.
    /// </summary>
    private string DefaultSTD_Tips_Example
    {
        get
        {
            if (!this.IsAqueousMethod)
            {
                return "std_[mass or volume]        e.g. std_1ng, std_0.5uL (or µL)";
            }
            else
            {
                return "std_[mass or concentration]        e.g. std_1ng(per analysis volume), std_0.5ng/L";
            }
        }
    }

    /// <summary>
    /// The IPR example uses the IPR sample type's custom prefix, and its default also accepts the
    /// icv spelling.
    /// </summary>
    public string IPR_Tips_Example
    {
        get
        {
            return $"{SampleNamePrefixSpaces}{this.GetCustomSampleNamePrefix(WelmeTia.Devices.Types.SampleTypeOf26002700.IPR)}{DefaultIPR_Tips_Example}";
        }
    }

    private string DefaultIPR_Tips_Example
    {
        get
        {
            if (!this.IsAqueousMethod)
            {
                return "ipr or icv_[mass or volume]        e.g. ipr_1ng, icv_0.5uL (or µL)";
            }
            else
            {
                return "ipr or icv_[mass or concentration]        e.g. ipr_1ng(per analysis volume), icv_0.5ng/L";
            }
        }
    }

    /// <summary>
    /// The OPR example uses the OPR sample type's custom prefix, and its default also accepts the
    /// ccv spelling.
    /// </summary>
    public string OPR_Tips_Example
    {
        get
        {
            return $"{SampleNamePrefixSpaces}{this.GetCustomSampleNamePrefix(WelmeTia.Devices.Types.SampleTypeOf26002700.OPR)}{DefaultOPR_Tips_Example}";
        }
    }

    private string DefaultOPR_Tips_Example
    {
        get
        {
            if (!this.IsAqueousMethod)
            {
                return "opr or ccv_[mass or volume]        e.g. opr_1ng, ccv_0.5uL (or µL)";
            }
            else
            {
                return "opr or ccv_[mass or concentration]        e.g. opr_1ng(per analysis volume), ccv_0.5ng/L";
            }
        }
    }

    /// <summary>
    /// The matrix duplicate example looks up prefixes for MatrixDuplicates.
    /// </summary>
    public string MD_Tips_Example
    {
        get
        {
            return $"{SampleNamePrefixSpaces}{this.GetCustomSampleNamePrefix(WelmeTia.Devices.Types.SampleTypeOf26002700.MatrixDuplicates)}{DefaultMD_Tips_Example}";
        }
    }

    /// <summary>
    /// This pattern carries no amount, so it needs no aqueous variant and can be static.
    /// </summary>
    private static string DefaultMD_Tips_Example
    {
        get
        {
            return "(md_[sample])/([sample]_md)        e.g. md_Sample1, Samp2_md";
        }
    }

    /// <summary>
    /// The matrix spike example looks up prefixes for MatrixSpike. Its default pattern needs an
    /// amount after the sample part.
    /// </summary>
    public string MS_Tips_Example
    {
        get
        {
            return $"{SampleNamePrefixSpaces}{this.GetCustomSampleNamePrefix(WelmeTia.Devices.Types.SampleTypeOf26002700.MatrixSpike)}{DefaultMS_Tips_Example}";
        }
    }
    private string DefaultMS_Tips_Example
    {
        get
        {
            if (!this.IsAqueousMethod)
            {
                return "(ms_[sample])/([sample]_ms)_[mass or volume]        e.g. ms_Sample1_1ng, Sample1_ms_1µL, ms_Samp2_0.5uL";
            }
            else
            {
                return "(ms_[sample])/([sample]_ms)_[mass or concentration]        e.g. ms_Sample1_1ng(per analysis volume), Samp2_ms_0.5ng/L";
            }
        }
    }

    /// <summary>
    /// The matrix spike duplicate example looks up prefixes for MatrixSpikeDuplicates.
    /// </summary>
    public string MSD_Tips_Example
    {
        get
        {
            return $"{SampleNamePrefixSpaces}{this.GetCustomSampleNamePrefix(WelmeTia.Devices.Types.SampleTypeOf26002700.MatrixSpikeDuplicates)}{DefaultMSD_Tips_Example}";
        }
    }

    /// <summary>
    /// Like the matrix duplicate pattern, this one names no amount and is static.
    /// </summary>
    private static string DefaultMSD_Tips_Example
    {
        get
        {
            return "(msd_[sample])/([sample]_msd)        e.g. msd_Sample1, Samp2_msd";
        }
    }

    /// <summary>
    /// The LCS/CRM example looks up prefixes for the CRM_LCS sample type.
    /// </summary>
    public string LCS_CRM_Tips_Example
    {
        get
        {
            return $"{SampleNamePrefixSpaces}{this.GetCustomSampleNamePrefix(WelmeTia.Devices.Types.SampleTypeOf26002700.CRM_LCS)}{DefaultLCS_CRM_Tips_Example}";
        }
    }

    /// <summary>
    /// Only the aqueous pattern lists the optional [_name] part, although the gaseous example also
    /// shows a name.
    /// </summary>
    private string DefaultLCS_CRM_Tips_Example
    {
        get
        {
            if (!this.IsAqueousMethod)
            {
                return "crm[or lcs]_[mass or volume]        e.g. crm_1ng, lcs_topEverest_0.5uL (or µL)";
            }
            else
            {
                return "crm[or lcs][_name]_[mass or concentration]        e.g. crm_1ng(per analysis volume), lcs_fishOntario_0.5ng/L";
            }
        }
    }

    /// <summary>
    /// No sample type is passed here, so the regular sample line never carries a custom prefix.
    /// </summary>
    public string RegularSample_Tips_Example
    {
        get
        {
            return $"{SampleNamePrefixSpaces}{DefaultRegularSample_Tips_Example}";
        }
    }

    private static string DefaultRegularSample_Tips_Example
    {
        get
        {
            return "regular sample can be any name other than the formats above        e.g. sample1, Sample2";
        }
    }

    /// <summary>
    /// Forwards the view model's switch for the sample name tooltip.
    /// </summary>
    public bool ShowToolTip_SampleName
    {
        get
        {
            return this.CurrentViewModel.ShowToolTip_SampleName;
        }
    }

    #endregion

    /// <summary>
    /// The three visibility strings come from UIConstants. The string-typed VisibilityFor
    /// properties below return them.
    /// </summary>
    private static string VisibilityHidden
    {
        get
        {
            return UIConstants.VisibilityHidden;
        }
    }

    private static string VisibilityVisible
    {
        get
        {
            return UIConstants.VisibilityVisible;
        }
    }

    private static string VisibilityCollapsed
    {
        get
        {
            return UIConstants.VisibilityCollapsed;
        }
    }

    /// <summary>
    /// The label that TargetMercuryType returns for a worksheet with one preset peak position or
    /// none.
    /// </summary>
    private static string TotalMercury
    {
        get
        {
            return WelmeTia.Devices.EvteRia.Worksheet.SyrelorWorksheet.TotalMercury;
        }
    }

    /// <summary>
    /// The label that TargetMercuryType returns when there is more than one preset peak position.
    /// </summary>
    private static string MultipleSpeciesOfMercury
    {
        get
        {
            return WelmeTia.Devices.EvteRia.Worksheet.SyrelorWorksheet.MultipleSpeciesOfMercury;
        }
    }
    /// <summary>
    /// Chooses the tip wording and the visibility of the aqueous menu items, based on the loaded
    /// worksheet's method type.
    /// </summary>
    public bool IsAqueousMethod
    {
        get
        {
            // With no worksheet loaded, the aqueous wording and menu items are used by default.
            if (CurrentWorksheetLocal == null)
            {
                return true;
            }
            else
            {
                return WelmeTia.Devices.Types.IsAqueousMethod(CurrentWorksheetLocal.MethodType);
            }
        }
    }

    #region menuitem visibility
    /// <summary>
    /// The negation of IsAqueousMethod, so it is false when no worksheet is loaded.
    /// </summary>
    public bool HiddenIfNotAqueous => !this.IsAqueousMethod;

    /// <summary>
    /// Has the same value as Is2700Method, so it is false when CurrentWorksheet is null.
    /// </summary>
    public bool HiddenIfIs2700Method => this.Is2700Method;

    public bool IsGaseousMethod
    {
        get
        {
            // This reads the method, not the worksheet, and a missing method counts as gaseous.
            // Both flags can therefore be true at once.
            if (CurrentMethodLocal == null)
            {
                return true;
            }
            else
            {
                return WelmeTia.Devices.Types.IsGaseousMethod(CurrentMethodLocal.MethodType);
            }
        }
    }

    /// <summary>
    /// With no method loaded this is false, because IsGaseousMethod then returns true.
    /// </summary>
    public bool HiddenIfNotGaseous => !this.IsGaseousMethod;

    /// <summary>
    /// Takes the serial number recorded on CurrentWorksheet, and gives an empty string when no
    /// worksheet is loaded.
    /// </summary>
    public string InstrumentNumber
    {
        get
        {
            if (this.CurrentWorksheet == null)
            {
                return string.Empty;
            }
            else
            {
                return this.CurrentWorksheet.SerialNumberOfInstrument;
            }
        }
    }

    /// <summary>
    /// Uses Collapsed rather than Hidden, so a non-aqueous worksheet removes the menu item from the
    /// layout. With no worksheet the item is visible.
    /// </summary>
    public System.Windows.Visibility VisibilityMenuItemForAqueousMethod
    {
        get
        {
            if (!this.IsAqueousMethod)
            {
                return System.Windows.Visibility.Collapsed;
            }
            else
            {
                return System.Windows.Visibility.Visible;
            }
        }
    }

    /// <summary>
    /// Visible when no method is loaded, because IsGaseousMethod counts that case as gaseous.
    /// </summary>
    public System.Windows.Visibility VisibilityMenuItemForGaseousMethod
    {
        get
        {
            if (!this.IsGaseousMethod)
            {
                return System.Windows.Visibility.Collapsed;
            }
            else
            {
                return System.Windows.Visibility.Visible;
            }
        }
    }

    /// <summary>
    /// Classifies the worksheet by the same preset position count that widens the peak-area column.
    /// For example, two positions give MultipleSpeciesOfMercury and a column width of 2 * (90 + 50)
    /// = 280.
    /// </summary>
    public string TargetMercuryType
    {
        get
        {
            if (this.CurrentWorksheetLocal != null)
            {
                var peakAreaPositions = this.CurrentWorksheetLocal.ParametersDetectPeak;
                if (peakAreaPositions != null)
                {
                    // One or no preset peak position means total mercury, and more than one means
                    // multiple species.
                    if (peakAreaPositions.PresetPeakAreaPositions.Count <= 1)
                    {
                        return TotalMercury;
                    }
                    else
                    {
                        return MultipleSpeciesOfMercury;
                    }
                }
            }
            // This text is returned when there is no worksheet or no peak-detect parameters.
            return "Invalid Mercury Type";
        }
    }

    /// <summary>
    /// Reads CurrentWorksheet, while most values in this part of the class read
    /// CurrentWorksheetLocal.
    /// </summary>
    public bool Is2600Method
    {
        get
        {
            return this.CurrentWorksheet != null && WelmeTia.Devices.Types.Is2600Method(this.CurrentWorksheet.MethodType);
        }
    }

    /// <summary>
    /// Like Is2600Method, this gives false when no worksheet is loaded and otherwise asks the
    /// device types helper about the method type.
    /// </summary>
    public bool Is2700Method
    {
        get
        {
            return this.CurrentWorksheet != null && WelmeTia.Devices.Types.Is2700Method(this.CurrentWorksheet.MethodType);
        }
    }

    /// <summary>
    /// Returns a visibility string rather than a Visibility value. The string is hidden when there
    /// is no worksheet or the method type is not a 2600 type.
    /// </summary>
    public string VisibilityForDevice2600
    {
        get
        {
            if (this.CurrentWorksheet == null)
            {
                return UC_WorksheetEditor.VisibilityHidden;
            }
            if (!WelmeTia.Devices.Types.Is2600Method(this.CurrentWorksheet.MethodType))
            {
                return UC_WorksheetEditor.VisibilityHidden; 
            }
            return UC_WorksheetEditor.VisibilityVisible;
        }
    }

    /// <summary>
    /// Follows the same two checks as the 2600 visibility, using the 2700 method test.
    /// </summary>
    public string VisibilityForDevice2700
    {
        get
        {
            if (this.CurrentWorksheet == null)
            {
                return UC_WorksheetEditor.VisibilityHidden;
            }
            if (!WelmeTia.Devices.Types.Is2700Method(this.CurrentWorksheet.MethodType))
            {
                return UC_WorksheetEditor.VisibilityHidden;
            }
            return UC_WorksheetEditor.VisibilityVisible;
        }
    }


    /// <summary>
    /// Unlike IsGaseousMethod, this reads the worksheet's method type and is hidden when no
    /// worksheet is loaded.
    /// </summary>
    public string VisibilityForGaseous
    {
        get
        {
            if (this.CurrentWorksheet == null)
            {
                return UC_WorksheetEditor.VisibilityHidden;
            }
            if (!WelmeTia.Devices.Types.IsGaseousMethod(this.CurrentWorksheet.MethodType))
            {
                return UC_WorksheetEditor.VisibilityHidden;
            }
            return UC_WorksheetEditor.VisibilityVisible;
        }
    }

    /// <summary>
    /// Unlike IsAqueousMethod, which returns true with no worksheet, this is hidden when no
    /// worksheet is loaded.
    /// </summary>
    public string VisibilityForAqueous
    {
        get
        {
            if (this.CurrentWorksheet == null)
            {
                return UC_WorksheetEditor.VisibilityHidden;
            }
            if (!WelmeTia.Devices.Types.IsAqueousMethod(this.CurrentWorksheet.MethodType))
            {
                return UC_WorksheetEditor.VisibilityHidden;
            }
            return UC_WorksheetEditor.VisibilityVisible;
        }
    }

    /// <summary>
    /// Returns the hidden string for any worksheet or method.
    /// </summary>
    public string VisibilityFor2600Aqueous
    {
        get
        {
            return UC_WorksheetEditor.VisibilityHidden;
        }
    }

    /// <summary>
    /// Shares its value with Fat_Runner_Width through the same field, so changing that field
    /// affects both.
    /// </summary>
    public static int TextBoxHeight
    {
        get
        {
            return UC_WorksheetEditor._Fat_Runner_Width;
        }
    }

    /// <summary>
    /// The limit of 250 characters applies to text box input bound to this value.
    /// </summary>
    public static int MaxLengthOfTextBoxInput
    {
        get
        {
            return 250;
        }
    }

    /// <summary>
    /// The P2 format shows a fraction as a percentage with two decimals. For example, 0.0123
    /// becomes 1.23 with the percent symbol placed as the current culture sets it.
    /// </summary>
    public static string DoubleToPercentFormat
    {
        get
        {
            return "P2";
        }
    }

    /// <summary>
    /// The F5 format shows a fixed-point number with five decimals, so 0.5 becomes 0.50000.
    /// </summary>
    public static string DoubleToStringFormat
    {
        get
        {
            return "F5";
        }
    }

    #endregion

    #region Sequence

    /// <summary>
    /// Builds a new list on each read. It is empty when there is no worksheet or the resources
    /// return null or no entries.
    /// </summary>
    public List<string> All_ETF_ETFX_Files
    {
        get
        {
            var result = new List<string>();
            if (this.CurrentWorksheetLocal != null)
            {
                // The files are looked up by the worksheet's method type together with its method
                // name.
                var sourceList = this.CurrentWorksheetLocal.ETF_ETFX_Resources.GetListOf_ETF_ETFX_Files(this.CurrentWorksheetLocal.MethodType, this.CurrentWorksheetLocal.MethodName);
                if (sourceList != null && sourceList.Count > 0)
                {
                    result.AddRange(sourceList);
                }
            }
            return result;
        }
    }

    public int HeightOfSequenceCountingArea
    {
        get
        {
            // The counting strip collapses to 0 when idle or when there is no running row to
            // describe. In that case the grid above keeps its reduced height.
            if (this.CurrentWorksheetLocal == null || !this.CurrentWorksheetLocal.IsRunningOrSaving || this.SequenceCountingStringInformation == UC_WorksheetEditor.NoCountingInformation)
            {
                return 0;
            }
            // This is the same 25 that HeightOfSfDataGridArea subtracts while a run or save is in
            // progress.
            return UC_WorksheetEditor.DefaultHeightOfSequenceCountingArea;
        }
    }

    public int HeightOfSfDataGridArea
    {
        get
        {
            if (this.CurrentWorksheetLocal == null || !this.CurrentWorksheetLocal.IsRunningOrSaving)
            {
                // The full grid height is used while idle or with no worksheet.
                return 681;
            }
            // While running or saving, the grid gives up the counting strip's height: 681 - 25 =
            // 656.
            return 681 - UC_WorksheetEditor.DefaultHeightOfSequenceCountingArea;
        }
    }

    public static int DefaultHeightOfSequenceCountingArea
    {
        get
        {
            return 25;
        }
    }

    /// <summary>
    /// Holds the latest counting event. Other code reads it through SequenceCountingInformation.
    /// </summary>
    private WelmeTia.Devices.SequenceCountingEventArgs _SequenceCountingInformation { get; set; }

    /// <summary>
    /// The entry point for run progress. The event is stored before the notifications are raised,
    /// so any getter read in response sees the new value.
    /// </summary>
    public WelmeTia.Devices.SequenceCountingEventArgs SequenceCountingInformation
    {
        get
        {
            return this._SequenceCountingInformation;
        }
        set
        {
            this._SequenceCountingInformation = value;
            this.NotifyPropertyChangesForSequenceCounting();
        }
    }

    /// <summary>
    /// Builds the status line from the counting event and the worksheet's running row, or returns
    /// NoCountingInformation, which HeightOfSequenceCountingArea compares against. For example,
    /// zero-based index 2, sample "std_1ng", counter 45 and done-start 180 give "Running  3 -
    /// 'std_1ng'  at  45 / 180 seconds".
    /// </summary>
    public string SequenceCountingStringInformation
    {
        get
        {
            if (this.SequenceCountingInformation != null && this.CurrentWorksheetLocal != null)
            {
                var item = this.CurrentWorksheetLocal.RunningItem;
                if (item != null)
                {
                    // The running index is zero-based and is shown one-based.
                    string result = $"Running  {this.CurrentWorksheetLocal.RunningItemZeroBasedIndex + 1} - '{item.SampleName}' "
                            + $" at  {this.SequenceCountingInformation.CounterOfTimeInteger} / {this.SequenceCountingInformation.DoneStartTimeInteger} seconds";
                    return result;
                }
            }
            return UC_WorksheetEditor.NoCountingInformation;
        }
    }

    public int SequenceCountingProgressInteger
    {
        get
        {
            // A done-start time of zero or less, or a negative counter, means there is nothing to
            // divide by or no valid reading, so the result is 0.
            if (this.SequenceCountingInformation != null && this.SequenceCountingInformation.DoneStartTimeInteger > 0
                && this.SequenceCountingInformation.CounterOfTime >= 0)
            {
                // Progress is the elapsed counter over the sequence's done-start time. For
                // example, 45 s of 180 s gives 0.25, which shows as 25. A ratio outside 0..1 falls
                // back to 0 rather than being clamped to 100, so an overrun shows as no progress.
                double progress = this.SequenceCountingInformation.CounterOfTime / this.SequenceCountingInformation.DoneStartTimeInteger;
                if (progress >= 0 && progress <= 1.0)
                {
                    // The cast truncates, so 0.999 gives 99 and only a ratio of exactly 1 reaches
                    // 100.
                    return (int)(progress * 100.0);
                }
            }
            return 0;
        }
    }

    public string SequenceCountingProgressPercentString
    {
        get
        {
            // For example, 25 gives "25%", and with no counting event the text reads "0%".
            int progress = this.SequenceCountingProgressInteger;
            return $"{progress}%";
        }
    }

    public void SafeNotifyEstimatedWorksheetEndTimeChange()
    {
        // Invoke blocks until the UI thread raises the change, so callers on worker threads wait
        // for it. With no current application, nothing is raised.
        System.Windows.Application.Current?.Dispatcher?.Invoke(
            new System.Action(() =>
            {
                this.OnPropertyChanged("EstimatedWorksheetEndTimeString");
            })
        );
    }

    public string EstimatedWorksheetEndTimeString
    {
        get
        {
            // The end time is measured from the moment of reading. It only moves forward when
            // EstimatedWorksheetEndTimeString is re-notified.
            DateTime result = DateTime.Now;
            result = result.AddSeconds(this.EstimatedRemainingTimeInSeconds);
            // "F" is the current culture's full date with long time pattern.
            return result.ToString("F", System.Globalization.CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// The row gap in seconds that EstimatedRemainingTimeInSeconds adds for each unfinished row.
    /// </summary>
    private static double DelayTimeBetweenTwoSamplerRows
    {
        get
        {
            return 2.0;
        }
    }

    /// <summary>
    /// used for showing the "Sample Will End At" after worksheet was loaded; in sequenc.DoneStartTime, wait time between rows not added;
    /// </summary>
    /// <value>
    /// The estimated seconds of whole worksheet.
    /// </value>
    private int EstimatedRemainingTimeInSeconds
    {
        get
        {
            if (this.CurrentWorksheetLocal != null)
            {
                // this estimated time should include both aqueous and gaseous
                var etf_etfx_Resources = this.CurrentSampleType_ETF_ETFX_Settings?.ETF_ETFX_Resources;
                // The estimate is 0 when the current sample type settings give no ETF/ETFX
                // resources.
                if (etf_etfx_Resources != null)
                {
                    var items = this.CurrentWorksheetLocal.Items;
                    double totalEstimatedSeconds = 0.0;
                    // Finished rows and rows without a sequence file are left out of the estimate.
                    foreach (var group in items
                        .Where(item => !item.IsFinished)
                        .Select(item => item.Current_ETF_ETFX_Filename_Of_Sequence)
                        .Where(file => !string.IsNullOrEmpty(file))
                        .Select(file => file)
                        .GroupBy(file => file)
                      )
                    {
                        // The number of unfinished rows that name this file, used below as the
                        // multiplier.
                        var numberOfUnfinishedItemsForOneGroup = group.Count();
                        // One sequence is parsed for each distinct ETF/ETFX file, not for each
                        // row. Rows sharing a file are then multiplied by the group count.
                        var currentSequence = WelmeTia.Devices.Sequence.RunSequence.Create(etf_etfx_Resources.GetTextOf_ETF_ETFX_File(this.CurrentWorksheetLocal.MethodType, this.CurrentWorksheetLocal.MethodName, group.Key), 
                            this.CurrentDevice, this.CurrentDevice.CurrentDeviceTypeIdentity, true);
                        // A file that fails to produce a sequence still adds the 2 s row gap for
                        // each of its rows.
                        var sequenceDoneStartTime = currentSequence != null ? currentSequence.SequenceDoneStartTime : 0.0;
                        // The gap between rows is not included in the sequence's done-start time,
                        // so it is added here for every unfinished row. For example, 3 rows on a
                        // 120 s sequence give (120 + 2) * 3 = 366 s.
                        totalEstimatedSeconds += ((sequenceDoneStartTime + DelayTimeBetweenTwoSamplerRows) * numberOfUnfinishedItemsForOneGroup);
                    }
                    // The fractional seconds are truncated.
                    return (int)totalEstimatedSeconds;
                }
            }
            return 0;
        }
    }

    public string EstimatedWorksheetEndTimeToolTip
    {
        get
        {
            return "Estimated time for all the \"Unfinished\" sample rows in the worksheet.";
        }
    }

    #endregion

    public static List<string> CalibrationMethodTypeNameList
    {
        get
        {
            return WelmeTia.Devices.Types.GetCalibrationTypeFriendlyNames();
        }
    }

    public int CalibrationMethodIndex
    {
        get
        {
            if (this.CurrentWorksheetLocal == null || this.CurrentWorksheetLocal.CalibrationSettings == null)
            {
                // Without calibration settings, the first entry is shown.
                return 0;
            }
            else
            {
                return (int)this.CurrentWorksheetLocal.CalibrationSettings.CalibrationType;
            }
        }
        set
        {
            if (this.CurrentWorksheetLocal != null && this.CurrentWorksheetLocal.CalibrationSettings != null)
            {
                // Only calibration types 0 and 1 are accepted. Any other index leaves the setting
                // unchanged.
                if (value >= 0 && value <= 1)
                {
                    this.CurrentWorksheetLocal.CalibrationSettings.CalibrationType = (WelmeTia.Devices.Types.CalibrationType)value;
                }
            }
        }
    }

    #region Statistics
    /// <summary>
    /// Each statistic reads PrimarySpeciesCalibrationResult and returns 0 when that result or the
    /// worksheet is missing.
    /// </summary>
    public double BlankAverage
    {
        get
        {
            if (this.CurrentWorksheetLocal == null || this.CurrentWorksheetLocal.PrimarySpeciesCalibrationResult == null)
            {
                return 0.0;
            }
            return this.CurrentWorksheetLocal.PrimarySpeciesCalibrationResult.MeanSystemBlankPeaks;
        }
    }

    /// <summary>
    /// The blank mean is displayed multiplied by 1000. The unscaled value stays in BlankAverage.
    /// </summary>
    public string BlankAverageString => (this.BlankAverage * 1000.0).ToString(DoubleToStringFormat);

    public double BlankSD
    {
        get
        {
            if (this.CurrentWorksheetLocal == null || this.CurrentWorksheetLocal.PrimarySpeciesCalibrationResult == null)
            {
                return 0.0;
            }
            return this.CurrentWorksheetLocal.PrimarySpeciesCalibrationResult.StandardDeviationOfSystemBlanks;
        }
    }

    /// <summary>
    /// This uses the same times-1000 display scaling as the blank mean.
    /// </summary>
    public string BlankSDString => (this.BlankSD * 1000.0).ToString(DoubleToStringFormat);

    /// <summary>
    /// The value is formatted with P2 and so is treated as a fraction. For example, 0.05 shows as
    /// 5.00 percent.
    /// </summary>
    public double BlankRSD
    {
        get
        {
            if (this.CurrentWorksheetLocal == null || this.CurrentWorksheetLocal.PrimarySpeciesCalibrationResult == null)
            {
                return 0.0;
            }
            return this.CurrentWorksheetLocal.PrimarySpeciesCalibrationResult.RecoveryOfStandardDeviationOfSystemBlanks;
        }
    }
    public string BlankRSDString
    {
        get
        {
            // The blank RSD can be NaN, which is shown as N/A. The calibration factor RSD has no
            // such guard.
            if (!double.IsNaN(this.BlankRSD))
            {
                return this.BlankRSD.ToString(DoubleToPercentFormat);
            }
            else
            {
                return "N/A";
            }
        }
    }

    public double CalibrationSlope
    {
        get
        {
            if (this.CurrentWorksheetLocal == null || this.CurrentWorksheetLocal.PrimarySpeciesCalibrationResult == null)
            {
                return 0.0;
            }
            return this.CurrentWorksheetLocal.PrimarySpeciesCalibrationResult.CalibrationSlope;
        }
    }

    /// <summary>
    /// Slope, intercept, R2, R and the calibration factor values are shown unscaled with five
    /// decimals, so 0.12345678 becomes 0.12346.
    /// </summary>
    public string CalibrationSlopeString => this.CalibrationSlope.ToString(DoubleToStringFormat);

    public double CalibrationYIntercept
    {
        get
        {
            if (this.CurrentWorksheetLocal == null || this.CurrentWorksheetLocal.PrimarySpeciesCalibrationResult == null)
            {
                return 0.0;
            }
            return this.CurrentWorksheetLocal.PrimarySpeciesCalibrationResult.YIntercept;
        }
    }

    public string CalibrationYInterceptString => this.CalibrationYIntercept.ToString(DoubleToStringFormat);

    /// <summary>
    /// R2 and R are each read from the calibration result as stored. Neither is derived from the
    /// other here.
    /// </summary>
    public double R2
    {
        get
        {
            if (this.CurrentWorksheetLocal == null || this.CurrentWorksheetLocal.PrimarySpeciesCalibrationResult == null)
            {
                return 0.0;
            }
            return this.CurrentWorksheetLocal.PrimarySpeciesCalibrationResult.R2;
        }
    }

    public string R2String => this.R2.ToString(DoubleToStringFormat);

    public double R
    {
        get
        {
            if (this.CurrentWorksheetLocal == null || this.CurrentWorksheetLocal.PrimarySpeciesCalibrationResult == null)
            {
                return 0.0;
            }
            return this.CurrentWorksheetLocal.PrimarySpeciesCalibrationResult.R;
        }
    }

    public string RString => this.R.ToString(DoubleToStringFormat);

    public double CalFactor
    {
        get
        {
            if (this.CurrentWorksheetLocal == null || this.CurrentWorksheetLocal.PrimarySpeciesCalibrationResult == null)
            {
                return 0.0;
            }
            return this.CurrentWorksheetLocal.PrimarySpeciesCalibrationResult.MeanCalibrationFactor;
        }
    }

    public string CalFactorString => this.CalFactor.ToString(DoubleToStringFormat);

    public double CalFactorSD
    {
        get
        {
            if (this.CurrentWorksheetLocal == null || this.CurrentWorksheetLocal.PrimarySpeciesCalibrationResult == null)
            {
                return 0.0;
            }
            return this.CurrentWorksheetLocal.PrimarySpeciesCalibrationResult.StandardDeviationOfCalibrationFactors;
        }
    }

    public string CalFactorSDString => this.CalFactorSD.ToString(DoubleToStringFormat);

    public double CalFactorRSD
    {
        get
        {
            if (this.CurrentWorksheetLocal == null || this.CurrentWorksheetLocal.PrimarySpeciesCalibrationResult == null)
            {
                return 0.0;
            }
            return this.CurrentWorksheetLocal.PrimarySpeciesCalibrationResult.RecoveryOfStandardDeviationOfCalibrationFactors;
        }
    }

    /// <summary>
    /// For example, 0.034 shows as 3.40 percent.
    /// </summary>
    public string CalFactorRSDString => this.CalFactorRSD.ToString(DoubleToPercentFormat);

    #endregion

    private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
    {
        // The size limits come from the shared UI constants and are applied before the menus are
        // built.
        this.MaxHeight = UIConstants.MaxHeight;
        this.MaxWidth = UIConstants.MaxWidth;

        // The header context menus are built before the prefix-dependent tips are re-notified once
        // the control has loaded.
        this.InitHeaderContextMenus();
        this.NotifyPropertyChangedForCustomPrefixListOfSampleName();
    }

    /// <summary>
    /// Runs only when a worksheet with both peak-detect parameters and calibration settings is
    /// loaded. If either is missing, the handler returns without opening the dialog.
    /// </summary>
    private void buttonAdvUpdatePeakDetectParameters_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        // The check reports true when the feature is not permitted, and the update is then
        // abandoned.
        this.CheckLicenseStatus(false, "Updating Peak Detect Parameters", false, "", true, out bool result);
        if (result)
        {
            return;
        }

        var currWroksheet = this.CurrentWorksheetLocal;
        // The worksheet is read once into a local, so every later step, including the stores after
        // the dialog closes, acts on the same instance.
        if (currWroksheet != null)
        {
            var oldParametersForDetectPeak = currWroksheet.ParametersDetectPeak;
            if (oldParametersForDetectPeak != null)
            {
                var calSettings = currWroksheet.CalibrationSettings;
                if (calSettings != null)
                {
                    WelmeTia.Data.DataProcess.Peak.ParametersForDetectPeak newParametersForDetectPeak;
                    // The dialog view is resolved from the application's services on each click.
                    var service = App.GetService<EvteRia.Views.UpdatePeakDetectingParametersForWorksheetView>();
                    // The dialog returns both the new parameters and the primary species peak
                    // index. Both are applied together, then every finished row is re-detected and
                    // recalculated.
                    if (service.ShowAndUpdatePeakDetectParameters(CurrentTheme, oldParametersForDetectPeak, calSettings.PeakIndexOfPrimarySpecie, out newParametersForDetectPeak, out int newPeakIndexOfPrimarySpecie))
                    {
                        if (newParametersForDetectPeak != null)
                        {
                            // The index and the parameters are both stored before recalculation
                            // starts, so re-detection uses the new values for both.
                            currWroksheet.CalibrationSettings.PeakIndexOfPrimarySpecie = newPeakIndexOfPrimarySpecie;
                            // A clone is stored, so the worksheet does not share the instance
                            // returned by the dialog.
                            currWroksheet.ParametersDetectPeak = (WelmeTia.Data.DataProcess.Peak.ParametersForDetectPeak)newParametersForDetectPeak.Clone();
                            this.ReDetectPeaks_And_ReCalculate_AllFinishedSampleRows();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Re-detects and recalculates the finished rows using the parameters already stored on the
    /// worksheet.
    /// </summary>
    private void buttonAdvReDetectPeaks_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        this.ReDetectPeaks_And_ReCalculate_AllFinishedSampleRows();
    }

    /// <summary>
    /// Uses the same licence gate as the peak parameter update, with its own feature text.
    /// </summary>
    private void buttonUpdateFlushParameters_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        this.CheckLicenseStatus(false, "Updating Flush Parameters", false, "", true, out bool result);
        if (result)
        {
            return;
        }

        if (this.CurrentWorksheetLocal != null)
        {
            if (this.CurrentWorksheetLocal.SystemFlushSettings == null)
            {
                // Default flush settings are created first, because the dialog is always handed a
                // clone of the current settings.
                this.CurrentWorksheetLocal.SystemFlushSettings = new WelmeTia.Devices.EvteRia.OldQC_SystemFlushSettings();
            }
            WelmeTia.Devices.EvteRia.OldQC_SystemFlushSettings newFlushSettings;
            // As with the peak dialog, the view is resolved from the application's services each
            // time.
            var service = App.GetService<EvteRia.Views.UpdateFlushParametersForWorksheetView>();
            // The dialog edits a copy, so cancelling leaves the worksheet's settings untouched.
            if (service.ShowAndUpdateFlushParameters(CurrentTheme, (WelmeTia.Devices.EvteRia.OldQC_SystemFlushSettings)this.CurrentWorksheetLocal.SystemFlushSettings.Clone(), out newFlushSettings))
            {
                if (newFlushSettings != null)
                {
                    // A clone is stored here for the same reason as with the peak parameters.
                    this.CurrentWorksheetLocal.SystemFlushSettings = (WelmeTia.Devices.EvteRia.OldQC_SystemFlushSettings)newFlushSettings.Clone();
                }
            }
        }
    }

    /// <summary>
    /// Hands the whole import to ImportCalibrationProcess.
    /// </summary>
    private void buttonAdvImportCalibration_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        this.ImportCalibrationProcess();
    }

    private void checkBoxPreparedBlankCorrect_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        // The licence is checked only when the box is being ticked. A failed check unticks it
        // again.
        if (this.checkBoxPreparedBlankCorrect.IsChecked.GetValueOrDefault())
        {
            // The feature text is built from the check box's own caption, so the licence check
            // names that exact option.
            string featureText = string.Format("Using {0}", this.checkBoxPreparedBlankCorrect.Content);
            this.CheckLicenseStatus(false, featureText, false, "", true, out bool result);
            if (result)
            {
                this.checkBoxPreparedBlankCorrect.IsChecked = false;
            }
        }
    }

    /// <summary>
    /// Keeps gridImportCalibration's visibility in step with the check box. The one exception is an
    /// aqueous worksheet on a built-in method, which blocks showing the panel.
    /// </summary>
    private void checkBoxShowHideImportCalibration_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        if (this.checkBoxShowHideImportCalibration.IsChecked.GetValueOrDefault())
        {
            var currWorksheet = this.CurrentWorksheetLocal;
            // Aqueous worksheets on a built-in method cannot show the import calibration panel.
            // The box is reset and the panel stays collapsed.
            if (currWorksheet != null && WelmeTia.Devices.Types.IsAqueousMethod(currWorksheet.MethodType))
            {
                // The built-in test reads CurrentMethod, while the aqueous test above reads the
                // worksheet's method type.
                var method = this.CurrentMethod;
                if (method != null && method.IsBuiltinMethod)
                {
                    this.gridImportCalibration.Visibility = System.Windows.Visibility.Collapsed;
                    this.checkBoxShowHideImportCalibration.IsChecked = false;
                    return;
                }
            }
        }
        // This is reached when the box is unticked or the built-in restriction does not apply.
        if (this.checkBoxShowHideImportCalibration.IsChecked.GetValueOrDefault())
        {
            this.gridImportCalibration.Visibility = System.Windows.Visibility.Visible;
        }
        else
        {
            this.gridImportCalibration.Visibility = System.Windows.Visibility.Collapsed;
        }
    }

    private void checkBoxUseImportCalibration_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        // An unticked or indeterminate box counts as false and switches back to the built-in
        // calibration.
        this.SwitchImportedAndBuiltinCalibration(this.checkBoxUseImportCalibration.IsChecked.GetValueOrDefault());
    }

    /// <summary>
    /// Hands clearing to ClearImportedCalibrationProcess. The import check boxes are not changed in
    /// this handler.
    /// </summary>
    private void buttonAdvClearImportedCalibration_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        this.ClearImportedCalibrationProcess();
    }
}
