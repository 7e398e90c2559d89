/*
 * Runs a timed list of instrument commands against a 26002700 device and converts that list to and
 * from two text layouts. StartSequence checks the device, records the start moment and enables a
 * 100 ms timer. Each timer tick measures the seconds since the start, reports progress once per
 * whole second, and sends every command whose start time has passed exactly once through
 * ParseAndRunCommandItem, which picks the 2600 or 2700 command set from the item's device
 * identity. A failing command, lost connection, cancellation, a Done command or reaching
 * SequenceTotalEndTime ends the run through StopSequence. The ETF and ETFX import and generate
 * methods read and write CommandList using fixed line offsets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using Types = WelmeTia.Devices.Types;
using LiteDB;
using System.Threading;
using WelmeTia.Utilities;
using WelmeTia.Devices.AS;
using static WelmeTia.Devices.Definitions;
using WelmeTia.Devices.DataFrame;
using System.Text.RegularExpressions;
using System.Globalization;

namespace WelmeTia.Devices.Sequence;
public partial class RunSequence : BaseRunSequence, ICloneable
{
    /// <summary>
    /// Highest step index that GenerateETFFile pads to. Filler blocks are written from the real
    /// command count up to and including this index, so an ETF file always carries 51 step blocks
    /// however few commands it has.
    /// </summary>
    private const int MaxAmountOfETFBlocks = 50;
    /// <summary>
    /// Non-blank lines in one ETF block: a title line plus five description/value pairs. The header
    /// block has the same length, so ImportETFFile needs more than this many lines before it tries
    /// to parse anything.
    /// </summary>
    private const int LinesOfETFBlock = 11;
    /// <summary>
    /// Title line of the ETF header block. ImportETFFile compares trimmed lines against it to find
    /// the header and rejects a file in which it appears twice.
    /// </summary>
    private const string ETFHeaderQuotation = "[Header]";
    /// <summary>
    /// Lines in the ETFX header: "[ETFVersion]" plus the DESCRIPTION, DATE, REV, LEVEL, INSTRUMENT
    /// and METHOD lines. ImportETFXFile reads these at match indexes 0 to 6 and starts scanning
    /// steps at index 7.
    /// </summary>
    private const int LinesOfEFTXHeader = 7;
    /// <summary>
    /// Lines in a full ETFX step block: title, start, channel, value, eguvalue, rawvalue, duration
    /// and notes. Together with the header it sets the minimum of 15 non-blank lines that
    /// ImportETFXFile accepts.
    /// </summary>
    private const int LinesOfETFXBlock = 8;
    public const int MaxSettingDurationTime = 3000;
    public const int MaxSettingHeaterValue = 254;
    public const int MaxSettingNumberOfValves = 4;
    public const int MaxSettingDACValue = 4095;
    public const int MaxSettingMFCRealValue = 500;

    /// <summary>
    /// Timer period in milliseconds, because StartSequenceTimer assigns it to
    /// System.Timers.Timer.Interval. A command is therefore sent up to about 0.1 s after its start
    /// time.
    /// </summary>
    public static int SequenceCycleOfSequence26002700
    {
        get
        {
            return 100;
        }
    }

    /// <summary>
    /// Floor applied to the parsed command value. ParseAndRunCommandItem replaces negative or
    /// unparseable values with it, so "-5" and "abc" both become 0.
    /// </summary>
    public static int MinimalCommandValue
    {
        get
        {
            return 0;
        }
    }

    public int RunSequenceId { get; set; }

    #region Current 26002700 Device
    /// <summary>
    /// Starts as true and becomes false whenever StopAD24Polling runs. An AD24Start command sets it
    /// to the start result. The Done check in ProcessCommandItem stops polling only while it is
    /// true.
    /// </summary>
    protected bool IsAD24ReadingRunning { get; set; } = true;

    /// <summary>
    /// Guard for TimerTickProcess. Elapsed handlers of System.Timers.Timer run on pool threads and
    /// can overlap when a tick takes longer than 100 ms, so a tick that cannot take this lock skips
    /// its command work.
    /// </summary>
    object TimerTickerLockObject { get; } = new();
    /// <summary>
    /// The timer is created disabled and only enabled by StartSequenceTimer. A null device throws
    /// ArgumentNullException after IgnoreAutoSampler is set. A null auto sampler falls back to the
    /// device's own, and a null wash station becomes rack 0, sample 0.
    /// </summary>
    protected RunSequence(Device26002700 device, Types.DeviceTypeIdentity deviceTypeIdentity, bool ignoreAutoSampler, AutoSampler? autoSampler, SamplePosition? samplePosition, SamplePosition? washStationPosition)
    {
        IgnoreAutoSampler = ignoreAutoSampler;
        SequenceTimer = new System.Timers.Timer() { Enabled = false };
        ArgumentNullException.ThrowIfNull(device);
        Current26002700Device = device;
        AutoSamplerDevice = autoSampler ?? device.AutoSamplerDevice;
        SequenceSamplePosition = samplePosition;
        CurrentDeviceTypeIdentity = deviceTypeIdentity;
        WashStationPosition = washStationPosition ?? new()
        {
            SampleIndex = 0,
            RackIndex = 0
        };
        // Wires the timer to TimerTick once per instance. Restarting a sequence reuses the same
        // subscription instead of adding another.
        SequenceTimer.Elapsed += new ElapsedEventHandler(TimerTick);
    }

    #region Events for Sequence
    /// <summary>
    /// Occurs when the sequence thread calls back.
    /// </summary>
    public event EventHandler<SequenceCountingEventArgs>? OnSequenceCounting;

    /// <summary>
    /// Occurs when sequence started.
    /// </summary>
    public event EventHandler<SequenceStartedEventArgs>? OnSequenceStarted;

    /// <summary>
    /// Occurs when sequence ended.
    /// </summary>
    public event EventHandler<SequenceEndedEventArgs>? OnSequenceEnded;

    /// <summary>
    /// Occurs when the sequence is running need to exchange information with main window.
    /// </summary>
    public event EventHandler<SequenceInformationEventArgs>? OnSequenceInformation;

    /// <summary>
    /// Occurs when process command error.
    /// </summary>
    public event EventHandler<SequenceCommandErrorEventArgs>? OnSequenceCommandProcessError;

    /// <summary>
    /// Occurs when the sequence wants to output a string.
    /// </summary>
    public event EventHandler<SequenceStringOutEventArgs>? OnSequenceStringOut;

    /// <summary>
    /// Occurs when a new status returned.
    /// </summary>
    [BsonIgnore]
    public event EventHandler<ReceivedStatusReturnFromSequenceEventArgs>? OnNewStatusReturnComing;

    /// <summary>
    /// Occurs when a new AD12 status returned.
    /// </summary>
    [BsonIgnore]
    public event EventHandler<ReceivedStatusReturnFromSequenceEventArgs>? OnNewAD12StatusReturnComing;

    /// <summary>
    /// Builds one event-args object and hands it to OnNewStatusReturnComing. The same object also
    /// goes to OnNewAD12StatusReturnComing when the args report IsAD12_2600 or IsAD12_2700. Both
    /// AD12_ProcessValueScan cases call this with the command's start time and the status read from
    /// the device, which may be null.
    /// </summary>
    protected void RaiseStatusReturnComingEvent(double startTime, Types.DeviceTypeIdentity deviceTypeIdentity, int sequenceCommandType, StatusReturn statusReturn)
    {
        ReceivedStatusReturnFromSequenceEventArgs eventArgs = new(startTime, deviceTypeIdentity, sequenceCommandType, statusReturn)
        {
            IsFlushSequence = IsFlushSequence
        };

        OnNewStatusReturnComing?.Invoke(this, eventArgs);
        if (eventArgs.IsAD12_2600 || eventArgs.IsAD12_2700)
        {
            OnNewAD12StatusReturnComing?.Invoke(this, eventArgs);
        }
    }

    /// <summary>
    /// Gets a value indicating whether this sequence is running.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is running; otherwise, <c>false</c>.
    /// </value>
    public bool IsSequenceRunning { get; protected set; }

    /// <summary>
    /// Gets a value indicating whether this needs to be reset.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this needs to be reset; otherwise, <c>false</c>.
    /// </value>
    protected bool NeedToBeReset { get; set; }

    /// <summary>
    /// Periodic driver of the run. Because it keeps firing at its Interval once enabled, every tick
    /// re-scans the whole CommandList, and HasBeenExecuted is what keeps a command from being sent
    /// twice.
    /// </summary>
    protected System.Timers.Timer SequenceTimer { get; set; }

    /// <summary>
    /// Gets a value indicating whether is ignored done command in sequence.
    /// </summary>
    /// <value>
    ///   <c>true</c> if is ignored done command in sequence; otherwise, <c>false</c>.
    /// </value>
    public bool IsIgnoredDoneCommand { get; private set; }

    /// <summary>
    /// Copied into every event this class raises so that listeners can tell a flush run from a
    /// normal one. StartSequence sets it once per start.
    /// </summary>
    public bool IsFlushSequence { get; private set; }
    #endregion

    #region Current Device
    /// <summary>
    /// Changes the 26002700 device.
    /// </summary>
    /// <param name="device">The device.</param>
    public void Change26002700Device(Device26002700 device)
    {
        // A null argument keeps the current device, so the property never becomes null through
        // this method.
        Current26002700Device = device ?? Current26002700Device;
    }
    /// <summary>
    /// Gets the current 26002700 device.
    /// </summary>
    /// <value>
    /// The current 26002700 device.
    /// </value>
    [BsonIgnore]
    public Device26002700 Current26002700Device { get; private set; }

    /// <summary>
    /// Has the same effect as Change26002700Device: a null argument is ignored and the previous
    /// device stays in place.
    /// </summary>
    public void SetCurrentDevice(Device26002700 device26002700)
    {
        if (device26002700 != null)
        {
            Current26002700Device = device26002700;
        }
    }
    /// <summary>
    /// Gets or sets the type of the current device.
    /// </summary>
    /// <value>
    /// The type of the current device.
    /// </value>
    public Types.DeviceTypeIdentity CurrentDeviceTypeIdentity { get; set; }
    #endregion

    #region AutoSampler
    /// <summary>
    /// Left out of BSON mapping. A null value makes every auto sampler command count as success
    /// without contacting hardware.
    /// </summary>
    [BsonIgnore]
    public AutoSampler? AutoSamplerDevice { get; protected set; }
    /// <summary>
    /// Target used by AS_Move and AutoSamplerMove when GetAutoSampleMoveBehavior picks the sample.
    /// A null value makes those moves fail once an auto sampler is present.
    /// </summary>
    public SamplePosition SequenceSamplePosition { get; protected set; }

    /// <summary>
    /// Target used by move commands that GetAutoSampleMoveBehavior does not route to the sample.
    /// The constructor guarantees a value.
    /// </summary>
    public SamplePosition WashStationPosition { get; protected set; }

    /// <summary>
    /// Gets a value indicating whether is connected to auto sampler.
    /// </summary>
    /// <value>
    ///   <c>true</c> if is connected to auto sampler; otherwise, <c>false</c>.
    /// </value>
    public bool IsConnectedToAutoSampler
    {
        get
        {
            return AutoSamplerDevice != null;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the sample position is valid.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is valid sample position; otherwise, <c>false</c>.
    /// </value>
    public bool IsValidSamplePosition
    {
        get
        {
            return SequenceSamplePosition != null;
        }
    }

    /// <summary>
    /// Replaces the target used by later move commands without validating it. ClearAndLoadSequence
    /// calls it before importing.
    /// </summary>
    public void SetSamplePosition(SamplePosition samplePosition)
    {
        SequenceSamplePosition = samplePosition;
    }
    #endregion

    /// <summary>
    /// Stored by StartSequence and passed to StartAD24Polling whenever an AD24Start command runs in
    /// this run.
    /// </summary>
    private bool _ResetAD24InEverySequenceRun { get; set; }

    /// <summary>
    /// Stored by StartSequence alongside the AD24 reset flag and passed unchanged to
    /// StartAD24Polling.
    /// </summary>
    private bool _ChangeDataFileNameInEverySequenceRun { get; set; }

    #endregion

    #region time
    /// <summary>
    /// Sets the interval before enabling the timer so that every start runs at the 100 ms cycle.
    /// Enabling the timer starts its ticks.
    /// </summary>
    protected void StartSequenceTimer()
    {
        if (SequenceTimer != null)
        {
            SequenceTimer.Interval = SequenceCycleOfSequence26002700;
            SequenceTimer.Enabled = true;
        }
    }

    /// <summary>
    /// Stop disables the timer. A tick that is already running finishes, but it returns early
    /// because IsSequenceRunning was cleared first by StopSequence.
    /// </summary>
    protected void StopSequenceTimer()
    {
        SequenceTimer?.Stop();
    }

    /// <summary>
    /// Clears the and load sequence.
    /// </summary>
    /// <param name="etf_etfx_text">The etf_etfx_text.</param>
    /// <param name="samplePosition">The sample position.</param>
    /// <returns></returns>
    public bool ClearAndLoadSequence(string? etf_etfx_text, SamplePosition samplePosition)
    {
        // Returns false without touching the sequence when no device is attached. The import uses
        // the device's identity, not CurrentDeviceTypeIdentity, and throws ArgumentException for
        // identities other than the three supported ones.
        bool result = false;
        if (Current26002700Device != null)
        {
            SetSamplePosition(samplePosition);

            result = Import_ETF_ETFX_File(etf_etfx_text, Current26002700Device.CurrentDeviceTypeIdentity);
        }

        return result;
    }
    #endregion

    #region common function

    /// <summary>
    /// Starts the sequence.
    /// </summary>
    /// <param name="errorInfo">The error information.</param>
    /// <param name="isIgnoredDoneCommand">if set to <c>true</c> [is ignored done command].</param>
    /// <param name="ignoreAutoSampler">if set to <c>true</c> [ignore auto sampler].</param>
    /// <param name="methodTypeOfSequence">The method type of sequence.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <param name="isFlushSequence">if set to <c>true</c> [is flush sequence].</param>
    /// <param name="resetAD24InEverySequenceRun">if set to <c>true</c> [reset AD24 in every sequence run].</param>
    /// <param name="changeDataFileNameInEverySequenceRun">if set to <c>true</c> [change data file name in every sequence run].</param>
    /// <param name="MFCValueOf2600">The MFC value of 2600.</param>
    /// <returns></returns>
    public bool StartSequence(
        out string errorInfo, 
        bool isIgnoredDoneCommand, 
        bool ignoreAutoSampler,
        Types.MethodType methodTypeOfSequence,
        CancellationToken cancellationToken,
        bool isFlushSequence = false,
        bool resetAD24InEverySequenceRun = false,
        bool changeDataFileNameInEverySequenceRun = false,
        Types.MFCType MFCValueOf2600 = Types.MFCType.MFC500)
    {
        // Start the sequence.
        errorInfo = string.Empty;

        // These flags are stored before any check, so they change even when the start is refused
        // later in this method.
        IgnoreAutoSampler = ignoreAutoSampler;
        _ResetAD24InEverySequenceRun = resetAD24InEverySequenceRun;
        _ChangeDataFileNameInEverySequenceRun = changeDataFileNameInEverySequenceRun;

        // TimerTickProcess checks this token on each tick. Cancelling it stops the run at the next
        // tick and raises the needle.
        SetCancellationToken(cancellationToken);
        IsIgnoredDoneCommand = isIgnoredDoneCommand;
        IsFlushSequence = isFlushSequence;
        // Restarts whole-second progress counting from 0, so the first tick-driven
        // OnSequenceCounting arrives after one second.
        CurrentTimeCounterInteger = 0;


        bool isSuccess = false;
        // NeedToBeReset is set by every successful start. A second start therefore clears
        // HasBeenExecuted and CommandRestartTime on all commands, and stops a run that is still
        // active before replaying the list from time 0.
        if (NeedToBeReset)
        {
            ResetSequenceStatus();
        }

        // Check the instrument status first.
        bool isSimMode;
        string simModeError;
        // The start needs a device that reports connected, passes CheckInstrumentStatus (with the
        // auto sampler ignored if requested) and a token that is not cancelled. The simulation
        // outputs are not used here.
        if (Current26002700Device != null &&
            Current26002700Device.IsInstrumentConnected() &&
            Current26002700Device.CheckInstrumentStatus(IgnoreAutoSampler, out isSimMode, out simModeError) &&
            !cancellationToken.IsCancellationRequested)
        {
            // Refuses to start while already running or with an empty command list. Both cases
            // give the same error text.
            if (!IsSequenceRunning && CommandList.Count > 0)
            {
                try
                {
                    // Called inside the try block, so an exception here or in any later step is
                    // turned into errorInfo and a false result instead of escaping.
                    Current26002700Device.SetHmiFlowDiagramIndex(methodTypeOfSequence);

                    CurrentlyUsing2600MFCType = MFCValueOf2600;

                    // Set before the timer is enabled, because every tick computes elapsed seconds
                    // against this value.
                    StartTimeOfSequence = DateTime.Now;

                    StartSequenceTimer();
                    IsSequenceRunning = true;
                    NeedToBeReset = true;

                    isSuccess = true;

                    // Gives listeners a zero progress point and the total length before the first
                    // tick. DoneStartTime is only supplied by the tick-driven counting events.
                    OnSequenceCounting?.Invoke(this, new()
                    {
                        CounterOfTime = 0,
                        TotalOfTime = SequenceTotalEndTime,
                        IsFlushSequence = IsFlushSequence
                    });

                    OnSequenceStarted?.Invoke(this, new()
                    {
                        IsFlushSequence = IsFlushSequence
                    });
                }
                catch (Exception ex)
                {
                    errorInfo = ex.Message;
                    DebugTools.HandleException(ex);
                }
            }
            else
            {
                errorInfo = "Sequence is not running.";
            }
        }
        else if (cancellationToken.IsCancellationRequested)
        {
            errorInfo = "The sequence has been cancelled.";
        }
        else
        {
            // Reached when the device is missing or disconnected, or when the status check fails
            // without a cancellation.
            errorInfo = "The connection status of current device is not correct. Please try to re-start EvteRia and re-connect.";
        }

        return isSuccess;
    }

    /// <summary>
    /// Stops the sequence.
    /// </summary>
    /// <param name="reason">The reason.</param>
    public bool StopSequence(SequenceEndedReason reason)
    {
        // Returns true only when a device is attached and nothing threw. OnSequenceEnded is raised
        // from the finally block on every call, including repeated calls for one run.
        bool result = false;

        try
        {
            // Cleared first so that a tick running concurrently stops handling commands after its
            // next IsSequenceRunning check.
            IsSequenceRunning = false;
            IsAD24ReadingRunning = false;

            if (Current26002700Device != null)
            {
                // Polling and the timer are stopped before Done is sent. With IsIgnoredDoneCommand
                // set, the device receives no Done from this method.
                StopAD24Polling(false);

                StopSequenceTimer();

                if (!IsIgnoredDoneCommand)
                {
                    Current26002700Device.SendDoneCommand(Current26002700Device.CurrentDevId, Current26002700Device.CurrentDeviceTypeIdentity);
                }
                result = true;
            }
        }
        catch (Exception ex)
        {
            DebugTools.HandleException(ex);
            OnSequenceInformation?.Invoke(this, new()
            {
                IsFlushSequence = IsFlushSequence,
                Information = "Exception when stopping sequence. Information: " + ex.Message,
                IsErrorMessage = true
            });
        }
        finally
        {
            // Raised even after an exception or with no device, so listeners always learn that the
            // run ended and why.
            OnSequenceEnded?.Invoke(this, new()
            {
                EndedReason = reason,
                IsFlushSequence = IsFlushSequence
            });
        }

        return result;
    }

    //Judge the connection status of instruments (2600 & 2700)
    public bool IsConnected()
    {
        // True only with a device that reports itself connected. TimerTickProcess checks this on
        // every tick and stops the run when it turns false.
        bool result = false;
        if (Current26002700Device != null && Current26002700Device.IsInstrumentConnected())
        {
            result = true;
        }
        return result; ;
    }


    /// <summary>
    /// Used by both importers before they parse. It stops a connected running sequence as ended by
    /// the operator, then empties the name and command list and clears the reset flag, so a later
    /// start does not reset.
    /// </summary>
    public void CleanAll()
    {
        if (IsSequenceRunning && IsConnected())
        {
            StopSequence(SequenceEndedReason.EndedByOperator);
        }

        IsSequenceRunning = false;
        SequenceName = "";
        CommandList.Clear();
        NeedToBeReset = false;
    }

    /// <summary>
    /// Makes the command list ready to replay. Each command gets CommandRestartTime -1 and
    /// HasBeenExecuted false, and the elapsed counter returns to 0, so every command is sent again
    /// from its start time.
    /// </summary>
    private void ResetSequenceStatus()
    {
        if (IsSequenceRunning && IsConnected())
        {
            StopSequence(SequenceEndedReason.EndedByOperator);
        }

        NeedToBeReset = false;
        var commandCount = CommandList.Count;
        CurrentTimeCounter = 0;
        for (int i = 0; i < commandCount; i++)
        {
            CommandList[i].CommandRestartTime = -1;
            CommandList[i].HasBeenExecuted = false;
        }
    }
    #endregion

    #region time tick
    /// <summary>
    /// Elapsed handler registered in the constructor. It ignores its arguments and delegates to
    /// TimerTickProcess.
    /// </summary>
    private void TimerTick(object? sender, ElapsedEventArgs e)
    {
        TimerTickProcess();
    }

    /// <summary>
    /// Runs on each 100 ms tick. It converts wall-clock time since StartTimeOfSequence into
    /// seconds, reports whole-second progress, and then, under a non-blocking lock, offers every
    /// command to ProcessCommandItem. The tick that finds a failure, a lost connection,
    /// cancellation, a missing list or an exception stops the run and reports why.
    /// </summary>
    private void TimerTickProcess()
    {
        // Elapsed time comes from the clock, not from counting ticks. A delayed or skipped tick
        // therefore still sees the correct time, and several overdue commands are sent together on
        // the next tick.
        TimeSpan diffResult = DateTime.Now - StartTimeOfSequence;
        CurrentTimeCounter = diffResult.TotalSeconds;

        var sequenceEndedReason = SequenceEndedReason.EndedByOperator;
        string needStopMessage = "The current sequence has been stopped.";

        // Raises progress once per whole-second boundary. With a start at 0, a tick at 1.04 s
        // gives 1 > 0, raises the event and stores 1. Ticks up to 1.94 s raise nothing, and 2.03 s
        // raises again. This runs before the running check, so it also happens between runs.
        if ((int)CurrentTimeCounter > CurrentTimeCounterInteger)
        {
            OnSequenceCounting?.Invoke(this, new()
            {
                CounterOfTime = CurrentTimeCounter,
                TotalOfTime = SequenceTotalEndTime,
                DoneStartTime = SequenceDoneStartTime,
                IsFlushSequence = IsFlushSequence
            });
            CurrentTimeCounterInteger = (int)CurrentTimeCounter;
        }

        if (!IsSequenceRunning)
        {
            return;
        }

        // TryEnter does not wait. If a previous tick still holds the lock, this tick skips command
        // processing, and the next tick picks up any overdue commands.
        if (Monitor.TryEnter(TimerTickerLockObject))
        {
            try
            {
                // Rechecked under the lock because StopSequence on another thread may have cleared
                // the flag after the first check. The return still releases the lock through
                // finally.
                if (!IsSequenceRunning)
                {
                    return;
                }

                if (CommandList != null && CommandList.Count > 0)
                {
                    if (IsConnected() && !SequenceCancellationToken.IsCancellationRequested)
                    {
                        int sequenceCommandCount = CommandList.Count;
                        for (int i = 0; i < sequenceCommandCount; i++)
                        {
                            bool isEmptyCycle = false;
                            // A false result counts as a failure only when the command actually
                            // did something. Commands not yet due report an empty cycle and are
                            // ignored. The index is passed so that move commands can decide
                            // between the sample and the wash station.
                            bool isFailed = !ProcessCommandItem(CurrentTimeCounter, CommandList[i], ref isEmptyCycle, out _, out _, i);
                            // On the first real failure the run is stopped as a device error, and
                            // the failing command's name and zero-based index are reported through
                            // both events. The loop then ends, so later commands are not offered
                            // on this tick.
                            if (!isEmptyCycle && isFailed)
                            {
                                sequenceEndedReason = SequenceEndedReason.EndedByDeviceError;
                                StopSequence(sequenceEndedReason);

                                string info = "Failed to process command " +
                                    CommandTools.GetCommandName_Command(CommandList[i].DeviceTypeIdentity, CommandList[i].SequenceCommandType) +
                                     ". " + needStopMessage;
                                OnSequenceInformation?.Invoke(this, new()
                                {
                                    IsFlushSequence = IsFlushSequence,
                                    Information = info,
                                    IsErrorMessage = true
                                });

                                OnSequenceCommandProcessError?.Invoke(this, new()
                                {
                                    IsFlushSequence = IsFlushSequence,
                                    CommandZeroBasedIndex = i,
                                    Message = info
                                });
                                break;
                            }
                        }

                        // Leaves the tick after a normal pass. The finally block still releases
                        // the lock, and the stop check after the lock is skipped, so the run
                        // continues unless a command stopped it.
                        return;
                    }

                    #region case not right
                    // Reached only when the device is offline or the token is cancelled. Both
                    // checks run, so a cancelled run on an offline device is reported twice.
                    if (!IsConnected())
                    {
                        sequenceEndedReason = SequenceEndedReason.EndedByDeviceError;
                        StopSequence(sequenceEndedReason);
                        OnSequenceInformation?.Invoke(this, new()
                        {
                            IsFlushSequence = IsFlushSequence,
                            Information = "Device is NOT online. " + needStopMessage,
                            IsErrorMessage = true
                        });
                    }

                    if (SequenceCancellationToken.IsCancellationRequested)
                    {
                        sequenceEndedReason = SequenceEndedReason.EndedByOperator;
                        StopSequence(sequenceEndedReason);
                        OnSequenceInformation?.Invoke(this, new()
                        {
                            IsFlushSequence = IsFlushSequence,
                            Information = "Sequence has been cancelled. " + needStopMessage,
                            IsErrorMessage = false
                        });
                        // After a cancellation the device gets a Done for its current identity,
                        // AD24 polling stops and the needle is raised unless the auto sampler is
                        // ignored.
                        RunDoneWithNeedleUp(Current26002700Device.CurrentDeviceTypeIdentity);
                    }
                    #endregion
                }
                else
                {
                    // Reached when CommandList is null or empty while running. This is treated as
                    // a sequence error, not a device error.
                    sequenceEndedReason = SequenceEndedReason.EndedBySequenceError;
                    StopSequence(sequenceEndedReason);
                    OnSequenceInformation?.Invoke(this, new()
                    {
                        IsFlushSequence = IsFlushSequence,
                        Information = "Sequence command list is null. " + needStopMessage,
                        IsErrorMessage = true
                    });
                }
            }
            catch (Exception ex)
            {
                sequenceEndedReason = SequenceEndedReason.EndedBySequenceError;
                StopSequence(sequenceEndedReason);
                DebugTools.HandleException(ex);

                OnSequenceInformation?.Invoke(this, new()
                {
                    IsFlushSequence = IsFlushSequence,
                    Information = "Sequence stopped. Information: " + ex.Message,
                    IsErrorMessage = true
                });
            }
            finally
            {
                // Released in finally so that an early return or an exception cannot leave the
                // lock held and block every later tick.
                Monitor.Exit(TimerTickerLockObject);
            }

            // A last check after the lock is released: any path that fell through without
            // stopping, and without returning, ends the run with the reason last chosen.
            if (IsSequenceRunning)
            {
                StopSequence(sequenceEndedReason);
            }
        }
    }

    /// <summary>
    /// Clears the local AD24 flag even without a device. With no device it returns true, otherwise
    /// it returns the device's StopAD24Polling result.
    /// </summary>
    private bool StopAD24Polling(bool needToReset)
    {
        IsAD24ReadingRunning = false;
        return Current26002700Device == null || Current26002700Device.StopAD24Polling(needToReset);
    }

    /// <summary>
    /// Returns false with isEmptyCycle true when nothing happened for this item, which
    /// TimerTickProcess treats as no failure. It sends the command once its start time is reached,
    /// stops AD24 polling when a Done command's end time passes, and ends the run once
    /// SequenceTotalEndTime is reached. The response outputs are only filled by the 2700 status
    /// scans.
    /// </summary>
    private bool ProcessCommandItem(double currentTimeCounter, Command item, ref bool isEmptyCycle, out byte[]? response, out byte[]? resBody, int cmdZeroBasedIndex)
    {
        response = null;
        resBody = null;
        bool isSuccess = false;
        isEmptyCycle = true;

        // Fires once per command: the first tick at or after CommandStartTime sends it, and
        // HasBeenExecuted blocks later ticks. For a start of 3.0 s, a tick at 2.95 s does nothing
        // and a tick at 3.05 s sends it.
        if (!item.HasBeenExecuted && NumericTools.DblEqualOrLower(item.CommandStartTime, currentTimeCounter))
        {
            isSuccess = ParseAndRunCommandItem(ref item, currentTimeCounter, out response, out resBody, cmdZeroBasedIndex);
            isEmptyCycle = false;
        }

        // Checked on every tick after execution, so a Done command keeps matching. Only the first
        // match with AD24 still running stops polling and counts as activity.
        if (item.HasBeenExecuted && NumericTools.DblEqualOrLower(item.CommandEndTime, currentTimeCounter))
        {
            #region Special Case: Need to Stop AD24
            // Because && binds tighter than ||, this condition accepts three pairs: the 2600 Done
            // with BeginFlag, the 2600 Done with Instrument2600HMI, and the 2700 Done with
            // Instrument2700Legacy.
            if (item.SequenceCommandType == (int)Types.Sequence2600CommandType.Done &&
                item.DeviceTypeIdentity == Types.DeviceTypeIdentity.BeginFlag ||
                (item.SequenceCommandType == (int)Types.Sequence2600CommandType.Done &&
                    item.DeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2600HMI) ||
                 (item.SequenceCommandType == (int)Types.Sequence2700CommandType.Done &&
                    item.DeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2700Legacy))
            {
                if (IsAD24ReadingRunning)
                {
                    StopAD24Polling(false);

                    isSuccess = true;
                    isEmptyCycle = false;
                }
            }
            #endregion
        }

        #region isWorkDone
        // Evaluated for each item on each tick. The first item seen at or past the total end time
        // stops the run as EndedByReachedEndTime, and IsSequenceRunning then blocks the rest. The
        // result becomes the StopSequence result.
        if (NumericTools.DblEqualOrLower(SequenceTotalEndTime, currentTimeCounter) && IsSequenceRunning)
        {
            isSuccess = StopSequence(SequenceEndedReason.EndedByReachedEndTime);
            isEmptyCycle = false;
        }
        #endregion

        return isSuccess;
    }

    /// <summary>
    /// Sends one command to the device and returns whether it succeeded. The command is marked
    /// executed before it is sent, so a failed command is not retried. Any failure stops the run
    /// and sends Done. In test mode it runs even while no sequence is running, and it clears
    /// HasBeenExecuted afterwards so that the same command can be tested again.
    /// </summary>
    public bool ParseAndRunCommandItem(ref Command item, double currentTimeCounter, out byte[]? response, out byte[]? resBody, int cmdZeroBasedIndex, bool isSequenceCommandTest = false)
    {
        bool isSuccess = false;
        response = null;
        resBody = null;

        if (item != null && Current26002700Device != null)
        {
            // Outside test mode, commands reaching this point after a stop are not sent and the
            // method returns false.
            if (IsSequenceRunning || isSequenceCommandTest)
            {
                if (!item.HasBeenExecuted)
                {
                    string parameterNumber;
                    // The integer form feeds heater, pump and DAC values. Parsing uses the
                    // invariant culture and clamps at MinimalCommandValue, so "12.5" fails the
                    // integer parse and becomes 0 here.
                    if (!int.TryParse(item.CommandETFValue, CultureInfo.InvariantCulture, out int commandETFIntegerValue) ||
                        commandETFIntegerValue < MinimalCommandValue)
                    {
                        commandETFIntegerValue = MinimalCommandValue;
                    }

                    // The double form feeds 2700 heater set points. "12.5" parses to 12.5, and
                    // negative or unparseable text becomes 0.
                    if (!StringTools.TryParseDoubleWithOrWithoutCulture(item.CommandETFValue, out double boolValue) ||
                        boolValue < MinimalCommandValue)
                    {
                        boolValue = MinimalCommandValue;
                    }

                    bool isErrorOccured = false;
                    try
                    {
                        // A command whose identity differs from the device's identity is neither
                        // sent nor marked executed. isSuccess stays false, so the run stops as a
                        // sequence error.
                        if (item.DeviceTypeIdentity == Current26002700Device.CurrentDeviceTypeIdentity)
                        {
                            item.HasBeenExecuted = true;

                            // When the auto sampler is ignored, its commands count as success
                            // without any device traffic.
                            if (item.IsAutoSamplerCommand && IgnoreAutoSampler)
                            {
                                isSuccess = true;
                            }
                            else
                            {
                                byte[]? buffer = null;
                                byte[]? responseData = null;
                                #region 2600
                                if (item.DeviceTypeIdentity == Types.DeviceTypeIdentity.BeginFlag ||
                                     item.DeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2600HMI)
                                {
                                    var seq2600Command = (Types.Sequence2600CommandType)item.SequenceCommandType;
                                    // Convert.ToInt32 rounds half to even, so a 2.5 s span becomes
                                    // 2 and a 3.5 s span becomes 4. This differs from the half-up
                                    // rounding that the ETF and ETFX writers use for durations.
                                    int duration = Convert.ToInt32(item.CommandEndTime - item.CommandStartTime);
                                    switch (seq2600Command)
                                    {
                                        case Types.Sequence2600CommandType.HeaterA:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2600HeaterAorBCommand(
                                                Current26002700Device.CurrentDevId, commandETFIntegerValue, duration, true, out buffer), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2600CommandType.HeaterB:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2600HeaterAorBCommand(
                                                Current26002700Device.CurrentDevId, commandETFIntegerValue, duration, false, out buffer), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2600CommandType.FanA:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2600FanAOrBCommand(
                                                Current26002700Device.CurrentDevId, item.CommandETFValue.StringToBoolean(), duration, true, out buffer), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2600CommandType.FanB:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2600FanAOrBCommand(
                                                Current26002700Device.CurrentDevId, item.CommandETFValue.StringToBoolean(), duration, false, out buffer), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2600CommandType.V1Vent:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2600Valve1to4Command(
                                                Current26002700Device.CurrentDevId, item.CommandETFValue.StringToBoolean(), duration, out buffer, 1), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2600CommandType.V2LoadA:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2600Valve1to4Command(
                                                Current26002700Device.CurrentDevId, item.CommandETFValue.StringToBoolean(), duration, out buffer, 2), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2600CommandType.V3Gas:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2600Valve1to4Command(
                                                Current26002700Device.CurrentDevId, item.CommandETFValue.StringToBoolean(), duration, out buffer, 3), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2600CommandType.V4WashPmp:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2600Valve1to4Command(
                                                Current26002700Device.CurrentDevId, item.CommandETFValue.StringToBoolean(), duration, out buffer, 4), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2600CommandType.Opt1Aux:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2600ExOptoAorBCommand(
                                                Current26002700Device.CurrentDevId, item.CommandETFValue.StringToBoolean(), duration, true, out buffer), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2600CommandType.Opt2Beep:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2600ExOptoAorBCommand(
                                                Current26002700Device.CurrentDevId, item.CommandETFValue.StringToBoolean(), duration, false, out buffer), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2600CommandType.Pump:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2600DacAorBCommand(
                                                Current26002700Device.CurrentDevId, commandETFIntegerValue, duration, true, out buffer), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2600CommandType.MFC:
                                            // The MFC value is converted with the MFC type stored
                                            // by StartSequence, not with the raw integer form
                                            // parsed above.
                                            int dacValue = item.CommandMFCToDeviceValue(CurrentlyUsing2600MFCType);
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2600DacAorBCommand(
                                                Current26002700Device.CurrentDevId, dacValue, duration, false, out buffer), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2600CommandType.Reset:
                                            isSuccess = Current26002700Device.SendDoneCommand(Current26002700Device.CurrentDevId, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2600CommandType.AD24Start:
                                            // The local AD24 flag follows the start result, so the
                                            // Done check in ProcessCommandItem only stops polling
                                            // that actually started.
                                            isSuccess = Current26002700Device.StartAD24Polling(_ResetAD24InEverySequenceRun, _ChangeDataFileNameInEverySequenceRun);
                                            IsAD24ReadingRunning = isSuccess;
                                            break;
                                        case Types.Sequence2600CommandType.AD24Stop:
                                            isSuccess = StopAD24Polling(false);
                                            break;
                                        case Types.Sequence2600CommandType.AD12_ProcessValueScan:
                                            // The scan result goes out through
                                            // RaiseStatusReturnComingEvent, stamped with the
                                            // command's start time. Success depends only on the
                                            // device check.
                                            isSuccess = Current26002700Device.CheckAD12StatusFor2600_20(Current26002700Device.CurrentDevId, out StatusReturn2600_20_AD12? status26002700, true);
                                            RaiseStatusReturnComingEvent(item.CommandStartTime, CurrentDeviceTypeIdentity, (int)Sequence2600CommandType.AD12_ProcessValueScan, status26002700);
                                            break;
                                        case Types.Sequence2600CommandType.Done:
                                            // An ignored Done still counts as success. Polling is
                                            // stopped, and StopSequence ends the run with
                                            // EndedByDoneCommand, so commands after it are not
                                            // sent.
                                            isSuccess = IsIgnoredDoneCommand ||
                                                Current26002700Device.SendDoneCommand(Current26002700Device.CurrentDevId, item.DeviceTypeIdentity);
                                            StopAD24Polling(false);
                                            StopSequence(SequenceEndedReason.EndedByDoneCommand);
                                            break;
                                        #region auto sampler
                                        case Types.Sequence2600CommandType.AS_UP:
                                            // With no auto sampler the command is a no-op success.
                                            // With one, success needs both the send and
                                            // ParseResponse to succeed. A failure sets
                                            // isErrorOccured, which ends the run without raising
                                            // the needle again.
                                            isSuccess = AutoSamplerDevice == null;
                                            if (IsConnectedToAutoSampler && AutoSamplerDevice != null)
                                            {
                                                if (Current26002700Device.SendASUpCommand(out string? responseString))
                                                {
                                                    isSuccess = AutoSamplerDevice.ParseResponse(responseString, out _, out _, out _, out _);
                                                }
                                                isErrorOccured = !isSuccess;
                                            }
                                            break;
                                        case Types.Sequence2600CommandType.AS_Move:
                                            isSuccess = AutoSamplerDevice == null;
                                            if (IsConnectedToAutoSampler &&
                                                SequenceSamplePosition != null &&
                                                WashStationPosition != null &&
                                                AutoSamplerDevice != null)
                                            {
                                                SamplePosition? targetSamplePosition = null;
                                                // The zero-based index lets
                                                // GetAutoSampleMoveBehavior choose between the
                                                // sample and the wash station. If either position is
                                                // null while an auto sampler exists, the whole block
                                                // is skipped, and the plain failure path raises the
                                                // needle.
                                                targetSamplePosition = Types.GetAutoSampleMoveBehavior(this, cmdZeroBasedIndex) == Types.AutoSampleMoveBehavior.ToSample ? SequenceSamplePosition : WashStationPosition;
                                                // The needle goes up before any move. If the up
                                                // command fails, the move is not attempted and
                                                // isSuccess stays false.
                                                if (Current26002700Device.SendASUpCommand(out string? responseString)) // first go up
                                                {
                                                    if (Current26002700Device.SendASMoveSampleCommand(targetSamplePosition, out responseString))
                                                    {
                                                        isSuccess = AutoSamplerDevice.ParseResponse(responseString, out _, out _, out _, out _);
                                                    }
                                                }

                                                isErrorOccured = !isSuccess;
                                            }
                                            break;
                                        case Types.Sequence2600CommandType.AS_Reset:
                                            isSuccess = AutoSamplerDevice == null;
                                            if (IsConnectedToAutoSampler && AutoSamplerDevice != null)
                                            {
                                                if (Current26002700Device.SendASResetCommand(out string? responseString))
                                                {
                                                    isSuccess = AutoSamplerDevice.ParseResponse(responseString, out _, out _, out _, out _);
                                                }
                                                isErrorOccured = !isSuccess;
                                            }
                                            break;
                                        case Types.Sequence2600CommandType.AS_Down:
                                            isSuccess = AutoSamplerDevice == null;
                                            if (IsConnectedToAutoSampler && AutoSamplerDevice != null)
                                            {
                                                if (Current26002700Device.SendASDownCommand(out string? responseString))
                                                {
                                                    isSuccess = AutoSamplerDevice.ParseResponse(responseString, out _, out _, out _, out _);
                                                }
                                                isErrorOccured = !isSuccess;
                                            }
                                            break;
                                        #endregion
                                        // The 2600 set prints CommandNote, whereas the 2700
                                        // ScreenStringOut prints CommandETFValue.
                                        case Types.Sequence2600CommandType.ScreenStringOut:
                                            OnSequenceStringOut?.Invoke(this, new()
                                            {
                                                OutputString = item.CommandNote
                                            });
                                            isSuccess = true;
                                            break;
                                        case Types.Sequence2600CommandType.Buzz:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2600BuzzCommandFor2600HmiOrAbove(
                                                Current26002700Device.CurrentDevId, item.CommandETFValue.StringToBoolean(), duration, out buffer), buffer, item.DeviceTypeIdentity);
                                            break;
                                        // Placeholder steps succeed without any device traffic,
                                        // and so do cases with no matching branch for this device
                                        // type.
                                        case Types.Sequence2600CommandType.InsertCommand:
                                            isSuccess = true;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                #endregion
                                #region 2700
                                else if (item.DeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2700Legacy)
                                {
                                    // The same numeric SequenceCommandType is read as the 2700
                                    // command set here, so a given number means different commands
                                    // for the two instrument families.
                                    var seq2700Command = (Types.Sequence2700CommandType)item.SequenceCommandType;
                                    // Rounded half to even, as in the 2600 branch.
                                    int duration = Convert.ToInt32(item.CommandEndTime - item.CommandStartTime);
                                    byte[]? mark = null;
                                    switch (seq2700Command)
                                    {
                                        case Types.Sequence2700CommandType.TrapOvenTemp:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2700Heater1To4Command(
                                                Current26002700Device.CurrentDevId, Types.ActivateChannelListOf2700.TrapHeater, boolValue, duration, out buffer), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2700CommandType.GCOvenTemp:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2700Heater1To4Command(
                                                Current26002700Device.CurrentDevId, Types.ActivateChannelListOf2700.GCOvenHeater, boolValue, duration, out buffer), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2700CommandType.PyroTemp:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2700Heater1To4Command(
                                                Current26002700Device.CurrentDevId, Types.ActivateChannelListOf2700.PyroHeater, boolValue, duration, out buffer), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2700CommandType.HotPlateHeater:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2700Heater1To4Command(
                                                Current26002700Device.CurrentDevId, Types.ActivateChannelListOf2700.HotPlateHeater, boolValue, duration, out buffer), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2700CommandType.V01:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2700Valve1to11Command(
                                                Current26002700Device.CurrentDevId, item.CommandETFValue.StringToBoolean(), duration, out buffer, 5), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2700CommandType.V02:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2700Valve1to11Command(
                                                Current26002700Device.CurrentDevId, item.CommandETFValue.StringToBoolean(), duration, out buffer, 6), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2700CommandType.V03:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2700Valve1to11Command(
                                                Current26002700Device.CurrentDevId, item.CommandETFValue.StringToBoolean(), duration, out buffer, 7), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2700CommandType.V04:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2700Valve1to11Command(
                                                Current26002700Device.CurrentDevId, item.CommandETFValue.StringToBoolean(), duration, out buffer, 8), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2700CommandType.V05:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2700Valve1to11Command(
                                                Current26002700Device.CurrentDevId, item.CommandETFValue.StringToBoolean(), duration, out buffer, 9), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2700CommandType.V06:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2700Valve1to11Command(
                                                Current26002700Device.CurrentDevId, item.CommandETFValue.StringToBoolean(), duration, out buffer, 10), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2700CommandType.V07:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2700Valve1to11Command(
                                                Current26002700Device.CurrentDevId, item.CommandETFValue.StringToBoolean(), duration, out buffer, 11), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2700CommandType.V08:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2700Valve1to11Command(
                                                Current26002700Device.CurrentDevId, item.CommandETFValue.StringToBoolean(), duration, out buffer, 12), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2700CommandType.V09:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2700Valve1to11Command(
                                                Current26002700Device.CurrentDevId, item.CommandETFValue.StringToBoolean(), duration, out buffer, 13), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2700CommandType.V10:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2700Valve1to11Command(
                                                Current26002700Device.CurrentDevId, item.CommandETFValue.StringToBoolean(), duration, out buffer, 14), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2700CommandType.V11:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2700Valve1to11Command(
                                                Current26002700Device.CurrentDevId, item.CommandETFValue.StringToBoolean(), duration, out buffer, 15), buffer, item.DeviceTypeIdentity);
                                            break;
                                        // Input and capture steps in the 2700 set succeed without
                                        // any device traffic.
                                        case Types.Sequence2700CommandType.Input4:
                                            isSuccess = true;
                                            break;
                                        case Types.Sequence2700CommandType.Input5:
                                            isSuccess = true;
                                            break;
                                        case Types.Sequence2700CommandType.SystemReset:
                                            isSuccess = Current26002700Device.SendResetSyrelorInstrumentCommand(Current26002700Device.CurrentDevId, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2700CommandType.AD24Start:
                                            isSuccess = Current26002700Device.StartAD24Polling(_ResetAD24InEverySequenceRun, _ChangeDataFileNameInEverySequenceRun);
                                            IsAD24ReadingRunning = isSuccess;
                                            break;
                                        case Types.Sequence2700CommandType.AD24Stop:
                                            isSuccess = StopAD24Polling(false);
                                            break;
                                        case Types.Sequence2700CommandType.AD12_ProcessValueScan:
                                            // parameterNumber is computed here but not passed on.
                                            // CheckAD12StatusFor2700_20 takes no parameter
                                            // argument.
                                            parameterNumber = Types.ParameterNumberStr(Types.ParameterListFor2700.AD12_ReturnAllCurrentProcessValue);
                                            isSuccess = Current26002700Device.CheckAD12StatusFor2700_20(Current26002700Device.CurrentDevId, out StatusReturn2700_20_AD12ReturnAllProcessValue? status, true);
                                            RaiseStatusReturnComingEvent(item.CommandStartTime, CurrentDeviceTypeIdentity, (int)Sequence2700CommandType.AD12_ProcessValueScan, status);
                                            break;
                                        case Types.Sequence2700CommandType.Done:
                                            // Handled the same way as the 2600 Done: polling stops
                                            // and the run ends with EndedByDoneCommand.
                                            isSuccess = IsIgnoredDoneCommand ||
                                                Current26002700Device.SendDoneCommand(Current26002700Device.CurrentDevId, item.DeviceTypeIdentity);
                                            StopAD24Polling(false);
                                            StopSequence(SequenceEndedReason.EndedByDoneCommand);
                                            break;
                                        #region auto sampler
                                        case Types.Sequence2700CommandType.AutoSamplerUp:
                                            isSuccess = AutoSamplerDevice == null;
                                            if (IsConnectedToAutoSampler && AutoSamplerDevice != null)
                                            {
                                                if (Current26002700Device.SendASUpCommand(out string? responseString))
                                                {
                                                    isSuccess = AutoSamplerDevice.ParseResponse(responseString, out _, out _, out _, out _);
                                                }
                                                isErrorOccured = !isSuccess;
                                            }
                                            break;
                                        case Types.Sequence2700CommandType.AutoSamplerMove:
                                            // Same rules as the 2600 AS_Move. The needle goes up
                                            // first, then moves to the sample or the wash station
                                            // chosen by the command index.
                                            isSuccess = AutoSamplerDevice == null;
                                            if (IsConnectedToAutoSampler &&
                                                SequenceSamplePosition != null &&
                                                WashStationPosition != null &&
                                                AutoSamplerDevice != null)
                                            {
                                                SamplePosition? targetSamplePosition = null;
                                                targetSamplePosition = Types.GetAutoSampleMoveBehavior(this, cmdZeroBasedIndex) == Types.AutoSampleMoveBehavior.ToSample ? SequenceSamplePosition : WashStationPosition;
                                                if (Current26002700Device.SendASUpCommand(out string? responseString)) // first go up
                                                {
                                                    if (Current26002700Device.SendASMoveSampleCommand(targetSamplePosition, out responseString))
                                                    {
                                                        isSuccess = AutoSamplerDevice.ParseResponse(responseString, out _, out _, out _, out _);
                                                    }
                                                }
                                                isErrorOccured = !isSuccess;
                                            }
                                            break;
                                        case Types.Sequence2700CommandType.AutoSamplerDown:
                                            isSuccess = AutoSamplerDevice == null;
                                            if (IsConnectedToAutoSampler && AutoSamplerDevice != null)
                                            {
                                                if (Current26002700Device.SendASDownCommand(out string? responseString))
                                                {
                                                    isSuccess = AutoSamplerDevice.ParseResponse(responseString, out _, out _, out _, out _);
                                                }
                                                isErrorOccured = !isSuccess;
                                            }
                                            break;
                                        // Counted as success without contacting the auto sampler.
                                        case Types.Sequence2700CommandType.AutoSamplerWashPump:
                                            //ignore
                                            isSuccess = true;
                                            break;
                                        #endregion
                                        // Reads the valve state through the status-return command.
                                        // The raw response and body come back to the caller
                                        // through the out parameters.
                                        case Types.Sequence2700CommandType.ValveStateScan:
                                            parameterNumber = Types.ParameterNumberStr(Types.ParameterListFor2700.ValveState);
                                            isSuccess = Current26002700Device.SendStatusReturnCommand(Current26002700Device.CurrentDevId, out mark, out response, out resBody, parameterNumber, true, item.DeviceTypeIdentity); //mark, resbody
                                            break;
                                        case Types.Sequence2700CommandType.ScreenStringOut:
                                            OnSequenceStringOut?.Invoke(this, new()
                                            {
                                                OutputString = item.CommandETFValue
                                            });
                                            isSuccess = true;
                                            break;
                                        case Types.Sequence2700CommandType.StatusBits:
                                            parameterNumber = Types.ParameterNumberStr(Types.ParameterListFor2700.CurrentStatusOf2700);
                                            isSuccess = Current26002700Device.SendStatusReturnCommand(Current26002700Device.CurrentDevId, out mark, out response, out resBody, parameterNumber, true, item.DeviceTypeIdentity); //mark, resbody
                                            break;
                                        case Types.Sequence2700CommandType.DDECapture:
                                            isSuccess = true;
                                            break;
                                        case Types.Sequence2700CommandType.InsertCommand:
                                            isSuccess = true;
                                            break;
                                        case Types.Sequence2700CommandType.UserOut0:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2700UserOut0To5Command(
                                                Current26002700Device.CurrentDevId, Types.ActivateChannelListOf2700.UserOut0, item.CommandETFValue.StringToBoolean(), duration, out buffer), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2700CommandType.UserOut1:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2700UserOut0To5Command(
                                                Current26002700Device.CurrentDevId, Types.ActivateChannelListOf2700.UserOut1, item.CommandETFValue.StringToBoolean(), duration, out buffer), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2700CommandType.UserOut2:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2700UserOut0To5Command(
                                                Current26002700Device.CurrentDevId, Types.ActivateChannelListOf2700.UserOut2, item.CommandETFValue.StringToBoolean(), duration, out buffer), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2700CommandType.UserOut3:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2700UserOut0To5Command(
                                                Current26002700Device.CurrentDevId, Types.ActivateChannelListOf2700.UserOut3, item.CommandETFValue.StringToBoolean(), duration, out buffer), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2700CommandType.UserOut4:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2700UserOut0To5Command(
                                                Current26002700Device.CurrentDevId, Types.ActivateChannelListOf2700.UserOut4, item.CommandETFValue.StringToBoolean(), duration, out buffer), buffer, item.DeviceTypeIdentity);
                                            break;
                                        case Types.Sequence2700CommandType.UserOut5:
                                            isSuccess = Current26002700Device.SendActivateCommand(Current26002700Device.GenerateActivate2700UserOut0To5Command(
                                                Current26002700Device.CurrentDevId, Types.ActivateChannelListOf2700.UserOut5, item.CommandETFValue.StringToBoolean(), duration, out buffer), buffer, item.DeviceTypeIdentity);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                #endregion
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        DebugTools.HandleException(ex);
                    }

                    // Auto sampler failures end the run without raising the needle. Any other
                    // failure, including an exception caught above, also raises the needle unless
                    // the auto sampler is ignored. Both paths stop the run before sending Done.
                    if (isErrorOccured)
                    {
                        StopSequence(SequenceEndedReason.EndedBySequenceError);
                        RunDoneWithoutNeedleUp();
                    }
                    else if (!isSuccess)
                    {
                        StopSequence(SequenceEndedReason.EndedBySequenceError);
                        RunDoneWithNeedleUp(item.DeviceTypeIdentity);
                    }
                }
            }
        }

        // In test mode the executed mark is cleared again, even after a successful send, so the
        // test list can be replayed.
        if (isSequenceCommandTest && item != null)
        {
            item.HasBeenExecuted = false;
        }

        return isSuccess;
    }

    /// <summary>
    /// Sends Done for the given identity (BeginFlag unless given) and stops AD24 polling. The
    /// device reference is used without a null check.
    /// </summary>
    private void RunDoneWithoutNeedleUp(Types.DeviceTypeIdentity deviceTypeIdentity = Types.DeviceTypeIdentity.BeginFlag)
    {
        Current26002700Device.SendDoneCommand(Current26002700Device.CurrentDevId, deviceTypeIdentity);
        StopAD24Polling(false);
    }

    /// <summary>
    /// Adds an auto sampler up command after Done unless the auto sampler is ignored. The up result
    /// is discarded.
    /// </summary>
    private void RunDoneWithNeedleUp(Types.DeviceTypeIdentity deviceTypeIdentity = Types.DeviceTypeIdentity.BeginFlag)
    {
        RunDoneWithoutNeedleUp(deviceTypeIdentity);
        if (!IgnoreAutoSampler)
        {
            Current26002700Device.SendASUpCommand(out _);
        }
    }

    /// <summary>
    /// Gets the sequence cancellation token.
    /// </summary>
    /// <value>
    /// The sequence cancellation token.
    /// </value>
    protected CancellationToken SequenceCancellationToken { get; set; }

    /// <summary>
    /// Stored by StartSequence. Each tick checks it, so cancelling stops the run within one timer
    /// period.
    /// </summary>
    protected void SetCancellationToken(CancellationToken cancellationToken)
    {
        SequenceCancellationToken = cancellationToken;
    }
    #endregion

    #region Creator
    /// <summary>
    /// MemberwiseClone copies every field, so the clone shares the device, auto sampler, timer,
    /// positions and event subscribers with this instance. Only CommandList is rebuilt, from
    /// per-command Clone calls.
    /// </summary>
    public object Clone()
    {
        RunSequence newRunSequence = (RunSequence)MemberwiseClone();
        newRunSequence.SequenceName = SequenceName;
        newRunSequence.CurrentlyUsing2600MFCType = CurrentlyUsing2600MFCType;
        newRunSequence.StartTimeOfSequence = StartTimeOfSequence;

        newRunSequence.CreateDate = CreateDate;
        newRunSequence.ModifiedDate = ModifiedDate;
        newRunSequence.Description = Description;
        newRunSequence.RevWho = RevWho;
        newRunSequence.InstrumentNameFor2700ETFX = InstrumentNameFor2700ETFX;
        newRunSequence.MethodNameFor2700ETFX = MethodNameFor2700ETFX;
        newRunSequence.LevelNameFor2700ETFX = LevelNameFor2700ETFX;
        // A fresh list keeps edits to the clone's commands away from the source. Null entries in
        // the source are dropped, so the clone can hold fewer commands.
        newRunSequence.CommandList = [];
        for (int i = 0; i < CommandList.Count; i++)
        {
            if (CommandList[i] != null)
            {
                newRunSequence.CommandList.Add((Command)CommandList[i].Clone());
            }
        }
        return newRunSequence;
    }

    /// <summary>
    /// Returns null when the device is null or the import fails. An identity that
    /// Import_ETF_ETFX_File does not accept throws ArgumentException instead.
    /// </summary>
    public static RunSequence? Create(string etfContent, Device26002700 device, Types.DeviceTypeIdentity deviceTypeIdentity, bool ignoreAutoSampler, 
        AutoSampler? autoSampler = null, SamplePosition? samplePosition = null, SamplePosition? washStationPosition = null)
    {
        RunSequence? newRunSequence = Create(device, deviceTypeIdentity, ignoreAutoSampler, autoSampler, samplePosition, washStationPosition);
        bool importSuccess = newRunSequence?.Import_ETF_ETFX_File(etfContent, deviceTypeIdentity) == true;

        return !importSuccess ? null : newRunSequence;
    }

    /// <summary>
    /// Returns null for a null device instead of letting the constructor throw. The optional auto
    /// sampler and positions fall back as in the constructor.
    /// </summary>
    public static RunSequence? Create(Device26002700 device, Types.DeviceTypeIdentity deviceTypeIdentity, bool ignoreAutoSampler, 
        AutoSampler? autoSampler = null,
        SamplePosition? samplePosition = null, SamplePosition? washStationPosition = null)
    {
        return device == null ? null : new(device, deviceTypeIdentity, ignoreAutoSampler, autoSampler, samplePosition, washStationPosition);
    }

    /// <summary>
    /// Create a 2600 command test sequence.
    /// </summary>
    /// <param name="deviceTypeIdentity">The type of the device.</param>
    /// <param name="device">The device.</param>
    /// <param name="ignoreAutoSampler">if set to <c>true</c> [ignore auto sampler].</param>
    /// <returns></returns>
    public static RunSequence? CreateACommandTestSequence(Types.DeviceTypeIdentity deviceTypeIdentity, Device26002700 device, bool ignoreAutoSampler)
    {
        // Builds one command per name in the identity's test list. Insert steps are left out, and
        // for the 2700 so are obsolete names. An unsupported identity gives a sequence with no
        // commands.
        RunSequence? newRunSequence = Create(device, deviceTypeIdentity, ignoreAutoSampler);
        if (newRunSequence != null)
        {
            switch (deviceTypeIdentity)
            {
                case Types.DeviceTypeIdentity.BeginFlag:
                    // 2600 limit
                    // the list does not include Insert Sub Sequence.
                    for (int i = 0; i < Definitions.Sequence2600CommandNamesForTest.Count; i++)
                    {
                        string item = Definitions.Sequence2600CommandNamesForTest[i];
                        if (item != Types.InsertCommandName)
                        {
                            Command command = new()
                            {
                                DeviceTypeIdentity = deviceTypeIdentity,
                                SequenceCommandType = CommandTools.GetCommandTypeByCommandName(deviceTypeIdentity, item)
                            };

                            RunSequenceTools.AddACommand(newRunSequence, command);
                        }
                    }
                    break;
                case Types.DeviceTypeIdentity.Instrument2600HMI:
                    // 2600 HMI limit
                    // the list does not include Insert Sub Sequence.
                    for (int i = 0; i < Definitions.Sequence2600HCommandNamesForTest.Count; i++)
                    {
                        string item = Definitions.Sequence2600HCommandNamesForTest[i];
                        if (item != Types.InsertCommandName)
                        {
                            // On the HMI list the AD12 scan gets 2 s and every other command gets
                            // 1 s. The other two lists leave CommandDuration at its default.
                            var commandType = CommandTools.GetCommandTypeByCommandName(deviceTypeIdentity, item);
                            Command command = new()
                            {
                                DeviceTypeIdentity = deviceTypeIdentity,
                                SequenceCommandType = commandType,
                                CommandDuration = commandType == (int)Types.Sequence2600CommandType.AD12_ProcessValueScan ? 2 : 1
                            };

                            RunSequenceTools.AddACommand(newRunSequence, command);
                        }
                    }
                    break;
                case Types.DeviceTypeIdentity.Instrument2700Legacy:
                    // 2700 Limit
                    // the list does not include Insert Sub Sequence.
                    for (int i = 0; i < Definitions.Sequence2700CommandNamesForTest.Count; i++)
                    {
                        string item = Definitions.Sequence2700CommandNamesForTest[i];
                        if (!Types.IsObsolete2700CommandName(item) && item != Types.InsertCommandName)
                        {
                            Command command = new()
                            {
                                DeviceTypeIdentity = deviceTypeIdentity,
                                SequenceCommandType = CommandTools.GetCommandTypeByCommandName(deviceTypeIdentity, item)
                            };
                            RunSequenceTools.AddACommand(newRunSequence, command);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        return newRunSequence;
    }
    #endregion

    #region etf etfx
    /// <summary>
    /// BeginFlag and Instrument2600HMI produce the ETF layout. Any other identity produces ETFX.
    /// </summary>
    public string ETF_ETFX_Text
    {
        get
        {
            return CurrentDeviceTypeIdentity is Types.DeviceTypeIdentity.BeginFlag ||
                CurrentDeviceTypeIdentity is Types.DeviceTypeIdentity.Instrument2600HMI ?
                GenerateETFFile() : GenerateETFXFile();
        }
    }

    /// <summary>
    /// Imports the etf etfx file.
    /// </summary>
    /// <param name="fileContent">Content of the file.</param>
    /// <param name="deviceTypeIdentity">The device type identity.</param>
    /// <returns></returns>
    public bool Import_ETF_ETFX_File(string? fileContent, Types.DeviceTypeIdentity deviceTypeIdentity)
    {
        // The 2600 HMI form shares the ETF parser. Any other identity throws, so callers such as
        // Create and ClearAndLoadSequence can see this exception.
        bool result = deviceTypeIdentity switch
        {
            Types.DeviceTypeIdentity.BeginFlag => ImportETFFile(fileContent),
            Types.DeviceTypeIdentity.Instrument2600HMI => ImportETFHFile(fileContent),
            Types.DeviceTypeIdentity.Instrument2700Legacy => ImportETFXFile(fileContent),
            _ => throw new ArgumentException("Device Type Identity must be either 2600, 2600H or 2700.", nameof(deviceTypeIdentity))
        };

        return result;
    }

    /// <summary>
    /// Generates the ETF file.
    /// </summary>
    /// <returns></returns>
    protected string GenerateETFFile()
    {
        // Returns an empty string for an empty command list. Otherwise it writes the header, one
        // block per command and filler blocks up to index 50.
        var result = new StringBuilder();
        if (CommandList.Count > 0)
        {
            // The header receives the command count. It writes count+1 as "Max steps" and count as
            // "Num steps", so three commands give 4 and 3.
            result.Append(GenerateETFFileBlock(string.Empty, string.Empty, Description!, ModifiedDate!, RevWho!, CommandList.Count, true));
            var commandCount = CommandList.Count;
            for (int i = 0; i < commandCount; i++)
            {
                Command item = CommandList[i];
                // Times are rounded half up with Math.Floor(x + 0.5): a start of 2.5 writes 3, and
                // a span of 2.4 writes 2.
                result.Append(GenerateETFFileBlock(
                    Convert.ToInt32(Math.Floor(item.CommandStartTime + 0.5)).ToString(),
                    item.SequenceCommandType.ToString(),
                    item.CommandETFValue!,
                    Convert.ToInt32(Math.Floor(item.CommandEndTime - item.CommandStartTime + 0.5)).ToString(),
                    item.CommandNote!,
                    i));
            }

            // Pads with start 9999 and channel 0 through index 50 inclusive. The importer skips
            // these because it only accepts channels 1 to 32.
            for (int i = commandCount; i <= MaxAmountOfETFBlocks; i++)
            {
                result.Append(GenerateETFFileBlock("9999", "0", "0", "0", string.Empty, i));
            }
        }

        return result.ToString();
    }

    /// <summary>
    /// Writes an 11-line block. The header gets the "[Header]" title and uses value3 to value5 plus
    /// stepCount, while a step gets "[Step n]" and all five values. ImportETFFile reads the values
    /// at fixed offsets 2, 4, 6, 8 and 10 from the title, so the order of these appends must stay
    /// as it is.
    /// </summary>
    private static string GenerateETFFileBlock(string value1, string value2, string value3, string value4, string value5, int stepCount, bool isHeader = false)
    {
        var result = new StringBuilder();
        if (isHeader)
        {
            result.Append(ETFHeaderQuotation);
            result.Append(Environment.NewLine);

            result.Append("Description1=Max steps");
            result.Append(Environment.NewLine);
            result.Append("value1,0=");
            result.Append(stepCount + 1);
            result.Append(Environment.NewLine);

            result.Append("description2=Num steps");
            result.Append(Environment.NewLine);
            result.Append("value2,0=");
            result.Append(stepCount);
            result.Append(Environment.NewLine);

            result.Append("description3=Description");
            result.Append(Environment.NewLine);
            result.Append("value3,0=");
            result.Append(value3);
            result.Append(Environment.NewLine);

            result.Append("description4=Rev Date");
            result.Append(Environment.NewLine);
            result.Append("value4,0=");
            result.Append(value4);
            result.Append(Environment.NewLine);

            result.Append("description5=Rev Who");
            result.Append(Environment.NewLine);
            result.Append("value5,0=");
            result.Append(value5);
            result.Append(Environment.NewLine);
            result.Append(Environment.NewLine);
        }
        else
        {
            result.Append("[Step ");
            result.Append(stepCount);
            result.Append(']');
            result.Append(Environment.NewLine);

            result.Append("description1=Time");
            result.Append(Environment.NewLine);
            result.Append("value1,0=");
            result.Append(value1);
            result.Append(Environment.NewLine);

            result.Append("description2=Channel");
            result.Append(Environment.NewLine);
            result.Append("value2,0=");
            result.Append(value2);
            result.Append(Environment.NewLine);

            result.Append("description3=Value");
            result.Append(Environment.NewLine);
            result.Append("value3,0=");
            result.Append(value3);
            result.Append(Environment.NewLine);

            result.Append("description4=Duration");
            result.Append(Environment.NewLine);
            result.Append("value4,0=");
            result.Append(value4);
            result.Append(Environment.NewLine);

            result.Append("description5=Note");
            result.Append(Environment.NewLine);
            result.Append("value5,0=");
            result.Append(value5);
            result.Append(Environment.NewLine);
            result.Append(Environment.NewLine);
        }

        return result.ToString();
    }

    /// <summary>
    /// Imports the ETF file.
    /// </summary>
    /// <param name="fileContent">Content of the file.</param>
    /// <returns></returns>
    public bool ImportETFFile(string? fileContent)
    {
        // Null, empty or whitespace-only content is rejected before CleanAll, so the current
        // commands survive that case.
        if (string.IsNullOrWhiteSpace(fileContent))
        {
            return false;
        }

        bool result = false;
        // Each match is one line, cut at its last character that is not whitespace or '*'. Blank
        // lines produce no match, so the fixed offsets below count only non-blank lines.
        var matches = NonBlankLineRegex().Matches(fileContent);
        var commandList = new List<Command>();
        // Content of 11 or fewer lines returns false without clearing. Once past this check,
        // CleanAll empties the sequence first, so a parse that then fails leaves it with no
        // commands.
        if (matches.Count > LinesOfETFBlock)
        {
            CleanAll();

            try
            {
                bool isHeaderRead = false;
                var contentLength = matches.Count;

                for (int i = 0; i < contentLength; i++)
                {
                    var lineStr = matches[i].Value.Trim();
                    // In the header, offsets 6, 8 and 10 are the value3, value4 and value5 lines.
                    // A second header aborts with false.
                    if (lineStr == ETFHeaderQuotation)
                    {
                        if (isHeaderRead)
                        {
                            result = false;
                            break;
                        }
                        isHeaderRead = true;
                        Description = matches[i + 6].Value.Trim().Replace("value3,0=", "");
                        ModifiedDate = matches[i + 8].Value.Trim().Replace("value4,0=", "");
                        RevWho = matches[i + 10].Value.Trim().Replace("value5,0=", "");
                        continue;
                    }

                    // A bracketed title whose channel (offset 4) and duration (offset 8) parse
                    // counts as a step. Reading past the last line throws, and the catch turns
                    // that into false.
                    if (lineStr.StartsWith('[') && lineStr.EndsWith(']') &&
                        int.TryParse(matches[i + 4].Value.Trim().Replace("value2,0=", ""), out int cType) &&
                        StringTools.TryParseDoubleWithOrWithoutCulture(matches[i + 8].Value.Trim().Replace("value4,0=", ""), out double duration))
                    {
                        if (duration < 0)
                        {
                            duration = 0;
                        }

                        // Only channels 1 to 32 become commands, so the 9999/0 filler blocks and
                        // the header title are skipped without failing.
                        if (cType > 0 && cType < 33)
                        {
                            // A start time that cannot be parsed throws here, and the catch makes
                            // the whole import return false. A start of 10 with duration 3 gives
                            // an end time of 13.
                            double startTime = double.Parse(matches[i + 2].Value.Trim().Replace("value1,0=", ""), StringTools.GetInvariantCulture());
                            var command = new Command
                            {
                                CommandStartTime = startTime,
                                SequenceCommandType = cType,
                                DeviceTypeIdentity = CurrentDeviceTypeIdentity,
                                CommandETFValue = matches[i + 6].Value.Trim().Replace("value3,0=", ""),
                                CommandEndTime = startTime + duration,
                                CommandNote = matches[i + 10].Value.Trim().Replace("value5,0=", "")
                            };

                            // The first command that RunSequenceTools rejects aborts the import
                            // with false.
                            if (!RunSequenceTools.IsValidCommandItem(this, command))
                            {
                                result = false;
                                break;
                            }

                            commandList.Add(command);
                        }
                    }

                    // Set after every line that does not abort. A file that reads cleanly ends
                    // true, unless no header was seen.
                    result = true;
                }

                if (!isHeaderRead)
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
                result = false;
            }
        }

        // Commands are added only after a successful parse, so a failed import never adds a
        // partial list.
        if (result)
        {
            RunSequenceTools.AddACommandList(this, commandList);
        }

        return result;
    }

    /// <summary>
    /// Imports the ETH file.
    /// </summary>
    /// <param name="fileContent">Content of the file.</param>
    /// <returns></returns>
    public bool ImportETFHFile(string? fileContent)
    {
        return ImportETFFile(fileContent);
    }

    /// <summary>
    /// Generates the etfx file.
    /// </summary>
    /// <returns></returns>
    protected string GenerateETFXFile()
    {
        // Returns an empty string for an empty list. Otherwise it writes the seven-line header, a
        // blank line and one eight-line block per command, with no filler.
        var result = new StringBuilder();
        if (CommandList.Count > 0)
        {
            result.Append("[ETFVersion]" + Environment.NewLine);
            result.Append("DESCRIPTION=" + Description + Environment.NewLine);
            result.Append("DATE=" + ModifiedDate + Environment.NewLine);
            result.Append("REV=" + RevWho + Environment.NewLine);
            result.Append("LEVEL=" + LevelNameFor2700ETFX + Environment.NewLine);
            result.Append("INSTRUMENT=" + InstrumentNameFor2700ETFX + Environment.NewLine);
            result.Append("METHOD=" + MethodNameFor2700ETFX + Environment.NewLine + Environment.NewLine);
            int commandCount = CommandList.Count;
            for (int i = 0; i < commandCount; i++)
            {
                result.Append(GenerateETFXFileBlock(i, CommandList[i]));
            }
        }

        return result.ToString();
    }

    /// <summary>
    /// Writes one eight-line step. Start and duration are rounded half up, and the value, eguvalue
    /// and rawvalue lines depend on the channel. The importer reads the eguvalue line back as
    /// CommandETFValue.
    /// </summary>
    private static string GenerateETFXFileBlock(int stepIndex, Command item)
    {
        var result = new StringBuilder();

        result.Append("[Step " + stepIndex.ToString() + "]" + Environment.NewLine);
        result.Append("start=" + Convert.ToInt32(Math.Floor(item.CommandStartTime + 0.5)).ToString() + Environment.NewLine);
        result.Append("channel=" + item.SequenceCommandType.ToString() + Environment.NewLine);

        string valueToOutput = "";
        string valueEGUToOutput;
        string valueRawToOutput; ;
        // For these channels only an ETF value of exactly "1" after trimming counts as on, giving
        // value ON and 1 for both eguvalue and rawvalue. Any other text writes an empty value and
        // 0.
        if ((item.SequenceCommandType >= 5 && item.SequenceCommandType <= 15) ||
            (item.SequenceCommandType == 19) ||
            (item.SequenceCommandType >= 40 && item.SequenceCommandType <= 45))
        {
            // Command Type - 5 ~ 15, 19, 40 - 45
            if (Convert.ToString(item.CommandETFValue)!.Trim() == "1")
            {
                valueToOutput = "ON";
                valueEGUToOutput = "1";
                valueRawToOutput = valueEGUToOutput;
            }
            else
            {
                valueEGUToOutput = "0";
                valueRawToOutput = valueEGUToOutput;
            }
        }
        else if (item.SequenceCommandType == 30)
        {
            // Command Type - 30
            valueEGUToOutput = "0";
            // Channel 30 ignores the stored value: value is empty, eguvalue is 0 and rawvalue is
            // -1.
            valueRawToOutput = "-1";
        }
        else
        {
            // Command Type - not specified above
            valueToOutput = item.CommandETFValue!;
            valueEGUToOutput = item.CommandETFValue!;
            valueRawToOutput = item.CommandETFValue!;
        }
        result.Append("value=" + valueToOutput + Environment.NewLine);
        result.Append("eguvalue=" + valueEGUToOutput + Environment.NewLine);
        result.Append("rawvalue=" + valueRawToOutput + Environment.NewLine);

        result.Append("duration=" + Convert.ToInt32(Math.Floor(item.CommandEndTime - item.CommandStartTime + 0.5)).ToString() + Environment.NewLine);
        result.Append("notes=" + item.CommandNote + Environment.NewLine + Environment.NewLine);

        return result.ToString();
    }

    /// <summary>
    /// Imports the ETFX file.
    /// </summary>
    /// <param name="fileContent">Content of the file.</param>
    /// <returns></returns>
    public bool ImportETFXFile(string? fileContent)
    {
        // Empty content is rejected before CleanAll, so the existing commands are kept.
        if (string.IsNullOrWhiteSpace(fileContent))
        {
            return false;
        }

        bool result = false;
        var matches = NonBlankLineRegex().Matches(fileContent);
        var commandList = new List<Command>();
        // Fewer than 15 non-blank lines returns false without clearing. After CleanAll, a later
        // failure leaves the sequence empty.
        if (matches.Count >= LinesOfEFTXHeader + LinesOfETFXBlock)
        {
            CleanAll();

            try
            {
                // Header values are read by position from matches 1 to 6. Match 0 is assumed to be
                // the "[ETFVersion]" title and is not checked.
                Description = matches[1].Value.Trim().Replace("DESCRIPTION=", "");
                ModifiedDate = matches[2].Value.Trim().Replace("DATE=", "");
                RevWho = matches[3].Value.Trim().Replace("REV=", "");
                LevelNameFor2700ETFX = matches[4].Value.Trim().Replace("LEVEL=", "");
                InstrumentNameFor2700ETFX = matches[5].Value.Trim().Replace("INSTRUMENT=", "");
                MethodNameFor2700ETFX = matches[6].Value.Trim().Replace("METHOD=", "");
                double duration = 0;
                // Set before the step loop, so a valid header followed by no bracketed steps still
                // imports as success with an empty list.
                result = true;
                for (int i = 7; i < matches.Count; i++)
                {
                    var lineStr = matches[i].Value.Trim();
                    // Every bracketed line from index 7 on starts a step. Steps whose start or
                    // channel does not parse are skipped silently, not rejected.
                    if (lineStr.StartsWith('[') && lineStr.EndsWith(']'))
                    {
                        var command = new Command();
                        bool isShortFormStep = false;
                        int step = 2;
                        var durationLine = "";
                        // A full block has its duration line six lines after the title. If that
                        // line is missing or does not start with "duration=", the block is read in
                        // the short layout.
                        if (i + 6 < matches.Count)
                        {
                            durationLine = matches[i + 6].Value.Trim();
                        }

                        if (!durationLine.StartsWith("duration="))
                        {
                            isShortFormStep = true;
                        }

                        // ETFX steps always get the 2700 legacy identity, whatever
                        // CurrentDeviceTypeIdentity is.
                        command.DeviceTypeIdentity = Types.DeviceTypeIdentity.Instrument2700Legacy;
                        var cType = 0;
                        if (StringTools.TryParseDoubleWithOrWithoutCulture(matches[i + 1].Value.Trim().Replace("start=", ""), out double startTime) &&
                            int.TryParse(matches[i + 2].Value.Trim().Replace("channel=", ""), out cType))
                        {
                            command.CommandStartTime = startTime;
                            command.SequenceCommandType = cType;
                            if (isShortFormStep)
                            {
                                // In the short layout the duration is four lines after the title
                                // and the notes five, and the value is forced to "0". A duration
                                // that does not parse becomes 1 s, and a negative one becomes 0.
                                if (!StringTools.TryParseDoubleWithOrWithoutCulture(matches[i + 6 - step].Value.Trim().Replace("duration=", ""), out duration))
                                {
                                    duration = 1;
                                }

                                if (duration < 0)
                                {
                                    duration = 0;
                                }

                                command.CommandETFValue = "0";
                                command.CommandEndTime = command.CommandStartTime + duration;
                                command.CommandNote = matches[i + 7 - step].Value.Trim().Replace("notes=", "");
                            }
                            else
                            {
                                if (!StringTools.TryParseDoubleWithOrWithoutCulture(durationLine.Replace("duration=", ""), out duration))
                                {
                                    duration = 1;
                                }

                                if (duration < 0)
                                {
                                    duration = 0;
                                }

                                // Full blocks take the value from the eguvalue line at offset 4
                                // and the notes from offset 7. An unparseable duration also
                                // becomes 1 s here.
                                command.CommandETFValue = matches[i + 4].Value.Trim().Replace("eguvalue=", "");
                                command.CommandEndTime = command.CommandStartTime + duration;
                                command.CommandNote = matches[i + 7].Value.Trim().Replace("notes=", "");
                            }

                            // As in ETF import, the first invalid command aborts the whole import
                            // with false.
                            if (!RunSequenceTools.IsValidCommandItem(this, command))
                            {
                                result = false;
                                break;
                            }

                            commandList.Add(command);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                DebugTools.HandleException(ex);
            }
        }

        if (result)
        {
            RunSequenceTools.AddACommandList(this, commandList);
        }

        return result;
    }

    /// <summary>
    /// Matches one line's text up to its last character that is not whitespace or '*'. Lines made
    /// only of blanks or asterisks yield no match, and matches never span a line break.
    /// </summary>
    [GeneratedRegex(@".*[^\s*\r\n]")]
    private static partial Regex NonBlankLineRegex();
    #endregion
}
