using CommunityToolkit.Mvvm.ComponentModel;
using EvteRia.Model;
using EvteRia.Utilities;
using EvteRia.Views;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using WelmeTia.Logging;
using WelmeTia.Devices;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Devices.AS;
using WelmeTia.Utilities;
using System.Collections.ObjectModel;
using WelmeTia.WPFUI.Syncfusion;
using static WelmeTia.Devices.Types;
using Application = System.Windows.Application;
using static EvteRia.UIConstants;

namespace EvteRia.ViewModel;

/// <summary>
/// BaseViewModel class.
/// The base viewmodel class for all view models.
/// </summary>
public partial class BaseViewModel : ObservableObject
{
    #region Properties and variables
    /// <summary>
    /// The tool bar height.
    /// </summary>
    public const int ToolBarHeight = 28;

    /// <summary>
    /// The difference between icon size and bar height.
    /// </summary>
    public const int IconSizeDifferenceFromBarHeight = 9;

    /// <summary>
    /// The height and width of MenuAdv icons.
    /// </summary>
    public const int MenuAdvIconHeightAndWidth = 19;

    /// <summary>
    /// The timeout of file storage access in milliseconds.
    /// </summary>
    public const int FileStorageAccessTimeout = 3600000;

    /// <summary>
    /// The timeout of database access in milliseconds.
    /// </summary>
    public const int DatabaseAccessTimeout = 3600000;

    /// <summary>
    /// The flag to indicate that tasks panel tasks are running.
    /// </summary>
    private bool _IsTasksPanelTasksRunning;

    /// <summary>
    /// The lock for the tasks panel tasks running flag.
    /// </summary>
    private readonly object _IsTasksPanelTasksRunningLock = new();

    /// <summary>
    /// The current EPA_MethodSettingsViewModel.
    /// </summary>
    private static EPA_MethodSettingsViewModel? _CurrentEPA_MethodSettingsViewModel;

    /// <summary>
    /// The current ETF_ETFX_EditorViewModel.
    /// </summary>
    private static ETF_ETFX_EditorViewModel? _CurrentETF_ETFX_EditorViewModel;

    /// <summary>
    /// The current theme.
    /// </summary>
    private static string? _CurrentTheme;

    /// <summary>
    /// The flag to indicate whether extra information is logged.
    /// </summary>
    private bool _allowLogExtraInformation;

    /// <summary>
    /// Null or current data context.
    /// </summary>
    private IDataContextEvteRia? _CurrentEvteRiaDataContext;

    /// <summary>
    /// Internal counter.
    /// </summary>
    private int _Counter;

    /// <summary>
    /// The system setting manual for test without instrument.
    /// </summary>
    public string EnableStatusForNotImplementedCommand { get; } = "False";

    /// <summary>
    /// The EPA_MethodNameList
    /// </summary>
    private ObservableCollection<string> _EPA_MethodNameList { get; } = new();

    /// <summary>
    /// The EPA_MethodFriendNameList
    /// </summary>
    private ObservableCollection<string> _EPA_MethodFriendNameList { get; } = new();

    /// <summary>
    /// The TargetMove_EPA_MeNameList
    /// </summary>
    private ObservableCollection<string> _TargetMove_EPA_MethodNameList { get; } = new();

    /// <summary>
    /// The TargetMove_EPAMethodFriendlyNameList
    /// </summary>
    private ObservableCollection<string> _TargetMove_EPAMethodFriendlyNameList { get; } = new();

    /// <summary>
    /// The CustomEPA_Method_NameList_ForETFX_Editor
    /// </summary>
    protected ObservableCollection<string> _CustomEPA_Method_NameList_ForETF_ETFX_Editor { get; } = new();

    /// <summary>
    /// The CustomEPA_Method_FriendlyNameList_ForETFX_Editor
    /// </summary>
    protected ObservableCollection<string> _CustomEPA_Method_FriendlyNameList_ForETF_ETFX_Editor { get; } = new();

    /// <summary>
    /// The CurrentSamplePatternList.
    /// </summary>
    private ObservableCollection<SyncfusionComboBoxItem> _CurrentCustomSamplePatternList { get; } = new();

    /// <summary>
    /// The CurrentSamplePatternIdList.
    /// </summary>
    public List<int> CurrentCustomSamplePatternIdList { get; } = new();

    /// <summary>
    /// Current SaveAs SamplePattern Name
    /// </summary>
    public string CurrentSaveAsSamplePatternName { get; set; } = string.Empty;

    /// <summary>
    /// Unique online user id.
    /// </summary>
    public string UniqueOnlineUserId { get; set; } = string.Empty;

    /// <summary>
    /// The StatusBarIconWidth.
    /// </summary>
    public int StatusBarIconWidth { get; set; } = 18;

    /// <summary>
    /// The StatusBarIconHeight.
    /// </summary>
    public int StatusBarIconHeight { get; set; } = 18;

    /// <summary>
    /// The LastTraceInformation.
    /// </summary>
    public string LastTraceInformation { get; set; } = "";

    /// <summary>
    /// The MethodStatus.
    /// </summary>
    public string MethodStatus { get; set; } = "";

    /// <summary>
    /// The CurrentWorksheet.
    /// </summary>
    public string CurrentWorksheet { get; set; } = "";

    /// <summary>
    /// The AutoSamplerStatus.
    /// </summary>
    public string AutoSamplerStatus { get; set; } = "";

    /// <summary>
    /// The StatusOnlineButtonTip.
    /// </summary>
    public string StatusOnlineButtonTip { get; set; } = "Disconnect to device.";

    /// <summary>
    /// The StatusOfflineButtonTip.
    /// </summary>
    public string StatusOfflineButtonTip { get; set; } = "Connect to device.";

    /// <summary>
    /// The StatusRecentErrorMessagesButtonTip.
    /// </summary>
    public string StatusRecentErrorMessagesButtonTip { get; set; } = "Show history of recent information.";
    #endregion

    #region Constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="BaseViewModel"/> class.
    /// </summary>
    /// <param name="logger">the WelmeTiaLogger.</param>
    protected BaseViewModel(IDataContextEvteRia dataContextEvteRia, WelmeTiaLogger logger, Device26002700 device26002700)
    {
        InitBaseViewModel(dataContextEvteRia, logger, device26002700);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BaseViewModel"/> class.
    /// </summary>
    protected BaseViewModel()
    {
        InitBaseViewModel();
    }

    /// <summary>
    /// Null or current app logger.
    /// </summary>
    private WelmeTiaLogger? _CurrentLogger = null;

    /// <summary>
    /// Null or current device.
    /// </summary>
    private Device26002700? _CurrentDevice = null;

    /// <summary>
    /// CurrentLogger.
    /// </summary>
    public WelmeTiaLogger? CurrentLogger
    {
        get
        {
            if (_CurrentLogger != null)
            {
                return _CurrentLogger;
            }
            // When no logger was assigned, the service is resolved again on every read and never
            // stored, so each call goes through App.GetService.
            return App.GetService<WelmeTiaLogger>();
        }
        private set
        {
            _CurrentLogger = value;
        }
    }

    /// <summary>
    /// Init Base ViewModel
    /// </summary>
    /// <param name="dataContextEvteRia">Current data context.</param>
    /// <param name="logger">Logging service.</param>
    /// <param name="device26002700">The device.</param>
    private void InitBaseViewModel(IDataContextEvteRia? dataContextEvteRia = null, WelmeTiaLogger? logger = null, Device26002700? device26002700 = null)
    {
        // get services
        if (dataContextEvteRia == null)
        {
            // The parameterless constructor lands here with all three values null, so every
            // dependency comes from the application's service container.
            dataContextEvteRia = App.GetService<IDataContextEvteRia>();
        }

        if (logger == null)
        {
            logger = App.GetService<WelmeTiaLogger>();
        }

        if (device26002700 == null)
        {
            device26002700 = App.GetService<Device26002700>();
        }

        // assign services
        CurrentEvteRiaDataContext = dataContextEvteRia;
        // Assigning through the private setters means a later read returns this instance's value;
        // if the container also returned null here, the getters fall back to it again on each
        // read.
        CurrentLogger = logger;
        CurrentDevice = device26002700;

        // init running worksheet control page.
        if (CurrentControlPageOfRunningWorksheet == null)
        {
            // The control page is built only when none exists yet, and it receives this instance
            // and the services just assigned, so those assignments must stay above it.
            CurrentControlPageOfRunningWorksheet = new RunningWorksheetControlPage(this, CurrentEvteRiaDataContext, CurrentLogger, CurrentDevice);
        }

        // Commands are initialised last, after the data context, logger, device and control page
        // are set, so command code that reads them does not see unassigned values.
        InitCommands();
    }

    /// <summary>
    /// The flag to indicate that current device is connecting.
    /// </summary>
    private bool _IsCurrentDeviceConnecting = false;

    /// <summary>
    /// The flag to indicate that setting the AutoSampler mat failed.
    /// </summary>
    protected bool FailedToSetAutoSamplerMat = false;

    /// <summary>
    /// Local frequently used vars.
    /// </summary>
    public const string NA_String = "N/A"; // Not Available/Applicable

    /// <summary>
    /// The IsCurrentMainWindow, which MainWindow instance of Application.Current.Windows() is being processed by downstream code.
    /// </summary>
    protected bool IsMainWindowView
    {
        get
        {
            // This scans Application.Current.Windows on each read, so it is only meaningful where
            // WPF allows that collection to be read, which is the UI thread.
            return FindWindowByViewModel(this) is MainWindow;
        }
    }

    /// <summary>
    /// Gets the EvteRiaTitle that shown at main window's title bar.
    /// </summary>
    public string EvteRiaTitle
    {
        get
        {
            // The title is rebuilt on every read from OnlineDetailedStatus, so it only refreshes
            // on screen when EvteRiaTitle itself is raised, as NotifyPropertiesChanged does.
            StringBuilder sb = new();
            sb.Append(SystemTools.GenerateMainFormTitleBase(ApplicationTools.EvteRiaAppNameForDisplay, false));
            sb.Append($" - {OnlineDetailedStatus}");
            return sb.ToString();
        }
    }
    #endregion

    #region Current MainWindowViewModel
    /// <summary>
    /// Set Current MainWindowViewModel
    /// </summary>
    /// <param name="mainWindowViewModel">App's mainWindowViewModel.</param>
    protected void SetCurrentMainWindowViewModel(MainWindowViewModel mainWindowViewModel)
    {
        // The backing property is static, so every view model shares one main window view model
        // and the most recent call replaces it for all of them.
        _CurrentMainWindowViewModel = mainWindowViewModel;
    }

    /// <summary>
    /// Only used to store current instance of MainWindow.
    /// </summary>
    protected static MainWindowViewModel? _CurrentMainWindowViewModel { get; set; }

    /// <summary>
    /// Gets mainWindowViewModel.
    /// </summary>
    public MainWindowViewModel? CurrentMainWindowViewModel
    {
        get
        {
            return _CurrentMainWindowViewModel;
        }
    }
    #endregion

    #region General Layout
    /// <summary>
    /// Standard 14.
    /// </summary>
    public static int GeneralFontSize { get => 14; }

    /// <summary>
    /// Standard 12.
    /// </summary>
    public static int GeneralChartLabelFontSize { get => 12; }

    /// <summary>
    /// Standard 10.
    /// </summary>
    public static int GeneralChartLegendLabelFontSize { get => 10; }

    /// <summary>
    /// Standard 24.
    /// </summary>
    public static int GeneralTextBoxHeight { get => 24; }

    /// <summary>
    /// Standard hyperlink text size.
    /// </summary>
    public static int HyperLinkTextSize { get => 12; }

    /// <summary>
    /// Standard.
    /// </summary>
    public static int SequenceEditorWidth { get => 920; }

    /// <summary>
    /// Standard.
    /// </summary>
    public static int SequenceEditorHeight { get => 600; }

    /// <summary>
    /// Font size of Some label controls on status bar.
    /// </summary>
    public static int StatusBarFontSizeStatic { get => 12; }

    /// <summary>
    /// Font size of Some label controls on status bar.
    /// </summary>
    public int StatusBarFontSize { get => StatusBarFontSizeStatic; }

    /// <summary>
    /// Standard.
    /// </summary>
    public int Height_TextBox { get => GeneralTextBoxHeight; }

    /// <summary>
    /// Pgrid height standard for EPA_MethodSettingsView, Auto fill remaining height standard.
    /// </summary>
    public int Height_PGrid_EPA_MethodSettingsView { get => 616; }

    /// <summary>
    /// Pgrid height standard for EPA_MethodSettingsView, Auto fill remaining height standard.
    /// </summary>
    public int? Height_QCPGrid_EPA_MethodSettingsView { get => default; }

    /// <summary>
    /// Grid height standard for EPA_MethodSettingsView, Standard fixed height.
    /// </summary>
    public int Height_QCGrid_EPA_MethodSettingsView
    {
        get
        {
            // This is a fixed height, unlike the QC property grid, whose null height is left to
            // fill the remaining space.
            return 600;
        }
    }

    /// <summary>
    /// CurrentWindow.
    /// </summary>
    public Window? CurrentWindow
    {
        get
        {
            // Find the window in your application whose DataContext matches this view model
            foreach (Window win in Application.Current.Windows)
            {
                // The match is by reference on DataContext, and the first matching window in the
                // application's list is returned if several share this view model.
                if (win.DataContext == this)
                {
                    return win;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Find the corresponding window object according to the DataContext.
    /// </summary>
    /// <param name="dataContext">The dataContext of some target window object.</param>
    /// <returns></returns>
    public Window? FindWindowByViewModel(object? dataContext)
    {
        // A null argument returns null straight away, so windows whose DataContext is null are
        // never matched.
        if (dataContext != null)
        {
            foreach (Window win in Application.Current.Windows)
            {
                if (win.DataContext == dataContext)
                {
                    return win;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Get CurrentMainWindow UI, this is a Instance get, at Program run.
    /// </summary>
    public static Window? CurrentMainWindowStatic
    {
        get
        {
            // This resolves MainWindow from the service container on each read, so every caller
            // gets whatever instance the container hands out.
            return App.GetService<MainWindow>();
        }
    }

    /// <summary>
    /// CurrentMainWindow UI.
    /// </summary>
    public Window? CurrentMainWindow
    {
        get
        {
            return CurrentMainWindowStatic;
        }
    }

    /// <summary>
    /// Save UI notify function.
    /// </summary>
    /// <param name="propertyName">propertyName.</param>
    public void GlobalOnPropertyChanged(string propertyName)
    {
        // Invoke On CurrentViewModel.
        OnPropertyChanged(propertyName);

        // Invoke On Cross CurrentMainWindowViewModel, CurrentTasksPanelViewModel, CurrentStatusPanelViewModel.
        CurrentMainWindowViewModel?.OnPropertyChanged(propertyName);
        // The same property name is raised on the shared view models as well as this one; those
        // that are null are skipped, and a view model only reacts if it has a binding with that
        // name.
        CurrentTasksPanelViewModel?.OnPropertyChanged(propertyName);
        CurrentStatusPanelViewModel?.OnPropertyChanged(propertyName);
        CurrentEPA_MethodSettingsViewModel?.OnPropertyChanged(propertyName);
    }

    /// <summary>
    /// Notify property changed from vView, or from code behind view.
    /// </summary>
    /// <param name="propertyName">propertyName.</param>
    public void NotifyPropertyChangedFromView(string propertyName)
    {
        // Invoke On CurrentViewModel.
        OnPropertyChanged(propertyName);
    }

    /// <summary>
    /// Notify properties changed.
    /// </summary>
    public void NotifyPropertiesChanged()
    {
        // These names are plain strings, so renaming any of the listed properties without updating
        // this list leaves its bindings stale without a compile error.
        OnPropertyChanged("CurrentDevice");
        OnPropertyChanged("IsCurrentDeviceConnected");
        OnPropertyChanged("IsCurrentDeviceDisconnected");
        OnPropertyChanged("IsChosenToUseExternalAS");
        OnPropertyChanged("IsChosenToUseBuiltInAS");
        OnPropertyChanged("AllowSelectExternalAS");
        OnPropertyChanged("IsCurrentInstrument2700");
        OnPropertyChanged("IsCurrentInstrumentLegacy2600Or2600HMI");
        OnPropertyChanged("IsCurrentInstrumentLegacy2600");
        OnPropertyChanged("IsCurrentInstrument2600HMI");
        OnPropertyChanged("VisibilityForInstrumentLegacy2600");
        OnPropertyChanged("VisibilityForInstrumentLegacy2600or2600HMI");
        OnPropertyChanged("VisibilityForInstrument2600HMI");
        OnPropertyChanged("VisibilityForInstrument2700");
        OnPropertyChanged("Visibility_NotOnline");
        OnPropertyChanged("Visibility_Legacy2600_Online");
        OnPropertyChanged("Visibility_2600H_Online");
        OnPropertyChanged("Visibility_2700_Online");
        OnPropertyChanged("IsAbleToDoTasksPanelNowForCommandRunningCheck");
        OnPropertyChanged("IsAbleToDoTasksPanelNow");
        OnPropertyChanged("IsAbleToOpenAutoSamplerSettings");
        OnPropertyChanged("IsAbleToDoTasksPanelNowLegacy2600");
        OnPropertyChanged("IsAbleToDoTasksPanelNow2700");
        OnPropertyChanged("IsAbleToDoTasksPanelNow2600H");
        OnPropertyChanged("IsAbleToDoTasksPanelNow2700or2600H");
        OnPropertyChanged("IsAbleToCalibrate4X6RackForAIM3300");
        OnPropertyChanged("CurrentLegacy2600Or2600HEEPROMSettings");
        OnPropertyChanged("Current2700EEPROMSettings");
        OnPropertyChanged("CurrentIdleStateLegacy2600or2600H");
        OnPropertyChanged("CurrentIdleState2700");
        OnPropertyChanged("CarrierGasMenuOn5Min");
        OnPropertyChanged("CarrierGasMenuOn15Min");
        OnPropertyChanged("CarrierGasMenuOn45Min");
        OnPropertyChanged("Icon_OnlineStatusIcon");
        OnPropertyChanged("OnlineStatusInformation");
        OnPropertyChanged("OnlineDetailedStatus");
        // EvteRiaTitle is derived from OnlineDetailedStatus, so both must be raised whenever the
        // connection state changes.
        OnPropertyChanged("EvteRiaTitle");
        OnPropertyChanged("UniqueOnlineUserId");
        OnPropertyChanged("InstrumentSerialNumberAndTypeIdentity");
        OnPropertyChanged("HasExpiredOfflineLicenseWithoutConnectedInstrumentButWithinGracePeriod");
        OnPropertyChanged("HasExpiredOfflineLicenseOfConnectedInstrumentButWithinGracePeriod");
        OnPropertyChanged("HasExpiredOnlineLicenseWithoutConnectedInstrumentButWithinGracePeriod");
        OnPropertyChanged("HasExpiredOnlineLicenseOfConnectedInstrumentButWithinGracePeriod");
        OnPropertyChanged("HasExpiredOfflineLicenseWithoutConnectedInstrumentButOutOfGracePeriod");
        OnPropertyChanged("HasExpiredOfflineLicenseOfConnectedInstrumentButOutOfGracePeriod");
        OnPropertyChanged("HasExpiredOnlineLicenseWithoutConnectedInstrumentButOutOfGracePeriod");
        OnPropertyChanged("HasExpiredOnlineLicenseOfConnectedInstrumentButOutOfGracePeriod");
        OnPropertyChanged("ExpirationDateOfValidOfflineLicenseOfConnectedInstrument");
        OnPropertyChanged("ExpirationDateOfValidOnlineLicenseOfConnectedInstrument");
        OnPropertyChanged("HasActiveOfflineLicenseOfConnectedInstrument");
        OnPropertyChanged("HasActiveOnlineLicenseOfConnectedInstrument");
        OnPropertyChanged("ExpirationDateOfValidOfflineLicenseWithoutConnectedInstrument");
        OnPropertyChanged("ExpirationDateOfValidOnlineLicenseWithoutConnectedInstrument");
        OnPropertyChanged("HasActiveOfflineLicenseWithoutConnectedInstrument");
        OnPropertyChanged("HasActiveOnlineLicenseWithoutConnectedInstrument");
        OnPropertyChanged("TheLatestExpirationDateOfOfflineLicenseOfConnectedInstrument");
        OnPropertyChanged("TheLatestExpirationDateOfOnlineLicenseOfConnectedInstrument");
        OnPropertyChanged("TheLatestExpirationDateOfOfflineLicenseWithoutConnectedInstrument");
        OnPropertyChanged("TheLatestExpirationDateOfOnlineLicenseWithoutConnectedInstrument");
        OnPropertyChanged("CurrentGeneralOfflineLicenseStatus");
        OnPropertyChanged("CurrentGeneralOnlineLicenseStatus");
        OnPropertyChanged("EnableForActiveLicenseOrWithinGracePeriod_WithoutConnectedInstrument");
        OnPropertyChanged("EnableForActiveLicenseOrWithinGracePeriod_OfConnectedInstrument");
        // The status panel is told separately at the end because its showing options are not
        // covered by the property names raised above.
        CurrentStatusPanelViewModel?.SafeNotifyShowingOptionsChanged();
    }

    /// <summary>
    /// Notify theme changed.
    /// </summary>
    public void NotifyThemeChanged()
    {
        // Only the status panel is told about a theme change here, so its chart colours can be
        // refreshed.
        CurrentStatusPanelViewModel?.SafeNotifyChartColorChanged();
    }

    /// <summary>
    /// Safe notify all opened worksheet editors
    /// </summary>
    /// <param name="notifyShowHideSampleNameToolTip">The boolean flag to indicate whether notify show/hide SampleName ToolTip.</param>
    /// <param name="notifyCustomPrefixListOfSampleName">The boolean flag to indicate whether notify custom prefix list of sample name.</param>
    /// <param name="notifyLicenseChangeStatus">The boolean flag to indicate whether notify license change status.</param>
    public void SafeNotifyAllOpenedWorksheetEditors(bool notifyShowHideSampleNameToolTip, bool notifyCustomPrefixListOfSampleName, bool notifyLicenseChangeStatus)
    {
        // Dispatcher.Invoke runs the notification synchronously on the UI thread and blocks the
        // caller until it finishes; when Application.Current is null nothing is notified.
        Application.Current?.Dispatcher.Invoke(() =>
         {
             NotifyAllOpenedWorksheetEditors(notifyShowHideSampleNameToolTip, notifyCustomPrefixListOfSampleName, notifyLicenseChangeStatus);
         });
    }

    /// <summary>
    /// Notify all opened worksheet editors
    /// </summary>
    /// <param name="notifyShowHideSampleNameToolTip">The boolean flag to indicate whether notify show/hide SampleName ToolTip.</param>
    /// <param name="notifyCustomPrefixListOfSampleName">The boolean flag to indicate whether notify custom prefix list of sample name.</param>
    /// <param name="notifyLicenseChangeStatus">The boolean flag to indicate whether notify license change status.</param>
    private void NotifyAllOpenedWorksheetEditors(bool notifyShowHideSampleNameToolTip, bool notifyCustomPrefixListOfSampleName, bool notifyLicenseChangeStatus)
    {
        // Editors are only notified when the container returns an actual MainWindow; any other
        // result or null skips all of them.
        if (CurrentMainWindow is MainWindow mainWindow)
        {
            var allOpenedWorksheetEditors = mainWindow.GetAllOpenedWorksheetEditors();
            foreach (var worksheetEditor in allOpenedWorksheetEditors)
            {
                // Each flag is applied independently, so a single call can refresh any combination
                // of the three editor states.
                if (notifyShowHideSampleNameToolTip)
                {
                    // Null entries in the editor list are skipped rather than stopping the loop.
                    worksheetEditor?.SafeNotifyPropertyChangedForToolTip_SampleName();
                }

                if (notifyCustomPrefixListOfSampleName)
                {
                    worksheetEditor?.SafeNotifyPropertyChangedForCustomPrefixListOfSampleName();
                }

                if (notifyLicenseChangeStatus)
                {
                    worksheetEditor?.SafeNotifyPropertyChangesForForLicenseStatusCheck();
                }
            }
        }
    }
    #endregion

    #region Instrument Information

    /// <summary>
    /// Gets instrument information string.
    /// </summary>
    /// <returns>Instrument information string.</returns>
    public string GetInstrumentInformation()
    {
        StringBuilder sb = new();
        // When there is no device or it is not connected, the result is an empty string rather
        // than a placeholder such as NA_String.
        if (CurrentDevice != null && CurrentDevice.IsInstrumentConnected())
        {
            // The extra bracketed text is added only for the legacy 2600; for example, name "A"
            // with extra "B", serial "1" and firmware "2" gives "A (B) - SN: 1 - Firmware: 2".
            string extraInfoForSerialOrUSBPort = IsCurrentInstrumentLegacy2600 ? $" ({CurrentDevice.ExtraInformationToDistinguishSerialPortAndUSBVersionOf2600})" : string.Empty;
            sb.Append($"{CurrentDevice.FriendlyName}{extraInfoForSerialOrUSBPort} " +
                $"- SN: {CurrentDevice.SerialNumber} " +
                $"- Firmware: {CurrentDevice.FirmwareRevision}");
        }

        return sb.ToString();
    }
    #endregion

    #region What is Number Decimal Digits
    /// <summary>
    /// The numberDecimalDigitsForPeakDetect is 7.
    /// </summary>
    public int NumberDecimalDigitsForPeakDetect => AppTools.NumberDecimalDigitsForPeakDetect;

    /// <summary>
    /// The numberDecimalDigitsForTwoDigits is 2.
    /// </summary>
    public int NumberDecimalDigitsForTwoDigits => AppTools.NumberDecimalDigitsForTwoDigits;
    #endregion

    #region Toolbar buttons action implementations.
    /// <summary>
    ///  Gets or sets a value indicating whether ShowToolTip_SampleName.
    /// if true, Sample name column tooltip showing behind the column.
    /// </summary>
    private static bool _ShowToolTip_SampleName
    {
        // The registry holds the hide setting, so it is inverted on both read and write; setting
        // true here stores false.
        get => !AppTools.GetHideToolTip_SampleNameFromRegistry();
        set => AppTools.SaveHideToolTip_SampleNameToRegistry(!value);
    }

    /// <summary>
    ///  Gets or sets a value indicating whether ShowToolTip_SampleName.
    /// if true, Sample name column tooltip showing behind the column.
    /// </summary>
    public bool ShowToolTip_SampleName
    {
        get
        {
            return _ShowToolTip_SampleName;
        }

        set
        {
            // The value is written before the editors are notified, so editors that read the
            // setting during notification see the new value.
            _ShowToolTip_SampleName = value;

            // Notify all opened worksheet editor change status.
            SafeNotifyAllOpenedWorksheetEditors(true, false, false);
        }
    }

    /// <summary>
    /// CurrentSampleNamePrefixList.
    /// </summary>
    private static SampleNamePrefixList _CurrentSampleNamePrefixList
    {
        // There is no cache; each read loads the list from the registry again and each write saves
        // it immediately.
        get => AppTools.GetCurrentSampleNamePrefixListFromRegistry();
        set => AppTools.SaveCurrentSampleNamePrefixListToRegistry(value);
    }

    /// <summary>
    /// CurrentSampleNamePrefixList.
    /// </summary>
    public SampleNamePrefixList CurrentSampleNamePrefixList
    {
        get
        {
            return _CurrentSampleNamePrefixList;
        }

        set
        {
            // The list is saved before the editors are told, so they re-read the updated list.
            _CurrentSampleNamePrefixList = value;

            // Notify all opened worksheet editor change status.
            SafeNotifyAllOpenedWorksheetEditors(false, true, false);
        }
    }
    #endregion

    #region TraceInformation Standard.
    /// <summary>
    /// Standard.
    /// </summary>
    public static int TraceInformationFontSize { get => 12; }

    /// <summary>
    /// Standard.
    /// </summary>
    public static string TraceInformationFontFamily { get => "Segoe UI"; }

    /// <summary>
    /// Standard.
    /// </summary>
    public static string TraceInformationMargin { get => "0, -10, 0, 0"; }

    /// <summary>
    /// Standard.
    /// </summary>
    public static int TraceInformationParagraphMargin { get => 1; }

    /// <summary>
    /// Standard.
    /// </summary>
    public static int TraceInformationMaxLines { get => 2000; }

    /// <summary>
    /// CurrentDevice.
    /// </summary>
    public Device26002700? CurrentDevice
    {
        get
        {
            if (_CurrentDevice != null)
            {
                return _CurrentDevice;
            }
            // As with CurrentLogger, a null backing field means the device is resolved from
            // App.GetService on every read rather than cached.
            return App.GetService<Device26002700>();
        }
        private set
        {
            _CurrentDevice = value;
        }
    }

    /// <summary>
    /// CurrentAutoSampler.
    /// </summary>
    public AutoSampler? CurrentAutoSampler
    {
        get
        {
            // The autosampler chain yields null whenever the device is missing, so callers must
            // handle null at every step.
            return CurrentDevice == null ? null : CurrentDevice.AutoSamplerDevice;
        }
    }

    /// <summary>
    /// CurrentAutoSamplerMat.
    /// </summary>
    public Mat? CurrentAutoSamplerMat
    {
        get
        {
            return CurrentAutoSampler == null ? null : CurrentAutoSampler.CurrentMat;
        }
    }

    /// <summary>
    /// Gets or sets the value indicating whether the current device is connecting.
    /// </summary>
    public bool IsCurrentDeviceConnecting
    {
        get
        {
            return _IsCurrentDeviceConnecting;
        }

        set
        {
            // Both names are raised because IsCurrentDeviceNotConnecting has no field of its own
            // and is derived from this one.
            _IsCurrentDeviceConnecting = value;
            OnPropertyChanged("IsCurrentDeviceConnecting");
            OnPropertyChanged("IsCurrentDeviceNotConnecting");
        }
    }

    /// <summary>
    /// Gets a value indicating whether the current device is not connecting.
    /// </summary>
    public bool IsCurrentDeviceNotConnecting
    {
        get
        {
            return !IsCurrentDeviceConnecting;
        }
    }

    /// <summary>
    /// Gets the value indicating whether the current device is connected.
    /// </summary>
    public bool IsCurrentDeviceConnected
    {
        get
        {
            return CurrentDevice != null && CurrentDevice.IsInstrumentConnected();
        }
    }

    /// <summary>
    /// Gets the value indicating whether the current device is disconnected.
    /// </summary>
    public bool IsCurrentDeviceDisconnected
    {
        get
        {
            return !IsCurrentDeviceConnected;
        }
    }

    /// <summary>
    /// Gets or sets whether to use external AutoSampler.
    /// </summary>
    public bool IsChosenToUseExternalAS
    {
        get
        {
            // The choice lives in the registry, so it is read fresh on each access and is kept
            // across restarts.
            return AppTools.GetUseExternalAutoSamplerFromRegistry();
        }

        set
        {
            // The registry is written first, and then the device is told; with no device, only the
            // stored choice changes.
            AppTools.SaveUseExternalAutoSamplerToRegistry(value);
            CurrentDevice?.SetUsingExternalAutoSampler(value);

            // Notify toolbar change status.
            OnPropertyChanged("AllowSelectExternalAS");

            // Notify AutoSamplerSettings menu change status.
            GlobalOnPropertyChanged("IsAbleToOpenAutoSamplerSettings");
        }
    }

    /// <summary>
    /// Gets or sets whether to use builtin AutoSampler.
    /// </summary>
    public bool IsChosenToUseBuiltInAS
    {
        get
        {
            return !IsChosenToUseExternalAS;
        }

        set
        {
            // Writing through IsChosenToUseExternalAS keeps a single path for the registry write,
            // the device update and the notifications.
            IsChosenToUseExternalAS = !value;
        }
    }

    /// <summary>
    /// Gets whether to allow select external Autosampler.
    /// </summary>
    public bool AllowSelectExternalAS
    {
        get
        {
            // True only while no instrument is connected and the external autosampler is chosen.
            return !IsCurrentDeviceConnected && IsChosenToUseExternalAS;
        }
    }

    /// <summary>
    /// Gets the value indicating whether the current device is disconnected in string.
    /// </summary>
    public string IsCurrentDeviceDisconnectedString
    {
        get
        {
            // This gives the same value as IsCurrentDeviceDisconnected, formatted by bool.ToString
            // as "True" or "False".
            return (CurrentDevice == null || !CurrentDevice.IsInstrumentConnected()).ToString();
        }
    }

    /// <summary>
    /// Gets the current device instrument type no. Used for UI visibility bond under specific instrument 
    /// models in Disconnect status.
    /// </summary>
    public DeviceTypeIdentity CurrentDeviceTypeIdentity
    {
        get
        {
            // With no device, this reports Unknown, so no model-specific visibility applies while
            // the device is absent.
            return CurrentDevice == null ? DeviceTypeIdentity.Unknown : CurrentDevice.CurrentDeviceTypeIdentity;
        }
    }

    /// <summary>
    /// Visibility_2700Instrument.
    /// </summary>
    public string VisibilityForInstrument2700
    {
        get
        {
            // The visibility values are strings taken from UIConstants, and a false result gives
            // the hidden value rather than a collapsed one.
            return IsCurrentInstrument2700 ? VisibilityVisible : VisibilityHidden;
        }
    }

    /// <summary>
    /// VisibilityFor2600Instrument.
    /// </summary>
    public string VisibilityForInstrumentLegacy2600
    {
        get
        {
            return IsCurrentInstrumentLegacy2600 ? VisibilityVisible : VisibilityHidden;
        }
    }

    /// <summary>
    /// VisibilityForInstrumentLegacy2600or2600HMI.
    /// </summary>
    public string VisibilityForInstrumentLegacy2600or2600HMI
    {
        get
        {
            return IsCurrentInstrumentLegacy2600Or2600HMI ? VisibilityVisible : VisibilityHidden;
        }
    }

    /// <summary>
    /// VisibilityForInstrument2600HMI.
    /// </summary>
    public string VisibilityForInstrument2600HMI
    {
        get
        {
            return IsCurrentInstrument2600HMI ? VisibilityVisible : VisibilityHidden;
        }
    }
    #endregion
}
