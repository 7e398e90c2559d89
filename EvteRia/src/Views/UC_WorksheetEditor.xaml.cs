using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EvteRia.ViewModel;

namespace EvteRia.Views
{
    /// <summary>
    /// Interaction logic for UC_WorksheetEditor.xaml
    /// </summary>
    public partial class UC_WorksheetEditor : BaseUserControl, IDisposable
    {    
        public const int _Fat_Runner_Width = 22;
        public const string NoCountingInformation = "<No Counting Information>";

        private bool initializedHeaderContextMenus = false;
        private bool disposedValue;
        private bool _AllowShowingExtraProgressBarWhenRunning { get; set; } = true;
        public Thickness DefaultMarginForInCellProgressBar { get; } = new Thickness(left: 5, top: 0, right: _Fat_Runner_Width - 1, bottom: 0);
        Syncfusion.UI.Xaml.Grid.GridRowSizingOptions gridRowResizingOptions = new Syncfusion.UI.Xaml.Grid.GridRowSizingOptions();

        private string originalValueOfWorksheetAudit { get; set; } = string.Empty;

        private List<string> AqueousColumnHeaderList { get; } = EvteRia.Model.WorksheetColumnHeaderHideShowSettings.GetAqueousColumnHeaderList().ToList();
        private List<string> GaseousColumnHeaderList { get; } = EvteRia.Model.WorksheetColumnHeaderHideShowSettings.GetGaseousColumnHeaderList().ToList();


        public UC_WorksheetEditor(WelmeTia.Devices.EvteRia.Repository.IDataContextEvteRia dataContextEvteRia, WelmeTia.Logging.WelmeTiaLogger logger, WelmeTia.Devices.Device26002700 device26002700, BaseViewModel viewModel, WelmeTia.Devices.ReportingUnitSettings reportingUnitSettings)
        {
            // A null settings object is replaced with a new one, so the header and selected-index
            // properties below can read it without null checks.
            CurrentReportingUnitSettings = reportingUnitSettings ?? new WelmeTia.Devices.ReportingUnitSettings();
            this.DataContextEvteRia = dataContextEvteRia ?? App.GetService<WelmeTia.Devices.EvteRia.Repository.IDataContextEvteRia>();
            this.Logger = logger ?? App.GetService<WelmeTia.Logging.WelmeTiaLogger>();

            CurrentDevice = device26002700;
            CurrentViewModel = viewModel;

            // The licence status is read once, before InitializeComponent. With no licence, or a
            // licence past its grace period while no instrument is connected, the reporting units
            // are reset to their defaults before any binding reads them.
            CurrentLicenseStatusInformation = GetGeneralLicenseStatus();
            if (CurrentLicenseStatusInformation.NoLicenseWithoutConnectedInstrument || CurrentLicenseStatusInformation.ExpiredAndOutOfGracePeriodWithoutConnectedInstrument)
            {
                CurrentReportingUnitSettings.SetToDefault();
            }
            
            InitializeComponent();

            sfDataGridWorksheetItems.SelectionController = new GridSelectionControllerExt(sfDataGridWorksheetItems);

            PreviewTextInputCommand = new Syncfusion.Windows.Shared.DelegateCommand<TextCompositionEventArgs>(PreviewTextInputExecute);
            LoadedCommand = new Syncfusion.Windows.Shared.DelegateCommand<RoutedEventArgs>(LoadedExecute);
        }

        public WelmeTia.Logging.WelmeTiaLogger Logger { get; private set; }
        private WelmeTia.Devices.EvteRia.Repository.IDataContextEvteRia DataContextEvteRia { get; set; }

        private WelmeTia.Devices.Device26002700 CurrentDevice { get; set; }
        private BaseViewModel CurrentViewModel { get; set; }
        private EvteRia.Model.LicenseStatusInformation CurrentLicenseStatusInformation { get; set; }
        private EvteRia.Model.LicenseStatusInformation GetGeneralLicenseStatus()
        {
            return CurrentViewModel.GetGeneralOfflineLicenseStatus();
        }

        private int currentFocusedColumnIndex { get; set; } = 0;
        private int currentFocusedRowIndex { get; set; } = 0;

        private void sfDataGridWorksheetItems_CurrentCellActivated(object sender, Syncfusion.UI.Xaml.Grid.CurrentCellActivatedEventArgs e)
        {
            currentFocusedRowIndex = e.CurrentRowColumnIndex.RowIndex;
            var visibleColumnIndex = Syncfusion.UI.Xaml.Grid.GridIndexResolver.ResolveToGridVisibleColumnIndex(sfDataGridWorksheetItems, e.CurrentRowColumnIndex.ColumnIndex);
            // The activated column index is translated to the grid's visible column index so that
            // it can be used with the Columns collection in the copy handler. A negative result,
            // which covers row header or indent cells, falls back to the first column instead of
            // going out of range.
            currentFocusedColumnIndex = visibleColumnIndex < 0 ? 0 : visibleColumnIndex;
        }

        private void sfDataGridWorksheetItems_GridCopyContent(object sender, Syncfusion.UI.Xaml.Grid.GridCopyPasteEventArgs e)
        {
            if (sfDataGridWorksheetItems.SelectedItem is WelmeTia.Devices.EvteRia.Worksheet.SyrelorWorksheetItem twsItem)
            {
                string? copyText;
                // Copies only the single cell under focus: the value of the selected row read
                // through the grid's property accessor for the mapping name of the last activated
                // column, not the whole selected row.
                Object cellObject = sfDataGridWorksheetItems.View.GetPropertyAccessProvider().GetValue(twsItem, sfDataGridWorksheetItems.Columns[currentFocusedColumnIndex].MappingName);
                if (cellObject != null)
                {
                    copyText = cellObject.ToString();
                    if (copyText != null)
                    {
                        // Clipboard access must run on the UI thread, so the call is marshalled
                        // through the application dispatcher. When there is no current application
                        // nothing is copied, yet the grid's copy is still cancelled below.
                        App.Current?.Dispatcher.Invoke(() =>
                        {
                            Clipboard.SetText(copyText, TextDataFormat.Text);
                        });
                    }
                }
                // Cancelling and marking handled stops the grid's own copy from overwriting the
                // clipboard with the row's full text. When the selected item is not a worksheet
                // item, neither flag is set and the grid copies as usual.
                e.Cancel = true;
                e.Handled = true;
            }
        }

        private static object OnCurrentWorksheetCoerced(DependencyObject d, object value)
        {
            // Coercion is used as a hook to copy every non-null worksheet into the local field.
            // The value is returned unchanged, so the dependency property itself is never altered
            // here.
            if ((value as WelmeTia.Devices.EvteRia.Worksheet.SyrelorWorksheet) is WelmeTia.Devices.EvteRia.Worksheet.SyrelorWorksheet tws)
            {
                ((UC_WorksheetEditor)d).CurrentWorksheetLocal = tws;
            }
            return value;
        }

        private static void OnCurrentWorksheetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Mirrors the worksheet coercion: any non-null method is copied to CurrentMethodLocal and
        /// the value passes through as given.
        /// </summary>
        private static object OnCurrentMethodCoerced(DependencyObject d, object value)
        {
            if ((value as WelmeTia.Devices.EvteRia.EPA_Method) is WelmeTia.Devices.EvteRia.EPA_Method method)
            {
                ((UC_WorksheetEditor)d).CurrentMethodLocal = method;
            }
            return value;
        }

        private static void OnCurrentMethodChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        public bool IsAllowingSwitchingReportingUnit
        {
            get
            {
                return EnableForActiveLicenseOrWithinGracePeriod_WithoutConnectedInstrument;
            }
        }

        private async void ComboBoxReportingUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The licence is checked again on every change, not only from the status cached in the
            // constructor. When the check fails, the change is neither applied to the worksheet
            // nor saved.
            var licenseSatus = CurrentViewModel.GetGeneralOfflineLicenseStatus();
            if (licenseSatus.NoLicenseWithoutConnectedInstrument || licenseSatus.ExpiredAndOutOfGracePeriodWithoutConnectedInstrument)
            {
                e.Handled = true;
                return;
            }
            // The order matters here: the worksheet takes the new units first, the editor is
            // refreshed, and only then is the choice persisted.
            this.CurrentWorksheetLocal?.SetReportingUnitSettings(this.CurrentReportingUnitSettings);
            this.RefreshEditor();
            await SaveCurrentReportingUnitSettingsAsync();
        }

        // Needs a main window of type BaseWindow that tells the data source (DataContextEnum), and a
        // data context with ExecuteAsync/ExecuteOfflineAsync over WorksheetHeaders, which the program
        // lacks. Nothing calls this method; SaveCurrentReportingUnitSettingsAsync saves the units.
#if WORKSHEET_HEADERS_STORE
        private async Task SaveChangeBackToReportingUnitAsync()
        {
            // Only a worksheet that has been saved before, with an ID greater than zero, is
            // written back. The save also needs the main window to be a BaseWindow, because that
            // window decides which store is used.
            if (CurrentWorksheet != null && CurrentWorksheet.ID > 0 && (App.Current.MainWindow as BaseWindow is BaseWindow baseWindow))
            {
                switch (baseWindow.CurrentDataSource)
                {
                    case WelmeTia.Devices.EvteRia.Repository.DataContextEnum.EvteRiaDbContext:
                        {
                            await this.DataContextEvteRia.ExecuteAsync((ttt) =>
                            {
                                // The stored header is loaded by ID, updated and written back.
                                // When the ID is not found in the store, nothing happens.
                                if (ttt.WorksheetHeaders.FindOneById(CurrentWorksheet.ID) is var foundWorksheet && foundWorksheet != null)
                                {
                                    foundWorksheet.SetReportingUnitSettings(this.CurrentReportingUnitSettings);
                                    _ = ttt.WorksheetHeaders.Update(foundWorksheet);
                                }
                            });
                        }
                        break;
                    // The same update is sent to the offline store. Any other data source value is
                    // skipped without saving.
                    case WelmeTia.Devices.EvteRia.Repository.DataContextEnum.EvteRiaOfflineDbContext:
                        {
                            await this.DataContextEvteRia.ExecuteOfflineAsync((ttt) =>
                            {
                                if (ttt.WorksheetHeaders.FindOneById(CurrentWorksheet.ID) is var foundWorksheet && foundWorksheet != null)
                                {
                                    foundWorksheet.SetReportingUnitSettings(this.CurrentReportingUnitSettings);
                                    _ = ttt.WorksheetHeaders.Update(foundWorksheet);
                                }
                            });
                        }
                        break;
                    default:
                        break;
                }
            }
        }
#endif

        public int ColumnHeaderText_GrossConcentrationReportingUnitSelectedIndex
        {
            get
            {
                return (int)this.CurrentReportingUnitSettings.GrossConcentrationGaseousReportingUnit;
            }
            set
            {
                // Only indexes 0 to 2 are accepted, one for each of the three unit options listed
                // below. Any other value is ignored, including -1, which can arrive when a combo
                // box has no selection.
                if (value >= 0 && value <= 2)
                {
                    this.CurrentReportingUnitSettings.GrossConcentrationGaseousReportingUnit = (WelmeTia.Devices.Types.GrossConcentrationGaseousReportingUnit)value;
                    this.OnPropertyChanged(nameof(ColumnHeaderText_GrossConcentrationReportingUnitSelectedIndex));
                }
            }
        }
        public string ColumnHeaderText_GrossConcentrationGaseousReportingUnit1
        {
            get
            {
                return WelmeTia.Devices.Types.GetFriendlyName(WelmeTia.Devices.Types.GrossConcentrationGaseousReportingUnit.ngPerM3);
            }
        }
        public string ColumnHeaderText_GrossConcentrationGaseousReportingUnit2
        {
            get
            {
                return WelmeTia.Devices.Types.GetFriendlyName(WelmeTia.Devices.Types.GrossConcentrationGaseousReportingUnit.ugPerM3);
            }
        }
        public string ColumnHeaderText_GrossConcentrationGaseousReportingUnit3
        {
            get
            {
                return WelmeTia.Devices.Types.GetFriendlyName(WelmeTia.Devices.Types.GrossConcentrationGaseousReportingUnit.mgPerM3);
            }
        }

        public int ColumnHeaderText_SolidConcentration_Per_GramReportingUnitSelectedIndex
        {
            get
            {
                return (int)this.CurrentReportingUnitSettings.SolidConcentrationAqueousReportingUnit;
            }
            set
            {
                // Indexes 0 to 3 match the four aqueous solid concentration units listed below.
                // Values outside that range leave the setting unchanged.
                if (value >= 0 && value <= 3)
                {
                    this.CurrentReportingUnitSettings.SolidConcentrationAqueousReportingUnit = (WelmeTia.Devices.Types.SolidConcentrationAqueousReportingUnit)value;
                    this.OnPropertyChanged(nameof(ColumnHeaderText_SolidConcentration_Per_GramReportingUnitSelectedIndex));
                }
            }
        }
        public string ColumnHeaderText_SolidConcentrationAqueousReportingUnit1
        {
            get
            {
                return WelmeTia.Devices.Types.GetFriendlyName(WelmeTia.Devices.Types.SolidConcentrationAqueousReportingUnit.ngPerG);
            }
        }
        public string ColumnHeaderText_SolidConcentrationAqueousReportingUnit2
        {
            get
            {
                return WelmeTia.Devices.Types.GetFriendlyName(WelmeTia.Devices.Types.SolidConcentrationAqueousReportingUnit.ugPerG);
            }
        }
        public string ColumnHeaderText_SolidConcentrationAqueousReportingUnit3
        {
            get
            {
                return WelmeTia.Devices.Types.GetFriendlyName(WelmeTia.Devices.Types.SolidConcentrationAqueousReportingUnit.ugPerKg);
            }
        }
        public string ColumnHeaderText_SolidConcentrationAqueousReportingUnit4
        {
            get
            {
                return WelmeTia.Devices.Types.GetFriendlyName(WelmeTia.Devices.Types.SolidConcentrationAqueousReportingUnit.mgPerKg);
            }
        }

        public int ColumnHeaderText_FinalResultReportingUnitSelectedIndex
        {
            get
            {
                return (int)this.CurrentReportingUnitSettings.FinalResultAqueousReportingUnit;
            }
            set
            {
                // Only 0 and 1 are valid, matching the two final result units listed below.
                if (value >= 0 && value <= 1)
                {
                    this.CurrentReportingUnitSettings.FinalResultAqueousReportingUnit = (WelmeTia.Devices.Types.FinalResultAqueousReportingUnit)value;
                    this.OnPropertyChanged(nameof(ColumnHeaderText_FinalResultReportingUnitSelectedIndex));
                }
            }
        }
        public string ColumnHeaderText_FinalResultAqueousReportingUnit1
        {
            get
            {
                return WelmeTia.Devices.Types.GetFriendlyName(WelmeTia.Devices.Types.FinalResultAqueousReportingUnit.ngPerL);
            }
        }
        public string ColumnHeaderText_FinalResultAqueousReportingUnit2
        {
            get
            {
                return WelmeTia.Devices.Types.GetFriendlyName(WelmeTia.Devices.Types.FinalResultAqueousReportingUnit.ugPerL);
            }
        }

        public int ColumnHeaderText_RawResultGaseousReportingUnitSelectedIndex
        {
            get
            {
                return (int)this.CurrentReportingUnitSettings.RawResultGaseousReportingUnit;
            }
            set
            {
                // Indexes 0 to 2 match the three raw gaseous units listed below.
                if (value >= 0 && value <= 2)
                {
                    this.CurrentReportingUnitSettings.RawResultGaseousReportingUnit = (WelmeTia.Devices.Types.RawResultGaseousReportingUnit)value;
                    this.OnPropertyChanged(nameof(ColumnHeaderText_RawResultGaseousReportingUnitSelectedIndex));
                }
            }
        }
        public string ColumnHeaderText_RawResultGaseousReportingUnit1
        {
            get
            {
                return WelmeTia.Devices.Types.GetFriendlyName(WelmeTia.Devices.Types.RawResultGaseousReportingUnit.pgPerTrap);
            }
        }
        public string ColumnHeaderText_RawResultGaseousReportingUnit2
        {
            get
            {
                return WelmeTia.Devices.Types.GetFriendlyName(WelmeTia.Devices.Types.RawResultGaseousReportingUnit.ngPerTrap);
            }
        }
        public string ColumnHeaderText_RawResultGaseousReportingUnit3
        {
            get
            {
                return WelmeTia.Devices.Types.GetFriendlyName(WelmeTia.Devices.Types.RawResultGaseousReportingUnit.ugPerTrap);
            }
        }

        public static string ColumnHeaderText_SampleName
        {
            get => "Sample Name";
        }

        public static string ColumnHeaderText_Progress
        {
            get => "Progress";
        }

        public static string ColumnHeaderText_Location
        {
            get => "Location";
        }

        public static string ColumnHeaderText_RinsePosition
        {
            get => "Rinse Position";
        }

        public static string ColumnHeaderText_TrapID
        {
            get => "Trap ID";
        }

        public static string ColumnHeaderText_SampleGroup
        {
            get => "Sample Group";
        }

        public static string ColumnHeaderText_SampleType
        {
            get => "Sample Type";
        }

        public static string ColumnHeaderText_BrCl
        {
            get => "BrCl (%)";
        }

        public static string ColumnHeaderText_SampleVolume
        {
            get => "Sample Volume (liter)";
        }

        public static string ColumnHeaderText_Aliquot
        {
            get => $"Aliquot (mL)";
        }

        public static string ColumnHeaderText_AnalysisVolume
        {
            get => "AnalysisVolume (mL)";
        }

        public static string ColumnHeaderText_ExternalDilutionFactor
        {
            get => $"External Dilution Factor";
        }

        public static string ColumnHeaderText_DigestVolume
        {
            get => "Digest Volume (mL)";
        }

        public static string ColumnHeaderText_SampleMass
        {
            get => "Sample Mass (g)";
        }

        /// <summary>
        /// The heading is built from the current setting each time it is read, so it only updates
        /// when a property change notification is raised for it. The line break splits the heading
        /// across two lines, for example "Raw Result" above the unit in brackets.
        /// </summary>
        public string ColumnHeaderText_RawResultGaseous
        {
            get
            {
                return "Raw Result" + "\n" + $"({WelmeTia.Devices.Types.GetFriendlyName(CurrentReportingUnitSettings.RawResultGaseousReportingUnit)})";
            }
        }
        public static string ColumnHeaderText_RawResultAqueous
        {
            get
            {
                return $"Raw Result (ng/L)";
            }
        }
        public static string ColumnHeaderText_GrossResult
        {
            get
            {
                return $"Gross Result (ng/L)";
            }
        }

        public static string ColumnHeaderText_SolidConcentration_Per_Digest
        {
            get
            {
                return $"Solid Concentration (ng/digest)";
            }
        }

        public static string ColumnHeaderText_Recovery
        {
            get => $"Recovery (%)";
        }

        /// <summary>
        /// Like the raw result heading, this text depends on the current unit setting and is
        /// rebuilt on every read.
        /// </summary>
        public string ColumnHeaderText_GrossConcentration => @"Gross Concentration" + "\n" + $"({WelmeTia.Devices.Types.GetFriendlyName(CurrentReportingUnitSettings.GrossConcentrationGaseousReportingUnit)})";

        public string ColumnHeaderText_FinalResult => @"Final Result" + "\n" + $"({WelmeTia.Devices.Types.GetFriendlyName(CurrentReportingUnitSettings.FinalResultAqueousReportingUnit)})";

        public string ColumnHeaderText_SolidConcentration_Per_Gram => @"Solid Concentration" + "\n" + $"({WelmeTia.Devices.Types.GetFriendlyName(CurrentReportingUnitSettings.SolidConcentrationAqueousReportingUnit)})";

        public static string ColumnHeaderText_ETF
        {
            get => "ETF";
        }

        public static string ColumnHeaderText_Flags
        {
            get => "Flags";
        }

        public static string ColumnHeaderText_Audit
        {
            get => "Audit";
        }

        public static string ColumnHeaderText_StartDateTime { get => @"Start Date and Time"; }

        public static string ColumnHeaderText_EndDateTime { get => @"End Date and Time"; }

        public static string ColumnHeaderText_Comment { get => @"Comment"; }

        public double DefaultAutoFillVolume
        {
            get
            {
                if (CurrentWorksheetLocal is not null)
                {
                    return CurrentWorksheetLocal.DefaultAutoFillVolume_Aqueous;
                }
                // When there is no worksheet, the default comes from the method type.
                // CurrentMethodType falls back to the aqueous PCDD/PCDF type when no method is
                // set.
                return WelmeTia.Devices.EvteRia.Calculations.DefaultSampleVolumeInMLFor_Aqueous(this.CurrentMethodType);
            }
        }

        public static string CurrentTheme
        {
            get => BaseViewModel.StaticCurrentTheme;
        }

        private static int PresetSampleNameCount
        {
            get => EvteRia.ViewModel.BaseViewModel.PresetSampleNameCount;
        }

        private static List<string> PresetSampleNamesFor_2700
        {
            get => EvteRia.ViewModel.BaseViewModel.PresetSampleNamesFor_2700;
        }

        private static List<string> PresetSampleNamesFor_2600_Gas
        {
            get => EvteRia.ViewModel.BaseViewModel.PresetSampleNamesFor_2600_Gas;
        }

        private static List<string> PresetSampleNamesFor_2600_Liquid
        {
            get => EvteRia.ViewModel.BaseViewModel.PresetSampleNamesFor_2600_Liquid;
        }

        public static string PresetSampleNameBlank
        {
            get => EvteRia.ViewModel.BaseViewModel.PresetNameBlank;
        }

        public string PresetSampleName0
        {
            get => GetPresetSampleName(0);
        }

        public string PresetSampleName1
        {
            get => GetPresetSampleName(1);
        }

        public string PresetSampleName2
        {
            get => GetPresetSampleName(2);
        }

        public string PresetSampleName3
        {
            get => GetPresetSampleName(3);
        }

        public string PresetSampleName4
        {
            get => GetPresetSampleName(4);
        }

        public string PresetSampleName5
        {
            get => GetPresetSampleName(5);
        }

        public string PresetSampleName6
        {
            get => GetPresetSampleName(6);
        }

        public string PresetSampleName7
        {
            get => GetPresetSampleName(7);
        }

        public string PresetSampleName8
        {
            get => GetPresetSampleName(8);
        }

        private string GetPresetSampleName(int index)
        {
            // An index outside the preset count gives an empty string, and so does a method that
            // is none of 2700, gaseous or aqueous. The 2700 check is made first, so it wins when
            // more than one flag is true.
            if (index >= 0 && index < PresetSampleNameCount)
            {
                if (Is2700Method == true)
                {
                    return PresetSampleNamesFor_2700[index];
                }
                else if (IsGaseousMethod == true)
                {
                    return PresetSampleNamesFor_2600_Gas[index];
                }
                else if (IsAqueousMethod == true)
                {
                    return PresetSampleNamesFor_2600_Liquid[index];
                }
            }
            return string.Empty;
        }

        public static string AddingZeroZeroPointTips
        {
            get => "Switch to enable/disable force (0, 0) point for calculating linear regression.";
        }

        /// <summary>
        /// The divisor is formatted with one decimal place, so the tip reads "/ 1000.0".
        /// </summary>
        public static string SlopeAndYInterceptTips => $"Raw Result = ((PearArea - Blank Average) / {1000d:F1}) / Slope";

        public static string CalibrationFactorTips => $"Raw Result = ((PearArea - Blank Average) / {1000d:F1}) / Cal. Factor";

        public WelmeTia.Devices.EvteRia.Worksheet.SyrelorWorksheet? CurrentWorksheet
        {
            get => GetValue(CurrentWorksheetProperty) as WelmeTia.Devices.EvteRia.Worksheet.SyrelorWorksheet;
            set => SetValue(CurrentWorksheetProperty, value);
        }

        public WelmeTia.Devices.EvteRia.EPA_Method? CurrentMethod
        {
            get => GetValue(CurrentMethodProperty) as WelmeTia.Devices.EvteRia.EPA_Method;
            set => SetValue(CurrentMethodProperty, value);
        }

        public WelmeTia.Devices.Types.MethodType CurrentMethodType
        {
            get
            {
                if (CurrentMethod is not null)
                {
                    return CurrentMethod.MethodType;
                }
                return WelmeTia.Devices.Types.MethodType.EPA_1631;
            }
        }

        public WelmeTia.Devices.EvteRia.AutoComplete? CurrentAutoComplete
        {
            get => GetValue(CurrentAutoCompleteProperty) as WelmeTia.Devices.EvteRia.AutoComplete;
            set => SetValue(CurrentAutoCompleteProperty, value);
        }

        private WelmeTia.Devices.EvteRia.Worksheet.SyrelorWorksheet? _CurrentWorksheetLocal { get; set; }
        public WelmeTia.Devices.EvteRia.Worksheet.SyrelorWorksheet? CurrentWorksheetLocal
        {
            get
            {
                return _CurrentWorksheetLocal;
            }
            set
            {
                // A null assignment is ignored, so once a worksheet has been set, this property
                // never returns to null.
                if (value is not null)
                {
                    _CurrentWorksheetLocal = value;
                    this.OnPropertyChanged(nameof(CurrentWorksheetLocal));
                }
            }
        }

        private WelmeTia.Devices.EvteRia.SampleType_ETF_ETFX_Settings? CurrentSampleType_ETF_ETFX_Settings
        {
            get
            {
                if (CurrentWorksheetLocal is not null)
                {
                    // While an override is active, the temporary copy is returned in place of the
                    // worksheet's own settings.
                    if (this.TemporarySampleType_ETF_ETFX_Settings is not null)
                    {
                        return TemporarySampleType_ETF_ETFX_Settings;
                    }
                    return CurrentWorksheetLocal.ETF_ETFX_Resources.GetSampleType_ETF_ETFX_Settings(CurrentWorksheetLocal.MethodType, CurrentWorksheetLocal.MethodName);
                }
                return null;
            }
        }

        private WelmeTia.Devices.EvteRia.SampleType_ETF_ETFX_Settings? TemporarySampleType_ETF_ETFX_Settings { get; set; }
        public void OverrideCurrentSampleType_ETF_ETFX_Settings(string cleanETF, string sampleETF)
        {
            // The override file names are applied to the settings currently in effect. On the
            // first override these are the worksheet's resource settings, which are changed in
            // place before the clone is taken. Later overrides change the existing temporary copy.
            var original = this.CurrentSampleType_ETF_ETFX_Settings;
            if (original != null)
            {
                original.Override_Clean_ETF_ETFX_Filename(cleanETF);
                original.Override_Non_Clean_ETF_ETFX_Filename(sampleETF);

                // The clone is made only once, so repeated overrides keep updating the same
                // temporary object.
                if (TemporarySampleType_ETF_ETFX_Settings == null)
                {
                    this.TemporarySampleType_ETF_ETFX_Settings = (WelmeTia.Devices.EvteRia.SampleType_ETF_ETFX_Settings)original.Clone();
                }
                // Notifying every property lets bindings that depend on these settings pick up the
                // override.
                this.NotifyPropertyChangesForAll();
            }
        }
        /// <summary>
        /// This only drops the temporary copy. Changes already written into the worksheet's own
        /// settings by an earlier override stay in place, and no change notification is raised.
        /// </summary>
        public void ClearOverrideCurrentSampleType_ETF_ETFX_Settings()
        {
            TemporarySampleType_ETF_ETFX_Settings = null;
        }

        private WelmeTia.Devices.ReportingUnitSettings CurrentReportingUnitSettings { get; set; }

        private WelmeTia.Devices.EvteRia.EPA_Method? _CurrentMethodLocal { get; set; }
        public WelmeTia.Devices.EvteRia.EPA_Method? CurrentMethodLocal
        {
            get
            {
                return _CurrentMethodLocal;
            }
            set
            {
                // Null is ignored here in the same way as for CurrentWorksheetLocal.
                if (value is not null)
                {
                    _CurrentMethodLocal = value;
                    this.OnPropertyChanged(nameof(CurrentMethodLocal));
                }
            }
        }

        public string MethodFriendlyName
        {
            get
            {
                if (CurrentMethodLocal is not null)
                {
                    return CurrentMethodLocal.FriendlyName;
                }
                else
                {
                    return "" + "";
                }
            }
        }

        public bool AllowShowingExtraProgressBarWhenRunning
        {
            get
            {
                return _AllowShowingExtraProgressBarWhenRunning;
            }
            set
            {
                // The value that derives from this one, IsHidingExtraProgressBarWhenRunning, is
                // notified as well so that its bindings refresh together.
                _AllowShowingExtraProgressBarWhenRunning = value;
                OnPropertyChanged(nameof(AllowShowingExtraProgressBarWhenRunning));
                OnPropertyChanged(nameof(IsHidingExtraProgressBarWhenRunning));
            }
        }

        #region DisableProgressColumn Placeholder
        public string ProgressColumnCheckBoxVisibility
        {
            get => DisableProgressColumn ? VisibilityCollapsed : VisibilityVisible;
        }

        /// <summary>
        /// This is always true, so the progress column check box stays collapsed and the extra
        /// progress bar is always hidden.
        /// </summary>
        private static bool DisableProgressColumn
        {
            get => true;
        }
        #endregion

        public bool IsHidingExtraProgressBarWhenRunning
        {
            get
            {
                // The bar is hidden when the worksheet is not running, when showing is turned off,
                // or when the progress column is disabled.
                return this.IsCurrentWorksheetRunning == false || AllowShowingExtraProgressBarWhenRunning == false || DisableProgressColumn == true;
            }
        }

        public bool IsCurrentWorksheetRunning
        {
            get
            {
                return CurrentWorksheetLocal is not null && CurrentWorksheetLocal.IsRunningOrSaving == true;
            }
        }

        public WelmeTia.Devices.EvteRia.Worksheet.SyrelorWorksheetItem? RunningItem
        {
            get
            {
                // This reads from the dependency property worksheet, not the local copy, so it can
                // be null even when CurrentWorksheetLocal is set.
                return CurrentWorksheet?.RunningItem;
            }
        }

        public int SelectedIndex
        {
            get => sfDataGridWorksheetItems.SelectedIndex;
        }

        public WelmeTia.Devices.EvteRia.Worksheet.SyrelorWorksheetItem? SelectedItem
        {
            get => sfDataGridWorksheetItems.SelectedItem as WelmeTia.Devices.EvteRia.Worksheet.SyrelorWorksheetItem;
        }


        public static int DataGridTipsSize
        {
            get => EvteRia.ViewModel.BaseViewModel.GeneralFontSize + 1;
        }

        public static int DataGridTipsCellHeightSize
        {
            get => 23;
        }

        /// <summary>
        /// Text in this control is one point smaller than the shared font size, while the tips are
        /// one point larger.
        /// </summary>
        public override int GeneralFontSize
        {
            get => EvteRia.ViewModel.BaseViewModel.GeneralFontSize - 1;
        }

        #region Related to PeakChart
        public static int MaxSelectedSampleRowsForPeakChart
        {
            get => 10;
        }
        #endregion

    }
}
