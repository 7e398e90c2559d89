/*
 * Exposes device status, panel registrations, user preferences and a few commands as bindable
 * properties on the shared base view model. Many values live in static members, so every
 * BaseViewModel instance and subclass reads the same idle state, EEPROM settings, child view
 * models and flags. Preference properties hold no cached copy: each get reads through AppTools
 * from the registry and each set writes back. Child view models register themselves through the
 * protected Set... methods and are read back through the matching Current... getters. The
 * extra-information auto-turn-off relies on a DispatcherTimer that must be created before it can
 * be started.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LiteDB;
using Microsoft.Toolkit.Uwp.Notifications;
using Syncfusion.Windows.Controls.Input;
using Syncfusion.Windows.Shared;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using EvteRia.Localization;
using EvteRia.Model;
using EvteRia.Properties;
using EvteRia.Utilities;
using WelmeTia.Devices;
using WelmeTia.Devices.AS;
using WelmeTia.Devices.DataFrame;
using static WelmeTia.Devices.Types;
using WelmeTia.Utilities;
using WelmeTia.WinFormsUI;


namespace EvteRia.ViewModel
{
    public partial class BaseViewModel: ObservableObject
    {
        #region DeviceStatus
        /// <summary>
        /// Returns an empty string, never null, unless a device is present and reports itself
        /// connected, so a disconnected instrument shows a blank serial.
        /// </summary>
        public string CurrentSerialNumber
        {
            get
            {
                if (CurrentDevice != null && CurrentDevice.IsInstrumentConnected())
                {
                    return CurrentDevice.SerialNumber;
                }

                return string.Empty;
            }
        }
        /// <summary>
        /// Unlike CurrentSerialNumber, this needs only a non-null CurrentDevice and ignores the
        /// connection state; it returns null when there is no device.
        /// </summary>
        public string CurrentFirmwareRevision
        {
            get
            {
                if (CurrentDevice != null)
                {
                    return CurrentDevice.FirmwareRevision;
                }

                return null;
            }
        }
        /// <summary>
        /// True for either 2600 identity; it combines the two single-identity checks below.
        /// </summary>
        public bool IsCurrentInstrumentLegacy2600Or2600HMI
        {
            get
            {
                return CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600Legacy || CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600HMI;
            }
        }
        public bool IsCurrentInstrumentLegacy2600
        {
            get
            {
                return CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600Legacy;
            }
        }
        public bool IsCurrentInstrument2600HMI
        {
            get
            {
                return CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600HMI;
            }
        }
        /// <summary>
        /// Compares against the Instrument2700Legacy identity, and the 2700-gated properties
        /// further down build on this check.
        /// </summary>
        public bool IsCurrentInstrument2700
        {
            get
            {
                return CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2700Legacy;
            }
        }
        #endregion // DeviceStatus

        #region Status Panel
        /// <summary>
        /// Static, so the idle state is shared by all instances; it changes only through
        /// SetCurrentIdleState2600 and SetCurrentIdleState2700, and neither raises a
        /// property-change notification.
        /// </summary>
        private static StatusReturn2600_08_IdleState _CurrentIdleStateLegacy2600or2600H { get; set; }
        private static StatusReturn2700_08_IdleState _CurrentIdleState2700 {get;set;}

        public StatusReturn2600_08_IdleState CurrentIdleStateLegacy2600or2600H
        {
            get {  return _CurrentIdleStateLegacy2600or2600H; }
        }

        public StatusReturn2700_08_IdleState CurrentIdleState2700
        {
            get { return _CurrentIdleState2700; }
        }

        /// <summary>
        /// Replaces the shared 2600 idle state for every instance at once; any binding to
        /// CurrentIdleStateLegacy2600or2600H must be refreshed by the caller.
        /// </summary>
        public void SetCurrentIdleState2600(StatusReturn2600_08_IdleState statusReturn2600_08)
        {
            _CurrentIdleStateLegacy2600or2600H = statusReturn2600_08;
        }

        public void SetCurrentIdleState2700(StatusReturn2700_08_IdleState statusReturn2700_08)
        {
            _CurrentIdleState2700 = statusReturn2700_08;
        }

        /// <summary>
        /// Same pattern as the idle states: static, shared across instances, and replaced only by
        /// the Set... methods below without notification.
        /// </summary>
        private static EEPROMSettings2600 _CurrentLegacy2600Or2600HEEPROMSettings { get; set; }
        private static EEPROMSettings2700 _Current2700EEPROMSettings { get; set; }

        public EEPROMSettings2600 CurrentLegacy2600Or2600HEEPROMSettings
        {
            get { return _CurrentLegacy2600Or2600HEEPROMSettings; }
        }

        public EEPROMSettings2700 Current2700EEPROMSettings
        {
            get { return _Current2700EEPROMSettings; }
        }

        public void SetCurrent2600EEPROMSettings(EEPROMSettings2600 eEPROMSettings2600)
        {
            _CurrentLegacy2600Or2600HEEPROMSettings = eEPROMSettings2600;
        }

        public void SetCurrent2700EEPROMSettings(EEPROMSettings2700 eEPROMSettings2700)
        {
            _Current2700EEPROMSettings = eEPROMSettings2700;
        }


        /// <summary>
        /// Stores the status panel view model in a static member, so one registration makes it
        /// visible through CurrentStatusPanelViewModel on every instance.
        /// </summary>
        protected void SetCurrentStatusPanelViewModel(UC_StatusPanelViewModel uC_StatusPanelViewModel)
        {
            _CurrentStatusPanelViewModel = uC_StatusPanelViewModel;
        }

        protected static UC_StatusPanelViewModel _CurrentStatusPanelViewModel { get; set; }

        public UC_StatusPanelViewModel CurrentStatusPanelViewModel
        {
            get
            {
                return _CurrentStatusPanelViewModel;
            }
        }


        /// <summary>
        /// Static flag shared by all instances; the public property and the MainWindow-only method
        /// below both write it.
        /// </summary>
        protected static bool _IsShowingDataOnStatusPanelView { get; set; }

        public bool IsShowingDataOnStatusPanelView
        {
            get
            {
                return _IsShowingDataOnStatusPanelView;
            }
            // Order: store, notify, then ask the main window to change the panel's docking with
            // the negated value. If CurrentMainWindow is not a Views.MainWindow, only the flag and
            // the notification change.
            set
            {
                _IsShowingDataOnStatusPanelView = value;
                GlobalOnPropertyChanged(nameof(IsShowingDataOnStatusPanelView));

                // Switch docking status on MainWindow
                var theMainWindow = CurrentMainWindow as Views.MainWindow;
                if (theMainWindow != null)
                {
                    theMainWindow.SwitchSystemStatusPanelDockStatus(!value);
                }
            }
        }

        /// <summary>
        /// No backing field: each access resolves MainWindow from the App service container. The
        /// setter passes the negated value and raises no notification of its own.
        /// </summary>
        public bool IsShowingTraceInformation
        {
            get { return App.GetService<Views.MainWindow>().IsShowingTraceInformationPanel; }
            set { App.GetService<Views.MainWindow>().SwitchTraceInformationDockStatus(!value); }
        }

        /// <summary>
        /// Updates the flag and notifies without calling SwitchSystemStatusPanelDockStatus, so a
        /// change that starts in the main window is not pushed back into the window by the public
        /// setter.
        /// </summary>
        public void SwitchShowingDataOnStatusPanelView_CalledFromMainWindowEventHandlerOnly(bool isShowingData)
        {
            _IsShowingDataOnStatusPanelView = isShowingData;
            GlobalOnPropertyChanged(nameof(IsShowingDataOnStatusPanelView));
        }

        #region Visibility

        /// <summary>
        /// Visibility values here are the string constants from UIConstants, not the Visibility
        /// enum; this one is hidden whenever a device is connected.
        /// </summary>
        public string Visibility_NotOnline
        {
            get
            {
                if (IsCurrentDeviceConnected)
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }

        /// <summary>
        /// Visible only when connected and the current identity is the legacy 2600; the next two
        /// properties apply the same rule to the 2600 HMI and 2700.
        /// </summary>
        public string Visibility_Legacy2600_Online
        {
            get
            {
                if (IsCurrentDeviceConnected && IsCurrentInstrumentLegacy2600)
                {
                    return UIConstants.VisibilityVisible;
                }
                else
                {
                    return UIConstants.VisibilityHidden;
                }
            }
        }

        public string Visibility_2600H_Online
        {
            get
            {
                if (IsCurrentDeviceConnected && IsCurrentInstrument2600HMI)
                {
                    return UIConstants.VisibilityVisible;
                }
                else
                {
                    return UIConstants.VisibilityHidden;
                }
            }
        }

        public string Visibility_2700_Online
        {
            get
            {
                if (IsCurrentDeviceConnected && IsCurrentInstrument2700)
                {
                    return UIConstants.VisibilityVisible;
                }
                else
                {
                    return UIConstants.VisibilityHidden;
                }
            }
        }
        #endregion // Visibility
        #endregion // Status Panel

        #region Tasks Panel
        /// <summary>
        /// Registration point for the tasks panel view model; stored statically so every instance
        /// reads the same panel.
        /// </summary>
        protected void SetCurrentTasksPanelViewModel(UC_TasksPanelViewModel tasksPanelViewModel)
        {
            _CurrentTasksPanelViewModel= tasksPanelViewModel;
        }

        protected static UC_TasksPanelViewModel _CurrentTasksPanelViewModel { get; set; }

        public UC_TasksPanelViewModel CurrentTasksPanelViewModel
        {
            get
            {
                return _CurrentTasksPanelViewModel;
            }
        }

        #region IsAbleToDo
        /// <summary>
        /// Base gate for tasks-panel actions: a device must be connected, no worksheet may be
        /// running and no tasks-panel task may be running. For example, a connected 2700 with a
        /// tasks-panel task in progress gives false here and for every device-specific variant
        /// below.
        /// </summary>
        public bool IsAbleToDoTasksPanelNowForCommandRunningCheck
        {
            get
            {
                return IsCurrentDeviceConnected && !IsAnyWorksheetRunning && !IsTasksPanelTasksRunning;
            }
        }

        /// <summary>
        /// Plain alias of the base gate; IsAbleToOpenAutoSamplerSettings chains to it in turn.
        /// </summary>
        public bool IsAbleToDoTasksPanelNow
        {
            get
            {
                return IsAbleToDoTasksPanelNowForCommandRunningCheck;
            }
        }

        public bool IsAbleToOpenAutoSamplerSettings
        {
            get
            {
                return IsAbleToDoTasksPanelNow;
            }
        }
        /// <summary>
        /// Each device-specific variant adds one identity check to the base gate; a connected, idle
        /// 2600 HMI gives true only for the 2600H and the 2700-or-2600H variants.
        /// </summary>
        public bool IsAbleToDoTasksPanelNowLegacy2600
        {
            get
            {
                return IsAbleToDoTasksPanelNowForCommandRunningCheck && IsCurrentInstrumentLegacy2600;
            }
        }

        public bool IsAbleToDoTasksPanelNow2600H
        {
            get
            {
                return IsAbleToDoTasksPanelNowForCommandRunningCheck && IsCurrentInstrument2600HMI;
            }
        }

        public bool IsAbleToDoTasksPanelNow2700
        {
            get
            {
                return IsAbleToDoTasksPanelNowForCommandRunningCheck && IsCurrentInstrument2700;
            }
        }

        /// <summary>
        /// True for the 2700 or the 2600 HMI but never for the legacy 2600.
        /// </summary>
        public bool IsAbleToDoTasksPanelNow2700or2600H
        {
            get
            {
                return IsAbleToDoTasksPanelNowForCommandRunningCheck && (IsCurrentInstrument2700 || IsCurrentInstrument2600HMI);
            }
        }
        #endregion // IsAbleToDo

        /// <summary>
        /// Reads and writes happen under _IsTasksPanelTasksRunningLock. The notification uses the
        /// instance-level OnPropertyChanged and is raised while the lock is held; a handler on the
        /// same thread can still read the property because C# lock is reentrant.
        /// </summary>
        public bool IsTasksPanelTasksRunning
        {
            get
            {
                lock (_IsTasksPanelTasksRunningLock)
                {
                    return _IsTasksPanelTasksRunning;
                }
            }
            set
            {
                lock (_IsTasksPanelTasksRunningLock)
                {
                    _IsTasksPanelTasksRunning = value;
                    OnPropertyChanged(nameof(IsTasksPanelTasksRunning));
                }
            }
        }

        #region IdleSettings
        /// <summary>
        /// Registers the idle settings view model statically so any instance can reach it.
        /// </summary>
        protected void SetCurrentIdleSettingsViewModel(IdleSettingsViewModel idleSettingsViewModel)
        {
            _CurrentIdleSettingsViewModel = idleSettingsViewModel;
        }

        private static IdleSettingsViewModel _CurrentIdleSettingsViewModel { get; set; }

        public IdleSettingsViewModel CurrentIdleSettingsViewModel
        {
            get
            {
                return _CurrentIdleSettingsViewModel;
            }
        }
        #endregion // IdleSettings

        #region EEPROM
        /// <summary>
        /// Registers the EEPROM settings view model statically so any instance can reach it.
        /// </summary>
        protected void SetCurrentEEPROMSettingsViewModel(EEPROMSettingsViewModel eEPROMSettingsViewModel)
        {
            _CurrentEEPROMSettingsViewModel = eEPROMSettingsViewModel;
        }

        private static EEPROMSettingsViewModel _CurrentEEPROMSettingsViewModel { get; set; }

        public EEPROMSettingsViewModel CurrentEEPROMSettingsViewModel
        {
            get
            {
                return _CurrentEEPROMSettingsViewModel;
            }
        }
        #endregion // EEPROM


        #region EPA_Methods
        /// <summary>
        /// Registers the EPA method settings view model; CurrentEPA_MethodSettingsViewModel reads
        /// it back.
        /// </summary>
        protected void SetCurrentEPA_MethodSettingsViewModel(EPA_MethodSettingsViewModel epaMethodSettingsViewModel)
        {
            _CurrentEPA_MethodSettingsViewModel = epaMethodSettingsViewModel;
        }

        public EPA_MethodSettingsViewModel CurrentEPA_MethodSettingsViewModel
        {
            get
            {
                return _CurrentEPA_MethodSettingsViewModel;
            }
        }
        #endregion // EPA_Methods

        #region  ETF_ETFX_Editor
        /// <summary>
        /// Registers the ETF/ETFX editor view model; CurrentETF_ETFX_EditorViewModel reads it back.
        /// </summary>
        protected void SetCurrentETF_ETFX_EditorViewModel(ETF_ETFX_EditorViewModel eTF_ETFX_EditorViewModel)
        {
            _CurrentETF_ETFX_EditorViewModel = eTF_ETFX_EditorViewModel;
        }

        public ETF_ETFX_EditorViewModel CurrentETF_ETFX_EditorViewModel
        {
            get
            {
                return _CurrentETF_ETFX_EditorViewModel;
            }
        }
        #endregion // ETF_ETFX_Editor

        #region HardwareTesting
        /// <summary>
        /// Registers the hardware testing view model statically so any instance can reach it.
        /// </summary>
        protected void SetCurrentHardwareTestingViewModel(HardwareTestingViewModel hardwareTestingViewModel)
        {
            _CurrentHardwareTestingViewModel = hardwareTestingViewModel;
        }

        private static HardwareTestingViewModel _CurrentHardwareTestingViewModel { get; set; }

        public HardwareTestingViewModel CurrentHardwareTestingViewModel
        {
            get
            {
                return _CurrentHardwareTestingViewModel;
            }
        }
        #endregion // HardwareTesting
        #endregion // Tasks Panel

        #region Create Worksheet
        /// <summary>
        /// The create-worksheet choices persist in the registry through AppTools: every get reads
        /// the stored value, every set writes it, and none of them raise notifications.
        /// </summary>
        public static string CurrentChosenMethodComboxListName
        {
            get
            {
                return AppTools.GetChoosingMethodComboxListNameFromRegistry();
            }
            set
            {
                AppTools.SaveChoosingMethodComboBoxListNameToRegistry(value);
            }
        }

        public static string CurrentChosenMethodFriendlyName
        {
            get
            {
                return AppTools.GetChoosingMethodFriendlyNameFromRegistry();
            }
            set
            {
                AppTools.SaveChoosingMethodFriendlyNameToRegistry(value);
            }
        }

        public static DeviceTypeIdentity CurrentChosenDeviceTypeIdentityForCreatingWorksheet
        {
            get
            {
                return AppTools.GetChoosingDeviceTypeIdentityForCreatingWorksheetFromRegistry();
            }
            set
            {
                AppTools.SaveChoosingDeviceTypeIdentityForCreatingWorksheetToRegistry(value);
            }
        }

        public static string CurrentChosenMethodUniqueNameForCreatingWorksheet
        {
            get
            {
                return AppTools.GetChoosingMethodUniqueNameForCreatingWorksheetFromRegistry();
            }
            set
            {
                AppTools.SaveChoosingMethodUniqueNameForCreatingWorksheetToRegistry(value);
            }
        }
        #endregion // Create Worksheet

        #region Preferences

        // UI language
        public static List<UILanguage> UILanguageList { get; } = new List<UILanguage>()
        {
            new UILanguage(){ LanguageFriendlyName = Resources.SimpliedChinese, CultureName = UIConstants.CultureCode_Chinese, FontSizeInPt= 14},
            new UILanguage(){ LanguageFriendlyName = Resources.English, CultureName = UIConstants.CultureCode_English, FontSizeInPt= 14},
        };

        /// <summary>
        /// Read from AppTools.FirstTimeCulture on each access, with no registry lookup in this
        /// property.
        /// </summary>
        public static string DefaultLanguage
        {
            get
            {
                return AppTools.FirstTimeCulture;
            }
        }


        #region Needle Down Height
        /// <summary>
        /// Needle-down heights are static and registry-backed, with one value per sampler kind
        /// (built-in or external) and rack layout; each get reads the registry and each set writes
        /// it.
        /// </summary>
        public static int CurrentNeedleDownPosition_BuiltInAS_For_3X7_3X8_RegularRacks_Static
        {
            get { return AppTools.GetNeedleDownHeight_BuiltInAS_For_3X7_3X8_RegularRacksFromRegistry(); }
            set { AppTools.SaveNeedleDownHeight_BuiltInAS_For_3X7_3X8_RegularRacksToRegistry(value); }
        }

        public static int CurrentNeedleDownPosition_BuiltInAS_For_3X5_4X6_IrregularRacks_Static
        {
            get { return AppTools.GetNeedleDownHeight_BuiltInAS_For_3X5_4X6_IrregularRacksFromRegistry(); }
            set { AppTools.SaveNeedleDownHeight_BuiltInAS_For_3X5_4X6_IrregularRackToRegistry(value); }
        }

        public static int CurrentNeedleDownPosition_ExternalAS_For_3X8_RegularRacks_Static
        {
            get { return AppTools.GetNeedleDownHeight_ExternalAS_For_3X8_RegularRacksFromRegistry(); }
            set { AppTools.SaveNeedleDownHeight_ExternalAS_For_3X8_RegularRacksToRegistry(value); }
        }
        public static int CurrentNeedleDownPosition_ExternalAS_For_4X6_RegularRacks_Static
        {
            get { return AppTools.GetNeedleDownHeight_ExternalAS_For_4X6_RegularRacksFromRegistry(); }
            set { AppTools.SaveNeedleDownHeight_ExternalAS_For_4X6_RegularRacksToRegistry(value); }
        }

        /// <summary>
        /// Each fragment begins with a space so it can be appended directly to a preceding phrase
        /// to form a full sentence.
        /// </summary>
        private static string PartialInfoForGetAndSetWashStationPosition => " to get and set Auto Sampler Wash Station position.";
        private static string PartialInfoForSetMat => " to set mat for Auto Sampler.";
        private static string PartialInfoForSetMotionVariables => " to set Auto Sampler Motion Variables.";

        #region 4x6 Racks AIM
        /// <summary>
        /// Calibration needs a connected device, the built-in auto sampler chosen and the auto
        /// sampler not ignored.
        /// </summary>
        public bool IsAbleToCalibrate4X6RackForAIM3300
        {
            get { return IsCurrentDeviceConnected && IsChosenToUseBuiltInAS && !IgnoreAutoSampler; }
        }

        /// <summary>
        /// The A1, A4, A21 and A24 coordinates are stored per auto sampler, keyed by
        /// CurrentAutoSampler's UniqueIdentifier; when there is no current auto sampler the key
        /// passed to AppTools is null.
        /// </summary>
        public double CurrentX_Position_A1_For4X6_AIM
        {
            get { return AppTools.GetX_Position_A1For4X6_AIMFromRegistry(CurrentAutoSampler?.UniqueIdentifier); }
            set { AppTools.SaveX_Position_A1For4X6_AIMToRegistry(CurrentAutoSampler?.UniqueIdentifier, value); }
        }

        public double CurrentY_Position_A1_For4X6_AIM
        {
            get { return AppTools.GetY_Position_A1For4X6_AIMFromRegistry(CurrentAutoSampler?.UniqueIdentifier); }
            set { AppTools.SaveY_Position_A1For4X6_AIMToRegistry(CurrentAutoSampler?.UniqueIdentifier, value); }
        }

        public double CurrentX_Position_A4_For4X6_AIM
        {
            get { return AppTools.GetX_Position_A4For4X6_AIMFromRegistry(CurrentAutoSampler?.UniqueIdentifier); }
            set { AppTools.SaveX_Position_A4For4X6_AIMToRegistry(CurrentAutoSampler?.UniqueIdentifier, value); }
        }

        public double CurrentY_Position_A4_For4X6_AIM
        {
            get { return AppTools.GetY_Position_A4For4X6_AIMFromRegistry(CurrentAutoSampler?.UniqueIdentifier); }
            set { AppTools.SaveY_Position_A4For4X6_AIMToRegistry(CurrentAutoSampler?.UniqueIdentifier, value); }
        }

        public double CurrentX_Position_A21_For4X6_AIM
        {
            get { return AppTools.GetX_Position_A21For4X6_AIMFromRegistry(CurrentAutoSampler?.UniqueIdentifier); }
            set { AppTools.SaveX_Position_A21For4X6_AIMToRegistry(CurrentAutoSampler?.UniqueIdentifier, value); }
        }

        public double CurrentY_Position_A21_For4X6_AIM
        {
            get { return AppTools.GetY_Position_A21For4X6_AIMFromRegistry(CurrentAutoSampler?.UniqueIdentifier); }
            set { AppTools.SaveY_Position_A21For4X6_AIMToRegistry(CurrentAutoSampler?.UniqueIdentifier, value); }
        }

        public double CurrentX_Position_A24_For4X6_AIM
        {
            get { return AppTools.GetX_Position_A24For4X6_AIMFromRegistry(CurrentAutoSampler?.UniqueIdentifier); }
            set { AppTools.SaveX_Position_A24For4X6_AIMToRegistry(CurrentAutoSampler?.UniqueIdentifier, value); }
        }

        public double CurrentY_Position_A24_For4X6_AIM
        {
            get { return AppTools.GetY_Position_A24For4X6_AIMFromRegistry(CurrentAutoSampler?.UniqueIdentifier); }
            set { AppTools.SaveY_Position_A24For4X6_AIMToRegistry(CurrentAutoSampler?.UniqueIdentifier, value); }
        }

        #endregion // 4x6 Racks AIM

        #endregion // Needle Down Height

        #region Ignore Auto Sampler
        /// <summary>
        /// Fixed text; the interpolation marker has no placeholders.
        /// </summary>
        public static string IgnoreAutoSamplerInformation
        {
            get
            {
                return $"Auto Sampler has currently been ignored.";
            }
        }

        public bool IgnoreAutoSampler
        {
            get
            {
                return _IgnoreAutoSampler;
            }
            // Order: persist the flag first. When the new value is false, show a modal information
            // dialog, then run AutoSamplerSettingsCommand once it is closed. In every case, pass
            // the value to the running worksheet's control page if there is one, and notify last.
            set
            {
                _IgnoreAutoSampler = value;
                if (value == false)
                {
                    MessageBox.Show(CurrentMainWindow,
                        $"'{lang.Menu_System_IgnoreAutoSampler}' has been switched ON." +
                        $"\n\n" +
                        $"Please check Auto Sampler Setting to confirm that the settings of Racks are correct." +
                        $"\n\n" +
                        $"Wrong settings of Racks will cause communication errors and will suspend running of worksheet.",
                        $"Check Auto Sampler Settings",
                        MessageBoxButton.OK, MessageBoxImage.Information);

                    AutoSamplerSettingsCommand?.Execute(null);
                }
                CurrentControlPageOfRunningWorksheet?.SetIgnoreAutoSamplerForCurrentRun(value);
                GlobalOnPropertyChanged(nameof(IgnoreAutoSampler));
            }
        }

        /// <summary>
        /// Static and registry-backed, so the flag survives restarts and is shared by all
        /// instances.
        /// </summary>
        private static bool _IgnoreAutoSampler
        {
            get { return AppTools.GetIgnoreAutoSamplerFromRegistry(); }
            set { AppTools.SaveIgnoreAutoSamplerToRegistry(value); }
        }
        #endregion // Ignore Auto Sampler

        #region UI Customization
        //UI theme
        public static List<UITheme> UIThemeList { get; } = new List<UITheme>()
        {
            new UITheme(){ ThemeName = WelmeTiaUIConstants.SyncfusionTheme_Office2019Black, IsLightTheme = false },
            new UITheme(){ ThemeName = WelmeTiaUIConstants.SyncfusionTheme_Office2019Colorful, IsLightTheme = false },
            new UITheme(){ ThemeName = WelmeTiaUIConstants.SyncfusionTheme_Office2019White, IsLightTheme = true },
            new UITheme(){ ThemeName = WelmeTiaUIConstants.SyncfusionTheme_Office2019WhiteBlue, IsLightTheme = true },
            new UITheme(){ ThemeName = WelmeTiaUIConstants.SyncfusionTheme_Office2019WhiteBlack, IsLightTheme = true },
        };

        /// <summary>
        /// Unknown names count as light: a name missing from UIThemeList, including null, makes
        /// Find return null, which yields true. SyncfusionTheme_Office2019Black matches an entry
        /// with IsLightTheme false, so it yields false. Matching uses string.Equals, which is
        /// case-sensitive.
        /// </summary>
        public static bool CheckIfThemeIsLight(string themeName)
        {
            UITheme theTheme = UIThemeList.Find(a =>
            {
                return a.ThemeName.Equals(themeName);
            });

            return theTheme == null || theTheme.IsLightTheme;
        }

        public bool IsCurrentThemeLight
        {
            get
            {
                return CheckIfThemeIsLight(CurrentTheme);
            }
        }

        public static bool IsStaticCurrentThemeLight
        {
            get
            {
                return CheckIfThemeIsLight(StaticCurrentTheme);
            }
        }

        public static string FirstTimeTheme
        {
            get
            {
                return AppTools.FirstTimeTheme;
            }
        }

        /// <summary>
        /// Falls back to FirstTimeTheme when the registry value is not one of the names in
        /// UIThemeList, so callers always receive a listed theme or the first-time default.
        /// </summary>
        public static string SavedTheme
        {
            get
            {
                var savedThemeName = AppTools.GetUIThemeNameFromRegistry();
                if (!UIThemeList.Exists(a =>
                {
                    return a.ThemeName.Equals(savedThemeName);
                }))
                {
                    return FirstTimeTheme;
                }
                else
                {
                    return savedThemeName;
                }
            }
        }

        /// <summary>
        /// StaticCurrentTheme and CurrentTheme share the same _CurrentTheme backing; CurrentTheme's
        /// setter raises no notification.
        /// </summary>
        public static string StaticCurrentTheme
        {
            get { return _CurrentTheme; }
        }

        public string CurrentTheme
        {
            get { return _CurrentTheme; }
            set { _CurrentTheme = value; }
        }
        #endregion // UI Customization

        #region Extra Information
        /// <summary>
        /// The default, max, min and step values come straight from AppTools and define the slider
        /// range for the auto-turn-off time.
        /// </summary>
        public int DefaultExtraInformationAutoTurnOffTimeInMinutes
        {
            get
            {
                return AppTools.DefaultExtraInformationAutoTurnOffTimeInMinutes;
            }
        }
        public int MaxExtraInformationAutoTurnOffTimeInMinutes
        {
            get
            {
                return AppTools.MaxExtraInformationAutoTurnOffTimeInMinutes;
            }
        }
        public int MinExtraInformationAutoTurnOffTimeInMinutes
        {
            get
            {
                return AppTools.MinExtraInformationAutoTurnOffTimeInMinutes;
            }
        }
        public int StepExtraInformationAutoTurnOffTimeInMinutes
        {
            get
            {
                return AppTools.StepExtraInformationAutoTurnOffTimeInMinutes;
            }
        }

        /// <summary>
        /// Builds a new collection on each get: min first, then multiples of step from step itself
        /// while below max, then max. With min 1, step 10, max 60 the labels are 1, 10, 20, 30, 40,
        /// 50, 60. If min plus step is not below max, only min and max are added.
        /// </summary>
        public ObservableCollection<Items> ExtraInformationAutoTurnOffTimeCustomLabels
        {
            get
            {
                ObservableCollection<Items> customLabels = new ObservableCollection<Items>();

                Items theMinTime = new Items() { label = MinExtraInformationAutoTurnOffTimeInMinutes.ToString(), value = MinExtraInformationAutoTurnOffTimeInMinutes };
                Items theMaxTime = new Items() { label = MaxExtraInformationAutoTurnOffTimeInMinutes.ToString(), value = MaxExtraInformationAutoTurnOffTimeInMinutes };

                customLabels.Add(theMinTime);

                if (MinExtraInformationAutoTurnOffTimeInMinutes + StepExtraInformationAutoTurnOffTimeInMinutes < MaxExtraInformationAutoTurnOffTimeInMinutes)
                {
                    for (int i = StepExtraInformationAutoTurnOffTimeInMinutes; i < MaxExtraInformationAutoTurnOffTimeInMinutes; i = i + StepExtraInformationAutoTurnOffTimeInMinutes)
                    {
                        customLabels.Add(new Items() { label = i.ToString(), value = i });
                    }
                }

                customLabels.Add(theMaxTime);

                return customLabels;
            }
        }

        public int ExtraInformationAutoTurnOffTimeInMinutes
        {
            get { return _ExtraInformationAutoTurnOffTimeInMinutes; }
            // Order: persist to the registry, then create the timer or update its interval with
            // the new value, then notify.
            set
            {
                _ExtraInformationAutoTurnOffTimeInMinutes = value;

                // Update countdown timer
                InitOrUpdateExtraInformationAutoTurnOffTimer();

                GlobalOnPropertyChanged(nameof(ExtraInformationAutoTurnOffTimeInMinutes));
            }
        }

        /// <summary>
        /// Registry-backed; each read returns the stored value, so the timer interval always uses
        /// the latest saved minutes.
        /// </summary>
        private int _ExtraInformationAutoTurnOffTimeInMinutes
        {
            get { return AppTools.GetExtraInformationAutoTurnOffTimeInMinutesFromRegistry(); }
            set { AppTools.SaveExtraInformationAutoTurnOffTimeInMinutesToRegistry(value); }
        }

        /// <summary>
        /// Instance-level and created lazily by InitOrUpdateExtraInformationAutoTurnOffTimer; it
        /// stays null until that method runs.
        /// </summary>
        private DispatcherTimer _extraInformationAutoTurnOffTimer
        {
            get; set;
        }

        /// <summary>
        /// The first call creates the timer disabled, using the current minutes. On each tick it
        /// stops the timer and clears _allowLogExtraInformation directly, bypassing the setter so
        /// its timer logic does not run again, then notifies. Later calls only change the interval.
        /// </summary>
        private void InitOrUpdateExtraInformationAutoTurnOffTimer()
        {
            if (_extraInformationAutoTurnOffTimer == null)
            {
                _extraInformationAutoTurnOffTimer = new DispatcherTimer() { Interval = TimeSpan.FromMinutes(ExtraInformationAutoTurnOffTimeInMinutes), IsEnabled = false };
                _extraInformationAutoTurnOffTimer.Tick += (s, e) =>
                {
                    // Stop timer
                    StartOrStopExtraInformationAutoTurnOffTimer(false);
                    _allowLogExtraInformation = false;

                    GlobalOnPropertyChanged(nameof(AllowLogExtraInformation));
                };
            }
            else
            {
                _extraInformationAutoTurnOffTimer.Interval = TimeSpan.FromMinutes(ExtraInformationAutoTurnOffTimeInMinutes);
            }
        }

        /// <summary>
        /// Does nothing when the timer has not been created yet, which is why the
        /// AllowLogExtraInformation setter initializes the timer before starting it.
        /// </summary>
        private void StartOrStopExtraInformationAutoTurnOffTimer(bool startTimer)
        {
            if (_extraInformationAutoTurnOffTimer != null)
            {
                _extraInformationAutoTurnOffTimer.IsEnabled = startTimer;
            }
        }

        public bool AllowLogExtraInformation
        {
            get
            {
                return _allowLogExtraInformation;
            }
            // Enabling logging creates the timer or refreshes its interval and then starts it, so
            // the timer fires after the configured minutes; disabling only stops the timer. Both
            // properties are notified so bound controls refresh together.
            set
            {
                _allowLogExtraInformation = value;
                if (value == true)
                {
                    // Need to init timer first so that it knows the value
                    InitOrUpdateExtraInformationAutoTurnOffTimer();
                    StartOrStopExtraInformationAutoTurnOffTimer(true);
                }
                else
                {
                    StartOrStopExtraInformationAutoTurnOffTimer(false);
                }

                GlobalOnPropertyChanged(nameof(AllowLogExtraInformation));
                GlobalOnPropertyChanged(nameof(ExtraInformationAutoTurnOffTimeInMinutes));
            }
        }
        #endregion // Extra Information

        #region Workstation
        /// <summary>
        /// Public static backing, so the name being edited is shared by all instances.
        /// </summary>
        public static string _EditingCustomNameTagOfWorkstation { get; set; }
        public string EditingCustomNameTagOfWorkstation
        {
            get { return _EditingCustomNameTagOfWorkstation; }
            set { _EditingCustomNameTagOfWorkstation = value; }
        }

        /// <summary>
        /// Getter: trim the registry value, replace invalid path and filename characters with '_',
        /// and fall back to the computer name if the result is blank. Setter: trim, use the
        /// computer name if blank, then sanitize and save. Sanitizing comes after the blank check
        /// in the setter, so a value made only of invalid characters is saved as underscores rather
        /// than the computer name.
        /// </summary>
        public static string _DefaultCustomNameTagOfWorkstation
        {
            get 
            {
                string theSavedCustomNameInRegistry = AppTools.GetCustomNameTagForWorkstationFromRegistry().Trim();
                theSavedCustomNameInRegistry = WelmeTia.Utilities.SystemTools.ReplaceInvalidCharsForPathAndFilename(theSavedCustomNameInRegistry, '_');
                if (!string.IsNullOrWhiteSpace(theSavedCustomNameInRegistry))
                {
                    return theSavedCustomNameInRegistry.Trim();
                }
                else
                {
                    return WelmeTia.Utilities.SystemTools.GetComputerName();
                }
            }
            set 
            {
                string theEditedValue = value.Trim();
                if (string.IsNullOrWhiteSpace(theEditedValue))
                {
                    theEditedValue = WelmeTia.Utilities.SystemTools.GetComputerName();
                }

                theEditedValue = WelmeTia.Utilities.SystemTools.ReplaceInvalidCharsForPathAndFilename(theEditedValue, '_');

                AppTools.SaveCustomNameTagForWorkstationToRegistry(theEditedValue); 
            }
        }

        public string DefaultCustomNameTagOfWorkstation
        {
            get { return _DefaultCustomNameTagOfWorkstation; }
            set
            {
                _DefaultCustomNameTagOfWorkstation = value;
            }
        }

        /// <summary>
        /// Builds the tag, an underscore and the registry naming counter padded to 8 digits; tag
        /// LAB with counter 42 gives LAB_00000042. The counter is only read here.
        /// </summary>
        public string GetNewWorksheetNameWithoutExtension()
        {
            int namingCounter = AppTools.GetNamingCounterFromRegistry();
            return $"{DefaultCustomNameTagOfWorkstation}_{namingCounter:D8}";
        }
        #endregion // Workstation

        #region Misc
        /// <summary>
        /// Registry-backed through the static property below; there is no in-memory copy and no
        /// notification.
        /// </summary>
        public bool AllowPrintScanResultsWhenPrintPeakChart
        {
            get { return _AllowPrintScanResultsWhenPrintPeakChart; }
            set { _AllowPrintScanResultsWhenPrintPeakChart = value; }
        }

        private static bool _AllowPrintScanResultsWhenPrintPeakChart
        {
            get { return AppTools.GetAllowPrintScanResultsWhenPrintPeakChartFromRegistry(); }
            set { AppTools.SaveAllowPrintScanResultsWhenPrintPeakChartToRegistry(value); }
        }
        #endregion // Misc
        #endregion // Preferences


        /// <summary>
        /// True only when the device is connected and its water-sensor alarm flag is set.
        /// </summary>
        public bool IsWaterAlarmActive
        {
            get { return CurrentDevice.IsInstrumentConnected() && CurrentDevice.IsWaterSensorAlarmActivated; }
        }

        public Visibility WaterAlarmIndicatorVisibility
        {
            get
            {
                if (IsWaterAlarmActive)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Both water-alarm properties are computed from device state with no change tracking, so
        /// this must be called after device status changes to refresh their bindings.
        /// </summary>
        public void UpdateWaterAlarmStatusProperties()
        {
            GlobalOnPropertyChanged(nameof(IsWaterAlarmActive));
            GlobalOnPropertyChanged(nameof(WaterAlarmIndicatorVisibility));
        }

        /// <summary>
        /// Each call uses a new version-7 GUID as the toast header id, so no two notifications
        /// share a header group; null info is shown as empty text.
        /// </summary>
        public static void SendToNotification(string header, string info)
        {
            var content = new ToastContentBuilder().AddHeader(Guid.CreateVersion7().ToString(), header, "").AddText(info ?? "");
            content.Show();
        }
        #region Method For WorkSheet
        /// <summary>
        /// Read fresh from the registry on each get; to persist changes, assign a list to the
        /// property, which writes it through AppTools.
        /// </summary>
        public List<string> PinnedMethodUniqueNamesForWorksheetListtabItems
        {
            get
            {
                return AppTools.GetPinnedTabsSettingsFromRegistry();
            }
            set
            {
                AppTools.SavePinnedTabsSettingsToRegistry(value);
            }
        }

        #endregion // Method For WorkSheet

        #region Thread Safety
        /// <summary>
        /// A single static object, so locking it serializes instrument access across all
        /// BaseViewModel instances and subclasses.
        /// </summary>
        protected static object InstrumentAccessLockForProcessFunctions { get; } = new object();
        #endregion

        #region Commands
        private void InitCommands()
        {
        }

        /// <summary>
        /// The CommunityToolkit source generator turns this method into an
        /// EvteRiaHelpOpenLogFolderCommand property; the folder opened is the log path for the
        /// current device.
        /// </summary>
        [RelayCommand]
        private void EvteRiaHelpOpenLogFolder()
        {
            WelmeTia.Utilities.SystemTools.OpenFolderInExplorer(AppTools.GetLogPathForInstrument(CurrentDevice));
        }

        /// <summary>
        /// Opens the registration view resolved from the App service container, passing the current
        /// theme name.
        /// </summary>
        [RelayCommand]
        private void RegisterSoftwareAndInstrument()
        {
            App.GetService<Views.RegisterSoftwareAndInstrumentView>().ShowAndRegisterEvteRiaAndInstrument(CurrentTheme);
        }

        /// <summary>
        /// The generator removes the Async suffix, so the generated async command is
        /// SaveWorksheetCommand; the method delegates to _OnSaveWorksheetAsync and returns its
        /// result.
        /// </summary>
        [RelayCommand]
        private async Task<bool> SaveWorksheetAsync()
        {
            return await _OnSaveWorksheetAsync();
        }
        #endregion // Commands
    }
}
