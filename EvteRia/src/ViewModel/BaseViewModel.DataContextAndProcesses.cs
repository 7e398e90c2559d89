/*
 * Holds the main view model's screen limits, exposes the EvteRia data context and the method lists
 * built from it, and runs maintenance commands on the current instrument. The data context falls
 * back to the service container whenever no context has been assigned, and the method-list members
 * read from whichever context is current. Each command handler takes
 * InstrumentAccessLockForProcessFunctions with Monitor.TryEnter and releases it in a finally
 * block. If another thread holds that lock, the command returns at once and logs nothing. The idle
 * and EEPROM commands follow the same order: read the settings from the device, store them in the
 * view model, show an edit dialog, then write the settings back when the user confirms. Outcomes
 * are reported through CurrentLogger rather than through exceptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using WelmeTia;
using WelmeTia.Devices;
using WelmeTia.Devices.DataFrame;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Repository;
using static WelmeTia.Devices.Types;
using WelmeTia.Utilities;
using WelmeTia.WinFormsUI.CustomizedControls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvteRia.Utilities;
using EvteRia.Views;

namespace EvteRia.ViewModel
{
    public partial class BaseViewModel : ObservableObject
    {
        #region . View Constants .
        // Min width: 1366*768
        public static int MaxWidth { get { return UIConstants.MaxWidth; } }
        // Min height: 1366*768
        public static int MaxHeight { get { return UIConstants.MaxHeight; } }
        public static string UserManualName { get { return "UserManual.pdf"; } }
        public static string UserManualRelativePath { get { return "Help"; } }
        public static string AdobeReaderDownloadURL { get { return "https://get.adobe.com/reader/"; } }
        public static string AdobeReaderName { get { return "Adobe Acrobat Reader"; } }

        /// <summary>
        /// Polling period, in seconds, for lamp and detector readings.
        /// </summary>
        public static double PollingIntervalSecondsForLampAndDetector { get { return 1; } }

        /// <summary>
        /// Status panel settings come in default/min/max groups, and each default lies inside its
        /// bounds. Polling is 1 s within 1–10, the shown range is 1 min within 1–10, Y low is 0
        /// within 0–999, and Y high is 500 within 0.1–1000. The Y-high bounds are doubles while its
        /// default is an int.
        /// </summary>
        public static int DefaultPollingIntervalSecondsForSystemStatusPanel { get { return 1; } }
        public static int MinPollingIntervalSecondsForSystemStatusPanel { get { return 1; } }
        public static int MaxPollingIntervalSecondsForSystemStatusPanel { get { return 10; } }
        public static int DefaultShowingDataRangeMinutesForSystemStatusPanel { get { return 1; } }
        public static int MinShowingDataRangeMinutesForSystemStatusPanel { get { return 1; } }
        public static int MaxShowingDataRangeMinutesForSystemStatusPanel { get { return 10; } }
        public static int DefaultYScaleRange_Low_ForSystemStatusPanel { get { return 0; } }
        public static int MinYScaleRange_Low_ForSystemStatusPanel { get { return 0; } }
        public static int MaxYScaleRange_Low_ForSystemStatusPanel { get { return 999; } }
        public static int DefaultYScaleRange_High_ForSystemStatusPanel { get { return 500; } }
        public static double MintYScaleRange_High_ForSystemStatusPanel { get { return 0.1; } }
        public static double MaxYScaleRange_High_ForSystemStatusPanel { get { return 1000; } }
        public static bool DefaultStatusPanelYScaleAutoScaling { get { return true; } }

        #endregion . View Constants .

        #region . EvteRia Specific .

        #region . Data Context .
        /// <summary>
        /// While the backing field is null, every read asks App.GetService for an
        /// IDataContextEvteRia, so each read can return a different instance. Assigning null
        /// through the private setter brings the fallback back. Callers below still check the
        /// result for null before using it.
        /// </summary>
        public IDataContextEvteRia CurrentEvteRiaDataContext {
            get 
                { 
                    if (_CurrentEvteRiaDataContext == null) {
                        return App.GetService<IDataContextEvteRia>();
                    }
                    else {
                        return _CurrentEvteRiaDataContext;
                    }
                }
            private set
                {
                    _CurrentEvteRiaDataContext = value;
                }
        }
        #endregion . Data Context .

        #region . Method Logic .
        /// <summary>
        /// Read-only view of the unique method names. This list is filled only as a side effect of
        /// reading EPA_MethodFriendlyNameList, so read that property first. After that, index i
        /// here names the same method as index i in the friendly list.
        /// </summary>
        public ReadOnlyCollection<string> EPA_MethodNameList { get { return _EPA_MethodNameList.AsReadOnly(); } }
        public ObservableCollection<string> EPA_MethodFriendlyNameList {
            get {
                // Each get clears and refills the same two backing collections. Bound controls
                // therefore keep one ObservableCollection instance and receive a Clear followed by
                // one Add per method. With no data context, both lists are left empty.
                _EPA_MethodFriendNameList.Clear();

                _EPA_MethodNameList.Clear();

                if (CurrentEvteRiaDataContext != null) {
                    foreach (KeyValuePair<string, EPA_Method> kvp in CurrentEvteRiaDataContext.GetAllMethods()) {
                        EPA_Method methodX = kvp.Value;
                        // Methods with a null value are skipped in both lists at once. This keeps
                        // the display names and the unique names aligned by index.
                        if (methodX != null) {
                            // The combo box text is built by AppTools from the method's
                            // FriendlyAndUniqueName and FriendlyName.
                            _EPA_MethodFriendNameList.Add(AppTools.GetMethodComboBoxListName(methodX.FriendlyAndUniqueName, methodX.FriendlyName));
                            _EPA_MethodNameList.Add(methodX.UniqueName);
                        }
                    }

                    return _EPA_MethodFriendNameList;
                }

                return _EPA_MethodFriendNameList;
            }
        }

        // Method Logic -> 
        public ObservableCollection<EPA_Method> GetAllMethodList()
        {
            // Builds a new collection on every call, so later changes in the data context are not
            // reflected in it. Entries whose value is null are dropped, and the result is empty
            // when there is no data context.
            ObservableCollection<EPA_Method> ret = new ObservableCollection<EPA_Method>();
            if (CurrentEvteRiaDataContext != null)
            {
                foreach (KeyValuePair<string, EPA_Method> kvp in CurrentEvteRiaDataContext.GetAllMethods().Where(x => x.Value != null))
                {
                    ret.Add(kvp.Value);
                }
            }
            return ret;
        }

        // Method Logic -> 
        public async Task<ObservableCollection<EPA_Method>> GetAllMethodListAsync()
        {
            // Same result as GetAllMethodList, but the query runs asynchronously and is given
            // DatabaseAccessTimeout.
            ObservableCollection<EPA_Method> ret = new ObservableCollection<EPA_Method>();
            if (CurrentEvteRiaDataContext != null)
            {
                Task<ReadOnlyDictionary<string, EPA_Method>> waiter = CurrentEvteRiaDataContext.GetAllMethodsAsync(DatabaseAccessTimeout);
                // Any exception from the query or the loop goes to DebugTools.HandleException and
                // is not rethrown. The caller then gets an empty or partly filled collection
                // instead of an error.
                try {
                    await waiter;
                    // The task has already completed at the await, so reading Result here returns
                    // without blocking.
                    foreach (KeyValuePair<string, EPA_Method> kvp in waiter.Result.Where(x => x.Value != null))

                    {
                        ret.Add(kvp.Value);
                    }
                }
                catch (Exception ex) {
                    DebugTools.HandleException(ex);
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns only the non-null methods whose MethodType equals the argument, in a new
        /// collection. It returns an empty collection when there is no data context or no method
        /// matches.
        /// </summary>
        public ObservableCollection<EPA_Method> GetMethodListByMethodType(MethodType methodType)
        {
            ObservableCollection<EPA_Method> ret = new ObservableCollection<EPA_Method>();
            {
                if (CurrentEvteRiaDataContext != null)
                {
                    foreach (KeyValuePair<string, EPA_Method> kvp in CurrentEvteRiaDataContext.GetAllMethods().Where(x => x.Value != null && x.Value.MethodType == methodType))
                    {
                        ret.Add(kvp.Value);
                    }
                }
            }
            return ret;
        }

        #endregion . Method Logic .

        #endregion . EvteRia Specific .

        #region . 7. Maintenance Commands .

        #region . 8. Idle Settings .

        /// <summary>
        /// Does not take InstrumentAccessLockForProcessFunctions itself; ProcessIdleSettingsCommand
        /// calls it while holding that lock. It writes CurrentIdleStateLegacy2600or2600H for both
        /// 2600 variants and CurrentIdleState2700 for the 2700. For any other device type ret stays
        /// false, and the failure warning is logged.
        /// </summary>
        internal bool _SetIdleSettings_MustEnterLockFirst() {
            bool ret = false;
            if (CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600Legacy || CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600HMI) {
                ret = CurrentDevice.Set2600IdleState(CurrentDevice.CurrentDevId, CurrentIdleStateLegacy2600or2600H);
            }
            else if (CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2700Legacy) {
                ret = CurrentDevice.Set2700IdleState(CurrentDevice.CurrentDevId, CurrentIdleState2700);
            }

            if (ret) {
                CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO("Succeeded to change Idle Settings.");
            }
            else {
                CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN("Failed to change Idle Settings.");
            }
            return ret;
        }

        /// <summary>
        /// Flow: check connection and device type, take the lock, read the idle state, store it
        /// through SetCurrentIdleState2600 or SetCurrentIdleState2700, show IdleSettingsView, and
        /// write the settings on confirm. Returns false when the device is offline, the type is
        /// unsupported, the lock is busy or the read fails.
        /// </summary>
        private bool ProcessIdleSettingsCommand() {
            bool ret = false;

            // Only one of these is filled, matching the device type. The null checks after the
            // read decide which setter stores it.
            StatusReturn2600_08_IdleState idleStateLegacyX = null;
            StatusReturn2700_08_IdleState idleStateX = null;

            if (CurrentDevice != null && IsCurrentDeviceConnected
                && (CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600Legacy
                    || CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600HMI
                    || CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2700Legacy)) {
                // Lock access to the current instrument.
                if (Monitor.TryEnter(InstrumentAccessLockForProcessFunctions)) {
                    try {
                        CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO("Reading Idle Settings of the current instrument...");
                        if (CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600Legacy || CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600HMI) {
                            ret = CurrentDevice.Get2600IdleState(CurrentDevice.CurrentDevId, out idleStateLegacyX);
                        }
                        else if (CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2700Legacy) {
                            ret = CurrentDevice.Get2700IdleState(CurrentDevice.CurrentDevId, out idleStateX);
                        }
                        // The returned ret means the last device operation performed succeeded. On
                        // cancel, or when the device goes offline after the read, ret is still
                        // true from the read even though nothing was written.
                        if (ret) {
                            if (idleStateLegacyX != null) {
                                SetCurrentIdleState2600(idleStateLegacyX);
                            }
                            if (idleStateX != null) {
                                SetCurrentIdleState2700(idleStateX);
                            }
                            CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO("Succeeded to read Idle Settings of the current instrument.");

                            CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO("Change Idle Settings...");
                            // Connection is checked again after the read. If the device dropped,
                            // the dialog is not shown and only a warning is logged.
                            if (IsCurrentDeviceConnected) {
                                IdleSettingsView idleDataEditDlg = App.GetService<IdleSettingsView>();
                                // errMsg is not used here. On confirm, the idle state fields held
                                // by the view model are sent to the device.
                                if (idleDataEditDlg.ShowAndSetupIdleSettings(CurrentDevice, CurrentTheme, out string errMsg)) {
                                    ret = _SetIdleSettings_MustEnterLockFirst();
                                }
                                else {
                                    CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO("Cancelled changing Idle Settings.");
                                }
                            }
                            else {
                                CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN("The current instrument is NOT online.");
                            }
                        }
                        else {
                            CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN("Failed to read Idle Settings of the current instrument.");
                        }
                    }
                    finally {
                        // Releasing in finally keeps the lock from staying held if a device call
                        // or the dialog throws.
                        Monitor.Exit(InstrumentAccessLockForProcessFunctions);
                    }
                }
            }
            else {
                // Show alert dialog.
                CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN("The current instrument is NOT online.");
            }
            return ret;
        }

        #endregion . 8. Idle Settings .

        #region . 9-2. EEPROM Settings .

        /// <summary>
        /// Same read, edit and write order as ProcessIdleSettingsCommand, with EEPROMSettingsView
        /// as the dialog. The write sends the local objects obtained by the read, not view-model
        /// properties, and picks the 2600 or 2700 setter by device type.
        /// </summary>
        private bool ProcessEEPROMSettingsCommand() {
            bool ret = false;

            // Only the object matching the device type is filled; the other stays null and is
            // never passed to a setter.
            EEPROMSettings2600 eepromSettings2600X = null;
            EEPROMSettings2700 eepromSettings2700X = null;

            if (CurrentDevice != null && IsCurrentDeviceConnected
                && (CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600Legacy
                    || CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600HMI
                    || CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2700Legacy)) {
                // Lock access to the current instrument.
                if (Monitor.TryEnter(InstrumentAccessLockForProcessFunctions)) {
                    try {
                        CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO("Reading EEPROM Settings of the current instrument...");
                        if (CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600Legacy || CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600HMI) {
                            ret = CurrentDevice.GetEEPROMSettings2600(out eepromSettings2600X);
                        }
                        else if (CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2700Legacy) {
                            ret = CurrentDevice.GetEEPROMSettings2700(out eepromSettings2700X);
                        }
                        if (ret) {
                            if (eepromSettings2600X != null) {
                                SetCurrent2600EEPROMSettings(eepromSettings2600X);
                            }
                            if (eepromSettings2700X != null) {
                                SetCurrent2700EEPROMSettings(eepromSettings2700X);
                            }
                            CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO("Succeeded to read EEPROM Settings of the current instrument.");

                            CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO("Change EEPROM Settings...");
                            if (IsCurrentDeviceConnected) {
                                EEPROMSettingsView eepromDataEditDlg = App.GetService<EEPROMSettingsView>();
                                // errMsg is not used. A false return is treated as a cancel, and
                                // ret keeps the read result.
                                if (eepromDataEditDlg.ShowAndChangeEEPROMSettings(CurrentDevice, CurrentTheme, out string errMsg)) {
                                    if (CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600Legacy || CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600HMI) {
                                        ret = CurrentDevice.SetEEPROMSettings2600(eepromSettings2600X);
                                    }
                                    else if (CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2700Legacy) {
                                        ret = CurrentDevice.SetEEPROMSettings2700(eepromSettings2700X);
                                    }
                                    if (ret) {
                                        CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO("Succeeded to change EEPROM Settings.");
                                    }
                                    else {
                                        CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO("Failed to change EEPROM Settings.");
                                    }
                                }
                                else {
                                    CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO("Cancelled changing EEPROM Settings.");
                                }
                            }
                            else {
                                CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN("The current instrument is NOT online.");
                            }
                        }
                        else {
                            CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN("Failed to read EEPROM Settings of the current instrument.");
                        }
                    }
                    finally {
                        Monitor.Exit(InstrumentAccessLockForProcessFunctions);
                    }
                }
            }
            else {
                // Show alert dialog.
                CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN("The current instrument is NOT online.");
            }
            return ret;
        }

        #endregion . 9-2. EEPROM Settings .

        #region . 10. Hardware Testing .

        /// <summary>
        /// The CommunityToolkit generator turns this into a HardwareTestingCommand property for
        /// binding.
        /// </summary>
        [RelayCommand]
        private void HardwareTesting()
        {
            ProcessHardwareTestingCommand();
        }
        /// <summary>
        /// If the lock is busy, the hardware test window is not opened and nothing is logged.
        /// </summary>
        private void ProcessHardwareTestingCommand()
        {
            // Lock Access to the instrument before moving this window.
            if (Monitor.TryEnter(InstrumentAccessLockForProcessFunctions)) {
                try {
                    // Forces status-panel data and trace output on while the hardware test view is
                    // shown. The previous values are restored after ShowAndTestHardware returns.
                    // If that call throws, the restore is skipped, but the lock is still released.
                    bool IsShowingDataOnStatusPanelViewPrevious = IsShowingDataOnStatusPanelView;
                    IsShowingDataOnStatusPanelView = true;

                    bool IsShowingTraceInformationPrevious = IsShowingTraceInformation;
                    IsShowingTraceInformation = true;

                    App.GetService<HardwareTestingView>().ShowAndTestHardware(CurrentTheme);

                    IsShowingDataOnStatusPanelView = IsShowingDataOnStatusPanelViewPrevious;
                    IsShowingTraceInformation = IsShowingTraceInformationPrevious;
                }
                finally {
                    Monitor.Exit(InstrumentAccessLockForProcessFunctions);
                }
            }
        }

        /// <summary>
        /// These three handlers log each stage of sending a hardware test command, inserting
        /// e.Message into the text.
        /// </summary>
        private void HardwareTestingSequenceEditor_OnFailedSendingTestCommand(object sender, SequenceEditorEventArgs e)
        {
            CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN("Failed to send " + e.Message + " .");
        }

        private void HardwareTestingSequenceEditor_OnSucceededSendingTestCommand(object sender, SequenceEditorEventArgs e)
        {
            CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO("Succeeded to send " + e.Message + " .");
        }

        private void HardwareTestingSequenceEditor_OnSendingTestCommand(object sender, SequenceEditorEventArgs e)
        {
            CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO("Sending " + e.Message + " ...");
        }

        #endregion . 10. Hardware Testing .

        #region . 11. Reset Instrument .

        /// <summary>
        /// Lock first, then the connection check. A busy lock means no reset and no log entry,
        /// while an offline device logs a warning.
        /// </summary>
        private void ProcessResetInstrumentCommand()
        {
            if (Monitor.TryEnter(InstrumentAccessLockForProcessFunctions)) {
                try {
                    if (CurrentDevice != null && IsCurrentDeviceConnected) {
                        if (CurrentDevice.ResetInstrument()) {
                            CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO("Succeeded to reset the current instrument.");
                        }
                        else {
                            CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN("Failed to reset the current instrument.");
                        }
                    }
                    else {    // Show alert dialog.
                        CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN("The current instrument is NOT online.");
                    }
                }
                finally {
                    Monitor.Exit(InstrumentAccessLockForProcessFunctions);
                }
            }
        }

        #endregion . 11. Reset Instrument .


        #endregion . 7 .

        #region . Argon Command .

        /// <summary>
        /// Sends an air flush time to the instrument. argonOnMin is converted to seconds, for
        /// example 5 becomes 300. A value of 0 or less gives counts of 0 or less, which selects the
        /// "turn off" message text; the value is still passed unchanged to SetCarrierGas.
        /// </summary>
        private void ProcessArgonCommandSync(int argonOnMin)
        {
            if (Monitor.TryEnter(InstrumentAccessLockForProcessFunctions)) {
                try {
                    int counts = argonOnMin * 60;
                    // Runs only when the device is connected, present and
                    // IsAbleToDoTasksPanelNowForCommandRunningCheck allows it. The else branches
                    // report offline first and otherwise busy.
                    if (IsCurrentDeviceConnected && IsAbleToDoTasksPanelNowForCommandRunningCheck && CurrentDevice != null) {
                        // The running flag is set before the device call. Change notifications are
                        // raised for both properties so bindings that depend on either re-read
                        // them.
                        IsTasksPanelTasksRunning = true;
                        OnPropertyChanged(nameof(IsTasksPanelTasksRunning));
                        OnPropertyChanged(nameof(IsAbleToDoTasksPanelNowForCommandRunningCheck));

                        // The valve index is used only in the log text, for example "set air flush
                        // time of valve 2 to 5 min."
                        int valveIndex = CurrentDevice.FLushAirValveIndex();
                        string msgCore = (counts > 0) ? $"set air flush time of valve {valveIndex} to {argonOnMin} min."
                                                      : $"turn off air flush of valve {valveIndex}.";
                        string msgStart = @"Starting to " + msgCore;
                        string msgOk = @"Succeeded to " + msgCore;
                        string msgFailed = @"Failed to " + msgCore;

                        if (CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600Legacy
                            || CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600HMI
                            || CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2700Legacy) {
                            CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO(msgStart);
                            if (CurrentDevice.SetCarrierGas(counts)) {
                                CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO(msgOk);
                            }
                            else {
                                CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN(msgFailed);
                            }
                        }
                        else {
                            // Reached when the device is connected but is none of the three
                            // supported types; no command is sent.
                            CurrentLogger?.GetLogger(typeof(Device26002700))?.ERROR("Current instrument is not properly connected, please re-connect to it again.");
                        }
                    }
                    else if (!IsCurrentDeviceConnected) {
                        CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN("Current instrument is not online, please connect to it first.");
                    }
                    else {
                        CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN("Current instrument is busy, please try it later.");
                    }

                    // Cleared on every branch that completes normally, including the offline and
                    // busy branches where it was never set. An exception from the device calls
                    // skips this reset, although the lock is still released.
                    IsTasksPanelTasksRunning = false;
                    OnPropertyChanged(nameof(IsTasksPanelTasksRunning));
                    OnPropertyChanged(nameof(IsAbleToDoTasksPanelNowForCommandRunningCheck));
                }
                finally {
                    Monitor.Exit(InstrumentAccessLockForProcessFunctions);
                }
            }
        }

        #endregion . Argon Command .
    }
}
