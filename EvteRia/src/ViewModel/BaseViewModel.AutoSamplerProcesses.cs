/*
 * Sets up the autosampler on the current instrument and runs single test motions on it, guarding
 * each entry point with InstrumentAccessLockForProcessFunctions. The lock is taken through
 * Monitor.TryEnter, so a call made while the lock is held returns at once and does nothing.
 * ProcessSetupAutoSampler builds or reuses the autosampler object, lets the user pick a mat in the
 * rack-type settings view, and attaches the result to CurrentDevice. On the built-in path it then
 * sends the mat, reads the wash station position and system id, and writes the motion variables.
 * The two helpers whose names end in MustEnterLockFirst take no lock themselves and are only
 * called from inside the locked sections. FailedToSetAutoSamplerMat and IsTasksPanelTasksRunning
 * are the shared flags these methods leave behind for the rest of the view model.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using WelmeTia.Devices;
using WelmeTia.Devices.AS;
using static WelmeTia.Devices.Types;
using WelmeTia.Logging;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;


namespace EvteRia.ViewModel
{
    public partial class BaseViewModel
    {
        /// <summary>
        /// Configures the autosampler in a fixed order: choose the object, set needle heights, take
        /// the mat from the user, attach to the device, then talk to the hardware. The external and
        /// built-in branches part after the mat is chosen, and only the built-in branch sends the
        /// mat, reads the wash station and writes motion variables. FailedToSetAutoSamplerMat
        /// records whether the mat or connection step failed.
        /// </summary>
        private void ProcessSetupAutoSampler()
        {
            // The lock is non-blocking, so if another process function holds it, setup is skipped
            // with no log entry and no retry.
            if (Monitor.TryEnter(InstrumentAccessLockForProcessFunctions))
            {
                AutoSampler autoSampler = null;
                try
                {
                    // An autosampler already attached to the device is reused. A new one is
                    // created only when none exists: IEH01 when the device uses an external
                    // autosampler, AIM3300 otherwise.
                    autoSampler = CurrentDevice.AutoSamplerDevice;
                    if (autoSampler == null)
                    {
                        if (CurrentDevice.IsUsingExternalAutoSampler)
                        {
                            autoSampler = AutoSampler.Create(AutoSampler.AutoSamplerModel.IEH01, null, null);
                        }
                        else
                        {
                            autoSampler = AutoSampler.Create(AutoSampler.AutoSamplerModel.AIM3300, null, null);
                        }
                    }

                    // The identifier is cleared on every setup. It is set again only by the
                    // wash-station helper on the built-in path, and only when both the position
                    // read and the system id read succeed, so on the external path or after a
                    // failed read it stays cleared.
                    autoSampler.ClearUniqueIdentifier();

                    var model = autoSampler.CurrentAutoSamplerModel;
                    // All four static needle-down heights are handed over whatever the model is,
                    // covering built-in regular and irregular racks and external 3X8 and 4X6
                    // racks.
                    autoSampler.SetNeedleDownHeight(
                        CurrentNeedleDownPosition_BuiltInAS_For_3X7_3X8_RegularRacks_Static,
                        CurrentNeedleDownPosition_BuiltInAS_For_3X5_4X6_IrregularRacks_Static,
                        CurrentNeedleDownPosition_ExternalAS_For_3X8_RegularRacks_Static,
                        CurrentNeedleDownPosition_ExternalAS_For_4X6_RegularRacks_Static
                    );

                    // Reset before each attempt so that a failure from an earlier setup does not
                    // outlive a later successful one.
                    FailedToSetAutoSamplerMat = false;

                    if (CurrentDevice.IsUsingExternalAutoSampler)
                    {
                        // The view starts from the autosampler's current mat and returns the
                        // chosen mat through the out parameter. That mat is applied before the
                        // autosampler is attached to the device.
                        App.GetService<Views.AutoSamplerRackTypeSettingsView>().ShowAndChangeRackTypes(
                            CurrentTheme, model, autoSampler.CurrentMat, out Mat externalAutoSamplerMat);

                        autoSampler.SetMat(externalAutoSamplerMat);
                        CurrentDevice.SetAutoSampler(autoSampler);

                        // The external wash station position is a fixed (337, 200, 0) rather than
                        // read from the hardware. The wash-station helper uses the same value for
                        // external autosamplers.
                        autoSampler.SetWashStationPosition(new NeedlePosition(337, 200, 0));
                        // The model status command is sent only when the connection check passed,
                        // so a true flag means either the connection check or the status command
                        // failed.
                        FailedToSetAutoSamplerMat = !CurrentDevice.IsExternalASConnected();
                        if (!FailedToSetAutoSamplerMat)
                        {
                            FailedToSetAutoSamplerMat = !CurrentDevice.SendASModelStatusCommand(out _);
                        }

                        if (!FailedToSetAutoSamplerMat)
                        {
                            CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO(
                                $"Succeeded to connect to external autosampler.",
                                null, null, null);
                        }

                        // The external path ends here. It sends no mat command, does no wash
                        // station or system id read, and writes no motion variables.
                        return;
                    }
                    // Built-in path: the same rack-type view is shown, and its mat is applied to
                    // the autosampler object before the device is told about it.
                    App.GetService<Views.AutoSamplerRackTypeSettingsView>().ShowAndChangeRackTypes(
                        CurrentTheme, model, autoSampler.CurrentMat, out Mat builtInAutoSamplerMat);

                    autoSampler.SetMat(builtInAutoSamplerMat);
                    CurrentDevice.SetAutoSampler(autoSampler);

                    // The helper returns false without sending anything when there is no device,
                    // IsCurrentDeviceConnected is false, or no autosampler is attached. Any of
                    // these counts as a mat failure here, and setup stops. The response text is
                    // not used further.
                    if (!_SetAutoSamplerMatAndRack_MustEnterLockFirst(autoSampler.CurrentMat, out var fullResponse))
                    {
                        CurrentLogger?.GetLogger(typeof(Device26002700))?.ERROR(
                                $"Failed{PartialInfoForSetMat}",
                                null, null, null);
                        FailedToSetAutoSamplerMat = true;
                        return;
                    }

                    // Reached only after the mat was accepted. Hardware reads and motion variables
                    // depend on the instrument being connected.
                    if (CurrentDevice.IsInstrumentConnected())
                    {
                        // The helper raises the needle, moves it to the wash station, then reads
                        // the position and system id. A failed read is only logged as a warning
                        // and does not stop the motion variables below.
                        if (_GetAndSetWashStationPosition_And_UniqueIdentifier_MustEnterLockFirst(
                            out fullResponse, out var washStationPosition))
                        {
                            // Only AS_AIM3000SeriesOrIEHSeries instances take the four corner
                            // positions of the 4X6 rack (A1, A4, A21 and A24), each set from the
                            // current X and Y settings.
                            if (autoSampler is AS_AIM3000SeriesOrIEHSeries)
                            {
                                (autoSampler as AS_AIM3000SeriesOrIEHSeries)!.
                                    SetXY_A1Position_4X6_RackForAIM3300(
                                    CurrentX_Position_A1_For4X6_AIM, CurrentY_Position_A1_For4X6_AIM);
                                (autoSampler as AS_AIM3000SeriesOrIEHSeries)!.
                                    SetXY_A4Position_4X6_RackForAIM3300(
                                    CurrentX_Position_A4_For4X6_AIM, CurrentY_Position_A4_For4X6_AIM);
                                (autoSampler as AS_AIM3000SeriesOrIEHSeries)!.
                                    SetXY_A21Position_4X6_RackForAIM3300(
                                    CurrentX_Position_A21_For4X6_AIM, CurrentY_Position_A21_For4X6_AIM);
                                (autoSampler as AS_AIM3000SeriesOrIEHSeries)!.
                                    SetXY_A24Position_4X6_RackForAIM3300(
                                    CurrentX_Position_A24_For4X6_AIM, CurrentY_Position_A24_For4X6_AIM);
                            }

                            CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO($"Succeeded{PartialInfoForGetAndSetWashStationPosition}",
                                null, null, null);
                        }
                        else
                        {
                            CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN($"Failed{PartialInfoForGetAndSetWashStationPosition}",
                                null, null, null);
                        }
                        // Motion variables are written whether or not the wash station read
                        // succeeded, as long as the instrument is connected.
                        SetAutoSamplerMotionVariables();
                        return;
                    }

                    // Reached when the mat command succeeded but the instrument connection check
                    // fails; no hardware reads are attempted.
                    CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN("The current device is not online.", null, null, null);
                }
                finally
                {
                    // Exit sits in finally inside the TryEnter branch, so every early return above
                    // still releases the lock, and the lock is never released when it was not
                    // taken.
                    Monitor.Exit(InstrumentAccessLockForProcessFunctions);
                }
            }
        }

        /// <summary>
        /// Writes the MotionVariables command list to the autosampler one command at a time and
        /// stops at the first failure. It returns silently unless the device is a Device26002700
        /// with an attached autosampler, is connected, and the main window is a Views.MainWindow,
        /// because failures are reported in a message box owned by that window.
        /// </summary>
        private void SetAutoSamplerMotionVariables()
        {
            if (CurrentDevice is Device26002700 device_26002700)
            {
                if (device_26002700.AutoSamplerDevice is { } autoSampler &&
                    device_26002700.IsInstrumentConnected())
                {
                    if (CurrentMainWindow is Views.MainWindow mainWindow)
                    {
                        var motionVariables = new MotionVariables();
                        var writeCommands = motionVariables.WriteCommands;
                        var fullResponse = string.Empty;
                        string responseBody = null!;
                        int errorNumber = 0;
                        string information = null!;
                        int sendFailureErrorNumber = 0;
                        string sendFailureInformation = null!;

                        // Starts as true so that an empty command list ends in the "Failed" log.
                        // For example, with zero write commands the loop never runs, isError stays
                        // true, and the Failed message for motion variables is logged.
                        bool isError = true;
                        var cmdType = CommandTypeOf26002700.AS_SetMatRackCommands;
                        var logger = CurrentLogger?.GetLogger(typeof(BaseViewModel));
                        // Holds the time of the most recent reply or failure. It is passed to the
                        // final summary log and stays null if no command was processed.
                        DateTimeOffset? beginTime = null;
                        // Commands are sent in the order MotionVariables lists them. The loop
                        // either continues after a clean reply or breaks after one failure report,
                        // so at most one message box is shown per call.
                        foreach (var writeCommand in writeCommands)
                        {
                            if (device_26002700.SendAutoSamplerCommand(
                                writeCommand, cmdType, false, out fullResponse, false))
                            {
                                if (autoSampler.ParseResponse(
                                    fullResponse, out responseBody, out isError,
                                    out errorNumber, out information))
                                {
                                    // A parsed reply with no error moves on to the next command;
                                    // beginTime is refreshed so the summary log carries the time
                                    // of the last reply.
                                    if (isError == false)
                                    {
                                        beginTime = DateTimeOffset.Now;
                                        continue;
                                    }
                                    // The device answered but flagged an error. The report shows
                                    // the command with CR and LF removed for the quoted part,
                                    // followed by the raw command, the reply, and the error number
                                    // and information taken from the reply.
                                    beginTime = DateTimeOffset.Now;
                                    fullResponse =
                                        $"Failed to send autosampler command '{writeCommand.Replace("\r", "").Replace("\n", "")}', " +
                                        $"please disconnect and re-connect the current instrument." +
                                        $"\n\n" +
                                        $"\nError number: {errorNumber}" +
                                        $"\nSend: {writeCommand}" +
                                        $"\nResponse: {fullResponse}" +
                                        $"\nInformation: {information}";

                                    if (logger != null)
                                        logger.ERROR(fullResponse,
                                            beginTime, null, null);
                                    MessageBox.Show(mainWindow, fullResponse, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                                    break;
                                }
                                // The reply could not be parsed. The error number and information
                                // shown are whatever ParseResponse assigned to its out parameters
                                // on failure. The summary after the loop depends on the isError
                                // value that ParseResponse left, not on the break.
                                beginTime = DateTimeOffset.Now;
                                fullResponse =
                                    $"Failed to send autosampler command '{writeCommand.Replace("\r", "").Replace("\n", "")}', " +
                                    $"please disconnect and re-connect the current instrument." +
                                    $"\n\n" +
                                    $"Error number: {errorNumber}\n" +
                                    $"Send: {writeCommand}\n" +
                                    $"Response: {fullResponse}\n" +
                                    $"Information: {information}";
                                if (logger != null)
                                    logger.ERROR(fullResponse,
                                        beginTime, null, null);
                                MessageBox.Show(mainWindow, fullResponse, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            }
                            // The send itself failed. The response is still parsed only to fill
                            // the error number and information for the report; its return value is
                            // ignored. The isError it assigns decides the summary log after the
                            // loop.
                            autoSampler.ParseResponse(
                                    fullResponse, out responseBody, out isError,
                                    out sendFailureErrorNumber, out sendFailureInformation);
                            beginTime = DateTimeOffset.Now;
                            fullResponse =
                                $"Failed to send autosampler command '{writeCommand.Replace("\r", "").Replace("\n", "")}', " +
                                $"please disconnect and re-connect the current instrument." +
                                $"\n\n" +
                                $"Error number: {sendFailureErrorNumber}\n" +
                                $"Send: {writeCommand}\n" +
                                $"Response: {fullResponse}\n" +
                                $"Information: {sendFailureInformation}";
                            if (logger != null)
                                logger.ERROR(fullResponse,
                                    beginTime, null, null);
                            MessageBox.Show(mainWindow, fullResponse, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                        }
                        // The summary uses isError from the last ParseResponse call. After a full
                        // successful run, that is the last command's clean reply.
                        if (isError==false)
                        {
                            fullResponse = $"Succeeded{PartialInfoForSetMotionVariables}";
                            if (logger != null)
                                logger.INFO(fullResponse,
                                beginTime, null, null);
                        }
                        else
                        {
                            fullResponse = $"Failed{PartialInfoForSetMotionVariables}";
                            if (logger != null)
                                logger.ERROR(fullResponse,
                                beginTime, null, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs one autosampler test command under the process lock and returns true only when that
        /// command was sent successfully. It returns false when the lock is busy, the device is
        /// missing or disconnected, no autosampler is attached, the tasks panel cannot run a
        /// command now, or the command type is not handled. additionalInfo carries the device's
        /// text from the last command attempted.
        /// </summary>
        internal bool ProcessAutoSamplerTestCommand(CommandTypeOf26002700 commandType,
            SamplePosition? samplePos, out string additionalInfo)
        {
            additionalInfo = string.Empty;
            bool result = false;
            if (Monitor.TryEnter(InstrumentAccessLockForProcessFunctions))
            {
                try
                {
                    // The pattern match also guards against a null CurrentDevice; without a device
                    // or connection only a warning is logged.
                    if (CurrentDevice is { } device_26002700 && IsCurrentDeviceConnected)
                    {
                        if (device_26002700.AutoSamplerDevice == null)
                        {
                            // The device is re-checked on the next line, so if AutoSamplerDevice
                            // is still null there, no command is sent and the result stays false.
                            ProcessSetupAutoSamplerAsync();
                        }

                        if (IsCurrentDeviceConnected && device_26002700.AutoSamplerDevice != null &&
                            IsAbleToDoTasksPanelNowForCommandRunningCheck)
                        {
                            // The busy flag is raised before the command, and both properties are
                            // announced so bindings re-read them.
                            // IsAbleToDoTasksPanelNowForCommandRunningCheck is announced next to
                            // the flag it is listed with.
                            IsTasksPanelTasksRunning = true; OnPropertyChanged(nameof(IsTasksPanelTasksRunning));
                            OnPropertyChanged(nameof(IsAbleToDoTasksPanelNowForCommandRunningCheck));

                            switch (commandType)
                            {
                                case CommandTypeOf26002700.AS_UpCommand:
                                    {
                                        CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO(
                                            $"Sending Auto Sampler Up Command...",
                                            null, null, null);
                                        if (device_26002700.SendASUpCommand(out additionalInfo))
                                        {
                                            result = true;
                                            CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO(
                                                $"Succeeded to send Auto Sampler Up Command.",
                                                null, null, null);
                                        }
                                        else
                                        {
                                            CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN(
                                                $"Failed to send Auto Sampler Up Command. Additional information: {additionalInfo}.",
                                                null, null, null);
                                        }
                                        break;
                                    }
                                case CommandTypeOf26002700.AS_DownCommand:
                                    {
                                        CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO(
                                            $"Sending Auto Sampler Down Command...",
                                            null, null, null);
                                        if (device_26002700.SendASDownCommand(out additionalInfo))
                                        {
                                            result = true;
                                            CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO(
                                                $"Succeeded to send Auto Sampler Down Command.",
                                                null, null, null);
                                        }
                                        else
                                        {
                                            CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN(
                                                $"Failed to send Auto Sampler Down Command. Additional information: {additionalInfo}.",
                                                null, null, null);
                                        }
                                        break;
                                    }
                                case CommandTypeOf26002700.AS_ResetCommand:
                                    {
                                        // Reset passes the device result straight through. The log
                                        // line says the command was sent whether or not it
                                        // succeeded.
                                        result = device_26002700.SendASResetCommand(out additionalInfo);
                                        CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO(
                                            $"Sent Auto Sampler Reset Command.",
                                            null, null, null);
                                        break;
                                    }
                                // The needle is raised first, and the move to the wash station is
                                // sent only if raising succeeded; only the move's result becomes
                                // the return value.
                                case CommandTypeOf26002700.AS_WashStationCommand:
                                    {
                                        CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO(
                                            $"Sending Auto Sampler Up Command...",
                                            null, null, null);
                                        if (device_26002700.SendASUpCommand(out additionalInfo))
                                        {
                                            CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO(
                                                $"Sending Auto Sampler Move To Wash Station Command...",
                                                null, null, null);
                                            result = device_26002700.SendASMoveToWashStationCommand(out additionalInfo);
                                            if (result)
                                            {
                                                CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO(
                                                    $"Succeeded to send Auto Sampler To Wash Station Command.",
                                                    null, null, null);
                                            }
                                            else
                                            {
                                                CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN(
                                                    $"Failed to send Auto Sampler To Wash Station Command. Additional information: {additionalInfo}.",
                                                    null, null, null);
                                            }
                                        }
                                        else
                                        {
                                            CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN(
                                                $"Failed to send Auto Sampler Up Command. Additional information: {additionalInfo}.",
                                                null, null, null);
                                        }
                                        break;
                                    }
                                // The needle is raised before moving. A null sample position, or a
                                // failed raise, logs a warning and leaves the result false.
                                case CommandTypeOf26002700.AS_MoveCommand:
                                    {
                                        CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO(
                                            $"Sending Auto Sampler Up Command...",
                                            null, null, null);
                                        if (device_26002700.SendASUpCommand(out additionalInfo))
                                        {
                                            CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO(
                                                $"Succeeded to send Auto Sampler Up Command.",
                                                null, null, null);
                                            if (samplePos != null)
                                            {
                                                // Moving to a sample needs a known wash station
                                                // position. If none is stored, the helper is run to
                                                // raise the needle, go to the wash station and read
                                                // it. For an external autosampler the helper stores
                                                // the fixed position even though it returns false.
                                                if (device_26002700.AutoSamplerDevice.WashStationPosition == null)
                                                {
                                                    _GetAndSetWashStationPosition_And_UniqueIdentifier_MustEnterLockFirst(
                                                    out additionalInfo, out var washStationPosition);
                                                }

                                                if (device_26002700.AutoSamplerDevice.WashStationPosition == null)
                                                {
                                                    // Still no wash station position, so the move is
                                                    // abandoned with the result false and no further log
                                                    // entry; additionalInfo holds the helper's text.
                                                    break;
                                                }

                                                CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO(
                                                    $"Sending Auto Sampler Move To {samplePos} Command...",
                                                    null, null, null);
                                                result = device_26002700.SendASMoveSampleCommand(samplePos, out additionalInfo);

                                                if (result)
                                                {
                                                    CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO(
                                                        $"Succeeded to send Auto Sampler Move To Sample {samplePos} Command.",
                                                        null, null, null);
                                                }
                                                else
                                                {
                                                    CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN(
                                                        $"Failed to send Auto Sampler Move To Sample {samplePos} Command. Additional information: {additionalInfo}.",
                                                        null, null, null);
                                                }
                                            }
                                            else
                                            {
                                                CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN(
                                                    $"Failed to send Auto Sampler Move To Sample Command. Additional information: Not a valid sample position.",
                                                    null, null, null);
                                            }
                                        }
                                        else
                                        {
                                            CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN(
                                                $"Failed to send Auto Sampler Up Command. Additional information: {additionalInfo}.",
                                                null, null, null);
                                        }
                                        break;
                                    }
                                // Command types not listed above do nothing and report false.
                                default:
                                    {
                                        result = false;
                                        break;
                                    }
                            }
                        }
                    }
                    else
                    {
                        // Also reached when CurrentDevice is null. The busy flag below is still
                        // cleared and announced.
                        CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN("The current instrument is NOT online.",
                                null, null, null);
                    }
                    // Cleared on every path that completes the try body, including paths where the
                    // flag was never raised, so the tasks panel reads as idle again.
                    IsTasksPanelTasksRunning = false; OnPropertyChanged(nameof(IsTasksPanelTasksRunning));
                    OnPropertyChanged(nameof(IsAbleToDoTasksPanelNowForCommandRunningCheck));
                }
                finally
                {
                    Monitor.Exit(InstrumentAccessLockForProcessFunctions);
                }
            }
            return result;
        }

        /// <summary>
        /// Raises the needle, moves it to the wash station, then records the wash station position
        /// and system identifier on the autosampler. Each step runs only if the one before
        /// succeeded. The caller must already hold InstrumentAccessLockForProcessFunctions. It
        /// returns true only on the built-in path when the move, the position read and the system
        /// id read all succeed; readPos is null except when the position read assigns it.
        /// </summary>
        private bool _GetAndSetWashStationPosition_And_UniqueIdentifier_MustEnterLockFirst(
                out string additionalInfo, out NeedlePosition? readPos)
        {
            bool result = false;
            readPos = null;
            additionalInfo = null!;
            string uniqueIdentifier = null!;
            if (CurrentDevice is { } device_26002700 &&
                device_26002700.AutoSamplerDevice is { } autoSampler)
            {
                if (device_26002700.SendASUpCommand(out additionalInfo))
                {
                    if (device_26002700.SendASMoveToWashStationCommand(out additionalInfo))
                    {
                        CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO(
                            $"Succeeded to send Auto Sampler Move To Wash Station Command.",
                            null, null, null);

                        // External autosamplers get the fixed (337, 200, 0) position and no system
                        // id read. The result stays false here even though the position is set, so
                        // callers that check only the return value treat this as a failure.
                        if (device_26002700.IsUsingExternalAutoSampler)
                        {
                            autoSampler.SetWashStationPosition(new NeedlePosition(337, 200, 0));
                        }
                        else if (device_26002700.SendASReadPositionCommand(
                                   out additionalInfo, out readPos) &&
                            readPos != null &&
                           device_26002700.SendASReadSysIdCommand(
                           out additionalInfo, out uniqueIdentifier) &&
                            uniqueIdentifier != null)
                        {
                            // Both reads succeeded with non-null values. The read needle position
                            // becomes the wash station position, and the system id becomes the
                            // autosampler's unique identifier.
                            result = true;
                            autoSampler.SetWashStationPosition(readPos);
                            CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO(
                                $"Succeeded to send Auto Sampler Read Position Command.",
                                null, null, null);

                            autoSampler.SetUniqueIdentifier(uniqueIdentifier);
                            CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO(
                                $"Succeeded to send Auto Sampler Read System ID Command.",
                                null, null, null);
                        }
                        else
                        {
                            // This branch covers a failed position read and a failed system id
                            // read alike, and also a null value from either. additionalInfo holds
                            // the text from whichever read command ran last.
                            CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN(
                                $"Failed to send Auto Sampler Read Position Command. Additional information: {additionalInfo}.",
                                null, null, null);
                        }
                    }
                    else
                    {
                        CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN(
                            $"Failed to send Auto Sampler Move To Wash Station Command. Additional information: {additionalInfo}.",
                            null, null, null);
                    }
                }
                else
                {
                    CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN(
                        $"Failed to send Auto Sampler Up Command. Additional information: {additionalInfo}.",
                        null, null, null);
                }
            }
            return result;
        }

        /// <summary>
        /// Sends the mat command only when a device exists, IsCurrentDeviceConnected is true and an
        /// autosampler is attached. The &amp;&amp; chain stops at the first false condition, so no
        /// command is sent then and response stays null. The caller must already hold the process
        /// lock.
        /// </summary>
        private bool _SetAutoSamplerMatAndRack_MustEnterLockFirst(
            Mat mat, out string response)
        {
            response = null!;
            return (CurrentDevice is { } device_26002700 &&
                IsCurrentDeviceConnected &&
                device_26002700.AutoSamplerDevice is { } autoSampler &&
                device_26002700.SendASSetMatCommand(mat, out response));
        }
    }
}
