/*
 * Drives 2600 and 2700 instruments, their detector boards and a built-in or external auto sampler
 * over serial ports. Instrument commands are ASCII frames made of a prefix, a device id, a comma,
 * a one-letter code, any arguments and CR. Each is sent under a port mutex and judged by the
 * E-code in its reply. A timer either reads AD24 lines from Go batches of up to 500 lines, or
 * feeds raw board bytes into a frame parser; both paths raise data events. The device id and
 * prefix are recomputed from the connected type and version, so connecting and type detection must
 * come before any command.
 */
using LiteDB;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using WelmeTia.Devices.AS;
using WelmeTia.Devices.DataFrame;
using WelmeTia.Devices.DataFrame.StatusReturnResults;
using WelmeTia.IO.Ports;
using WelmeTia.Utilities;
using static WelmeTia.Devices.Device26002700;
using static WelmeTia.IO.VidPid;
using SerialPort = WelmeTia.IO.Ports.SerialPort;

namespace WelmeTia.Devices
{
    /// <summary>
    /// The instrument senders below share one shape. Each builds the frame before locking, waits on
    /// the instrument port mutex, discards waiting input, sends, and reads up to CRLF or the
    /// timeout. It then discards input again, checks the reply with Check26002700_Response and
    /// raises an info event at every failure point. They differ mainly in which error codes they
    /// accept and which timeout they read with.
    /// </summary>
    public class Device26002700 : BaseDevice26002700
    {
        /// <summary>
        /// Number of the next AD24 line to request with the read command. PrepareAD24Polling sets
        /// it to 1, and only SendReadADDataCommand moves it on, after a line whose data held at
        /// least one number. It is also passed with each data event, so listeners see which line
        /// arrived.
        /// </summary>
        protected int currentAD24ReadingLineCounter;
        /// <summary>
        /// Line count of the current Go batch. StartAD24Polling always passes 500. The polling tick
        /// compares the counter against it to decide whether to read another line or to resend Go.
        /// </summary>
        protected int currentAD24ReadingLineTotal;

        /// <summary>
        /// Read timeout in milliseconds for the replies to Done, Go, read, parameter-set, activate
        /// and reset commands.
        /// </summary>
        public const int COMPorts26002700CommandTimeOut = 1000;
        /// <summary>
        /// Read timeout in milliseconds used only by SendStatusReturnCommand, so a missing status
        /// reply fails four times faster than other commands.
        /// </summary>
        public const int COMPortsStatusReturnOf26002700CommandTimeOut = 250;
        /// <summary>
        /// Base offset that GetFirstComaIndexOfResponse adds to the device id length, for a 2600
        /// and for any type not listed there.
        /// </summary>
        protected const int FirstComaIndexOf2600Response = 5;
        /// <summary>
        /// Base offset for a 2700 in GetFirstComaIndexOfResponse. It is one less than the 2600
        /// value.
        /// </summary>
        protected const int FirstComaIndexOf2700Response = 4;
        /// <summary>
        /// Byte that must open a detector frame. Process2700BoardFrame starts collecting only when
        /// it meets this value while searching.
        /// </summary>
        protected const byte HeaderOf2700DetectorFrame = 68;
        /// <summary>
        /// Required value of the second byte of a detector frame. Any other value right after a
        /// header sends the parser back to searching for a header.
        /// </summary>
        protected const byte LengthOf2700DetectorFrame = 47;

        /// <summary>
        /// ADC type handed to every ReadFrameOf2700Board built in this class, both from the raw
        /// port stream and from the status-return path. It must therefore be set before frames are
        /// parsed.
        /// </summary>
        public Types.BoardADCType CurrentBoardADCType { get; set; }
        public Types.MFCType CurrentMFCType { get; set; }

        /// <summary>
        /// Request: prefix, device id, ',' command code [arguments] CR. Reply: prefix, device id, ',' Exx ',' body CR LF, E00 meaning OK.
        /// </summary>
        /// <param name="isForEvteRia">EvteRia reads the AD12 status through its sequences, so AD24 polling then sends no status request of its own.</param>
        public Device26002700(bool isForEvteRia = true) : base(Types.LegacyInstrumentTypeOf26002700.Instrument2600)
        {
            // Fixed for the life of the instance. PollingWorkInThreadProc reads it after every
            // AD24 line to decide whether to add a status request.
            IsForEvteRia = isForEvteRia;
            // The MFC that RunSequence.StartSequence assumes when given none.
            CurrentMFCType = Types.MFCType.MFC500;

            // Created disabled, so no tick arrives before StartAD24Polling has set the interval
            // and enabled it. Elapsed runs on thread-pool threads, so ticks can overlap;
            // PollingWorkInThread guards against that itself.
            PollingTimer = new System.Timers.Timer() { Enabled = false };
            PollingTimer.Elapsed += PollingTimerTick;
            // Copied once at construction. The sequence cycle of this instance does not follow
            // later changes to the sequence setting.
            PollingCycleOfSequence26002700 = Sequence.RunSequence.SequenceCycleOfSequence26002700;

            // The 2600's AD24 reads 0 to 5.0 at full scale (BaseLineConversion).
            MaxOutputOf2600 = 5.0;
            MinOutputOf2600 = 0.0;

            // ComaByte is the separator searched for when splitting replies. ComaByteArray is
            // merged between fields by the command generators, and ComaString joins code and body
            // in log text.
            ComaByte = StringTools.StringToAscByte(",");
            ComaByteArray = new List<byte> { ComaByte };
            ComaString = ",";
            // CR ends every request built by GenerateCommand. CRLF is the terminator for
            // instrument replies.
            CR = new List<byte> { 13 };
            LF = new List<byte> { 10 };
            CRLF = new List<byte> { 13, 10 };
            // Get26002700ResponseBody drops the two bytes that end a reply.
            AcknowledgeFrameEndFlag = CRLF.ToArray();

            // First byte of the code field in a reply. Check26002700_Response compares codes
            // against the lists below only when the reply's code field starts with this byte.
            CommandResponseCode = StringTools.StringToAscByte("E");
            // Codes are compared whole against these three-character lists. E00 is success, and
            // only E01, E51, E54 and E72 get any special handling in Check26002700_Response.
            OkResponseCode = new List<byte>(StringTools.StringToAscBytes("E00"));
            E01ErrorCode = new List<byte>(StringTools.StringToAscBytes("E01"));
            E72ErrorCode = new List<byte>(StringTools.StringToAscBytes("E72"));
            E51ErrorCode = new List<byte>(StringTools.StringToAscBytes("E51"));
            E54ErrorCode = new List<byte>(StringTools.StringToAscBytes("E54"));

            // One-letter command codes placed right after the first comma of each request. Any
            // number that follows is appended with no separator, so a Go for 500 lines carries
            // G500 followed by CR.
            StatusReturnCommandCode = new List<byte>(StringTools.StringToAscBytes("!"));
            ParameterSetCommandCode = new List<byte>(StringTools.StringToAscBytes("P"));
            ActivateCommandCode = new List<byte>(StringTools.StringToAscBytes("A"));
            DoneCommandCode = new List<byte>(StringTools.StringToAscBytes("D"));
            GoCommandCode = new List<byte>(StringTools.StringToAscBytes("G"));
            ReadADDataCommandCode = new List<byte>(StringTools.StringToAscBytes("R"));
            ResetSyrelorInstrumentCommandCode = new List<byte>(StringTools.StringToAscBytes("Z"));

            // Byte forms of the sampler OK and ERR markers. The send path in this class compares
            // reply text through CheckSucceededResponse instead.
            AutoSamplerOKResponse = new List<byte>(StringTools.StringToAscBytes(AutoSamplerSuccessfulResponseOK));
            AutoSamplerErrorResponse = new List<byte>(StringTools.StringToAscBytes("ERR"));

            // Guards the instrument port. The built-in sampler sends on the same port under the
            // same mutex, so a sampler command and an instrument command never interleave there.
            InstrumentCOMPortAccessMutex = new Mutex();
            // Guards only the external sampler port; instrument commands never take it.
            ExternalAutoSamplerCOMPortAccessMutex = new Mutex();
            // Outer lock that SendAutoSamplerCommand takes before either port mutex, so sampler
            // commands run one at a time whichever port they use.
            AutoSamplerAccessMutex = new Mutex();
            // Long enough for a command queued behind a reset, which may wait 25 s for its reply.
            AutoSamplerAccessMutexWaitTimeOut = 30_000;

            // Raw detector bytes kept between reads. A frame whose bytes arrive over several reads
            // is parsed once enough of it has been queued.
            ReadingsOf2700BoardQueue = new ConcurrentQueue<byte>();
        }


        /// <summary>
        /// One sampler object per port type. Which one is in use is decided by
        /// IsUsingExternalAutoSampler each time AutoSamplerDevice is read.
        /// </summary>
        internal AutoSampler AutoSamplerDevice_BuiltInAS { get; private set; }
        internal AutoSampler AutoSamplerDevice_ExternalAS { get; private set; }
        public bool IsUsingExternalAutoSampler { get; private set; }
        /// <summary>
        /// Switching this flag changes which stored sampler, port and port mutex later sampler
        /// commands use. It does not open or close any port.
        /// </summary>
        public void SetUsingExternalAutoSampler(bool isUsingExternalAS) => IsUsingExternalAutoSampler = isUsingExternalAS;
        /// <summary>
        /// Null when the chosen slot was never filled. Every sampler command in this class checks
        /// for null before building a command.
        /// </summary>
        public AutoSampler AutoSamplerDevice
        {
            get
            {
                return IsUsingExternalAutoSampler ? AutoSamplerDevice_ExternalAS : AutoSamplerDevice_BuiltInAS;
            }
        }
        /// <summary>
        /// A null sampler is ignored, so a slot cannot be cleared here. IsUsingExternalAutoSampler
        /// must be set first, because it picks the slot that receives the object.
        /// </summary>
        public void SetAutoSampler(AutoSampler autoSampler)
        {
            if (autoSampler != null)
            {
                if (IsUsingExternalAutoSampler == true)
                    AutoSamplerDevice_ExternalAS = autoSampler;
                else
                    AutoSamplerDevice_BuiltInAS = autoSampler;
            }
        }

        public bool IsForEvteRia { get; private set; }
        /// <summary>
        /// Backing value for IsPolling: 1 while polling, 0 otherwise. It is written with
        /// Interlocked.Exchange because the timer thread and callers both use it.
        /// </summary>
        int _m_isPolling = 0;
        /// <summary>
        /// Set true by StartAD24Polling and cleared by StopAD24Polling or by a failed tick. A false
        /// value makes the next tick call StopAD24Polling, which disables the timer.
        /// </summary>
        public bool IsPolling
        {
            get
            {
                return _m_isPolling == 1;
            }
            set
            {
                if (value)
                {
                    Interlocked.Exchange(ref _m_isPolling, 1);
                }
                else
                {
                    Interlocked.Exchange(ref _m_isPolling, 0);
                }
            }
        }


        /// <summary>
        /// Elapsed handler. Overlapping ticks are possible with this timer, and the gate in
        /// PollingWorkInThread drops a tick that arrives while another is still running.
        /// </summary>
        protected void PollingTimerTick(object sender, System.EventArgs e)
        {
            PollingWorkInThread();
        }

        /// <summary>
        /// Gate value used only by PollingWorkInThread. It starts at 1, which means open.
        /// </summary>
        static int canEnter = 1;
        /// <summary>
        /// One polling step. For AD24 instruments it reads the next line, or drains and resends Go
        /// once the batch is used up. For detector boards it reads the port into the frame parser.
        /// It then raises the polling event, or clears IsPolling if the step failed.
        /// </summary>
        protected void PollingWorkInThread()
        {
            // Single-entry gate for the polling tick: the first caller swaps 1 to 0 and proceeds;
            // any overlapping tick sees 0 and returns at once. canEnter is static, so the gate is
            // shared by every Device26002700 instance, not held per device.
            if (Interlocked.CompareExchange(ref canEnter, 0, 1) == 0) return;

            try
            {
                // IsPolling is read inside the gate, so a stop requested between ticks is seen on
                // the next tick.
                if (IsPolling)
                {
                    // Stays false for any instrument type not listed in the switch, and the code
                    // below then clears IsPolling.
                    bool polled = false;

                    switch (CurrentLegacyInstrumentType)
                    {
                        case Types.LegacyInstrumentTypeOf26002700.Instrument2600:
                        case Types.LegacyInstrumentTypeOf26002700.Instrument2700:
                            {
                                // The line counter starts at 1 (PrepareAD24Polling) and is
                                // incremented per successful line read, so lines 1..Total-1 are
                                // polled here; once it reaches Total the Go batch is treated as
                                // used up and re-armed below.
                                if (currentAD24ReadingLineCounter < currentAD24ReadingLineTotal)
                                {
                                    // A read that fails ends polling through the false result. A
                                    // reply with no numbers still returns true and leaves the
                                    // counter unchanged, so the same line is asked for again on
                                    // the next tick.
                                    polled = PollingWorkInThreadProc();
                                }
                                else // Reset AD24 command and polling counter
                                {
                                    // The timer is stopped before re-arming so no further tick
                                    // fires while the Go command is resent; StartAD24Polling turns
                                    // it back on when it succeeds.
                                    PollingTimer.Enabled = false;

                                    // Two extra reads are issued against the current counter to
                                    // drain any data still pending before a new Go batch is
                                    // requested.
                                    PollingWorkInThreadProc();
                                    PollingWorkInThreadProc();// Temporarily to flush any extra data left
                                    // needToReset false: no Done command is sent; the Go command
                                    // is resent and the counter goes back to 1.
                                    polled = StartAD24Polling(false, false);
                                }
                            }
                            break;
                        case Types.LegacyInstrumentTypeOf26002700.Instrument2700_2537Detector:
                        case Types.LegacyInstrumentTypeOf26002700.InstrumentUDMDetector:
                            // The result is true whenever the port could be read at all. A quiet
                            // board therefore keeps polling, and only a busy mutex, a closed port
                            // or an exception stops it.
                            polled = ReadDataFrameFrom2700Detector(true);
                            break;
                    }

                    if (polled)
                    {
                        // IsPolling is read again because StopAD24Polling may have cleared it on
                        // another thread while this read ran. The polling event is then skipped.
                        if (IsPolling == true)
                            RaiseInstrumentIsPollingEvent();
                    }
                    else
                    {
                        // Any failed poll clears IsPolling; the next tick then takes the else
                        // branch and calls StopAD24Polling, which disables the timer.
                        IsPolling = false;
                    }
                }
                else
                {
                    // Called with needToReset false, so no Done command is sent. This turns the
                    // timer off and raises the stopped event.
                    StopAD24Polling(false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so the timer thread keeps running, and the
                // gate below is still reopened.
                DebugTools.HandleException(ex);
            }

            // Reopens the gate. This sits after the try/catch rather than in a finally; the catch
            // handles every Exception, so control still reaches here after a failure in the body.
            Interlocked.Exchange(ref canEnter, 1);
        }
        /// <summary>
        /// Reads one AD24 line. When that line carried numbers and the instance is not for EvteRia,
        /// it follows with a status request chosen by device identity.
        /// </summary>
        bool PollingWorkInThreadProc()
        {
            // gotAD24Data is set only when a line with numeric data was parsed; an "AD24 data is
            // not avaliable" reply still returns true but leaves it false, so the status request
            // below is skipped.
            bool polled = PollAD24Line(CurrentDeviceTypeIdentity, out bool gotAD24Data);

            // This polling 'heart beat' needs to include status return commands such as AD20,
            // because the 2600 return message cannot be picked up automatically
            if (!IsForEvteRia && gotAD24Data == true)
            {
                // Identities not listed here get the line read only, with no extra status request.
                switch (CurrentDeviceTypeIdentity)
                {
                    case Types.DeviceTypeIdentity.BeginFlag:
                    case Types.DeviceTypeIdentity.Instrument2600HMI:
                        {
                            // The AD20 status result is discarded here; SendStatusReturnCommand
                            // raises its status event itself, which is what the heartbeat needs.
                            bool isSucceeded = CheckAD12StatusFor2600_20(CurrentDevId, out StatusReturn2600_20_AD12 object2600_20, false);
                            break;
                        }
                    case Types.DeviceTypeIdentity.Instrument2700Legacy:
                        {
                            // The frame read raises its own board-data event with isBoardReading
                            // false. The return value is not used, so a failed frame read does not
                            // stop polling.
                            bool isSucceeded = Read2700FrameVia2700Instrument(out DataFrame.ReadFrameOf2700Board readFrameOf2700Board, true);
                            break;
                        }
                }
            }

            // Only the line read decides the outcome of the tick. A failed status request after it
            // does not change polling.
            return polled;
        }


        #region Instrument connectivity



        /// <summary>
        /// A port object can exist while closed, so both the null check and the port's own
        /// connection state decide the answer.
        /// </summary>
        public bool IsInstrumentConnected()
        {
            return InstrumentAndBuiltInASCOMPort != null && InstrumentAndBuiltInASCOMPort.IsConnected();
        }
        /// <summary>
        /// After ConnectToInstrument without an external sampler this is false, because that port
        /// stays null.
        /// </summary>
        public bool IsExternalASConnected()
        {
            return ExternalAutoSamplerCOMPort != null && ExternalAutoSamplerCOMPort.IsConnected();
        }

        /// <summary>
        /// Can only open one 2600/2700, including its built-in AS, unless isChosenToUseExternalAS == true; 
        /// </summary>
        public bool ConnectToInstrument(
                string instrumentAndBuiltInAS_COMPortName,
                string externalAS_COMPortName, bool isChosenToUseExternalAS,
                int ExtraReadDelay = 0,
                         int bRate = Constants.InstrumentBaudRate,
                                   Parity cParity = Parity.None,
                                            StopBits cStopBits = StopBits.One,
                                                    Handshake cHandshake = Handshake.None,
                                                         int cDataBits = 8,
                                                             int dDataReceivedThreshold = 10)
        {
            // Closes both ports, releases both COM mutexes and clears serial number and water
            // alarm state first, so a reconnect never reuses a half-open port.
            ClearCOMPortAndInstrument();

            // 1) Always open instrument's own COM port for communication with instrument:
            bool done = OpenInstrumentAndBuiltInAS_COMPort(instrumentAndBuiltInAS_COMPortName, ExtraReadDelay, bRate, cParity, cStopBits, cHandshake, cDataBits, dDataReceivedThreshold);

            // 2) If an additional extenal auto sampler is selected, open the corresponding COM port for injection:
            //    When built-in autosampler is in use, external autosmapler COM port has to be null:
            if (isChosenToUseExternalAS == true && done == true)
                OpenExternalAS_COMPort(externalAS_COMPortName, 0, Constants.AutoSamplerBaudRate, Parity.None, StopBits.One, Handshake.None, 8, 10);

            // The external port's result is not part of the return value. A failed external open
            // still leaves the instrument connected and returns true.
            return done;
        }



        /// <summary>
        /// Reuses an existing port object, so the error and traffic handlers are attached only once
        /// per object. ClearCOMPortAndInstrument nulls the field, so every connect through
        /// ConnectToInstrument builds a new object.
        /// </summary>
        protected bool OpenInstrumentAndBuiltInAS_COMPort(string COMPortName,
            int ExtraReadDelay = 0,
            int bRate = Constants.InstrumentBaudRate,
                      Parity cParity = Parity.None,
                               StopBits cStopBits = StopBits.One,
                                       Handshake cHandshake = Handshake.None,
                                            int cDataBits = 8,
                                                int dDataReceivedThreshold = 10)
        {
            if (InstrumentAndBuiltInASCOMPort == null)
            {
                InstrumentAndBuiltInASCOMPort = new SerialPort();
                // Port errors and raw traffic in both directions are forwarded to this class's own
                // events.
                InstrumentAndBuiltInASCOMPort.OnCOMPortGeneralError += COMPortGeneralErrorHandler;
                InstrumentAndBuiltInASCOMPort.OnCOMPortCommunicating += Port_OnCOMPortCommunicating;
            }

            try
            {
                // An exception while opening is logged and reported as false instead of being
                // thrown to the caller.
                InstrumentAndBuiltInASCOMPort.OpenCOMPort(COMPortName, ExtraReadDelay, bRate, cParity, cStopBits, cHandshake, cDataBits, dDataReceivedThreshold);
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
                return false;
            }

            // Success is judged by the port's own connection state, not just by the absence of an
            // exception.
            return IsInstrumentConnected();
        }

        /// <summary>
        /// Same steps as the instrument port, for the external sampler. ConnectToInstrument calls
        /// it with the sampler baud rate and no extra read delay.
        /// </summary>
        protected bool OpenExternalAS_COMPort(string COMPortName,
            int ExtraReadDelay = 0,
            int bRate = Constants.AutoSamplerBaudRate,
                      Parity cParity = Parity.None,
                               StopBits cStopBits = StopBits.One,
                                       Handshake cHandshake = Handshake.None,
                                            int cDataBits = 8,
                                                int dDataReceivedThreshold = 10)
        {

            if (ExternalAutoSamplerCOMPort == null)
            {
                ExternalAutoSamplerCOMPort = new SerialPort();
                ExternalAutoSamplerCOMPort.OnCOMPortGeneralError += COMPortGeneralErrorHandler;
                ExternalAutoSamplerCOMPort.OnCOMPortCommunicating += Port_OnCOMPortCommunicating;
            }

            try
            {
                ExternalAutoSamplerCOMPort.OpenCOMPort(COMPortName, ExtraReadDelay, bRate, cParity, cStopBits, cHandshake, cDataBits, dDataReceivedThreshold);
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
                return false;
            }

            return IsExternalASConnected();

        }

        /// <summary>
        /// Runs the same cleanup that precedes every connect. IsPolling and the timer are left as
        /// they are; StopAD24Polling deals with those.
        /// </summary>
        public void Disconnect()
        {
            ClearCOMPortAndInstrument();
        }

        /// <summary>
        /// Order of cleanup: the serial number, then the water alarm state, then each port is
        /// closed and dropped, and last both port mutexes are released.
        /// </summary>
        protected void ClearCOMPortAndInstrument()
        {
            // Stays empty until ReadSerialNumberAndFMRevision or UpdateSerialNumber sets it again.
            SerialNumber = string.Empty;

            ClearWaterSensorAlarmStatus();

            // The null-conditional close means a missing port is skipped rather than failing the
            // cleanup.
            InstrumentAndBuiltInASCOMPort?.CloseCOMPort();
            InstrumentAndBuiltInASCOMPort = null;

            ExternalAutoSamplerCOMPort?.CloseCOMPort();
            ExternalAutoSamplerCOMPort = null;

            try
            {
                // ReleaseMutex throws when the calling thread does not own the mutex; that is
                // expected here and only logged, so disconnect proceeds either way.
                InstrumentCOMPortAccessMutex.ReleaseMutex();
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
            }

            try
            {
                ExternalAutoSamplerCOMPortAccessMutex.ReleaseMutex();
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
            }
        }
        #endregion

        // AD24 data polling and reading actions.

        #region AD24 line polling actions.

        protected bool IsTheFirstReading { get; set; }

        /// <summary>
        /// Arms polling for the current instrument type. AD24 instruments optionally get a Done
        /// command, then a Go batch of 500 lines; detector boards only have their input cleared.
        /// When that works it raises the started event and enables the timer. The polling tick
        /// calls it again with both flags false to re-arm a used-up batch.
        /// </summary>
        public bool StartAD24Polling(bool needToReset, bool needToCreateNewRawFile)
        {
            bool polled = false;
            // needToReset doubles as the "first reading" flag: the next received line or frame is
            // flagged as first, then the flag is cleared by the reader.
            IsTheFirstReading = needToReset;

            // The starting event is raised only on a reset start. Re-arming from the tick passes
            // false and raises none.
            if (IsTheFirstReading == true)
                RaiseInstrumentStartingPollingEvent();

            switch (CurrentLegacyInstrumentType)
            {
                case Types.LegacyInstrumentTypeOf26002700.Instrument2600:
                case Types.LegacyInstrumentTypeOf26002700.Instrument2700:
                    {
                        // The interval is set here, before the timer is enabled at the end of the
                        // method.
                        PollingTimer.Interval = PollingCycleOfAD2426002700;
                        if (needToReset == true)
                        {
                            // With reset, polling starts only if both the Done command and the Go
                            // batch succeed; without reset, the Go result is ignored and polling
                            // is always started.
                            if (SendDoneCommand(CurrentDevId, CurrentDeviceTypeIdentity, true) == true && PrepareAD24Polling(Device26002700.MaxNumberOfLineForGoCommand, CurrentDeviceTypeIdentity) == true)
                            {
                                polled = true;
                                IsPolling = true;
                            }
                        }
                        else
                        {
                            PrepareAD24Polling(MaxNumberOfLineForGoCommand, CurrentDeviceTypeIdentity);
                            polled = true;
                            IsPolling = true;
                        }

                        break;
                    }
                case Types.LegacyInstrumentTypeOf26002700.Instrument2700_2537Detector:
                case Types.LegacyInstrumentTypeOf26002700.InstrumentUDMDetector:
                    {
                        // Detector boards stream frames unsolicited, so stale bytes are dropped
                        // before polling at the faster board cycle.
                        SafeDiscardInBuffer();
                        PollingTimer.Interval = PollingCycleOf2700Board;
                        polled = true;
                        IsPolling = true;
                        break;
                    }
            }

            if (polled == true)
            {
                // needToCreateNewRawFile only travels to listeners with this event; the method
                // does nothing else with it.
                RaiseInstrumentStartedPollingEvent(needToCreateNewRawFile);
                // The timer is enabled last, after IsPolling is set and listeners are told polling
                // started, so the first tick sees a consistent state.
                PollingTimer.Enabled = true;
            }

            // Stays false for instrument types not listed in the switch, and the timer is then not
            // enabled.
            return polled;
        }

        /// <summary>
        /// Sends the Go commands for a new batch of duration lines and puts the line counter back
        /// to 1. It is used both when polling starts and when a used-up batch is re-armed.
        /// </summary>
        protected bool PrepareAD24Polling(int duration, Types.DeviceTypeIdentity deviceTypeIdentity = Types.DeviceTypeIdentity.BeginFlag)
        {
            bool done = false;

            try
            {
                // 2600-family devices first get a zero-line Go to reinitialise AD24 data; its
                // result is not checked, only the second Go decides success.
                if (deviceTypeIdentity == Types.DeviceTypeIdentity.BeginFlag || deviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2600HMI)
                {
                    SendGoCommandWithRetries(CurrentDevId, NumberOfLineForStopGoCommand, deviceTypeIdentity, true);
                }

                // Example: duration 500 sends G500, and SendGoCommandWithRetries accepts it only
                // when the body equals the expected nonzero Go reply.
                done = SendGoCommandWithRetries(CurrentDevId, duration, deviceTypeIdentity, true);

                // Counter and total are set even when the Go command failed; the caller decides
                // from the return value whether polling runs.
                currentAD24ReadingLineTotal = duration;
                currentAD24ReadingLineCounter = 1;
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
            }

            return done;
        }


        /// <summary>
        /// End line: currentAD24ReadingLineCounter == currentAD24ReadingLineTotal + 1
        /// </summary>
        protected bool PollAD24Line(Types.DeviceTypeIdentity deviceTypeIdentity, out bool gotAD24Data)
        {
            // The read uses the current line counter; SendReadADDataCommand advances it only when
            // data was parsed.
            return SendReadADDataCommand(CurrentDevId, currentAD24ReadingLineCounter, deviceTypeIdentity, out gotAD24Data, out List<double> dataList, true);
        }
        /// <summary>
        /// Clears IsPolling and disables the timer before anything else, so a new tick will not
        /// start work. A tick already past the gate can still finish its current read.
        /// </summary>
        public bool StopAD24Polling(bool needToReset)
        {
            bool done = false;

            try
            {
                IsPolling = false;
                PollingTimer.Enabled = false;

                // Detector boards have no Done command: only the input buffer and the frame queue
                // are cleared. A frame partly assembled in readBuffer is not reset here, but
                // FlagOfReadingsOf2700Board may still be mid-frame.
                if (CurrentLegacyInstrumentType == Types.LegacyInstrumentTypeOf26002700.Instrument2700_2537Detector || CurrentLegacyInstrumentType == Types.LegacyInstrumentTypeOf26002700.InstrumentUDMDetector)
                {
                    SafeDiscardInBuffer();
                    ReadingsOf2700BoardQueue.Clear();
                }
                else//always need to send done command
                {
                    // With needToReset false nothing is sent to an AD24 instrument, so this only
                    // stops local polling.
                    if (needToReset == true)
                        SendDoneCommand(CurrentDevId, CurrentDeviceTypeIdentity, true);
                }
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
            }
            finally
            {
                // done is set in finally, so this method reports true even when stopping threw.
                done = true;
            }

            // Raised on every call, including the call the tick makes after a failed poll.
            RaiseInstrumentStoppedPollingEvent();

            return done;
        }
        #endregion

        #region POLL instrument and/or Autosampler Device



        /// <summary>
        /// Probes the instrument with a Done command; detector board types count as present without
        /// a probe. Unless told to ignore the sampler, it then asks the sampler for its model
        /// status.
        /// </summary>
        public bool CheckInstrumentStatus(bool ignoreAutoSampler, out bool hasAutoSampler, out string autoSamplerResponse)
        {
            bool hasInstrument = false;

            try
            {
                switch (CurrentLegacyInstrumentType)
                {
                    case Types.LegacyInstrumentTypeOf26002700.Instrument2600:
                    case Types.LegacyInstrumentTypeOf26002700.Instrument2700:
                        {
                            // Done works as the presence check. On the serial-port legacy 2600 it
                            // returns true without any traffic, so that instrument always counts
                            // as present.
                            hasInstrument = SendDoneCommand(CurrentDevId, CurrentDeviceTypeIdentity, true);
                            break;
                        }
                    case Types.LegacyInstrumentTypeOf26002700.Instrument2700_2537Detector://i.e. EvteRia
                    case Types.LegacyInstrumentTypeOf26002700.InstrumentUDMDetector://i.e. UDM
                        {
                            hasInstrument = true;
                            break;
                        }
                }



            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
            }
            // Set before the sampler check so the out value is defined even when the sampler is
            // ignored and never contacted.
            autoSamplerResponse = string.Empty;
            // When ignoreAutoSampler is true the sampler is not contacted at all and counts as
            // present.
            bool noSamplerContacted = ignoreAutoSampler || CheckAutoSampleStatus(out autoSamplerResponse);
            // A sampler is only reported when the instrument itself answered.
            hasAutoSampler = hasInstrument && noSamplerContacted;

            return hasInstrument;
        }

        /// <summary>
        /// Sends the model status command only for 2600 and 2700 instruments. It then pushes the
        /// result into the connect status of the current sampler object, if there is one.
        /// </summary>
        public bool CheckAutoSampleStatus(out string response)
        {
            bool hasSpecialDeviceConnected = false;
            response = string.Empty;
            switch (CurrentLegacyInstrumentType)
            {
                case Types.LegacyInstrumentTypeOf26002700.Instrument2600:
                case Types.LegacyInstrumentTypeOf26002700.Instrument2700:
                    {
                        // response holds the sampler's raw reply, or the placeholder text when no
                        // sampler object exists.
                        hasSpecialDeviceConnected = SendASModelStatusCommand(out response);
                        break;
                    }
            }

            // For detector-board types no sampler command is sent, so the sampler is marked
            // disconnected.
            if (AutoSamplerDevice != null)
                AutoSamplerDevice.ChangeConnectStatus(hasSpecialDeviceConnected);

            return hasSpecialDeviceConnected;
        }

        /// <summary>
        /// Scales a raw AD24 count to the output value for the instrument family. An instrument
        /// type not listed gives 0.
        /// </summary>
        protected static double BaseLineConversion(long intReading, Types.LegacyInstrumentTypeOf26002700 instruType)
        {
            double mAReading = 0;

            //Reference: Syrelor, 26002700_TechManual_Rev00_AD.pdf, Page 10
            switch (instruType)
            {
                case Types.LegacyInstrumentTypeOf26002700.Instrument2600:
                    // 26-bit full scale mapped to 5.0: 67108864 = 2^26, so a raw 33554432 converts
                    // to 2.5.
                    mAReading = intReading * 5.0 / Constants.VoltCalcDenominatorFor2600;
                    break;
                case Types.LegacyInstrumentTypeOf26002700.Instrument2700:
                case Types.LegacyInstrumentTypeOf26002700.Instrument2700_2537Detector:
                case Types.LegacyInstrumentTypeOf26002700.InstrumentUDMDetector:
                    // Raw 7864320 converts to 4.095 exactly; raw 3932160 converts to 2.0475.
                    mAReading = intReading * 4.095 / Constants.VoltCalcDenominatorFor2700;
                    break;
            }

            return mAReading;
        }

        /// <summary>
        /// A null array gives 0 without logging. The running sum is 32-bit, so it cannot overflow
        /// for any frame-sized range.
        /// </summary>
        protected static byte BytesAddCheckSum(byte[] readings, int startIndex, int endIndex)
        {
            byte chkSum = 0;

            try
            {
                UInt32 sum = 0;

                if (readings != null)
                {
                    // Both indices are inclusive. An index past the array throws, is logged, and
                    // the checksum returns 0.
                    for (int i = startIndex; i <= endIndex; i++)
                    {
                        sum += readings[i];
                    }

                    // Sum modulo 256: bytes 200 and 100 give 300 % 256 = 44.
                    chkSum = (byte)(sum % 256);
                }
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
            }

            return chkSum;
        }

        /// <summary>
        /// Takes whatever bytes are waiting on the instrument port and hands them to
        /// Process2700BoardFrame. Parsing, events and queue updates all run while the instrument
        /// mutex is still held.
        /// </summary>
        public bool ReadDataFrameFrom2700Detector(bool isBoardReading)
        {
            bool done = false;

            // Waits up to 10 s for the instrument port; on timeout nothing is read and false is
            // returned.
            if (InstrumentCOMPortAccessMutex.WaitOne(Constants.MutexWaitingTime) == true)
            {
                try
                {
                    if (InstrumentAndBuiltInASCOMPort != null && IsInstrumentConnected() == true)
                    {
                        // Called without a terminator or timeout. A null result is treated as
                        // nothing received.
                        byte[] readingBytes = InstrumentAndBuiltInASCOMPort.ReadData();

                        if (readingBytes != null)
                        {
                            Process2700BoardFrame(readingBytes, isBoardReading);
                        }

                        // true means the port was read, even if no bytes came back; a missing
                        // frame does not stop polling.
                        done = true;
                    }
                    else
                    {
                        // A closed port leaves done false, so a polling tick that comes here turns
                        // polling off.
                        RaiseInfoEvent("Device is not online.", Types.CommandTypeOf26002700.Read2700Detector, true, false);
                    }
                }
                catch (Exception ex)
                {
                    DebugTools.HandleException(ex);
                }
                finally
                {
                    InstrumentCOMPortAccessMutex.ReleaseMutex();
                }
            }
            else
            {
                // A busy mutex also leaves done false and ends polling from the tick.
                RaiseInfoEvent("COM port is busy.", Types.CommandTypeOf26002700.Read2700Detector, true, false);
            }

            return done;
        }

        /// <summary>
        /// Each call adds the new bytes to the queue and, once a full frame is queued, walks the
        /// queue byte by byte. Checksum-valid frames become board-data events. A header is followed
        /// up only when a full frame is queued behind it, so with no other thread feeding the
        /// queue, a frame that starts in a call also ends in it.
        /// </summary>
        public void Process2700BoardFrame(byte[] dtReadings, bool isBoardReading)
        {
            // A fresh 52-byte buffer per call: header at [0], the length byte at [1], the checksum
            // compared at [50], last byte at [51]. A header found with less than a frame queued is
            // left in the queue, so a frame split over two calls is read whole on the later one.
            byte[] readBuffer = new byte[ReadFrameOf2700Board.LengthOfDataFrameOf2700Board];

            // A null read adds nothing and scans nothing.
            if (dtReadings != null)
            {
                // Bytes are queued in arrival order, after any tail kept from the previous call.
                for (int i = 0; i < dtReadings.Length; i++)
                {
                    ReadingsOf2700BoardQueue.Enqueue(dtReadings[i]);
                }

                // Frames are scanned only once at least one full 52-byte frame is queued; smaller
                // reads just accumulate.
                if (ReadingsOf2700BoardQueue.Count >= ReadFrameOf2700Board.LengthOfDataFrameOf2700Board)
                {
                    try
                    {
                        byte currentByte = 0;

                        bool isStillValid = true;

                        // k is the queue size at entry; each pass peeks a byte, feeds the state
                        // machine, then dequeues it, so every byte seen is consumed.
                        for (int k = ReadingsOf2700BoardQueue.Count, j = 0; j < k; j++)
                        {
                            // If the peek finds nothing the byte is skipped, and the dequeue below
                            // then does nothing.
                            if (ReadingsOf2700BoardQueue.TryPeek(out currentByte) == true)
                            {
                                if (FlagOfReadingsOf2700Board == 0)
                                {
                                    if (currentByte == HeaderOf2700DetectorFrame)
                                    {
                                        readBuffer[0] = currentByte;
                                        FlagOfReadingsOf2700Board = 1;

                                        // After finding a header with less than a frame left,
                                        // scanning stops; the header byte is left in the queue
                                        // and the flag goes back to 0, so the next call reads the
                                        // frame from its header.
                                        if (ReadingsOf2700BoardQueue.Count < ReadFrameOf2700Board.LengthOfDataFrameOf2700Board)
                                        {
                                            //节省队伍扫描的时间
                                            FlagOfReadingsOf2700Board = 0;
                                            break;
                                        }
                                    }
                                }
                                else if (FlagOfReadingsOf2700Board == 1 && currentByte != LengthOf2700DetectorFrame)
                                {
                                    // A header that is not followed by the length byte is treated
                                    // as a false start, and scanning resumes with the next byte.
                                    FlagOfReadingsOf2700Board = 0;
                                }
                                else if (FlagOfReadingsOf2700Board >= 51)
                                {
                                    //Check frame checksum
                                    readBuffer[51] = currentByte;

                                    // The checksum covers bytes 0 to 49 and is compared with byte
                                    // 50.
                                    if (BytesAddCheckSum(readBuffer, 0, 49) == readBuffer[50])
                                    {
                                        // Built per frame with the current ADC type. InputRawData
                                        // decides whether the checksum-valid bytes make a usable
                                        // frame; if not, no event is raised.
                                        ReadFrameOf2700Board readFrame = new ReadFrameOf2700Board(CurrentBoardADCType);

                                        if (readFrame.InputRawData(readBuffer))
                                        {
                                            // do/while(false) runs once; it only groups the event
                                            // and the remaining-bytes check.
                                            do
                                            {
                                                // The current IsPolling value is passed with each
                                                // frame, together with the first-reading flag and
                                                // the board-reading flag given by the caller.
                                                RaiseReceived2700BoardDataEvent(readFrame.DetectorSignalDouble, IsTheFirstReading, readFrame, isBoardReading, IsPolling);

                                                if (IsTheFirstReading)
                                                    IsTheFirstReading = false;

                                                // If fewer than 52 bytes remain after this one, the
                                                // loop stops after dequeuing the current byte and
                                                // leaves the tail for the next call.
                                                if ((k - 1) - j < ReadFrameOf2700Board.LengthOfDataFrameOf2700Board)
                                                {
                                                    isStillValid = false;//退出外方式
                                                }
                                            }
                                            while (false);
                                        }
                                    }
                                    else
                                    {
                                        // A bad checksum is logged and the frame is dropped with
                                        // no event. Scanning goes on from the next byte.
                                        DebugTools.HandleExceptionWithExtraMessage("Checksum error", null);
                                    }

                                    // Back to header search after every complete frame, good or
                                    // bad.
                                    FlagOfReadingsOf2700Board = 0;
                                }
                                else
                                {
                                    // Example: after the header and the length byte the flag is 2,
                                    // so the third frame byte lands in readBuffer[2]. The byte
                                    // stored while the flag is 50 is the checksum that is compared
                                    // later.
                                    readBuffer[FlagOfReadingsOf2700Board] = currentByte;
                                    FlagOfReadingsOf2700Board++;
                                }
                            }

                            // Every byte that was looked at is removed, including header and
                            // checksum bytes, so no byte is parsed twice.
                            ReadingsOf2700BoardQueue.TryDequeue(out currentByte);

                            if (isStillValid == false)
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        DebugTools.HandleException(ex);
                    }


                }
            }
        }

        /// <summary>
        /// Gets one detector frame through the instrument's status-return path instead of the raw
        /// board stream. The reply body is comma-separated text fields that InputHexStringArray
        /// turns into the frame.
        /// </summary>
        public bool Read2700FrameVia2700Instrument(out ReadFrameOf2700Board readFrame, bool recommendedToBeRecorded = true)
        {
            bool done = false;
            readFrame = null;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2700.DetectorFrameRead);

            // SendStatusReturnCommand also raises the general status event for this reply, before
            // the frame event below is raised.
            if (SendStatusReturnCommand(CurrentDevId, out byte[] resCommCodeAndName, out byte[] response, out byte[] responseBody, paraNumber, recommendedToBeRecorded, CurrentDeviceTypeIdentity) == true)
            {
                readFrame = new ReadFrameOf2700Board(CurrentBoardADCType);
                // The body is turned into a comma-separated string and split; a valid detector
                // reply has 53 fields, the first being dropped and the other 52 forming the frame.
                string[] hexStringArray = StringTools.ByteArrayToString(responseBody, true)?.Split(",".ToCharArray());

                if (hexStringArray != null && hexStringArray.Length != 0)
                {
                    // With any other field count, done stays false and readFrame is the new object
                    // with no input applied.
                    if (hexStringArray.Length == 53)
                    {
                        string[] hexStrDetectorFrame = new string[(hexStringArray.Length - 1)];
                        Array.Copy(hexStringArray, 1, hexStrDetectorFrame, 0, (hexStringArray.Length - 1));

                        if (readFrame.InputHexStringArray(hexStrDetectorFrame))
                        {
                            // Raised with the first-reading and board-reading flags both false,
                            // unlike frames from the port stream.
                            RaiseReceived2700BoardDataEvent(readFrame.DetectorSignalDouble, false, readFrame, false, IsPolling);

                            done = true;
                        }
                    }
                }
            }

            return done;
        }

        /// <summary>
        /// Sends the frame's command index and set value as the two fields of one parameter-set
        /// command.
        /// </summary>
        public bool Set2700FrameVia2700Instrument(WriteFrameOf2700Board writeFrameOf2700)
        {

            string[] p = new string[2];
            p[0] = writeFrameOf2700.CommandIndex.ToString(StringTools.CultureEn_CA);
            p[1] = writeFrameOf2700.CommandSetValue.ToString(StringTools.CultureEn_CA);

            // Parameter "31" is written directly; the same value is reached by
            // SetParameter2700_31_DetectorBoardSettings through DetectorFrameWrite.
            return SendParameterSetCommand(CurrentDevId, out byte[] ResCommCodeAndName, out byte[] ResBody, "31", p, CurrentDeviceTypeIdentity);
        }

        /// <summary>
        /// Sends free text to the sampler with the short wait. Success needs OK or ERR(0) somewhere
        /// in the reply.
        /// </summary>
        public bool SendASStringOutCommand(string sendingString, out string response)
        {
            response = null;
            if (AutoSamplerDevice != null && SendAutoSamplerCommand(sendingString, Types.CommandTypeOf26002700.ScreenStringOutCommand, false, out response, false) == true)
            {
                RaiseInfoEvent("Succeeded to send String '" + sendingString + "' to Auto Sampler...", Types.CommandTypeOf26002700.ScreenStringOutCommand, false, false, true);

                return true;
            }
            else
            {
                RaiseInfoEvent("Failed to send String '" + sendingString + "' to Auto Sampler...", Types.CommandTypeOf26002700.ScreenStringOutCommand, true, false, true);
                return false;
            }
        }
        /// <summary>
        /// Sent as a long-wait command, so the read waits the long sampler timeout. The water alarm
        /// handler also uses it to lift the needle.
        /// </summary>
        public bool SendASUpCommand(out string response)
        {
            response = null;
            if (AutoSamplerDevice != null && SendAutoSamplerCommand(AutoSamplerDevice.GetCommandMoveUp().StringCommand, Types.CommandTypeOf26002700.AS_UpCommand, true, out response, false) == true)
            {
                RaiseInfoEvent("Succeeded to send Up command to Auto Sampler...", Types.CommandTypeOf26002700.AS_UpCommand, false, false, true);

                return true;
            }
            else
            {
                RaiseInfoEvent("Failed to send Up command to Auto Sampler.", Types.CommandTypeOf26002700.AS_UpCommand, true, false, true);
                return false;
            }
        }

        /// <summary>
        /// Long-wait command like Up. The result is reported both as the return value and as an
        /// info event.
        /// </summary>
        public bool SendASDownCommand(out string response)
        {
            response = null;
            if (AutoSamplerDevice != null && SendAutoSamplerCommand(AutoSamplerDevice.GetCommandMoveDown().StringCommand, Types.CommandTypeOf26002700.AS_DownCommand, true, out response, false) == true)
            {
                RaiseInfoEvent("Succeeded to send Down command to Auto Sampler...", Types.CommandTypeOf26002700.AS_DownCommand, false, false, true);

                return true;
            }
            else
            {
                RaiseInfoEvent("Failed to send Down command to Auto Sampler.", Types.CommandTypeOf26002700.AS_DownCommand, true, false, true);
                return false;
            }
        }

        /// <summary>
        /// The XY move is a long-wait command, because a move across the mat can take longer than
        /// the short timeout.
        /// </summary>
        public bool SendASMoveXYCommand(NeedlePosition pos, out string response)
        {
            response = null;
            if (AutoSamplerDevice != null && SendAutoSamplerCommand(AutoSamplerDevice.GetCommandMoveToXYPosition(pos).StringCommand, Types.CommandTypeOf26002700.AS_MoveCommand, true, out response, false) == true)
            {
                RaiseInfoEvent("Succeeded to send Move XY command to Auto Sampler...", Types.CommandTypeOf26002700.AS_MoveCommand, false, false, true);

                return true;
            }
            else
            {
                RaiseInfoEvent("Failed to send Move XY command to Auto Sampler.", Types.CommandTypeOf26002700.AS_MoveCommand, true, false, true);

                return false;
            }
        }

        /// <summary>
        /// Moves to a numbered sample. It is sent as a short-wait command and needs a known wash
        /// station position.
        /// </summary>
        public bool SendASMoveSampleCommand(SamplePosition pos, out string response)
        {
            response = null;
            if (AutoSamplerDevice != null)
            {
                // A move to a sample needs a known wash station position; without one no command
                // is sent.
                if (AutoSamplerDevice.WashStationPosition != null)
                {
                    // Unlike the XY move, this is sent with the short wait, unless an external
                    // sampler forces the long one.
                    if (SendAutoSamplerCommand(AutoSamplerDevice.GetCommandMoveToSample(pos).StringCommand, Types.CommandTypeOf26002700.AS_MoveCommand, false, out response, false) == true)
                    {
                        RaiseInfoEvent("Succeeded to send Move command to Auto Sampler...", Types.CommandTypeOf26002700.AS_MoveCommand, false, false, true);
                        return true;
                    }
                }
                else
                {
                    RaiseInfoEvent("Failed to send Move command to Auto Sampler, no valid Wash Station Position.", Types.CommandTypeOf26002700.AS_MoveCommand, true, false, true);
                }
            }

            // Reached on every failure path, so a missing wash station produces two failure
            // messages.
            RaiseInfoEvent("Failed to send Move command to Auto Sampler.", Types.CommandTypeOf26002700.AS_MoveCommand, true, false, true);

            return false;
        }

        /// <summary>
        /// Short-wait command; success needs OK or ERR(0) in the reply.
        /// </summary>
        public bool SendASMoveToWashStationCommand(out string response)
        {
            response = null;
            if (AutoSamplerDevice != null && SendAutoSamplerCommand(AutoSamplerDevice.GetCommandWashStation().StringCommand, Types.CommandTypeOf26002700.AS_WashStationCommand, false, out response, false) == true)
            {
                RaiseInfoEvent("Succeeded to send Move To Wash Station command to Auto Sampler...", Types.CommandTypeOf26002700.AS_WashStationCommand, false, false, true);
                return true;
            }
            else
            {
                RaiseInfoEvent("Failed to send Move To Wash Station command to Auto Sampler.", Types.CommandTypeOf26002700.AS_WashStationCommand, true, false, true);
                return false;
            }
        }

        /// <summary>
        /// Passes isThisResetCommand true. That selects the reset timeout and the reset reply
        /// suffix, and makes any non-blank reply count as done.
        /// </summary>
        public bool SendASResetCommand(out string response)
        {
            response = null;
            if (AutoSamplerDevice != null)
            {
                // The send result is ignored: reset reports success whenever a sampler object
                // exists.
                SendAutoSamplerCommand(AutoSamplerDevice.GetCommandReset().StringCommand, Types.CommandTypeOf26002700.AS_ResetCommand, false, out response, true);

                return true;
            }
            else
            {
                RaiseInfoEvent("Failed to send Reset command to Auto Sampler.", Types.CommandTypeOf26002700.AS_ResetCommand, true, false, true);
                return false;
            }
        }

        /// <summary>
        /// Returns true only when the send succeeded. Otherwise a message with the parsed error is
        /// raised and false is returned, with response holding the raw reply or the placeholder.
        /// </summary>
        public bool SendASModelStatusCommand(out string response)
        {
            // Placeholder returned as the response when there is no sampler object.
            string inputCommandString = "[No Connected Auto Sampler]";
            response = inputCommandString;

            if (AutoSamplerDevice is AutoSampler autoSampler)
            {
                inputCommandString = autoSampler.GetCommandModelStatus().StringCommand;

                if (SendAutoSamplerCommand(inputCommandString, Types.CommandTypeOf26002700.AS_GetStatusCommand, false, out response, false) == true)
                {
                    RaiseInfoEvent("Succeeded to send Status command to Auto Sampler...", Types.CommandTypeOf26002700.AS_GetStatusCommand, false, false, true);
                    return true;
                }
                else
                {
                    // The failure reply is parsed only to build a readable error message.
                    autoSampler.ParseResponse(response, out string preludeCharacters, out bool isNormalResponseWithASample, out int errorCode, out string errorFormattedInformation);

                    RaiseInfoEvent($"Failed to send Status command to Auto Sampler." +
                        $"\n\n" +
                        $"Error number: {errorCode}\n" +
                        $"Send: {inputCommandString}\n" +
                        $"Response: {response}\n" +
                        $"Information: {errorFormattedInformation}"
                        , Types.CommandTypeOf26002700.AS_GetStatusCommand, true, false, true);

                }
            }
            else
            {
                RaiseInfoEvent("Failed to send Status command to Auto Sampler.\nInformation: Critical Error! Please reconnect auto sampler and restart application.", Types.CommandTypeOf26002700.AS_GetStatusCommand, true, false, true);
            }

            return false;
        }
        /// <summary>
        /// Succeeds only if the send succeeds and the reply parses into exactly three numbers.
        /// readPos stays null otherwise.
        /// </summary>
        public bool SendASReadPositionCommand(out string response, out NeedlePosition readPos)
        {
            response = null;
            readPos = null;
            // The parser is reached only after a successful send, and SendAutoSamplerCommand never
            // returns a null response.
            if (AutoSamplerDevice != null && SendAutoSamplerCommand(AutoSamplerDevice.GetCommandCurrentNeedlePosition().StringCommand, Types.CommandTypeOf26002700.AS_GetStatusCommand, false, out response, false) == true
            && ParsePositionReadResponse(response, out readPos) && readPos != null)
            {
                RaiseInfoEvent("Succeeded to send Read Position command to Auto Sampler...", Types.CommandTypeOf26002700.AS_GetStatusCommand, false, false, true);
                return true;
            }
            else
            {
                RaiseInfoEvent("Failed to send Read Position command to Auto Sampler.", Types.CommandTypeOf26002700.AS_GetStatusCommand, true, false, true);
                return false;
            }
        }
        /// <summary>
        /// Succeeds when the send succeeds and some text remains after OK and the parentheses are
        /// stripped.
        /// </summary>
        public bool SendASReadSysIdCommand(out string response, out string sysId)
        {
            response = null;
            sysId = null;
            if (AutoSamplerDevice != null && SendAutoSamplerCommand(AutoSamplerDevice.GetCommandCurrentSysId().StringCommand, Types.CommandTypeOf26002700.AS_GetStatusCommand, false, out response, false) == true
            && ParseSysIdReadResponse(response, out sysId) && sysId != null)
            {
                RaiseInfoEvent("Succeeded to send Read SysId command to Auto Sampler...", Types.CommandTypeOf26002700.AS_GetStatusCommand, false, false, true);
                return true;
            }
            else
            {
                RaiseInfoEvent("Failed to send Read SysId command to Auto Sampler.", Types.CommandTypeOf26002700.AS_GetStatusCommand, true, false, true);
                return false;
            }
        }

        /// <summary>
        /// Sends the mat type first, then one rack command per standard rack, then one per sample
        /// rack numbered after them. Each rack command waits for its own reply in turn.
        /// </summary>
        public bool SendASSetMatCommand(Mat mat, out string response)
        {
            response = null;
            if (AutoSamplerDevice != null && mat != null)
            {
                string commandStr = AutoSamplerDevice.GetCommandSetMat(mat.MatType).StringCommand;

                if (SendAutoSamplerCommand(commandStr, Types.CommandTypeOf26002700.AS_SetMatRackCommands, false, out response, false) == true)
                {
                    // Counts are 0 for a missing list. Racks are written only when both lists
                    // exist.
                    int standardRacksCount = mat.StandardRacks != null ? mat.StandardRacks.Count : 0;
                    int sampleRacksCount = mat.SampleRacks != null ? mat.SampleRacks.Count : 0;

                    // Racks are written only when both rack lists exist; otherwise the mat command
                    // alone was sent and false is returned without a success message.
                    if (mat.StandardRacks != null && mat.SampleRacks != null)
                    {
                        bool settingRackSuccess = true;

                        //Setting Standard Rack
                        for (int i = 0; i < standardRacksCount && settingRackSuccess == true; i++)
                        {
                            if (mat.StandardRacks[i] != null)
                            {
                                // response is overwritten by each rack command, so after a failure
                                // it holds the failing reply.
                                settingRackSuccess = SendASSetRackCommand(i, mat.StandardRacks[i].TotalWays, out response);
                            }
                            else
                            {
                                settingRackSuccess = false;
                                break;
                            }
                        }

                        //Setting Sample Rack
                        for (int i = 0; i < sampleRacksCount && settingRackSuccess == true; i++)
                        {
                            // A null sample rack is skipped and does not fail the mat, unlike a
                            // null standard rack.
                            Rack sampleRack = mat.SampleRacks[i];
                            if (sampleRack != null)
                            {
                                // Oversize dividers are written as ordinary sample dividers so the
                                // sampler gets a way count it accepts.
                                if (sampleRack.RackType == Rack.AutoSamplerRackType.OverSize_Rack_Divider)
                                {
                                    sampleRack = Rack.Create(Rack.AutoSamplerRackType.Sample_Rack_Divider);
                                }
                                // Sample racks are numbered after the standard racks: with 2
                                // standard racks, sample rack 0 is index 2.
                                settingRackSuccess = SendASSetRackCommand(i + standardRacksCount, sampleRack.TotalWays, out response);
                            }
                        }

                        // Success is reported only when every rack write succeeded; a rack failure
                        // stops the later rack writes and returns false.
                        if (settingRackSuccess == true)
                        {
                            RaiseInfoEvent("Succeeded to set mat for Auto Sampler.", Types.CommandTypeOf26002700.AS_SetMatRackCommands, false, false, true);
                            return true;
                        }
                    }
                }
                else
                {
                    RaiseInfoEvent("Failed to set mat for Auto Sampler." +
                        $"\nSend: {commandStr}" +
                        $"\nResponse: {response}", Types.CommandTypeOf26002700.AS_SetMatRackCommands, true, false, true);
                    return false;
                }
            }
            else
            {
                RaiseInfoEvent("Failed to set mat for Auto Sampler." +
                    $"\nInformation: Auto Sampler or Mat was invalid", Types.CommandTypeOf26002700.AS_SetMatRackCommands, true, false, true);
            }

            return false;
        }
        /// <summary>
        /// Negative indices and way counts of zero or less are rejected before anything is built or
        /// sent.
        /// </summary>
        public bool SendASSetRackCommand(int rackIndex, int waysOfRack, out string response)
        {
            response = null;
            if (AutoSamplerDevice != null && rackIndex > -1 && waysOfRack > 0)
            {
                string commandStr = AutoSamplerDevice.GetCommandSetRack(rackIndex, waysOfRack).StringCommand;

                if (SendAutoSamplerCommand(commandStr, Types.CommandTypeOf26002700.AS_SetMatRackCommands, false, out response, false) == true)
                {
                    RaiseInfoEvent($"Succeeded to set rack ({rackIndex}, {waysOfRack}) for Auto Sampler.", Types.CommandTypeOf26002700.AS_SetMatRackCommands, false, false, true);
                    return true;
                }
                else
                {
                    RaiseInfoEvent($"Failed to set rack ({rackIndex}, {waysOfRack}) for Auto Sampler." +
                        $"\n" +
                        $"Send: \n" +
                        $"Response: ",
                        Types.CommandTypeOf26002700.AS_SetMatRackCommands, true, false, true);
                    return false;
                }
            }
            else
            {
                RaiseInfoEvent($"Failed to set rack ({rackIndex}, {waysOfRack}) for Auto Sampler." +
                    $"\n" +
                    $"Information: Auto Sampler or Rack parameter is invalid.",
                    Types.CommandTypeOf26002700.AS_SetMatRackCommands, true, false, true);
            }

            return false;
        }


        private static bool CheckSucceededResponse(string response)
        {
            // "ERR(0)" counts as success alongside "OK"; Contains is used, so the markers may
            // appear anywhere in the reply.
            return response != null && (response.Contains(AutoSamplerSuccessfulResponseOK) || response.Contains(AutoSamplerSuccessfulResponseERR));
        }

        /// <summary>
        /// Marker strings matched by CheckSucceededResponse and used to cut the position and id
        /// replies.
        /// </summary>
        private const string AutoSamplerSuccessfulResponseOK = "OK";
        private const string AutoSamplerSuccessfulResponseERR = "ERR(0)";


        /// <summary>
        /// Picks the port and mutex from IsUsingExternalAutoSampler, writes the raw text, reads
        /// until the sampler's reply suffix, and retries once on a failed write, a blank reply or a
        /// reply without a success marker. oginalResponse is never null; it holds the last reply
        /// with CR and LF removed.
        /// </summary>
        public bool SendAutoSamplerCommand(string sendingString, Types.CommandTypeOf26002700 cmdType, bool isLongWaitCommand, out string oginalResponse, bool isThisResetCommand = false)
        {
            bool done = false;
            oginalResponse = string.Empty;

            // Outer mutex serialises sampler commands; the inner one below guards the chosen port.
            // Other users take only the port mutex, so the order here is sampler then port.
            if (AutoSamplerAccessMutex.WaitOne(AutoSamplerAccessMutexWaitTimeOut))
            {
                // The external sampler has its own port and mutex; the built-in sampler shares the
                // instrument port and its mutex with instrument commands.
                SerialPort COMPort = IsUsingExternalAutoSampler == true ? ExternalAutoSamplerCOMPort : InstrumentAndBuiltInASCOMPort;
                Mutex COMPortAccessMutex = IsUsingExternalAutoSampler == true ? ExternalAutoSamplerCOMPortAccessMutex : InstrumentCOMPortAccessMutex;

                try
                {
                    // Timeouts: 3 s normal, 6 s for long moves or any external sampler, 25 s for
                    // reset, which overrides both.
                    int timeout = isLongWaitCommand == true ? Constants.AutoSamplerLongMaxWaitingTime : Constants.AutoSamplerShortMaxWaitingTime;

                    timeout = IsUsingExternalAutoSampler == true ? Constants.AutoSamplerLongMaxWaitingTime : timeout;


                    timeout = isThisResetCommand == true ? Constants.AutoSamplerResetCommandMaxWaitingTime : timeout;

                    // attempts counts retries: the loop runs attempts + 1 times, that is one first
                    // try and one retry.
                    const int attempts = 1;

                    // If any of these checks fails, nothing is sent, no message is raised and
                    // false is returned. The port mutex wait has no timeout, so this thread blocks
                    // there while it holds the sampler mutex.
                    if (!string.IsNullOrWhiteSpace(sendingString) && COMPort != null && COMPort.IsConnected() && AutoSamplerDevice != null
                        && COMPortAccessMutex.WaitOne() == true
                        )
                    {
                        try
                        {
                            for (int i = 0; i < attempts + 1; i++)
                            {
                                // Waiting input is discarded before each attempt, so the read sees
                                // only this attempt's reply.
                                COMPort.DiscardInBuffer();
                                string formattedCommand = sendingString.Replace("\r", "").Replace("\n", "");
                                // The raw string with its line endings is sent; the stripped copy
                                // is used only in messages.
                                if (COMPort.WriteText(sendingString ?? "", HowManyBytesBetweenDelay, DelayBetweenBytesInMillisecond))
                                {
                                    // Reset replies end with a different suffix, so the read stops
                                    // on the terminator that matches the command.
                                    byte[] suffixArray = isThisResetCommand ? AutoSamplerDevice.ResetCommandResponseSuffixBytes : AutoSamplerDevice.CommandResponseSuffixBytes;
                                    // Example: a wash-station move on the external sampler passes
                                    // isLongWaitCommand false but still waits the long time,
                                    // because the external check overrides it. On the built-in
                                    // sampler it waits the short time.
                                    byte[] responseByteArray = COMPort.ReadData(suffixArray, timeout);
                                    oginalResponse = responseByteArray != null ? Encoding.ASCII.GetString(responseByteArray) : string.Empty;

                                    if (!string.IsNullOrWhiteSpace(oginalResponse))
                                    {

                                        oginalResponse = oginalResponse.Replace("\r", "").Replace("\n", "");
                                        // A reset counts as done on any non-blank reply; other
                                        // commands need OK or ERR(0).
                                        done = isThisResetCommand || CheckSucceededResponse(oginalResponse);
                                        // On success the loop ends. Otherwise the second pass
                                        // resends the same text after discarding input again.
                                        if (done == true)
                                        {
                                            RaiseInfoEvent($"Succeeded to send command '{formattedCommand}' to Auto Sampler. " +
                                                $"Response: {oginalResponse}.", cmdType, false, false, true);

                                            break;
                                        }
                                        else
                                        {
                                            // i < attempts holds only on the first pass. The first
                                            // failure message therefore says a retry follows, and
                                            // the second reports the final failure.
                                            if (i < attempts)
                                                RaiseInfoEvent($"Failed to send command '{formattedCommand}' to Auto Sampler. Response: {oginalResponse}. Retrying {i + 1} of {attempts} time(s)...", cmdType, false, true, true);
                                            else
                                                RaiseInfoEvent($"Failed to send command '{formattedCommand}' to Auto Sampler. Response: {oginalResponse}", cmdType, true, false, true);
                                        }
                                    }
                                    else
                                    {
                                        if (i < attempts)
                                            RaiseInfoEvent($"Failed to send command '{formattedCommand}' to Auto Sampler. Null response. Retrying {i + 1} of {attempts} time(s)...", cmdType, false, true, true);
                                        else
                                            RaiseInfoEvent($"Failed to send command '{formattedCommand}' to Auto Sampler. Null response.", cmdType, true, false, true);
                                    }
                                }
                                else
                                {
                                    if (i < attempts)
                                        RaiseInfoEvent($"Failed to send command '{formattedCommand}' to Auto Sampler. Failed at sending. Retrying {i + 1} of {attempts} time(s)...", cmdType, false, true, true);
                                    else
                                        RaiseInfoEvent($"Failed to send command '{formattedCommand}' to Auto Sampler. Failed at sending.", cmdType, true, false, true);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            RaiseInfoEvent($"Failed to send command to Auto Sampler. Exception {ex.Message}", cmdType, true, false, true);
                        }
                        finally
                        {
                            COMPortAccessMutex.ReleaseMutex();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Catches failures outside the inner block, such as in the port checks or the
                    // port mutex wait. The sampler mutex is still released below.
                    RaiseInfoEvent($"Failed to send command to Auto Sampler. Exception {ex.Message}", cmdType, true, false, true);
                }
                finally
                {
                    // Released on every path once the sampler mutex was obtained.
                    AutoSamplerAccessMutex.ReleaseMutex();
                }
            }
            else
            {
                oginalResponse = string.Empty;
                RaiseInfoEvent($"Failed to access Auto Sampler COM port for command '{sendingString}' due to timeout.", cmdType, true, false, true);
            }

            return done;
        }
        /// <summary>
        /// Variant that always uses the instrument port and its mutex and takes no sampler mutex.
        /// It reads one line with ReadLine instead of waiting for a suffix, and does not check that
        /// a sampler object exists.
        /// </summary>
        public bool SendAutoSamplerCommand_Original_Backup(string sendingString, Types.CommandTypeOf26002700 cmdType, bool isLongWaitCommand, out string oginalResponse)
        {
            oginalResponse = string.Empty;

            bool done = false;
            int timeout = isLongWaitCommand == true ? Constants.AutoSamplerLongMaxWaitingTime : Constants.AutoSamplerShortMaxWaitingTime;

            const int attempts = 1;

            if (!string.IsNullOrWhiteSpace(sendingString) && InstrumentAndBuiltInASCOMPort != null && InstrumentAndBuiltInASCOMPort.IsConnected()
                && InstrumentCOMPortAccessMutex.WaitOne() == true
                )
            {
                try
                {
                    for (int i = 0; i < attempts + 1; i++)
                    {
                        InstrumentAndBuiltInASCOMPort.DiscardInBuffer();
                        string formattedCommand = sendingString.Replace("\r", "").Replace("\n", "");
                        if (InstrumentAndBuiltInASCOMPort.WriteText(sendingString ?? "", HowManyBytesBetweenDelay, DelayBetweenBytesInMillisecond))
                        {
                            // A null line becomes empty, which is handled as no response.
                            oginalResponse = InstrumentAndBuiltInASCOMPort.ReadLine(timeout) ?? string.Empty;

                            if (!string.IsNullOrWhiteSpace(oginalResponse))
                            {
                                oginalResponse = oginalResponse.Replace("\r", "").Replace("\n", "");
                                done = CheckSucceededResponse(oginalResponse);
                                if (done == true)
                                {
                                    RaiseInfoEvent($"Succeeded to send command '{formattedCommand}' to Auto Sampler. " +
                                        $"Response: {oginalResponse}.", cmdType, false, false, true);

                                    break;
                                }
                                else
                                {
                                    if (i < attempts)
                                        RaiseInfoEvent($"Failed to send command '{formattedCommand}' to Auto Sampler. Response: {oginalResponse}. Retrying {i + 1} of {attempts} time(s)...", cmdType, false, true, true);
                                    else
                                        RaiseInfoEvent($"Failed to send command '{formattedCommand}' to Auto Sampler. Response: {oginalResponse}", cmdType, true, false, true);
                                }
                            }
                            else
                            {
                                if (i < attempts)
                                    RaiseInfoEvent($"Failed to send command '{formattedCommand}' to Auto Sampler. Null response. Retrying {i + 1} of {attempts} time(s)...", cmdType, false, true, true);
                                else
                                    RaiseInfoEvent($"Failed to send command '{formattedCommand}' to Auto Sampler. Null response.", cmdType, true, false, true);
                            }
                        }
                        else
                        {
                            if (i < attempts)
                                RaiseInfoEvent($"Failed to send command '{formattedCommand}' to Auto Sampler. Failed at sending. Retrying {i + 1} of {attempts} time(s)...", cmdType, false, true, true);
                            else
                                RaiseInfoEvent($"Failed to send command '{formattedCommand}' to Auto Sampler. Failed at sending.", cmdType, true, false, true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    RaiseInfoEvent("Exception " + ex.Message, cmdType, true, false, true);
                }
                finally
                {
                    InstrumentCOMPortAccessMutex.ReleaseMutex();
                }
            }

            return done;
        }

        /// <summary>
        /// originalResponse must not be null; the callers here pass only the non-null text from
        /// SendAutoSamplerCommand.
        /// </summary>
        private static bool ParsePositionReadResponse(string originalResponse, out NeedlePosition pos)
        {
            bool done = false;
            pos = null;

            // Anything before "OK" is dropped; then OK and parentheses are removed, so a reply
            // such as OK(1.5,2,3) yields x=1.5, y=2, z=3.
            int indexOfOK = originalResponse.IndexOf(AutoSamplerSuccessfulResponseOK);
            if (indexOfOK > -1)
            {
                // Only the text from the first OK onward is kept.
                originalResponse = originalResponse.Substring(indexOfOK);
            }
            // Replace removes every OK and every parenthesis, not only the first.
            originalResponse = originalResponse.Replace(AutoSamplerSuccessfulResponseOK, "")
                                                .Replace("(", "")
                                                .Replace(")", "");


            // Exactly three numeric fields are needed; any other count returns false with pos
            // null.
            string[] modelSNB = originalResponse.Split(",", StringSplitOptions.RemoveEmptyEntries);

            // Example: OK(10,20) gives two fields and fails, while OK(10,20,5) gives x 10, y 20
            // and z 5.
            if (modelSNB.Length == 3 && StringTools.TryParseDoubleWithOrWithoutCulture(modelSNB[0], out double x) && StringTools.TryParseDoubleWithOrWithoutCulture(modelSNB[1], out double y) && StringTools.TryParseDoubleWithOrWithoutCulture(modelSNB[2], out double z))
            {
                pos = new NeedlePosition(x, y, z);
                return true;
            }

            return done;
        }
        /// <summary>
        /// Same stripping as the position parser plus Trim. The remaining text is returned whole,
        /// so a reply of OK( AB12 ) yields AB12.
        /// </summary>
        private static bool ParseSysIdReadResponse(string originalResponse, out string sysId)
        {
            bool done = false;
            sysId = string.Empty;

            int indexOfOK = originalResponse.IndexOf(AutoSamplerSuccessfulResponseOK);
            if (indexOfOK > -1)
            {
                originalResponse = originalResponse.Substring(indexOfOK);
            }

            originalResponse = originalResponse.Replace(AutoSamplerSuccessfulResponseOK, "")
                                                .Replace("(", "")
                                                .Replace(")", "")
                                                .Trim();

            // Blank after stripping means no id; sysId stays empty and false is returned.
            if (!string.IsNullOrWhiteSpace(originalResponse))
            {
                sysId = originalResponse;
                return true;
            }

            return done;
        }
        #endregion


        #region POLL devices internal variables and properties
        public string UniqueID { get; set; }

        /// <summary>
        /// Empty string when the identity has no friendly name.
        /// </summary>
        public string FriendlyName
        {
            get
            {
                return Types.GetFriendlyName(CurrentDeviceTypeIdentity) ?? "";
            }
        }


        /// <summary>
        /// Needs a live port; with nothing connected it is false whatever version was stored.
        /// </summary>
        public bool IsDevice2600OriginalVersion//i.e., 2025
        {
            get
            {
                // Original 2600 means a version from _Original up to, but not including,
                // _2600H_UDM.
                return IsInstrumentConnected() && IsDevice2600 && (InstrumentVersion >= (int)Types.Instrument2600Version.Version1 && InstrumentVersion < (int)Types.Instrument2600Version.Version2);
            }
        }

        /// <summary>
        /// True for any connected 2600 outside the original version range, including versions below
        /// it.
        /// </summary>
        public bool IsDevice2600AboveOriginalVersion//i.e., 2026
        {
            get
            {
                return IsInstrumentConnected() && IsDevice2600 && (IsDevice2600OriginalVersion == false);
            }
        }

        /// <summary>
        /// This range check includes both ends, unlike the 2600 check, whose upper bound is
        /// excluded.
        /// </summary>
        public bool IsDevice2700OriginalVersion
        {
            get
            {
                return IsInstrumentConnected() && IsDevice2700 && (InstrumentVersion >= (int)Types.Instrument2700Version.Version1 && InstrumentVersion <= (int)Types.Instrument2700Version.EndFlag);
            }
        }

        public bool IsDevice2700AboveOriginalVersion
        {
            get
            {
                return IsInstrumentConnected() && IsDevice2700 && (IsDevice2700OriginalVersion == false);
            }
        }

        /// <summary>
        /// Falls back to the firmware revision text for a connected device that is neither a 2600
        /// nor a 2700.
        /// </summary>
        public string InstrumentVersionFriendlyName
        {
            get
            {
                if (!IsInstrumentConnected())
                    return string.Empty;

                if (IsDevice2600 == true)
                {
                    return Types.GetFriendlyName((Types.Instrument2600Version)InstrumentVersion);
                }
                else if (IsDevice2700 == true)
                {
                    return Types.GetFriendlyName((Types.Instrument2700Version)InstrumentVersion);
                }
                else
                {
                    return FirmwareRevision;
                }
            }
        }


        /// <summary>
        /// Ignored by LiteDB mapping, because the value is derived from InstrumentVersion each time
        /// it is read.
        /// </summary>
        [BsonIgnore]
        protected Types.Instrument2600Version Instrument2600Version
        {
            get
            {
                return Types.ConvertFromInt(Types.Instrument2600Version.BeginFlag, InstrumentVersion);
            }
        }

        [BsonIgnore]
        protected Types.Instrument2700Version Instrument2700Version
        {
            get
            {
                return Types.ConvertFromInt(Types.Instrument2700Version.BeginFlag, InstrumentVersion);
            }
        }

        public static int PollingCycleOfAD2426002700 { get; } = 950;
        /// <summary>
        /// Milliseconds between detector port reads, about 13 reads a second.
        /// </summary>
        public static int PollingCycleOf2700Board { get; } = 75;

        /// <summary>
        /// Set once in the constructor from the sequence setting.
        /// </summary>
        public int PollingCycleOfSequence26002700 { get; }


        /// <summary>
        /// double.MinValue marks an invalid 2600 output.
        /// </summary>
        public static double InvalidOutputOf2600 { get; } = double.MinValue;
        public double MaxOutputOf2600 { get; }
        public double MinOutputOf2600 { get; }


        /// <summary>
        /// Owned by this instance; its Elapsed handler is attached once in the constructor.
        /// </summary>
        protected System.Timers.Timer PollingTimer { get; }

        protected byte ComaByte { get; }
        protected List<byte> ComaByteArray { get; }

        /// <summary>
        /// A new list on every read, so callers may change it freely. Both variants are four bytes
        /// long, so response parsing uses the same offsets either way.
        /// </summary>
        protected List<byte> CommandAndResponsePrefix
        {
            get
            {
                // Later 2600 units use '#' as the last prefix byte, all others ':'; requests and
                // replies depend on this choice, and it changes with the connected version.
                if (IsDevice2600 && IsDevice2600AboveOriginalVersion)
                {
                    return new List<byte> { 27, StringTools.StringToAscByte("@"), StringTools.StringToAscByte("T"), StringTools.StringToAscByte("#") };
                }

                return new List<byte> { 27, StringTools.StringToAscByte("@"), StringTools.StringToAscByte("T"), StringTools.StringToAscByte(":") };
            }
        }

        protected List<byte> CR { get; }
        protected List<byte> LF { get; }
        protected List<byte> CRLF { get; }
        protected bool HasAutSampler { get; set; }
        protected List<byte> AutoSamplerAuxReadCommand { get; }
        protected List<byte> AutoSamplerOKResponse { get; }
        protected List<byte> AutoSamplerErrorResponse { get; }
        protected int ShortestLengthOfAutoSamplerCommand { get; }
        protected string ComaString { get; }
        protected byte CommandResponseCode { get; }
        protected List<byte> OkResponseCode { get; }
        protected List<byte> E01ErrorCode { get; }
        protected List<byte> E72ErrorCode { get; }
        protected List<byte> E51ErrorCode { get; }
        protected List<byte> E54ErrorCode { get; }
        protected List<byte> StatusReturnCommandCode { get; }
        protected List<byte> ParameterSetCommandCode { get; }
        protected List<byte> ActivateCommandCode { get; }
        protected List<byte> DoneCommandCode { get; }
        protected List<byte> GoCommandCode { get; }
        protected List<byte> ReadADDataCommandCode { get; }
        protected List<byte> ResetSyrelorInstrumentCommandCode { get; }

        /// <summary>
        /// A new array on every read. Its two-byte length also feeds GetFirstComaIndexOfResponse.
        /// </summary>
        public byte[] CurrentDevId
        {
            get
            {
                // Later 2600 units answer to id "20", all others to "10"; reading this needs a
                // live connection, since the version check calls IsInstrumentConnected.
                if (IsDevice2600 && IsDevice2600AboveOriginalVersion)
                {
                    return new byte[] { StringTools.StringToAscByte("2"), StringTools.StringToAscByte("0") };
                }

                return new byte[] { StringTools.StringToAscByte("1"), StringTools.StringToAscByte("0") };
            }
        }

        /// <summary>
        /// Set to a new object on each connect through ConnectToInstrument and to null on
        /// disconnect.
        /// </summary>
        public SerialPort InstrumentAndBuiltInASCOMPort { get; private set; }
        private Mutex InstrumentCOMPortAccessMutex { get; }
        public SerialPort ExternalAutoSamplerCOMPort { get; private set; }
        private Mutex ExternalAutoSamplerCOMPortAccessMutex { get; }

        private Mutex AutoSamplerAccessMutex { get; }
        private int AutoSamplerAccessMutexWaitTimeOut { get; } //in millisecond

        protected byte[] AcknowledgeFrameEndFlag { get; }

        protected ConcurrentQueue<byte> ReadingsOf2700BoardQueue { get; set; }
        /// <summary>
        /// Parser state for detector frames: 0 while searching for a header, 1 after the header,
        /// and from 2 to 51 the index where the next frame byte is stored.
        /// </summary>
        int FlagOfReadingsOf2700Board { get; set; }
        public bool IsIgnoreNullIncorrectResponseMistakeOfStatusReturn { get; private set; }

        public void SetIgnoreNullIncorrectResponseMistakeOfStatusReturn(bool isIgnoreNullIncorrectResponseMistakeOfStatusReturn) => IsIgnoreNullIncorrectResponseMistakeOfStatusReturn = isIgnoreNullIncorrectResponseMistakeOfStatusReturn;
        /// <summary>
        /// When true, a Go command with no reply or a rejected reply still reports done.
        /// SendGoCommandWithRetries then compares the empty body against the expected text.
        /// </summary>
        public bool IsIgnoreNullIncorrectResponseMistakeOfGoCommand { get; private set; }
        public void SetIgnoreNullIncorrectResponseMistakeOfGoCommand(bool isIgnoreNullIncorrectResponseMistakeOfGoCommand) => IsIgnoreNullIncorrectResponseMistakeOfGoCommand = isIgnoreNullIncorrectResponseMistakeOfGoCommand;

        #endregion

        #region POLL devices events

        /// <summary>
        /// Raised for raw bytes moving in either direction on both ports.
        /// </summary>
        public event EventHandler<RawCommEventArgs> OnRawDataCommunicating;

        /// <summary>
        /// Forwards serial errors from either port to this class's error event.
        /// </summary>
        public void COMPortGeneralErrorHandler(object sender, SerialPort.ComPortGeneralErrorEventArgs e)
        {
            RaiseComm26002700COMPortGeneralErrorEvent(sender, e);
        }

        /// <summary>
        /// OUT maps to 1 and every other direction to 0 before the cast to the program's direction
        /// type.
        /// </summary>
        private void Port_OnCOMPortCommunicating(object sender, SerialPort.ComPortCommunicationEventArgs e)
        {
            OnRawDataCommunicating?.Invoke(sender, new RawCommEventArgs()
            {
                rawCommunication = new RawCommunication((Types.CommunicationDirection)(e.Direction == SerialPort.CommunicationDirection.OUT ? 1 : 0), e.Body)
            });
        }
        #endregion

        #region POLL devices functions

        /// <summary>
        /// Pattern shared by the parameter setters below. A null object returns false without
        /// sending; otherwise its values are sent as one parameter-set command under the parameter
        /// number taken from the enum.
        /// </summary>
        public bool SetParameter2600_03_AuxPortChar(byte[] DevId, StatusReturn2600_03_AuxPortChar statusReturn2600_03_AuxPortChar)
        {
            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2600And2600H.AuxPortCharacteristics);

            if (statusReturn2600_03_AuxPortChar == null || SendParameterSetCommand(DevId, out byte[] resCommCodeAndName, out byte[] responseBody, paraNumber, statusReturn2600_03_AuxPortChar.GetParameterValues(), CurrentDeviceTypeIdentity) == false)
                return false;

            return true;
        }
        public bool SetParameter2600_05_PWMHeaterMaxLimits(byte[] DevId, StatusReturn2600_05_PWMHeaterMaxLimits statusReturn2600_05_PWMHeaterMaxLimits)
        {
            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2600And2600H.PWMHeaterMaxLimits);

            if (statusReturn2600_05_PWMHeaterMaxLimits == null || SendParameterSetCommand(DevId, out byte[] resCommCodeAndName, out byte[] responseBody, paraNumber, statusReturn2600_05_PWMHeaterMaxLimits.GetParameterValues(), CurrentDeviceTypeIdentity) == false)
                return false;

            return true;
        }
        public bool SetParameter2600_08_IdleState(byte[] DevId, StatusReturn2600_08_IdleState statusReturn2600_08_IdleState)
        {
            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2600And2600H.OutputChannelIdleState);

            if (statusReturn2600_08_IdleState == null || SendParameterSetCommand(DevId, out byte[] resCommCodeAndName, out byte[] responseBody, paraNumber, statusReturn2600_08_IdleState.GetParameterValues(), CurrentDeviceTypeIdentity) == false)
                return false;

            return true;
        }
        /// <summary>
        /// 2700 setters take their parameter number from the 2700 list. The reply is checked with
        /// the current identity, so a 2700 E51 reply passes.
        /// </summary>
        public bool SetParameter2700_03_AuxPortChar(byte[] DevId, StatusReturn2700_03_AuxPortChar statusReturn2700_03_AuxPortChar)
        {
            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2700.AuxPortCharacteristics);

            if (statusReturn2700_03_AuxPortChar == null || SendParameterSetCommand(DevId, out byte[] resCommCodeAndName, out byte[] responseBody, paraNumber, statusReturn2700_03_AuxPortChar.GetParameterValues(), CurrentDeviceTypeIdentity) == false)
                return false;

            return true;
        }
        public bool SetParameter2700_06_DetectorAndLampLimits(byte[] DevId, StatusReturn2700_06_DetectorAndLampLimits statusReturn2700_06_DetectorAndLampLimits)
        {
            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2700.DetectorAndLampLimits);

            if (statusReturn2700_06_DetectorAndLampLimits == null || SendParameterSetCommand(DevId, out byte[] resCommCodeAndName, out byte[] responseBody, paraNumber, statusReturn2700_06_DetectorAndLampLimits.GetParameterValues(), CurrentDeviceTypeIdentity) == false)
                return false;

            return true;
        }
        public bool SetParameter2700_08_IdleState(byte[] DevId, StatusReturn2700_08_IdleState statusReturn2700_08_IdleState)
        {
            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2700.IdleState);

            if (statusReturn2700_08_IdleState == null || SendParameterSetCommand(DevId, out byte[] resCommCodeAndName, out byte[] responseBody, paraNumber, statusReturn2700_08_IdleState.GetParameterValues(), CurrentDeviceTypeIdentity) == false)
                return false;

            return true;
        }

        public bool SetParameter2700_09_PressureSensorParameters(byte[] DevId, StatusReturn2700_09_PressureSensorParameters statusReturn2700_09_PressureSensorParameters)
        {
            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2700.PressureSensorParameters);

            if (statusReturn2700_09_PressureSensorParameters == null || SendParameterSetCommand(DevId, out byte[] resCommCodeAndName, out byte[] responseBody, paraNumber, statusReturn2700_09_PressureSensorParameters.GetParameterValues(), CurrentDeviceTypeIdentity) == false)
                return false;

            return true;
        }
        public bool SetParameter2700_10_WaterDetectParameters(byte[] DevId, StatusReturn2700_10_WaterDetectParameters statusReturn2700_10_WaterDetectParameters)
        {
            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2700.WaterDetectParameter);

            if (statusReturn2700_10_WaterDetectParameters == null || SendParameterSetCommand(DevId, out byte[] resCommCodeAndName, out byte[] responseBody, paraNumber, statusReturn2700_10_WaterDetectParameters.GetParameterValues(), CurrentDeviceTypeIdentity) == false)
                return false;

            return true;
        }
        public bool SetParameter2700_12_WaterDetectAlarmAction(byte[] DevId, StatusReturn2700_12_WaterDetectAlarmAction statusReturn2700_12_WaterDetectAlarmAction)
        {
            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2700.WaterDetectAlarmAction);

            if (statusReturn2700_12_WaterDetectAlarmAction == null || SendParameterSetCommand(DevId, out byte[] resCommCodeAndName, out byte[] responseBody, paraNumber, statusReturn2700_12_WaterDetectAlarmAction.GetParameterValues(), CurrentDeviceTypeIdentity) == false)
                return false;

            return true;
        }
        /// <summary>
        /// The parameters are passed through unchecked. A null array makes the generator log and
        /// return null, and the send then reports a generation failure.
        /// </summary>
        public bool SetParameter2700_31_DetectorBoardSettings(byte[] DevId, string[] parameters)
        {
            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2700.DetectorFrameWrite);

            return SendParameterSetCommand(DevId, out byte[] resCommCodeAndName, out byte[] responseBody, paraNumber, parameters, CurrentDeviceTypeIdentity);
        }


        /// <summary>
        /// Returns false for anything but a 2600 HMI identity, before the object is even checked
        /// for null.
        /// </summary>
        public bool SetParameter2600H_11_PMTBaselineAndHV(byte[] DevId, StatusReturn2600H_11_PMTBaselineAndHV statusReturn2600_11_PMTBaselineAndHV)
        {
            if (CurrentDeviceTypeIdentity != Types.DeviceTypeIdentity.Instrument2600HMI)
                return false;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2600And2600H.SetpointPmt);

            if (statusReturn2600_11_PMTBaselineAndHV == null || SendParameterSetCommand(DevId, out byte[] resCommCodeAndName, out byte[] responseBody, paraNumber, statusReturn2600_11_PMTBaselineAndHV.GetParameterValues(), CurrentDeviceTypeIdentity) == false)
                return false;

            return true;
        }

        public bool SetParameter2600H_12_LampDoutAndBlockTemp(byte[] DevId, StatusReturn2600H_12_LampDoutAndBlockTemp statusReturn2600_12_LampDoutAndBlockTemp)
        {
            if (CurrentDeviceTypeIdentity != Types.DeviceTypeIdentity.Instrument2600HMI)
                return false;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2600And2600H.SetpointLamp);

            if (statusReturn2600_12_LampDoutAndBlockTemp == null || SendParameterSetCommand(DevId, out byte[] resCommCodeAndName, out byte[] responseBody, paraNumber, statusReturn2600_12_LampDoutAndBlockTemp.GetParameterValues(), CurrentDeviceTypeIdentity) == false)
                return false;

            return true;
        }

        /// <summary>
        /// Non-HMI identities get true with nothing sent, unlike the two setters above, which
        /// return false. Only indexes 0 to 3 are sent.
        /// </summary>
        public bool SetParameter2600H_13_HMIFlowDiagram(byte[] DevId, int flowDiagramIndex)
        {
            if (CurrentDeviceTypeIdentity != Types.DeviceTypeIdentity.Instrument2600HMI)
                return true;

            if (flowDiagramIndex < 0 || flowDiagramIndex > 3)
                return false;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2600And2600H.HMIFlowDiagramSelect);

            // Example: index 2 sends one field, 2, after the parameter number.
            return SendParameterSetCommand(DevId, out byte[] resCommCodeAndName, out byte[] responseBody, paraNumber, new[] { flowDiagramIndex.ToString() }, CurrentDeviceTypeIdentity);
        }

        /// <summary>
        /// Drops unread input under the instrument port mutex. It returns false when the mutex wait
        /// times out or the port is missing or closed.
        /// </summary>
        public bool SafeDiscardInBuffer()
        {
            bool done = false;

            if (InstrumentCOMPortAccessMutex.WaitOne(Constants.MutexWaitingTime) == true)
            {
                try
                {
                    if (InstrumentAndBuiltInASCOMPort != null && InstrumentAndBuiltInASCOMPort.IsConnected() == true)
                    {
                        InstrumentAndBuiltInASCOMPort.DiscardInBuffer();

                        done = true;
                    }
                }
                catch (Exception ex)
                {
                    DebugTools.HandleException(ex);
                }
                finally
                {
                    InstrumentCOMPortAccessMutex.ReleaseMutex();
                }
            }

            return done;
        }

        /// <summary>
        /// Builds the P command before taking the mutex. A failure to build is reported only once
        /// the mutex is held, and a busy port is reported without any sending.
        /// </summary>
        internal bool SendParameterSetCommand(byte[] DevId, out byte[] ResCommCodeAndName, out byte[] ResBody, string ParaNumber, string[] ParaValue, Types.DeviceTypeIdentity deviceTypeIdentity = Types.DeviceTypeIdentity.BeginFlag)
        {
            ResCommCodeAndName = null;
            ResBody = null;

            bool done = false;

            byte[] SendingCommand, TxCommandBytesWithoutHeader;
            SendingCommand = GenerateParameterSetCommand(DevId, ParaNumber, ParaValue, out TxCommandBytesWithoutHeader);

            if (InstrumentCOMPortAccessMutex.WaitOne(Constants.MutexWaitingTime) == true)
            {
                RaiseInfoEvent("Setting device status: " + StringTools.ByteArrayToString(TxCommandBytesWithoutHeader, true), Types.CommandTypeOf26002700.ParameterSetCommand, false, false, true);

                try
                {
                    if (SendingCommand != null && SendingCommand.Length != 0)
                    {
                        if (InstrumentAndBuiltInASCOMPort != null && InstrumentAndBuiltInASCOMPort.IsConnected() == true)
                        {
                            InstrumentAndBuiltInASCOMPort.DiscardInBuffer();

                            if (InstrumentAndBuiltInASCOMPort.SendData(SendingCommand, HowManyBytesBetweenDelay, DelayBetweenBytesInMillisecond) == true)
                            {
                                // Reads until the acknowledge terminator or 1 s, then drops
                                // anything left so the next command starts clean.
                                byte[] ResponseMessage = InstrumentAndBuiltInASCOMPort.ReadData(this.AcknowledgeFrameEndFlag, Device26002700.COMPorts26002700CommandTimeOut);

                                InstrumentAndBuiltInASCOMPort.DiscardInBuffer();

                                if (ResponseMessage != null)
                                {
                                    // E01 and E72 fail here, while a 2700 E51 reply passes through
                                    // the default of the check.
                                    if (Check26002700_Response(ResponseMessage, out byte[] temp, out ResCommCodeAndName, out ResBody, false, deviceTypeIdentity, passE72Error: false) == true)
                                    {
                                        RaiseInfoEvent("Succeeded to set the parameters: " + StringTools.ByteArrayToString(ResBody, true), Types.CommandTypeOf26002700.ParameterSetCommand, false, false, true);

                                        done = true;
                                    }
                                    else
                                    {
                                        RaiseInfoEvent($"Failed to set the parameters. Send: {StringTools.ByteArrayToString(TxCommandBytesWithoutHeader, true)} - Reponse: {StringTools.ByteArrayToString(ResBody, true)}", Types.CommandTypeOf26002700.ParameterSetCommand, true, false, true);
                                    }
                                }
                                else
                                {
                                    RaiseInfoEvent($"Failed to send parameter setting command, Send: {StringTools.ByteArrayToString(TxCommandBytesWithoutHeader, true)} - No response from device and timeout.", Types.CommandTypeOf26002700.ParameterSetCommand, true, false, true);
                                }
                            }
                            else
                            {
                                RaiseInfoEvent($"Failed to send parameter setting command. Send: {StringTools.ByteArrayToString(TxCommandBytesWithoutHeader, true)} - Reponse:", Types.CommandTypeOf26002700.ParameterSetCommand, true, false, true);
                            }
                        }
                        else
                        {
                            RaiseInfoEvent("Device is not online.", Types.CommandTypeOf26002700.ParameterSetCommand, true, false, true);
                        }
                    }
                    else
                    {
                        RaiseInfoEvent("Failed to generate parameter setting command.", Types.CommandTypeOf26002700.ParameterSetCommand, true, false, true);
                    }
                }
                catch (Exception ex)
                {
                    DebugTools.HandleException(ex);
                }
                finally
                {
                    InstrumentCOMPortAccessMutex.ReleaseMutex();
                }
            }
            else
            {
                RaiseInfoEvent("COM port is busy.", Types.CommandTypeOf26002700.ParameterSetCommand, true, false, true);
            }

            return done;
        }

        /// <summary>
        /// Same send path as the other commands, plus a status event on success. response returns
        /// the raw reply bytes and resBody just the body; both stay null when nothing was sent.
        /// </summary>
        internal bool SendStatusReturnCommand(byte[] DevId, out byte[] ResCommCodeAndName, out byte[] response, out byte[] resBody, string paraNumber, bool recommendedToBeRecorded = true, Types.DeviceTypeIdentity deviceTypeIdentity = Types.DeviceTypeIdentity.BeginFlag)
        {
            bool done = false;

            ResCommCodeAndName = null;
            resBody = null;
            response = null;

            byte[] SendingCommand, TxCommandBytesWithoutHeader;
            SendingCommand = GenerateStatusReturnCommand(DevId, paraNumber, out TxCommandBytesWithoutHeader);

            if (InstrumentCOMPortAccessMutex.WaitOne(Constants.MutexWaitingTime) == true)
            {
                // recommendedToBeRecorded affects only the request and success messages. Failure
                // messages are always marked for recording.
                RaiseInfoEvent("Request device status: " + StringTools.ByteArrayToString(TxCommandBytesWithoutHeader, true), Types.CommandTypeOf26002700.StatusReturnCommand, false, false, recommendedToBeRecorded);

                try
                {
                    if (SendingCommand != null)
                    {
                        if (InstrumentAndBuiltInASCOMPort != null && InstrumentAndBuiltInASCOMPort.IsConnected() == true)
                        {
                            InstrumentAndBuiltInASCOMPort.DiscardInBuffer();

                            if (InstrumentAndBuiltInASCOMPort.SendData(SendingCommand, HowManyBytesBetweenDelay, DelayBetweenBytesInMillisecond) == true)
                            {
                                // Status requests use the short 250 ms timeout, not the 1 s used
                                // for other commands.
                                response = InstrumentAndBuiltInASCOMPort.ReadData(this.AcknowledgeFrameEndFlag, Device26002700.COMPortsStatusReturnOf26002700CommandTimeOut);

                                InstrumentAndBuiltInASCOMPort.DiscardInBuffer();
                                if (response != null)
                                {
                                    if (Check26002700_Response(response, out byte[] temp, out ResCommCodeAndName, out resBody, false, deviceTypeIdentity, passE72Error: false) == true)
                                    {
                                        // paraNumber must be plain decimal digits, since it is
                                        // parsed as an integer for the status event.
                                        RaiseInfoEvent("Response from device: " + StringTools.ByteArrayToString(ResCommCodeAndName, true) + ComaString + StringTools.ByteArrayToString(resBody, true), Types.CommandTypeOf26002700.StatusReturnCommand, false, false, recommendedToBeRecorded);
                                        // Any reply checked as valid is also published as a status
                                        // event with its parameter number.
                                        RaiseStatusReturnEvent(resBody, response, int.Parse(paraNumber, CultureInfo.InvariantCulture), IsTheFirstReading, CurrentDeviceTypeIdentity, SerialNumber);

                                        done = true;
                                    }
                                    else
                                    {
                                        // With the ignore flag set, a bad or missing reply still
                                        // returns true, but resBody is null, so callers building
                                        // status objects get null.
                                        done = IsIgnoreNullIncorrectResponseMistakeOfStatusReturn;
                                        RaiseInfoEvent("Failed to request device status (parameter number: " + paraNumber + " - incorrect response):  " + StringTools.ByteArrayToString(ResCommCodeAndName, true) + ComaString + StringTools.ByteArrayToString(resBody, true), Types.CommandTypeOf26002700.StatusReturnCommand, false, true, true);
                                        resBody = null;
                                    }
                                }
                                else
                                {
                                    done = IsIgnoreNullIncorrectResponseMistakeOfStatusReturn;
                                    RaiseInfoEvent("Failed to request device status (parameter number: " + paraNumber + " - no response from device and timeout).", Types.CommandTypeOf26002700.StatusReturnCommand, false, true, true);
                                    resBody = null;
                                }
                            }
                            else
                            {
                                RaiseInfoEvent("Failed to request device status (parameter number: " + paraNumber + " - failed to send command).", Types.CommandTypeOf26002700.StatusReturnCommand, true, false, true);
                            }
                        }
                        else
                        {
                            RaiseInfoEvent("Device is not online.", Types.CommandTypeOf26002700.StatusReturnCommand, true, false, true);
                        }
                    }
                    else
                    {
                        RaiseInfoEvent("Failed to generate status request command.", Types.CommandTypeOf26002700.StatusReturnCommand, true, false, true);
                    }
                }
                catch (Exception ex)
                {
                    DebugTools.HandleException(ex);
                }
                finally
                {
                    InstrumentCOMPortAccessMutex.ReleaseMutex();
                }
            }
            else
            {
                RaiseInfoEvent("COM port is busy.", Types.CommandTypeOf26002700.StatusReturnCommand, true, false, true);
            }

            return done;
        }

        /// <summary>
        /// Accepts OK, E01 and, for a 2700, E51. An E54 reply from a 2700 raises the water alarm
        /// event and fails.
        /// </summary>
        internal bool SendDoneCommand(byte[] DevId, Types.DeviceTypeIdentity deviceTypeIdentity, bool recommendedToBeRecorded = true)
        {
            // Done is skipped for the serial-port legacy 2600 and always reported as sent.
            if (IsSerialPortVersionOfLegacy2600)
                return true;

            bool done = false;

            byte[] SendingCommand, TxCommandBytesWithoutHeader;
            SendingCommand = GenerateDoneCommand(DevId, out TxCommandBytesWithoutHeader);

            if (InstrumentCOMPortAccessMutex.WaitOne(Constants.MutexWaitingTime) == true)
            {
                RaiseInfoEvent("Initializing device: " + StringTools.ByteArrayToString(TxCommandBytesWithoutHeader, true), Types.CommandTypeOf26002700.DoneCommand, false, false, recommendedToBeRecorded);

                try
                {
                    if (SendingCommand != null)
                    {
                        if (InstrumentAndBuiltInASCOMPort != null && InstrumentAndBuiltInASCOMPort.IsConnected() == true)
                        {
                            InstrumentAndBuiltInASCOMPort.DiscardInBuffer();

                            if (InstrumentAndBuiltInASCOMPort.SendData(SendingCommand, HowManyBytesBetweenDelay, DelayBetweenBytesInMillisecond) == true)
                            {
                                byte[] ResponseMessage = InstrumentAndBuiltInASCOMPort.ReadData(this.AcknowledgeFrameEndFlag, Device26002700.COMPorts26002700CommandTimeOut);

                                InstrumentAndBuiltInASCOMPort.DiscardInBuffer();

                                if (ResponseMessage != null)
                                {
                                    // Done accepts an E01 error reply as success.
                                    if (Check26002700_Response(ResponseMessage, out byte[] temp, out byte[] ResCommCodeAndName, out byte[] ResBody, true, deviceTypeIdentity, passE72Error: false) == true)
                                    {
                                        RaiseInfoEvent("Succeeded to initialize device: " + StringTools.ByteArrayToString(ResCommCodeAndName, true) + ComaString + StringTools.ByteArrayToString(ResBody, true), Types.CommandTypeOf26002700.DoneCommand, false, false, recommendedToBeRecorded);
                                        done = true;
                                    }
                                    else
                                    {
                                        RaiseInfoEvent("Failed to initialize device (incorrect response): " + StringTools.ByteArrayToString(ResCommCodeAndName, true) + ComaString + StringTools.ByteArrayToString(ResBody, true), Types.CommandTypeOf26002700.DoneCommand, true, false, true);
                                    }
                                }
                                else
                                {
                                    RaiseInfoEvent("Failed to initialize device (no response from device and timeout).", Types.CommandTypeOf26002700.DoneCommand, true, false, true);
                                }
                            }
                            else
                            {
                                RaiseInfoEvent("Failed to initialize device (failed to send command).", Types.CommandTypeOf26002700.DoneCommand, true, false, true);
                            }
                        }
                        else
                        {
                            RaiseInfoEvent("Device is not online.", Types.CommandTypeOf26002700.DoneCommand, true, false, true);
                        }
                    }
                    else
                    {
                        RaiseInfoEvent("Failed to generate initialing command.", Types.CommandTypeOf26002700.DoneCommand, true, false, true);
                    }
                }
                catch (Exception ex)
                {
                    DebugTools.HandleException(ex);
                }
                finally
                {
                    InstrumentCOMPortAccessMutex.ReleaseMutex();
                }
            }
            else
            {
                RaiseInfoEvent("COM port is busy.", Types.CommandTypeOf26002700.DoneCommand, true, false, true);
            }

            return done;
        }


        /// <summary>
        /// Tries up to MaxReTriesForSendingGoCommand times. Each try is a full SendGoCommand with
        /// its own mutex wait, so other commands may run between tries.
        /// </summary>
        internal bool SendGoCommandWithRetries(byte[] DevId, int NumberOfLine, Types.DeviceTypeIdentity deviceTypeIdentity, bool recommendedToBeRecorded = true)
        {
            bool goSucceeded = false;

            for (int attempt = 0; attempt < BaseDevice26002700.MaxReTriesForSendingGoCommand; attempt++)
            {
                // Example: if the first try returns an unexpected body and the second returns the
                // expected one, the loop pauses 100 ms once, raises one retry message, then ends
                // with true.
                goSucceeded = SendGoCommand(DevId, out string resBodyString, NumberOfLine, deviceTypeIdentity, recommendedToBeRecorded);

                if (goSucceeded == true)
                {
                    // A Go reply counts only if its body equals the expected text for a nonzero or
                    // zero line count; otherwise it is retried.
                    if ((NumberOfLine > 0 && BaseDevice26002700.CorrectGoNonZeroCommandResponseOf2700And2600.Equals(resBodyString))
                        || (NumberOfLine == 0 && BaseDevice26002700.CorrectGoZeroCommandResponseOf2700And2600.Equals(resBodyString)))
                    {
                        break;
                    }

                    goSucceeded = false;
                }

                // A 100 ms pause and a retry message follow each failed attempt; the break skips
                // both on success.
                ThreadingTools.TakeADelay(100);
                // Also raised after the last failed try, so a total failure shows one retry
                // message per try before the final failure message.
                RaiseInfoEvent($"Retrying to send Go command... Attempt {attempt + 1} of {BaseDevice26002700.MaxReTriesForSendingGoCommand}.", Types.CommandTypeOf26002700.GoCommand, false, true, true);
            }

            if (goSucceeded == false)
            {
                RaiseInfoEvent($"Failed to send Go command after {BaseDevice26002700.MaxReTriesForSendingGoCommand} attempts.", Types.CommandTypeOf26002700.GoCommand, true, false, true);
            }

            return goSucceeded;
        }
        /// <summary>
        /// Returns done for any accepted reply and hands the body text back. The message raised
        /// depends on whether that body matched the expected Go reply for the line count.
        /// </summary>
        private bool SendGoCommand(byte[] DevId, out string resBodyString, int NumberOfLine, Types.DeviceTypeIdentity deviceTypeIdentity, bool recommendedToBeRecorded = true)
        {
            resBodyString = string.Empty;
            bool done = false;

            byte[] SendingCommand, TxCommandBytesWithoutHeader;
            SendingCommand = GenerateGoCommand(DevId, out TxCommandBytesWithoutHeader, NumberOfLine);

            if (InstrumentCOMPortAccessMutex.WaitOne(Constants.MutexWaitingTime) == true)
            {
                // A zero line count is logged as re-initialising AD24 data, any other count as a
                // data request.
                if (NumberOfLine == 0)
                {
                    RaiseInfoEvent("Re-initialize AD24 data: " + StringTools.ByteArrayToString(TxCommandBytesWithoutHeader, true), Types.CommandTypeOf26002700.GoCommand, false, false, recommendedToBeRecorded);
                }
                else
                {
                    RaiseInfoEvent("Request data: " + StringTools.ByteArrayToString(TxCommandBytesWithoutHeader, true), Types.CommandTypeOf26002700.GoCommand, false, false, recommendedToBeRecorded);
                }

                try
                {
                    if (SendingCommand != null)
                    {
                        if (InstrumentAndBuiltInASCOMPort != null && InstrumentAndBuiltInASCOMPort.IsConnected() == true)
                        {
                            InstrumentAndBuiltInASCOMPort.DiscardInBuffer();

                            if (InstrumentAndBuiltInASCOMPort.SendData(SendingCommand, HowManyBytesBetweenDelay, DelayBetweenBytesInMillisecond) == true)
                            {
                                byte[] ResponseMessage = InstrumentAndBuiltInASCOMPort.ReadData(this.AcknowledgeFrameEndFlag, Device26002700.COMPorts26002700CommandTimeOut);
                                InstrumentAndBuiltInASCOMPort.DiscardInBuffer();
                                if (ResponseMessage != null)
                                {
                                    // Go accepts E72 error replies as success; the body is then
                                    // compared by the caller.
                                    if (Check26002700_Response(ResponseMessage, out byte[] temp, out byte[] ResCommCodeAndName, out byte[] ResBody, true, deviceTypeIdentity, passE72Error: true) == true)
                                    {
                                        resBodyString = StringTools.ByteArrayToString(ResBody, true);
                                        if (NumberOfLine > 0 && BaseDevice26002700.CorrectGoNonZeroCommandResponseOf2700And2600.Equals(resBodyString))
                                        {
                                            RaiseInfoEvent("Succeeded to request AD24 data: " + StringTools.ByteArrayToString(ResCommCodeAndName, true) + ComaString + StringTools.ByteArrayToString(ResBody, true), Types.CommandTypeOf26002700.GoCommand, false, false, recommendedToBeRecorded);
                                        }
                                        else if (NumberOfLine == 0 && BaseDevice26002700.CorrectGoZeroCommandResponseOf2700And2600.Equals(resBodyString))
                                        {
                                            RaiseInfoEvent("Succeeded to re-initialize AD24 data: " + StringTools.ByteArrayToString(ResCommCodeAndName, true) + ComaString + StringTools.ByteArrayToString(ResBody, true), Types.CommandTypeOf26002700.GoCommand, false, false, recommendedToBeRecorded);
                                        }
                                        else
                                        {
                                            RaiseInfoEvent("Failed to request AD24 data: " + StringTools.ByteArrayToString(ResCommCodeAndName, true) + ComaString + StringTools.ByteArrayToString(ResBody, true), Types.CommandTypeOf26002700.GoCommand, false, true, true);
                                        }

                                        // done is true for any accepted reply, even one with an
                                        // unexpected body; SendGoCommandWithRetries checks the
                                        // body.
                                        done = true;
                                    }
                                    else
                                    {
                                        done = IsIgnoreNullIncorrectResponseMistakeOfGoCommand;
                                        RaiseInfoEvent("Failed to request AD24 data (incorrect response): " + StringTools.ByteArrayToString(ResCommCodeAndName, true) + ComaString + StringTools.ByteArrayToString(ResBody, true), Types.CommandTypeOf26002700.GoCommand, false, true, true);
                                    }
                                }
                                else
                                {
                                    done = IsIgnoreNullIncorrectResponseMistakeOfGoCommand;
                                    RaiseInfoEvent("Failed to request AD24 data (no response from device and timeout).", Types.CommandTypeOf26002700.GoCommand, false, true, true);
                                }
                            }
                            else
                            {
                                RaiseInfoEvent("Failed to request AD24 data (failed to send command).", Types.CommandTypeOf26002700.GoCommand, true, false, true);
                            }
                        }
                        else
                        {
                            RaiseInfoEvent("Device is not online.", Types.CommandTypeOf26002700.GoCommand, true, false, true);
                        }
                    }
                    else
                    {
                        RaiseInfoEvent("Failed to generate AD24 data request command.", Types.CommandTypeOf26002700.GoCommand, true, false, true);
                    }
                }
                catch (Exception ex)
                {
                    DebugTools.HandleException(ex);
                }
                finally
                {
                    InstrumentCOMPortAccessMutex.ReleaseMutex();
                }
            }
            else
            {
                RaiseInfoEvent("COM port is busy.", Types.CommandTypeOf26002700.GoCommand, true, false, true);
            }

            return done;
        }

        /// <summary>
        /// Requests AD24 line NumberOfReadingLine and splits the reply body into status bytes and
        /// data. Every run of digits in the data part is converted with BaseLineConversion, and the
        /// data event is raised with the resulting values.
        /// </summary>
        internal bool SendReadADDataCommand(byte[] DevId, int NumberOfReadingLine, Types.DeviceTypeIdentity deviceTypeIdentity, out bool gotAD24Data, out List<double> dataList, bool recommendedToBeRecorded = true)
        {
            bool done = false;

            gotAD24Data = false;
            // dataList is a new list even on failure, so callers never get null.
            dataList = new List<double>();

            // Line 0 passes this check but GenerateReadADDataCommand builds nothing for it, so the
            // call ends with "Failed to generate".
            if (NumberOfReadingLine < 0 || NumberOfReadingLine > Device26002700.MaxNumberOfLineForGoCommand)
            {
                RaiseInfoEvent($"Error: Number of line is {NumberOfReadingLine}. It must be a number between 0 and {Device26002700.MaxNumberOfLineForGoCommand}", Types.CommandTypeOf26002700.ReadADDataCommand, true, false, true);
                return false;
            }


            byte[] SendingCommand, TxCommandBytesWithoutHeader;
            SendingCommand = GenerateReadADDataCommand(DevId, NumberOfReadingLine, out TxCommandBytesWithoutHeader);

            if (InstrumentCOMPortAccessMutex.WaitOne(Constants.MutexWaitingTime) == true)
            {
                RaiseInfoEvent("Requesting data: " + StringTools.ByteArrayToString(TxCommandBytesWithoutHeader, true), Types.CommandTypeOf26002700.ReadADDataCommand, false, false, recommendedToBeRecorded);

                try
                {
                    if (SendingCommand != null)
                    {
                        if (InstrumentAndBuiltInASCOMPort != null && InstrumentAndBuiltInASCOMPort.IsConnected() == true)
                        {
                            InstrumentAndBuiltInASCOMPort.DiscardInBuffer();

                            if (InstrumentAndBuiltInASCOMPort.SendData(SendingCommand, HowManyBytesBetweenDelay, DelayBetweenBytesInMillisecond) == true)
                            {
                                byte[] ResponseMessage = InstrumentAndBuiltInASCOMPort.ReadData(this.AcknowledgeFrameEndFlag, Device26002700.COMPorts26002700CommandTimeOut);
                                InstrumentAndBuiltInASCOMPort.DiscardInBuffer();

                                if (ResponseMessage != null)
                                {
                                    // Accepts OK and, for a 2700, E51; E01 and E72 fail here.
                                    if (Check26002700_Response(ResponseMessage, out byte[] DevId26002700, out byte[] ResCommCodeAndName, out byte[] ResBody, false, deviceTypeIdentity, passE72Error: false))
                                    {
                                        if (ResBody != null)
                                        {
                                            // The body is status bytes, a comma, then data; if no
                                            // comma is found, the index is invalid and the copy
                                            // throws, which is logged.
                                            int indexOfDataBits = WelmeTia.Utilities.GenericTools.FindArrayIndex(ResBody, ComaByte, 0);

                                            byte[] statusByteArray = null;
                                            statusByteArray = new byte[indexOfDataBits];
                                            Array.Copy(ResBody, 0, statusByteArray, 0, statusByteArray.Length);

                                            byte[] dataByteArray = null;
                                            dataByteArray = new byte[ResBody.Length - indexOfDataBits - 1];
                                            Array.Copy(ResBody, indexOfDataBits + 1, dataByteArray, 0, dataByteArray.Length);

                                            //find all numbers
                                            MatchCollection matches = Regex.Matches(StringTools.ByteArrayToString(dataByteArray, true) ?? "", @"(\d+)");

                                            // Only runs of digits match, so signs and decimal
                                            // points are not kept. A field -123 reads as 123, and
                                            // 1.5 reads as two numbers, 1 and 5.
                                            if (matches.Count > 0)
                                            {
                                                long readingLong = 0;

                                                int iCounter = 0;
                                                double readingDouble = 0.0;

                                                // Every number but the last is converted here and
                                                // the last one after the loop; together this adds
                                                // every match once.
                                                for (iCounter = 0; iCounter <= matches.Count - 2; iCounter++)
                                                {
                                                    // TryParse leaves 0 when a digit run is too long for
                                                    // a long, and the 0 is converted and added like any
                                                    // reading.
                                                    long.TryParse(matches[iCounter].Value, out readingLong);
                                                    readingDouble = BaseLineConversion(readingLong, CurrentLegacyInstrumentType);
                                                    dataList.Add(readingDouble);
                                                }

                                                long.TryParse(matches[iCounter].Value, out readingLong);
                                                readingDouble = BaseLineConversion(readingLong, CurrentLegacyInstrumentType);
                                                dataList.Add(readingDouble);


                                                RaiseInfoEvent("Succeeded to retrieve data: " + StringTools.ByteArrayToString(ResBody, true), Types.CommandTypeOf26002700.ReadADDataCommand, false, false, recommendedToBeRecorded);
                                                // The event carries the counter before it is
                                                // advanced, which during polling is the line number
                                                // just read.
                                                RaiseReceived26002700DataEvent(ResBody, dataList.ToArray(), currentAD24ReadingLineCounter, IsTheFirstReading);


                                                if (IsTheFirstReading)
                                                    IsTheFirstReading = false;

                                                // Only a parsed line advances the counter, so a
                                                // missing line is requested again on the next tick.
                                                currentAD24ReadingLineCounter++;
                                                done = true;
                                                gotAD24Data = true;
                                            }
                                            else
                                            {
                                                RaiseInfoEvent("AD24 data is not avaliable: " + StringTools.ByteArrayToString(ResBody, true), Types.CommandTypeOf26002700.ReadADDataCommand, false, false, true);
                                                // A reply with no numbers still counts as success,
                                                // but gotAD24Data stays false and the counter is
                                                // kept.
                                                done = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        RaiseInfoEvent("Failed to read data (incorrect response): " + StringTools.ByteArrayToString(ResCommCodeAndName, true) + ComaString + StringTools.ByteArrayToString(ResBody, true), Types.CommandTypeOf26002700.ReadADDataCommand, true, false, true);
                                    }
                                }
                                else
                                {
                                    RaiseInfoEvent("Failed to read data (no response from device and timeout).", Types.CommandTypeOf26002700.ReadADDataCommand, true, false, true);
                                }
                            }
                            else
                            {
                                RaiseInfoEvent("Failed to read data (failed to send command).", Types.CommandTypeOf26002700.ReadADDataCommand, true, false, true);
                            }
                        }
                        else
                        {
                            RaiseInfoEvent("Device is not online.", Types.CommandTypeOf26002700.ReadADDataCommand, true, false, true);
                        }
                    }
                    else
                    {
                        RaiseInfoEvent("Failed to generate data reading command...", Types.CommandTypeOf26002700.ReadADDataCommand, true, false, true);
                    }
                }
                catch (Exception ex)
                {
                    DebugTools.HandleException(ex);
                }
                finally
                {
                    InstrumentCOMPortAccessMutex.ReleaseMutex();
                }
            }
            else
            {
                RaiseInfoEvent("COM port is busy.", Types.CommandTypeOf26002700.ReadADDataCommand, true, false, true);
            }

            return done;
        }
        /// <summary>
        /// Unlike the other senders, it takes a ready-built command. A null command, from a
        /// generator that rejected its inputs, is reported as empty once the mutex is held.
        /// </summary>
        internal bool SendActivateCommand(
            byte[] SendingCommand, byte[] commandWithoutHeader,
            Types.DeviceTypeIdentity deviceTypeIdentity = Types.DeviceTypeIdentity.BeginFlag)
        {
            bool done = false;

            if (InstrumentCOMPortAccessMutex.WaitOne(Constants.MutexWaitingTime) == true)
            {
                RaiseInfoEvent("Sending Activate command: " + StringTools.ByteArrayToString(commandWithoutHeader, true), Types.CommandTypeOf26002700.ActivateCommand, false, false, true);

                try
                {
                    if (SendingCommand != null)
                    {
                        if (InstrumentAndBuiltInASCOMPort != null && InstrumentAndBuiltInASCOMPort.IsConnected() == true)
                        {
                            InstrumentAndBuiltInASCOMPort.DiscardInBuffer();

                            if (InstrumentAndBuiltInASCOMPort.SendData(SendingCommand, HowManyBytesBetweenDelay, DelayBetweenBytesInMillisecond) == true)
                            {
                                byte[] ResponseMessage = InstrumentAndBuiltInASCOMPort.ReadData(this.AcknowledgeFrameEndFlag, Device26002700.COMPorts26002700CommandTimeOut);

                                InstrumentAndBuiltInASCOMPort.DiscardInBuffer();

                                if (ResponseMessage != null)
                                {
                                    // Activate accepts an E01 error reply as success.
                                    if (Check26002700_Response(ResponseMessage, out byte[] temp, out byte[] ResCommCodeAndName, out byte[] ResBody, true, deviceTypeIdentity, passE72Error: false) == true)
                                    {
                                        RaiseInfoEvent("Response from device: " + StringTools.ByteArrayToString(ResCommCodeAndName, true) + ComaString + StringTools.ByteArrayToString(ResBody, true), Types.CommandTypeOf26002700.ActivateCommand, false, false, true);

                                        done = true;
                                    }
                                    else
                                    {
                                        RaiseInfoEvent($"Failed to activate device: Send: {StringTools.ByteArrayToString(commandWithoutHeader, true)} - Reponse:{StringTools.ByteArrayToString(ResCommCodeAndName, true) + ComaString} {StringTools.ByteArrayToString(ResBody, true)}", Types.CommandTypeOf26002700.ActivateCommand, true, false, true);
                                    }
                                }
                                else
                                {
                                    RaiseInfoEvent($"Failed to send Activate command: {StringTools.ByteArrayToString(commandWithoutHeader, true)}, no response from device and timeout.", Types.CommandTypeOf26002700.ActivateCommand, true, false, true);
                                }
                            }
                            else
                            {
                                RaiseInfoEvent($"Failed to send command: {StringTools.ByteArrayToString(commandWithoutHeader, true)}.", Types.CommandTypeOf26002700.ActivateCommand, true, false, true);
                            }
                        }
                        else
                        {
                            RaiseInfoEvent("Device is not online.", Types.CommandTypeOf26002700.ActivateCommand, true, false, true);
                        }
                    }
                    else
                    {
                        RaiseInfoEvent($"Empty command.", Types.CommandTypeOf26002700.ActivateCommand, true, false, true);
                    }
                }
                catch (Exception ex)
                {
                    DebugTools.HandleException(ex);
                }
                finally
                {
                    InstrumentCOMPortAccessMutex.ReleaseMutex();
                }
            }
            else
            {
                RaiseInfoEvent("COM port is busy.", Types.CommandTypeOf26002700.ActivateCommand, true, false, true);
            }

            return done;
        }

        /// <summary>
        /// Accepts E01 as success, like Done, and E51 for a 2700 through the check's default.
        /// </summary>
        internal bool SendResetSyrelorInstrumentCommand(byte[] DevId, Types.DeviceTypeIdentity deviceTypeIdentity = Types.DeviceTypeIdentity.BeginFlag)
        {
            bool done = false;

            byte[] SendingCommand, TxCommandBytesWithoutHeader;
            SendingCommand = GenerateResetSyrelorInstrumentCommand(DevId, out TxCommandBytesWithoutHeader);

            if (InstrumentCOMPortAccessMutex.WaitOne(Constants.MutexWaitingTime) == true)
            {
                RaiseInfoEvent("Reset Syrelor device: " + StringTools.ByteArrayToString(TxCommandBytesWithoutHeader, true), Types.CommandTypeOf26002700.ResetSyrelorInstrumentCommand, false, false, true);

                try
                {
                    if (SendingCommand != null)
                    {
                        if (InstrumentAndBuiltInASCOMPort != null && InstrumentAndBuiltInASCOMPort.IsConnected() == true)
                        {
                            InstrumentAndBuiltInASCOMPort.DiscardInBuffer();

                            if (InstrumentAndBuiltInASCOMPort.SendData(SendingCommand, HowManyBytesBetweenDelay, DelayBetweenBytesInMillisecond) == true)
                            {
                                byte[] ResponseMessage = InstrumentAndBuiltInASCOMPort.ReadData(this.AcknowledgeFrameEndFlag, Device26002700.COMPorts26002700CommandTimeOut);

                                InstrumentAndBuiltInASCOMPort.DiscardInBuffer();

                                if (ResponseMessage != null)
                                {
                                    // passE01Error true, so a reset answered with E01 still counts
                                    // as done.
                                    if (Check26002700_Response(ResponseMessage, out byte[] temp, out byte[] ResCommCodeAndName, out byte[] ResBody, true, deviceTypeIdentity, passE72Error: false) == true)
                                    {
                                        RaiseInfoEvent("Succeeded to reset device: " + StringTools.ByteArrayToString(ResCommCodeAndName, true) + ComaString + StringTools.ByteArrayToString(ResBody, true), Types.CommandTypeOf26002700.ResetSyrelorInstrumentCommand, false, false, true);

                                        done = true;
                                    }
                                    else
                                    {
                                        RaiseInfoEvent("Failed to reset device: " + StringTools.ByteArrayToString(ResCommCodeAndName, true) + ComaString + StringTools.ByteArrayToString(ResBody, true), Types.CommandTypeOf26002700.ResetSyrelorInstrumentCommand, true, false, true);
                                    }
                                }
                                else
                                {
                                    RaiseInfoEvent("Failed to reset device, no response from device and timeout.", Types.CommandTypeOf26002700.ResetSyrelorInstrumentCommand, true, false, true);
                                }
                            }
                            else
                            {
                                RaiseInfoEvent("Failed to reset device.", Types.CommandTypeOf26002700.ResetSyrelorInstrumentCommand, true, false, true);
                            }
                        }
                        else
                        {
                            RaiseInfoEvent("Device is not online.", Types.CommandTypeOf26002700.ResetSyrelorInstrumentCommand, true, false, true);
                        }
                    }
                    else
                    {
                        RaiseInfoEvent("Failed to generate resetting command.", Types.CommandTypeOf26002700.ResetSyrelorInstrumentCommand, true, false, true);
                    }
                }
                catch (Exception ex)
                {
                    DebugTools.HandleException(ex);
                }
                finally
                {
                    InstrumentCOMPortAccessMutex.ReleaseMutex();
                }
            }
            else
            {
                RaiseInfoEvent("COM port is busy.", Types.CommandTypeOf26002700.ResetSyrelorInstrumentCommand, true, false, true);
            }

            return done;
        }


        /// <summary>
        /// Example: device id 10 with code D and no data gives the prefix, 1, 0, a comma, D and CR,
        /// with commandWithoutHeader holding D and CR. commandWithoutHeader stays empty if building
        /// throws.
        /// </summary>
        public byte[] GenerateCommand(out byte[] commandWithoutHeader, byte[] commPrefix, byte[] deviceID, byte[] commandCode, byte[] dataContent = null)
        {
            commandWithoutHeader = Array.Empty<byte>();

            try
            {
                byte[] CommandStart;
                // Layout: prefix, device id, comma, command code, optional data, CR. Only code..CR
                // is returned as commandWithoutHeader for logging.
                CommandStart = WelmeTia.Utilities.GenericTools.MergeTwoArrays(commPrefix.ToArray(), deviceID);
                CommandStart = WelmeTia.Utilities.GenericTools.MergeTwoArrays(CommandStart, ComaByteArray.ToArray());

                if (dataContent != null)
                {
                    commandWithoutHeader = WelmeTia.Utilities.GenericTools.MergeTwoArrays(commandCode, dataContent);
                    commandWithoutHeader = WelmeTia.Utilities.GenericTools.MergeTwoArrays(commandWithoutHeader, CR.ToArray());
                }
                else
                {
                    commandWithoutHeader = WelmeTia.Utilities.GenericTools.MergeTwoArrays(commandCode, CR.ToArray());
                }

                byte[] SendingCommand = WelmeTia.Utilities.GenericTools.MergeTwoArrays(CommandStart, commandWithoutHeader);


                return SendingCommand;
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
            }

            return null;
        }

        /// <summary>
        /// Status requests carry the parameter number directly after the ! code, with no comma.
        /// </summary>
        public byte[] GenerateStatusReturnCommand(byte[] DeviceID, string ParaNumber, out byte[] commandWithoutHeader)
        {
            commandWithoutHeader = null;

            try
            {
                return GenerateCommand(out commandWithoutHeader, CommandAndResponsePrefix.ToArray(), DeviceID, StatusReturnCommandCode.ToArray(), StringTools.StringToBytes(ParaNumber));
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
            }

            return null;
        }
        /// <summary>
        /// Example: parameter number n with values a and b gives the data n,a,b after the P code.
        /// </summary>
        public byte[] GenerateParameterSetCommand(byte[] DeviceID, string ParaNumber, string[] ParaValue, out byte[] commandWithoutHeader)
        {
            commandWithoutHeader = null;

            try
            {
                // An empty value array sends the parameter number alone.
                byte[] paraBytes = StringTools.StringToBytes(ParaNumber);

                for (int j = 0; j < ParaValue.Length; j++)
                {
                    paraBytes = WelmeTia.Utilities.GenericTools.MergeTwoArrays(paraBytes, ComaByteArray.ToArray());
                    paraBytes = WelmeTia.Utilities.GenericTools.MergeTwoArrays(paraBytes, StringTools.StringToBytes(ParaValue[j]));
                }

                return GenerateCommand(out commandWithoutHeader, CommandAndResponsePrefix.ToArray(), DeviceID, ParameterSetCommandCode.ToArray(), paraBytes);
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
            }

            return null;
        }
        /// <summary>
        /// Fields are channel, value and duration joined by commas after A; for example, channel 5,
        /// value 1 and duration 10 give A5,1,10.
        /// </summary>
        public byte[] GenerateActivateCommand(byte[] DeviceID, string ChannelNumber, string InputValue, string Duration, out byte[] commandWithoutHeader)
        {
            commandWithoutHeader = null;

            try
            {
                byte[] paraBytes = StringTools.StringToBytes(ChannelNumber);
                paraBytes = WelmeTia.Utilities.GenericTools.MergeTwoArrays(paraBytes, ComaByteArray.ToArray());

                paraBytes = WelmeTia.Utilities.GenericTools.MergeTwoArrays(paraBytes, StringTools.StringToBytes(InputValue));
                paraBytes = WelmeTia.Utilities.GenericTools.MergeTwoArrays(paraBytes, ComaByteArray.ToArray());

                paraBytes = WelmeTia.Utilities.GenericTools.MergeTwoArrays(paraBytes, StringTools.StringToBytes(Duration));

                return GenerateCommand(out commandWithoutHeader, CommandAndResponsePrefix.ToArray(), DeviceID, ActivateCommandCode.ToArray(), paraBytes);
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
            }

            return null;
        }
        /// <summary>
        /// Done and reset carry no data, so the code is followed directly by CR.
        /// </summary>
        public byte[] GenerateDoneCommand(byte[] DeviceID, out byte[] commandWithoutHeader)
        {
            commandWithoutHeader = null;

            try
            {
                return GenerateCommand(out commandWithoutHeader, CommandAndResponsePrefix.ToArray(), DeviceID, DoneCommandCode.ToArray());
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
            }

            return null;
        }
        public byte[] GenerateResetSyrelorInstrumentCommand(byte[] DeviceID, out byte[] commandWithoutHeader)
        {
            commandWithoutHeader = null;

            try
            {
                return GenerateCommand(out commandWithoutHeader, CommandAndResponsePrefix.ToArray(), DeviceID, ResetSyrelorInstrumentCommandCode.ToArray());
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
            }

            return null;
        }

        /// <summary>
        /// Also the highest line number that SendReadADDataCommand and GenerateReadADDataCommand
        /// accept.
        /// </summary>
        static private int MaxNumberOfLineForGoCommand
        {
            get
            {
                return 500;
            }
        }
        //2700 era: Initialization command (0 lines) required after done command
        static private int NumberOfLineForStopGoCommand { get { return 0; } }
        /// <summary>
        /// Example: 0 gives G0, the zero-line form that PrepareAD24Polling sends first for the 2600
        /// family.
        /// </summary>
        public byte[] GenerateGoCommand(byte[] DeviceID, out byte[] commandWithoutHeader, int NumberOfLine = 500)
        {
            commandWithoutHeader = null;

            try
            {
                // Valid Go line counts are 0..500; 0 reinitialises, outside the range null is
                // returned.
                if (NumberOfLine >= 0 && NumberOfLine <= MaxNumberOfLineForGoCommand)
                    return GenerateCommand(out commandWithoutHeader, CommandAndResponsePrefix.ToArray(), DeviceID, GoCommandCode.ToArray(), StringTools.StringToBytes(NumberOfLine.ToString()));
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
            }

            return null;
        }

        //readAD24
        public byte[] GenerateReadADDataCommand(byte[] DeviceID, int LineNumber, out byte[] commandWithoutHeader)
        {
            commandWithoutHeader = null;

            try
            {
                // Read lines are 1..500; 0 is rejected here.
                if (LineNumber > 0 && LineNumber <= MaxNumberOfLineForGoCommand)
                    return GenerateCommand(out commandWithoutHeader, CommandAndResponsePrefix.ToArray(), DeviceID, ReadADDataCommandCode.ToArray(), StringTools.StringToBytes(LineNumber.ToString()));
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
            }

            return null;
        }

        public byte[] GenerateActivate2600FanAOrBCommand(byte[] DevId, bool value, int duration, bool isFanA, out byte[] commandWithoutHeader)
        {
            byte[] SendingCommand = null;
            commandWithoutHeader = null;

            string ChannelNumberStr, ValueValueStr;

            // Fan2 is the default channel, and isFanA switches to Fan1. Value true sends 1 and
            // false sends 0.
            string fanChannelNumber = Convert.ToInt32(Types.ActivateChannelListOf2600.Fan2).ToString();
            if (isFanA == true)
            {
                fanChannelNumber = Convert.ToInt32(Types.ActivateChannelListOf2600.Fan1).ToString();
            }

            if (value == true)
            {
                ValueValueStr = "1";
            }
            else
            {
                ValueValueStr = "0";
            }

            // Duration 0 builds no command; only 1..3000 is accepted.
            if (duration != 0)
            {
                ChannelNumberStr = fanChannelNumber.ToString();
                if (DevId != null)
                {
                    if (duration > 0 && duration <= Constants.MaxSetting2600DurationTime)
                    {
                        SendingCommand = GenerateActivateCommand(DevId, ChannelNumberStr, ValueValueStr, duration.ToString(), out commandWithoutHeader);
                    }
                }
            }

            return SendingCommand;
        }
        /// <summary>
        /// Unlike the fan, the value here is an integer level sent as it is, checked against
        /// MaxSetting2600HeaterValue before the duration is checked.
        /// </summary>
        public byte[] GenerateActivate2600HeaterAorBCommand(byte[] DevId, int value, int duration, bool isHeaterA, out byte[] commandWithoutHeader)
        {
            byte[] SendingCommand = null;
            commandWithoutHeader = null;

            string ChannelNumberStr = Convert.ToInt32(Types.ActivateChannelListOf2600.PMW2).ToString();
            if (isHeaterA == true)
            {
                // Heater A uses the BeginFlag channel value, heater B PMW2; value is 0..254.
                ChannelNumberStr = Convert.ToInt32(Types.ActivateChannelListOf2600.BeginFlag).ToString();
            }

            if (value >= 0 && value <= Constants.MaxSetting2600HeaterValue)
            {
                if (duration != 0)
                {
                    if (DevId != null)
                    {
                        if (duration > 0 && duration <= Constants.MaxSetting2600DurationTime)
                        {
                            SendingCommand = GenerateActivateCommand(DevId, ChannelNumberStr, value.ToString(), duration.ToString(), out commandWithoutHeader);
                        }
                    }
                }
            }

            return SendingCommand;
        }

        /// <summary>
        /// Example: valveIndex 4 gives channel Fan2 + 4. Index 4 is the valve used here for 2600
        /// carrier gas and for the 2600 HMI water alarm.
        /// </summary>
        public byte[] GenerateActivate2600Valve1to4Command(byte[] DevId, bool value, int duration, out byte[] commandWithoutHeader, int valveIndex = 1)
        {
            byte[] SendingCommand = null;
            commandWithoutHeader = null;

            string ValueValueStr = "0";
            if (value == true)
            {
                ValueValueStr = "1";
            }

            // Valve channels follow Fan2: valve n is Fan2 + n, with n in 1..4.
            string ChannelNumberStr = (valveIndex + Convert.ToInt32(Types.ActivateChannelListOf2600.Fan2)).ToString();

            // An index outside 1 to MaxSetting2600NumberOfValves gives null, as does a null DevId.
            if (valveIndex > 0 && valveIndex <= Constants.MaxSetting2600NumberOfValves)
            {
                if (DevId != null)
                {
                    // Valves accept duration 0, unlike fans and heaters.
                    if (duration >= 0 && duration <= Constants.MaxSetting2600DurationTime)
                    {
                        SendingCommand = GenerateActivateCommand(DevId, ChannelNumberStr, ValueValueStr, duration.ToString(), out commandWithoutHeader);
                    }
                }
            }

            return SendingCommand;
        }

        /// <summary>
        /// Same rules as the fan generator, with ExtOpt2 as the default channel and ExtOpt1 for
        /// isOptoA.
        /// </summary>
        public byte[] GenerateActivate2600ExOptoAorBCommand(byte[] DevId, bool value, int duration, bool isOptoA, out byte[] commandWithoutHeader)
        {
            byte[] SendingCommand = null;
            commandWithoutHeader = null;

            string ChannelNumberStr, ValueValueStr;

            string exOptoChannelNumber = Convert.ToInt32(Types.ActivateChannelListOf2600.ExtOpt2).ToString();
            if (isOptoA == true)
            {
                exOptoChannelNumber = Convert.ToInt32(Types.ActivateChannelListOf2600.ExtOpt1).ToString();
            }

            if (value == true)
            {
                ValueValueStr = "1";
            }
            else
            {
                ValueValueStr = "0";
            }

            if (duration != 0)
            {
                ChannelNumberStr = exOptoChannelNumber.ToString();
                if (DevId != null)
                {
                    if (duration > 0 && duration <= Constants.MaxSetting2600DurationTime)
                    {
                        SendingCommand = GenerateActivateCommand(DevId, ChannelNumberStr, ValueValueStr, duration.ToString(), out commandWithoutHeader);
                    }
                }
            }

            return SendingCommand;
        }
        /// <summary>
        /// DAC2MFC by default and DAC1Pump for isDacA. A null DevId or a zero duration gives null.
        /// </summary>
        public byte[] GenerateActivate2600DacAorBCommand(byte[] DevId, int value, int duration, bool isDacA, out byte[] commandWithoutHeader)
        {
            byte[] SendingCommand = null;
            commandWithoutHeader = null;

            string ChannelNumberStr = Convert.ToInt32(Types.ActivateChannelListOf2600.DAC2MFC).ToString();
            if (isDacA == true)
            {
                ChannelNumberStr = Convert.ToInt32(Types.ActivateChannelListOf2600.DAC1Pump).ToString();
            }

            // DAC value 0..4095 (12 bits).
            if (value >= 0 && value <= Constants.MaxSetting26002700DACValue)
            {
                if (duration != 0)
                {
                    if (DevId != null)
                    {
                        if (duration > 0 && duration <= Constants.MaxSetting2600DurationTime)
                        {
                            SendingCommand = GenerateActivateCommand(DevId, ChannelNumberStr, value.ToString(), duration.ToString(), out commandWithoutHeader);
                        }
                    }
                }
            }

            return SendingCommand;
        }
        /// <summary>
        /// Short positive durations are raised to MinDurationFor_2600H_BuzzCommand instead of being
        /// rejected.
        /// </summary>
        public byte[] GenerateActivate2600BuzzCommandFor2600HmiOrAbove(byte[] DevId, bool value, int duration, out byte[] commandWithoutHeader)
        {
            commandWithoutHeader = null;
            // Only later 2600 units have the buzzer; others get null.
            if (IsDevice2600AboveOriginalVersion == false)
                return null;

            byte[] SendingCommand = null;

            string Buzzer = Convert.ToInt32(Types.ActivateChannelListOf2600.Buzzer).ToString();

            string ValueValueStr;
            if (value == true)
            {
                ValueValueStr = "1";
            }
            else
            {
                ValueValueStr = "0";
            }

            if (duration != 0)
            {
                if (DevId != null)
                {
                    if (duration > 0 && duration <= Constants.MaxSetting2600DurationTime)
                    {
                        //Pulsed for this parameter
                        if (duration < Constants.MinDurationFor_2600H_BuzzCommand)
                            duration = Constants.MinDurationFor_2600H_BuzzCommand;

                        SendingCommand = GenerateActivateCommand(DevId, Buzzer, ValueValueStr, duration.ToString(), out commandWithoutHeader);
                    }
                }
            }

            return SendingCommand;
        }

        /// <summary>
        /// Valves [1 to 11]
        /// </summary>
        public byte[] GenerateActivate2700Valve1to11Command(byte[] DevId, bool value, int duration, out byte[] commandWithoutHeader, int valveChannelNumber = /*Valve[1]*/5)
        {
            byte[] SendingCommand = null;
            commandWithoutHeader = null;

            // 2700 valves take a channel number, not a valve index; the default 5 is Valve1.
            // Duration 1..7200.
            if (valveChannelNumber >= (int)Types.ActivateChannelListOf2700.Valve1 && valveChannelNumber <= (int)Types.ActivateChannelListOf2700.Valve11)
            {
                // Both the channel range and the duration range must hold, or null is returned.
                if (duration >= Constants.MinimumActivateDurationOf2700 && duration <= Constants.MaximumActivateDurationOf2700)
                {
                    string ChannelNumberStr = valveChannelNumber.ToString();
                    string ValueValueStr = (value == true ? "1" : "0");
                    string ActivationDurationStr = duration.ToString();

                    // Value and duration use plain ToString, unlike the 2700 heater values, which
                    // use one decimal and the invariant culture.
                    SendingCommand = GenerateActivateCommand(DevId, ChannelNumberStr, ValueValueStr, ActivationDurationStr, out commandWithoutHeader);
                }
            }

            return SendingCommand;
        }

        /// <summary>
        /// The range is checked by enum order, so any channel value from UserOut0 to UserOut5
        /// inclusive is accepted.
        /// </summary>
        public byte[] GenerateActivate2700UserOut0To5Command(byte[] DevId, Types.ActivateChannelListOf2700 userOutIndex, bool value, int duration, out byte[] commandWithoutHeader)
        {
            byte[] SendingCommand = null;
            commandWithoutHeader = null;

            if (userOutIndex >= Types.ActivateChannelListOf2700.UserOut0 && userOutIndex <= Types.ActivateChannelListOf2700.UserOut5)
            {
                if (duration >= Constants.MinimumActivateDurationOf2700 && duration <= Constants.MaximumActivateDurationOf2700)
                {
                    string ChannelNumberStr = Convert.ToInt32(userOutIndex).ToString();
                    string ValueValueStr = (value == true ? "1" : "0");
                    string ActivationDurationStr = duration.ToString();

                    SendingCommand = GenerateActivateCommand(DevId, ChannelNumberStr, ValueValueStr, ActivationDurationStr, out commandWithoutHeader);
                }
            }

            return SendingCommand;
        }


        /// <summary>
        /// Example: a value of 120 is sent as 120.0, while a pyro value of 1000 gives null because
        /// it is above that heater's limit.
        /// </summary>
        public byte[] GenerateActivate2700Heater1To4Command(byte[] DevId, Types.ActivateChannelListOf2700 heaterIndex, double value, int duration, out byte[] commandWithoutHeader)
        {
            string ChannelNumberStr = Convert.ToInt32(heaterIndex).ToString();
            string InputValueStr = value.ToString("F1", CultureInfo.InvariantCulture);
            string ActivationDurationStr = duration.ToString();

            commandWithoutHeader = null;
            // Each heater has its own upper set value: trap 250, GC oven 300, pyro 990, hot plate
            // 60; any other heater or value gives null.
            if (heaterIndex == Types.ActivateChannelListOf2700.TrapHeater && (value >= 0 && value <= 250) && duration >= Constants.MinimumActivateDurationOf2700 && duration <= Constants.MaximumActivateDurationOf2700)
            {
                return GenerateActivateCommand(DevId, ChannelNumberStr, InputValueStr, ActivationDurationStr, out commandWithoutHeader);
            }
            else if (heaterIndex == Types.ActivateChannelListOf2700.GCOvenHeater && (value >= 0 && value <= 300) && duration >= Constants.MinimumActivateDurationOf2700 && duration <= Constants.MaximumActivateDurationOf2700)
            {
                return GenerateActivateCommand(DevId, ChannelNumberStr, InputValueStr, ActivationDurationStr, out commandWithoutHeader);
            }
            else if (heaterIndex == Types.ActivateChannelListOf2700.PyroHeater && (value >= 0 && value <= 990) && duration >= Constants.MinimumActivateDurationOf2700 && duration <= Constants.MaximumActivateDurationOf2700)
            {
                return GenerateActivateCommand(DevId, ChannelNumberStr, InputValueStr, ActivationDurationStr, out commandWithoutHeader);
            }
            else if (heaterIndex == Types.ActivateChannelListOf2700.HotPlateHeater && (value >= 0 && value <= 60) && duration >= Constants.MinimumActivateDurationOf2700 && duration <= Constants.MaximumActivateDurationOf2700)
            {
                return GenerateActivateCommand(DevId, ChannelNumberStr, InputValueStr, ActivationDurationStr, out commandWithoutHeader);
            }

            return null;
        }
        /// <summary>
        /// Example: -1200 is sent as -1200.0, while 300 or 4000 gives null.
        /// </summary>
        public byte[] GenerateActivate2700GCOvenFanCommand(byte[] DevId, int value, int duration, out byte[] commandWithoutHeader)
        {
            byte[] SendingCommand = null;
            commandWithoutHeader = null;

            string ChannelNumberStr = Convert.ToInt32(Types.ActivateChannelListOf2700.GCOwenFan).ToString();
            // The fan value is written with one decimal; only magnitudes 600..3600 are accepted,
            // in either sign.
            string ValueValueStr = value.ToString("F1", CultureInfo.InvariantCulture);
            string ActivationDurationStr = duration.ToString();

            if ((value >= 600 && value <= 3600
                || value <= -600 && value >= -3600)
                && duration >= Constants.MinimumActivateDurationOf2700 && duration <= Constants.MaximumActivateDurationOf2700)
            {
                SendingCommand = GenerateActivateCommand(DevId, ChannelNumberStr, ValueValueStr, ActivationDurationStr, out commandWithoutHeader);
            }

            return SendingCommand;
        }
        /// <summary>
        /// Builds the command without any range checks, using fixed value and duration fields.
        /// </summary>
        public byte[] GenerateActivate2700AbortSequenceCommand(byte[] DevId, out byte[] commandWithoutHeader)
        {
            string ChannelNumberStr = Convert.ToInt32(Types.ActivateChannelListOf2700.AbortSequence).ToString();
            string ValueValueStr = "0"; //dummy value as 2700HD requests
            string ActivationDurationStr = "1"; //dummy value as 2700HD requests

            return GenerateActivateCommand(DevId, ChannelNumberStr, ValueValueStr, ActivationDurationStr, out commandWithoutHeader);
        }


        /// <summary>
        /// Reads CurrentDevId, which depends on the live connection. 2600 and any unlisted type
        /// share the 2600 offset.
        /// </summary>
        internal int GetFirstComaIndexOfResponse(Types.LegacyInstrumentTypeOf26002700 instruType)
        {
            int responsePosAdj;

            switch (instruType)
            {
                case Types.LegacyInstrumentTypeOf26002700.Instrument2600:
                    // The first comma follows the prefix plus device id: 5 + 2 = 7 for a 2600, 4 +
                    // 2 = 6 for a 2700.
                    responsePosAdj = FirstComaIndexOf2600Response + CurrentDevId.Length;
                    break;
                case Types.LegacyInstrumentTypeOf26002700.Instrument2700:
                    responsePosAdj = FirstComaIndexOf2700Response + CurrentDevId.Length;
                    break;
                default:
                    responsePosAdj = FirstComaIndexOf2600Response + CurrentDevId.Length;
                    break;
            }

            return responsePosAdj;
        }


        /// <summary>
        /// OK passes. E01 and E72 pass only when their flag is set, and E51 passes by default only
        /// for a 2700. E54 on a 2700 raises the water alarm and fails, and any other E code fails.
        /// A reply with no body or no code field fails.
        /// </summary>
        internal bool Check26002700_Response(byte[] response, out byte[] DeviceID, out byte[] CommandCodeAndNumber, out byte[] Body, bool passE01Error, Types.DeviceTypeIdentity deviceTypeIdentity, bool passE72Error, bool passE51Error = true)
        {
            bool done = false;
            Body = null;
            DeviceID = null;
            CommandCodeAndNumber = null;

            try
            {
                // Only these three identities are checked; any other gets false with Body null.
                if (deviceTypeIdentity == Types.DeviceTypeIdentity.BeginFlag || deviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2600HMI || deviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2700Legacy)
                {
                    Body = Get26002700ResponseBody(response, out DeviceID, out CommandCodeAndNumber);

                    if (Body != null && CommandCodeAndNumber != null && CommandCodeAndNumber.Length != 0)
                    {
                        // Replies whose code byte is not the response code are treated as not
                        // meant for this device and accepted.
                        if (CommandCodeAndNumber[0] == this.CommandResponseCode)
                        {
                            if (WelmeTia.Utilities.GenericTools.CompareArrays(CommandCodeAndNumber, OkResponseCode.ToArray()) == false)
                            {
                                if ((passE01Error == true && WelmeTia.Utilities.GenericTools.CompareArrays(CommandCodeAndNumber, E01ErrorCode.ToArray()))
                                    || (passE72Error == true && WelmeTia.Utilities.GenericTools.CompareArrays(CommandCodeAndNumber, E72ErrorCode.ToArray()))
                                    || (deviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2700Legacy && passE51Error == true && WelmeTia.Utilities.GenericTools.CompareArrays(CommandCodeAndNumber, E51ErrorCode.ToArray()))
                                    )
                                {
                                    done = true;
                                }
                                else if (deviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2700Legacy && WelmeTia.Utilities.GenericTools.CompareArrays(CommandCodeAndNumber, E54ErrorCode.ToArray()))
                                {
                                    // The alarm event is raised with the current identity and
                                    // serial number, not with the identity passed in.
                                    RaiseWaterDetectedAlarmEvent(CurrentDeviceTypeIdentity, SerialNumber);

                                    done = false;
                                }
                                else
                                {
                                    done = false;
                                }
                            }
                            else
                            {
                                done = true;
                            }
                        }
                        else
                        {
                            //not for a response by current device
                            done = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
            }

            return done;
        }

        /// <summary>
        /// Splits a reply at its first two commas into device id, code field and body, using the
        /// prefix length to find where the id starts.
        /// </summary>
        public byte[] Get26002700ResponseBody(byte[] response, out byte[] DeviceID, out byte[] CommandCodeAndNumber)
        {
            DeviceID = null;
            CommandCodeAndNumber = null;

            try
            {
                int indexOfComaOne = WelmeTia.Utilities.GenericTools.FindArrayIndex(response, ComaByte, 0);


                // The device id is the bytes between the prefix plus one more byte and the first
                // comma; fewer than one byte means no valid reply.
                int devIDLength = indexOfComaOne - (CommandAndResponsePrefix.Count + 1);
                // A reply too short for prefix, id and comma returns null before the code field is
                // read, leaving both out values null.
                if (devIDLength < 1)
                    return null;

                DeviceID = new byte[devIDLength];
                Array.Copy(response, indexOfComaOne - devIDLength, DeviceID, 0, devIDLength);

                int indexOfComaTwo = WelmeTia.Utilities.GenericTools.FindArrayIndex(response, ComaByte, indexOfComaOne + 1);
                int commandCodeAndNumberLength = indexOfComaTwo - indexOfComaOne - 1;

                CommandCodeAndNumber = new byte[commandCodeAndNumberLength];
                Array.Copy(response, indexOfComaTwo - commandCodeAndNumberLength, CommandCodeAndNumber, 0, commandCodeAndNumberLength);


                // The body ends three bytes before the reply end, which drops the trailing
                // terminator bytes.
                int bodyLength = response.Length - indexOfComaTwo - 3;
                // Example: with the second comma at index 10 in a 16-byte reply, the body is bytes
                // 11 to 13, and bytes 14 and 15 are left out.
                if (bodyLength < 1)
                    return null;

                byte[] Body = new byte[bodyLength];
                Array.Copy(response, indexOfComaTwo + 1, Body, 0, bodyLength);


                return Body;
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
            }

            return null;
        }

        #endregion


        /// <summary>
        /// Runs the blocking probe on the thread pool so the caller can await it.
        /// </summary>
        public async Task<bool> AutoCheckConnectionAndSetInstrumentTypeAsync()
        {
            return await Task.Run(() => CheckConnectionAndSetInstrumentTypeAndVersion());
        }

        /// <summary>
        /// Presets type and version from the USB ids, then asks for the general device
        /// characteristics. A valid reply confirms the device and records its firmware revision.
        /// </summary>
        public bool CheckConnectionAndSetInstrumentTypeAndVersion()
        {
            Types.LegacyInstrumentTypeOf26002700 legacyDeviceType = Types.LegacyInstrumentTypeOf26002700.Instrument2600;
            bool found = false;

            WelmeTia.IO.VidPid vidpid = InstrumentAndBuiltInASCOMPort?.GetVID_PIDofTheCurrentCOMPort();
            // The USB VID/PID chooses which family and version to try; an unknown port is probed
            // as an original 2600.
            if (vidpid?.Is2600HUSB() == true)
            {
                // Waits 100 ms before the first request of the probe.
                ThreadingTools.TakeADelay(100);
                // Presetting first matters because CurrentDevId and the prefix are computed from
                // the connected type and version each time they are used.
                PresetCurrentInstrumentType(Types.LegacyInstrumentTypeOf26002700.Instrument2600, (int)Types.Instrument2600Version.Version2);
                this.GetStatusReturn2600_01_GeneralDevice(CurrentDevId, out StatusReturn2600_01_GeneralDevice object2600_01);
                if (object2600_01 != null && object2600_01.IsValid() == true)
                {
                    found = object2600_01.IsValid();
                    FirmwareRevision = object2600_01.FirmwareRevision;
                    legacyDeviceType = Types.LegacyInstrumentTypeOf26002700.Instrument2600;
                }
            }
            else if (vidpid?.Is2700USB() == true)
            {
                ThreadingTools.TakeADelay(100);
                PresetCurrentInstrumentType(Types.LegacyInstrumentTypeOf26002700.Instrument2700, (int)Types.Instrument2700Version.Version1);
                this.GetStatusReturn2700_01_GeneralDevice(CurrentDevId, out StatusReturn2700_01_GeneralDevice object2700_01, true);
                if (object2700_01 != null && object2700_01.IsValid() == true)
                {
                    found = object2700_01.IsValid();
                    FirmwareRevision = object2700_01.FirmwareRevision;
                    legacyDeviceType = Types.LegacyInstrumentTypeOf26002700.Instrument2700;
                }
            }
            else
            {
                ThreadingTools.TakeADelay(100);
                PresetCurrentInstrumentType(Types.LegacyInstrumentTypeOf26002700.Instrument2600, (int)Types.Instrument2600Version.Version1);
                this.GetStatusReturn2600_01_GeneralDevice(CurrentDevId, out StatusReturn2600_01_GeneralDevice object2600_01);
                if (object2600_01 != null && object2600_01.IsValid() == true)
                {
                    found = object2600_01.IsValid();
                    FirmwareRevision = object2600_01.FirmwareRevision;
                    legacyDeviceType = Types.LegacyInstrumentTypeOf26002700.Instrument2600;
                }
            }

            // The type is written even if no device answered, so a failed probe leaves the type
            // set to 2600.
            CurrentLegacyInstrumentType = legacyDeviceType;

            return found;
        }

        /// <summary>
        /// Uses the 2600 parameter number for general characteristics for every identity, then
        /// parses the body as a 2600 or 2700 reply. fmRevision is stored even when the serial
        /// number fails validation.
        /// </summary>
        public bool ReadSerialNumberAndFMRevision(out string sn, out string fmRevision, bool recommendedToBeRecorded = true)
        {
            bool done = false;
            sn = string.Empty;
            fmRevision = string.Empty;

            string recevedSN = string.Empty;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2600And2600H.GeneralDeviceCharacteristics);
            if (SendStatusReturnCommand(CurrentDevId, out byte[] resCommCodeAndName, out byte[] response, out byte[] resBody, paraNumber, recommendedToBeRecorded, CurrentDeviceTypeIdentity) == true)
            {
                if (resBody != null)
                {
                    switch (CurrentDeviceTypeIdentity)
                    {
                        case Types.DeviceTypeIdentity.BeginFlag:
                        case Types.DeviceTypeIdentity.Instrument2600HMI:
                            {
                                StatusReturn2600_01_GeneralDevice object2600_01 = new StatusReturn2600_01_GeneralDevice(resBody, CurrentDeviceTypeIdentity);
                                recevedSN = object2600_01.SerialNumber;
                                fmRevision = object2600_01.FirmwareRevision;
                                break;
                            }
                        case Types.DeviceTypeIdentity.Instrument2700Legacy:
                            {
                                StatusReturn2700_01_GeneralDevice object2700_01 = new StatusReturn2700_01_GeneralDevice(resBody, CurrentDeviceTypeIdentity);
                                recevedSN = object2700_01.HardwareSerialNumber;
                                fmRevision = object2700_01.FirmwareRevision;
                                break;
                            }
                    }

                    // A reply only counts when its serial number passes validation; otherwise the
                    // stored serial number is cleared.
                    done = ValidateSerialNumber(recevedSN);
                }
            }

            sn = done == true ? recevedSN : string.Empty;
            // SerialNumber is overwritten on every call, so a failed read clears it.
            this.SerialNumber = sn;
            this.FirmwareRevision = fmRevision;

            return done;
        }

        public bool ValidateSerialNumber(string sn)
        {
            return StringTools.Validate26002700SerialNumber(sn);
        }

        /// <summary>
        /// Writes only a serial number that passes validation. SerialNumber changes only after the
        /// device accepts the write.
        /// </summary>
        public bool UpdateSerialNumber(string sn)
        {
            bool done = false;

            if (ValidateSerialNumber(sn) == true && sn != null)
            {
                // The 2600 parameter list gives the serial number parameter for every device type.
                string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2600And2600H.HardwareSerialNumber);
                string[] paraValue = new string[] { sn };

                done = SendParameterSetCommand(CurrentDevId, out byte[] resCommCodeAndName, out byte[] response, paraNumber, paraValue, CurrentDeviceTypeIdentity);
                if (done)
                {
                    SerialNumber = sn;
                }
            }

            return done;
        }

        public bool GetOneLineOfAD24_2600Legacy(out List<double> readings, bool recommendedToBeRecorded = true)
        {
            return GetOneLineOfAD24(out readings, Types.DeviceTypeIdentity.BeginFlag, recommendedToBeRecorded);
        }
        public bool GetOneLineOfAD24_2600Hmi(out List<double> readings, bool recommendedToBeRecorded = true)
        {
            return GetOneLineOfAD24(out readings, Types.DeviceTypeIdentity.Instrument2600HMI, recommendedToBeRecorded);
        }
        public bool GetOneLineOfAD24_2700Legacy(out List<double> readings, bool recommendedToBeRecorded = true)
        {
            return GetOneLineOfAD24(out readings, Types.DeviceTypeIdentity.Instrument2700Legacy, recommendedToBeRecorded);
        }

        private bool GetOneLineOfAD24(out List<double> readings, Types.DeviceTypeIdentity deviceTypeIdentity, bool recommendedToBeRecorded = true)
        {
            readings = new List<double>();
            // A single-line read: Go for 1 line, read line 1, then Done; each step runs only if
            // the one before succeeded.
            bool result = SendGoCommandWithRetries(CurrentDevId, 1, deviceTypeIdentity, recommendedToBeRecorded);

            if (result == true)
            {
                result = SendReadADDataCommand(CurrentDevId, 1, deviceTypeIdentity, out bool gotAD24Data, out readings, recommendedToBeRecorded);
                if (result == true)
                {
                    result = SendDoneCommand(CurrentDevId, deviceTypeIdentity, recommendedToBeRecorded);
                }
            }

            return result;
        }

        public bool GetEEPROMSettings2600(out EEPROMSettings2600 settings2600)
        {
            // Starts true; the general characteristics replace it and the later groups are and-ed
            // in. A group that could not be read is skipped and does not make the result false.
            bool done = true;
            // Groups that were read are stored even when invalid. Groups that could not be read
            // are left as the new settings object had them.
            settings2600 = new EEPROMSettings2600();

            if (this.GetStatusReturn2600_01_GeneralDevice(CurrentDevId, out StatusReturn2600_01_GeneralDevice statusReturn2600_01_GeneralDevice) == true && statusReturn2600_01_GeneralDevice != null)
            {
                settings2600.StatusReturn2600_1_GeneralDevice = statusReturn2600_01_GeneralDevice;
                done = statusReturn2600_01_GeneralDevice.IsValid();
            }

            if (this.GetStatusReturn2600_02_MainPortChar(CurrentDevId, out StatusReturn2600_02_MainPortChar statusReturn2600_02_MainPortChar) == true && statusReturn2600_02_MainPortChar != null)
            {
                settings2600.StatusReturn2600_2_MainPortChar = statusReturn2600_02_MainPortChar;
                done &= statusReturn2600_02_MainPortChar.IsValid();
            }

            if (this.GetStatusReturn2600_03_AuxPortChar(CurrentDevId, out StatusReturn2600_03_AuxPortChar statusReturn2600_03_AuxPortChar) == true && statusReturn2600_03_AuxPortChar != null)
            {
                settings2600.StatusReturn2600_03_AuxPortChar = statusReturn2600_03_AuxPortChar;
                done &= statusReturn2600_03_AuxPortChar.IsValid();
            }

            if (this.GetStatusReturn2600_04_MainPortCharMisc(CurrentDevId, out StatusReturn2600_04_MainPortCharMisc statusReturn2600_04_MainPortCharMisc) == true && statusReturn2600_04_MainPortCharMisc != null)
            {
                settings2600.StatusReturn2600_04_MainPortMiscChar = statusReturn2600_04_MainPortCharMisc;
                done &= statusReturn2600_04_MainPortCharMisc.IsValid();
            }

            if (this.GetStatusReturn2600_05_PWMHeaterMaxLimits(CurrentDevId, out StatusReturn2600_05_PWMHeaterMaxLimits statusReturn2600_05_PWMHeaterMaxLimits) == true && statusReturn2600_05_PWMHeaterMaxLimits != null)
            {
                settings2600.StatusReturn2600_05_PWMHeaterMaxLimits = statusReturn2600_05_PWMHeaterMaxLimits;
                done &= statusReturn2600_05_PWMHeaterMaxLimits.IsValid();
            }

            if (this.GetStatusReturn2600_06_WatchDog_DAC_Cal(CurrentDevId, out StatusReturn2600_06_WatchDog_DAC_Cal statusReturn2600_06_WatchDog_DAC_Cal) == true && statusReturn2600_06_WatchDog_DAC_Cal != null)
            {
                settings2600.StatusReturn2600_06_WatchDog_DAC_Cal = statusReturn2600_06_WatchDog_DAC_Cal;
                done &= statusReturn2600_06_WatchDog_DAC_Cal.IsValid();
            }
            return done;
        }

        /// <summary>
        /// True only when a reply was parsed and the parsed object reports itself valid.
        /// </summary>
        public bool GetAD12Scan_2600(out StatusReturn2600_20_AD12 ad12StatusReturn, bool recommendedToBeRecorded = false)
        {
            bool done = false;

            if (CheckAD12StatusFor2600_20(CurrentDevId, out ad12StatusReturn, recommendedToBeRecorded) == true && ad12StatusReturn != null)
            {
                done = ad12StatusReturn.IsValid();
            }

            return done;
        }

        public bool SetEEPROMSettings2600(EEPROMSettings2600 settings2600)
        {
            if (settings2600 != null)
            {
                // Only aux port and heater limits are written back; either missing or failing
                // aborts, possibly after the first was written.
                if (settings2600.StatusReturn2600_03_AuxPortChar == null || !SetParameter2600_03_AuxPortChar(CurrentDevId, settings2600.StatusReturn2600_03_AuxPortChar)
                    || settings2600.StatusReturn2600_05_PWMHeaterMaxLimits == null || !SetParameter2600_05_PWMHeaterMaxLimits(CurrentDevId, settings2600.StatusReturn2600_05_PWMHeaterMaxLimits))
                {
                    return false;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Same combining rule as the 2600 reader, over six 2700 groups. Each request is recorded.
        /// </summary>
        public bool GetEEPROMSettings2700(out EEPROMSettings2700 settings2700)
        {
            bool done = true;
            settings2700 = new EEPROMSettings2700();

            if (this.GetStatusReturn2700_01_GeneralDevice(CurrentDevId, out StatusReturn2700_01_GeneralDevice statusReturn2700_01_GeneralDevice, true) == true && statusReturn2700_01_GeneralDevice != null)
            {
                settings2700.StatusReturn2700_01_GeneralDevice = statusReturn2700_01_GeneralDevice;
                done = statusReturn2700_01_GeneralDevice.IsValid();
            }

            if (this.GetStatusReturn2700_03_AuxPortChar(CurrentDevId, out StatusReturn2700_03_AuxPortChar statusReturn2700_03_AuxPortChar, true) == true && statusReturn2700_03_AuxPortChar != null)
            {
                settings2700.StatusReturn2700_03_AuxPortChar = statusReturn2700_03_AuxPortChar;
                done &= statusReturn2700_03_AuxPortChar.IsValid();
            }

            if (this.GetStatusReturn2700_06_DetectorAndLampLimits(CurrentDevId, out StatusReturn2700_06_DetectorAndLampLimits statusReturn2700_06_DetectorAndLampLimits, true) == true && statusReturn2700_06_DetectorAndLampLimits != null)
            {
                settings2700.StatusReturn2700_06_DetectorAndLampLimits = statusReturn2700_06_DetectorAndLampLimits;
                done &= statusReturn2700_06_DetectorAndLampLimits.IsValid();
            }

            if (this.GetStatusReturn2700_09_PressureSensorParameters(CurrentDevId, out StatusReturn2700_09_PressureSensorParameters statusReturn2700_09_PressureSensorParameters, true) == true && statusReturn2700_09_PressureSensorParameters != null)
            {
                settings2700.StatusReturn2700_09_PressureSensorParameters = statusReturn2700_09_PressureSensorParameters;
                done &= statusReturn2700_09_PressureSensorParameters.IsValid();
            }

            if (this.GetStatusReturn2700_10_WaterDetectParameters(CurrentDevId, out StatusReturn2700_10_WaterDetectParameters statusReturn2700_10_WaterDetectParameters, true) == true && statusReturn2700_10_WaterDetectParameters != null)
            {
                settings2700.StatusReturn2700_10_WaterDetectParameters = statusReturn2700_10_WaterDetectParameters;
                done &= statusReturn2700_10_WaterDetectParameters.IsValid();
            }

            if (this.GetStatusReturn2700_12_WaterDetectAlarmAction(CurrentDevId, out StatusReturn2700_12_WaterDetectAlarmAction statusReturn2700_12_WaterDetectAlarmAction, true) == true && statusReturn2700_12_WaterDetectAlarmAction != null)
            {
                settings2700.StatusReturn2700_12_WaterDetectAlarmAction = statusReturn2700_12_WaterDetectAlarmAction;
                done &= statusReturn2700_12_WaterDetectAlarmAction.IsValid();
            }

            return done;
        }

        public bool SetEEPROMSettings2700(EEPROMSettings2700 settings2700)
        {
            if (settings2700 != null)
            {
                // Groups are written in order and the first missing or failed group stops the
                // rest; earlier writes stay on the device.
                if (settings2700.StatusReturn2700_03_AuxPortChar == null || !SetParameter2700_03_AuxPortChar(CurrentDevId, settings2700.StatusReturn2700_03_AuxPortChar) ||
                    settings2700.StatusReturn2700_06_DetectorAndLampLimits == null || !this.SetParameter2700_06_DetectorAndLampLimits(CurrentDevId, settings2700.StatusReturn2700_06_DetectorAndLampLimits) ||
                    settings2700.StatusReturn2700_09_PressureSensorParameters == null || !this.SetParameter2700_09_PressureSensorParameters(CurrentDevId, settings2700.StatusReturn2700_09_PressureSensorParameters) ||
                    settings2700.StatusReturn2700_10_WaterDetectParameters == null || !SetParameter2700_10_WaterDetectParameters(CurrentDevId, settings2700.StatusReturn2700_10_WaterDetectParameters) ||
                    settings2700.StatusReturn2700_12_WaterDetectAlarmAction == null || !SetParameter2700_12_WaterDetectAlarmAction(CurrentDevId, settings2700.StatusReturn2700_12_WaterDetectAlarmAction))
                {
                    return false;
                }

                return true;
            }
            return false;
        }


        /// <summary>
        /// These four wrappers pass straight through to the parameter 08 getters and setters. The
        /// 2700 getter records its request.
        /// </summary>
        public bool Get2600IdleState(byte[] DevId, out StatusReturn2600_08_IdleState statusReturn2600_08_IdleState)
        {
            return GetStatusReturn2600_08_IdleState(DevId, out statusReturn2600_08_IdleState);
        }
        public bool Set2600IdleState(byte[] DevId, StatusReturn2600_08_IdleState statusReturn2600_08_IdleState)
        {
            return SetParameter2600_08_IdleState(DevId, statusReturn2600_08_IdleState);
        }
        public bool Get2700IdleState(byte[] DevId, out StatusReturn2700_08_IdleState statusReturn2700_08_IdleState)
        {
            return GetStatusReturn2700_08_IdleState(DevId, out statusReturn2700_08_IdleState, true);
        }
        public bool Set2700IdleState(byte[] DevId, StatusReturn2700_08_IdleState statusReturn2700_08_IdleState)
        {
            return this.SetParameter2700_08_IdleState(DevId, statusReturn2700_08_IdleState);
        }


        /// <summary>
        /// Valve index 4, within the 1 to 4 range of the 2600 valve generator.
        /// </summary>
        private static int FlushCarrierGasValveIndex2600 { get { return 4; } }
        /// <summary>
        /// Returned by FLushAirValveIndex for every identity other than the two 2600 ones. The 2700
        /// carrier-gas command itself uses channel 15.
        /// </summary>
        private static int FlushCarrierGasValveIndex2700 { get { return 11; } }
        private static int FlushCarrierGasValveChannelNumber2700 { get { return 15; } }
        /// <summary>
        /// Index for the current identity.
        /// </summary>
        public int FLushAirValveIndex() { return FLushAirValveIndex(CurrentDeviceTypeIdentity); }
        private static int FLushAirValveIndex(Types.DeviceTypeIdentity deviceTypeIdentity)
        {
            return deviceTypeIdentity switch
            {
                Types.DeviceTypeIdentity.BeginFlag or Types.DeviceTypeIdentity.Instrument2600HMI => FlushCarrierGasValveIndex2600,
                _ => Device26002700.FlushCarrierGasValveIndex2700
            };
        }


        /// <summary>
        /// Routes by identity; any other identity returns false without sending.
        /// </summary>
        public bool SetCarrierGas(int duration)
        {
            switch (CurrentDeviceTypeIdentity)
            {
                case Types.DeviceTypeIdentity.BeginFlag:
                    return SetCarrierGas2600Legacy(duration);
                case Types.DeviceTypeIdentity.Instrument2600HMI:
                    return SetCarrierGas2600Hmi(duration);
                case Types.DeviceTypeIdentity.Instrument2700Legacy:
                    return SetCarrierGas2700Legacy(duration);
            }

            return false;
        }

        public bool SetCarrierGas2600Legacy(int duration)
        {
            if (duration < 0 || duration > Constants.MaxSetting2600DurationTime)
                return false;

            // Duration 0 sends the valve off with a 10 s command duration, since the generator
            // rejects 0 nowhere but the value must still be sent; any positive duration turns it
            // on.
            byte[] SendingCommand = GenerateActivate2600Valve1to4Command(CurrentDevId, duration > 0, duration > 0 ? duration : 10, out byte[] TxCommandBytesWithoutHeader, FlushCarrierGasValveIndex2600);

            // The identity given here changes only how the reply is checked, not the command
            // bytes.
            return SendActivateCommand(SendingCommand, TxCommandBytesWithoutHeader, Types.DeviceTypeIdentity.BeginFlag);
        }

        public bool SetCarrierGas2600Hmi(int duration)
        {
            if (duration < 0 || duration > Constants.MaxSetting2600DurationTime)
                return false;

            byte[] SendingCommand = GenerateActivate2600Valve1to4Command(CurrentDevId, duration > 0, duration > 0 ? duration : 10, out byte[] TxCommandBytesWithoutHeader, FlushCarrierGasValveIndex2600);

            return SendActivateCommand(SendingCommand, TxCommandBytesWithoutHeader, Types.DeviceTypeIdentity.Instrument2600HMI);
        }


        /// <summary>
        /// The range 0 to 3000 is fixed here instead of being taken from Constants.
        /// </summary>
        public bool SetCarrierGas2700Legacy(int duration)
        {
            if (duration < 0 || duration > 3000)
                return false;

            // The 2700 uses channel 15 as its carrier-gas valve, not index 11.
            byte[] SendingCommand = GenerateActivate2700Valve1to11Command(CurrentDevId, duration > 0, duration > 0 ? duration : 10, out byte[] TxCommandBytesWithoutHeader, FlushCarrierGasValveChannelNumber2700);

            return SendActivateCommand(SendingCommand, TxCommandBytesWithoutHeader, Types.DeviceTypeIdentity.Instrument2700Legacy);
        }

        /// <summary>
        /// Routes by identity; any other identity returns false without sending a reset.
        /// </summary>
        public bool ResetInstrument()
        {
            switch (CurrentDeviceTypeIdentity)
            {
                case Types.DeviceTypeIdentity.BeginFlag:
                    return Reset2600Legacy();
                case Types.DeviceTypeIdentity.Instrument2600HMI:
                    return Reset2600Hmi();
                case Types.DeviceTypeIdentity.Instrument2700Legacy:
                    return Reset2700Legacy();
            }

            return false;
        }

        /// <summary>
        /// The given identity is used only for checking the reply; the device id still comes from
        /// the current connection.
        /// </summary>
        public bool ResetInstrument(Types.DeviceTypeIdentity deviceTypeIdentity)
        {
            return SendResetSyrelorInstrumentCommand(CurrentDevId, deviceTypeIdentity);
        }

        public bool Reset2600Legacy()
        {
            return SendResetSyrelorInstrumentCommand(CurrentDevId, Types.DeviceTypeIdentity.BeginFlag);
        }

        public bool Reset2600Hmi()
        {
            return SendResetSyrelorInstrumentCommand(CurrentDevId, Types.DeviceTypeIdentity.Instrument2600HMI);
        }
        public bool Reset2700Legacy()
        {
            return SendResetSyrelorInstrumentCommand(CurrentDevId, Types.DeviceTypeIdentity.Instrument2700Legacy);
        }
        /// <summary>
        /// Maps the method type to a diagram index. Non-HMI devices get true with nothing sent.
        /// </summary>
        public bool SetHmiFlowDiagramIndex(Types.MethodType methodType)
        {
            return SetParameter2600H_13_HMIFlowDiagram(CurrentDevId, Types.GetHMIFlowDiagramSelectIndex(methodType));
        }

        long _previousTickCountWhenProcessWaterAlarm = -MaxWaterAlarmProcessDurationInSecond * 1000;
        /// <summary>
        /// Example: alarms at 0 s and 200 s trigger handling only once, and another alarm at 310 s
        /// is handled again.
        /// </summary>
        public const int MaxWaterAlarmProcessDurationInSecond = 305;
        /// <summary>
        /// TryEnter does not wait, so a second caller that gets past the time check skips the work.
        /// </summary>
        Lock _waterAlarmProcessLock = new Lock();
        /// <summary>
        /// Seconds the flush valve stays open; passed as the activate duration.
        /// </summary>
        const int WaterAlarmValveOnDurationInSecond = 300;
        public void ProceedWhenWaterAlarmReceived(bool needsToLiftAutoSamplerNeedle)
        {
            // Alarms are handled at most once per 305 s, the first one at any time after start-up;
            // the timestamp is updated before the lock, so a concurrent caller also returns early.
            if (SystemTools.IsEnvironmentTickCountTimeout(_previousTickCountWhenProcessWaterAlarm, MaxWaterAlarmProcessDurationInSecond * 1000) == false)
                return;

            _previousTickCountWhenProcessWaterAlarm = SystemTools.GetEnvironmentTickCount64();

            if (_waterAlarmProcessLock.TryEnter() == true)
            {
                try
                {
                    // Stops acquisition first, then lifts the needle if asked, then opens the
                    // flush valve for 300 s.
                    SendDoneCommand(CurrentDevId, CurrentDeviceTypeIdentity);
                    if (needsToLiftAutoSamplerNeedle == true)
                    {
                        SendASUpCommand(out string temp);
                    }

                    if (CurrentDeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2700Legacy)
                    {
                        // Opens 2700 valve channel 9, not the carrier-gas channel 15. The result
                        // is not checked.
                        byte[] SendingCommand = GenerateActivate2700Valve1to11Command(CurrentDevId, true, WaterAlarmValveOnDurationInSecond, out byte[] TxCommandBytesWithoutHeader, 9);
                        bool sent = SendActivateCommand(SendingCommand, TxCommandBytesWithoutHeader, CurrentDeviceTypeIdentity);
                    }
                    else if (CurrentDeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2600HMI)
                    {
                        // Valve index 4, the same valve SetCarrierGas uses on a 2600. A legacy
                        // 2600 identity gets Done and the needle lift but no valve command.
                        byte[] SendingCommand = GenerateActivate2600Valve1to4Command(CurrentDevId, true, WaterAlarmValveOnDurationInSecond, out byte[] TxCommandBytesWithoutHeader, 4);
                        bool sent = SendActivateCommand(SendingCommand, TxCommandBytesWithoutHeader, CurrentDeviceTypeIdentity);
                    }
                }
                catch (Exception ex)
                {
                    DebugTools.HandleException(ex);
                }
                finally
                {
                    _waterAlarmProcessLock.Exit();
                }
            }
        }
        /// <summary>
        /// Checked with the default BeginFlag identity whatever the connected device. It can return
        /// true with a null object when the ignore flag let a bad reply through.
        /// </summary>
        public bool CheckAD12StatusFor2600_20(byte[] DevId, out StatusReturn2600_20_AD12 ad12StatusReturn, bool recommendedToBeRecorded = false)
        {
            ad12StatusReturn = null;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2600And2600H.ReturnCurrentLowResolutionADValue);
            if (SendStatusReturnCommand(DevId, out byte[] resCommCodeAndName, out byte[] response, out byte[] resBody, paraNumber, recommendedToBeRecorded) == false)
                return false;

            if (resBody != null)
            {
                ad12StatusReturn = new StatusReturn2600_20_AD12(resBody, CurrentDeviceTypeIdentity);
            }

            return true;
        }
        /// <summary>
        /// The getters below share one shape. They return false only when SendStatusReturnCommand
        /// fails, and true with a null object when the ignore flag accepted a bad or missing reply.
        /// 2600 getters check replies as BeginFlag.
        /// </summary>
        public bool GetStatusReturn2600_01_GeneralDevice(byte[] DevId, out StatusReturn2600_01_GeneralDevice statusReturn2600_01_GeneralDevice)
        {
            statusReturn2600_01_GeneralDevice = null;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2600And2600H.GeneralDeviceCharacteristics);
            if (SendStatusReturnCommand(DevId, out byte[] resCommCodeAndName, out byte[] response, out byte[] resBody, paraNumber, true, Types.DeviceTypeIdentity.BeginFlag) == false)
                return false;

            if (resBody != null)
            {
                statusReturn2600_01_GeneralDevice = new StatusReturn2600_01_GeneralDevice(resBody, CurrentDeviceTypeIdentity);
            }

            return true;
        }

        public bool GetStatusReturn2600_02_MainPortChar(byte[] DevId, out StatusReturn2600_02_MainPortChar statusReturn2600_02_MainPortChar)
        {
            statusReturn2600_02_MainPortChar = null;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2600And2600H.MainPortCharacteristics);
            if (SendStatusReturnCommand(DevId, out byte[] resCommCodeAndName, out byte[] response, out byte[] resBody, paraNumber, true, Types.DeviceTypeIdentity.BeginFlag) == false)
                return false;

            if (resBody != null)
            {
                statusReturn2600_02_MainPortChar = new StatusReturn2600_02_MainPortChar(resBody, CurrentDeviceTypeIdentity);
            }

            return true;
        }

        public bool GetStatusReturn2600_03_AuxPortChar(byte[] DevId, out StatusReturn2600_03_AuxPortChar statusReturn2600_03_AuxPortChar)
        {
            statusReturn2600_03_AuxPortChar = null;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2600And2600H.AuxPortCharacteristics);
            if (SendStatusReturnCommand(DevId, out byte[] resCommCodeAndName, out byte[] response, out byte[] resBody, paraNumber, true, Types.DeviceTypeIdentity.BeginFlag) == false)
                return false;

            if (resBody != null)
            {
                statusReturn2600_03_AuxPortChar = new StatusReturn2600_03_AuxPortChar(resBody, CurrentDeviceTypeIdentity);
            }

            return true;
        }
        public bool GetStatusReturn2600_04_MainPortCharMisc(byte[] DevId, out StatusReturn2600_04_MainPortCharMisc statusReturn2600_04_MainPortCharMisc)
        {
            statusReturn2600_04_MainPortCharMisc = null;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2600And2600H.MainPortMiscCharacteristics);
            if (SendStatusReturnCommand(DevId, out byte[] resCommCodeAndName, out byte[] response, out byte[] resBody, paraNumber, true, Types.DeviceTypeIdentity.BeginFlag) == false)
                return false;

            if (resBody != null)
            {
                statusReturn2600_04_MainPortCharMisc = new StatusReturn2600_04_MainPortCharMisc(resBody, CurrentDeviceTypeIdentity);
            }

            return true;
        }
        public bool GetStatusReturn2600_05_PWMHeaterMaxLimits(byte[] DevId, out StatusReturn2600_05_PWMHeaterMaxLimits statusReturn2600_05_PWMHeaterMaxLimits)
        {
            statusReturn2600_05_PWMHeaterMaxLimits = null;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2600And2600H.PWMHeaterMaxLimits);
            if (SendStatusReturnCommand(DevId, out byte[] resCommCodeAndName, out byte[] response, out byte[] resBody, paraNumber, true, Types.DeviceTypeIdentity.BeginFlag) == false)
                return false;

            if (resBody != null)
            {
                statusReturn2600_05_PWMHeaterMaxLimits = new StatusReturn2600_05_PWMHeaterMaxLimits(resBody, CurrentDeviceTypeIdentity);
            }

            return true;
        }

        public bool GetStatusReturn2600_06_WatchDog_DAC_Cal(byte[] DevId, out StatusReturn2600_06_WatchDog_DAC_Cal statusReturn2600_06_WatchDog_DAC_Cal)
        {
            statusReturn2600_06_WatchDog_DAC_Cal = null;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2600And2600H.WatchDogAndHWDACCalibration);
            if (SendStatusReturnCommand(DevId, out byte[] resCommCodeAndName, out byte[] response, out byte[] resBody, paraNumber, true, Types.DeviceTypeIdentity.BeginFlag) == false)
                return false;

            if (resBody != null)
            {
                statusReturn2600_06_WatchDog_DAC_Cal = new StatusReturn2600_06_WatchDog_DAC_Cal(resBody, CurrentDeviceTypeIdentity);
            }

            return true;
        }

        public bool GetStatusReturn2600_08_IdleState(byte[] DevId, out StatusReturn2600_08_IdleState statusReturn2600_08_IdleState)
        {
            statusReturn2600_08_IdleState = null;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2600And2600H.OutputChannelIdleState);
            if (SendStatusReturnCommand(DevId, out byte[] resCommCodeAndName, out byte[] response, out byte[] resBody, paraNumber, true, Types.DeviceTypeIdentity.BeginFlag) == false)
                return false;

            if (resBody != null)
            {
                statusReturn2600_08_IdleState = new StatusReturn2600_08_IdleState(resBody, CurrentDeviceTypeIdentity);
            }

            return true;
        }

        /// <summary>
        /// Recorded only when asked, unlike the earlier 2600 getters, which always record their
        /// request.
        /// </summary>
        public bool GetStatusReturn2600H_11_SetPointPMT(byte[] DevId, out StatusReturn2600H_11_PMTBaselineAndHV statusReturn2600H_11_PMTBaselineAndHV, bool recommendedToBeRecorded = false)
        {
            statusReturn2600H_11_PMTBaselineAndHV = null;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2600And2600H.SetpointPmt);
            if (SendStatusReturnCommand(DevId, out byte[] resCommCodeAndName, out byte[] response, out byte[] resBody, paraNumber, recommendedToBeRecorded, Types.DeviceTypeIdentity.BeginFlag) == false)
                return false;

            if (resBody != null)
            {
                statusReturn2600H_11_PMTBaselineAndHV = new StatusReturn2600H_11_PMTBaselineAndHV(resBody, CurrentDeviceTypeIdentity);
            }

            return true;
        }
        public bool GetStatusReturn2600H_12_SetPointLamp(byte[] DevId, out StatusReturn2600H_12_LampDoutAndBlockTemp statusReturn2600H_12_LampDoutAndBlockTemp, bool recommendedToBeRecorded = false)
        {
            statusReturn2600H_12_LampDoutAndBlockTemp = null;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2600And2600H.SetpointLamp);
            if (SendStatusReturnCommand(DevId, out byte[] resCommCodeAndName, out byte[] response, out byte[] resBody, paraNumber, recommendedToBeRecorded, Types.DeviceTypeIdentity.BeginFlag) == false)
                return false;

            if (resBody != null)
            {
                statusReturn2600H_12_LampDoutAndBlockTemp = new StatusReturn2600H_12_LampDoutAndBlockTemp(resBody, CurrentDeviceTypeIdentity);
            }

            return true;
        }


        /// <summary>
        /// Checked with the current identity, so an E51 reply passes only when connected as a 2700.
        /// </summary>
        public bool CheckAD12StatusFor2700_20(byte[] DevId, out StatusReturn2700_20_AD12ReturnAllProcessValue ad12StatusReturn, bool recommendedToBeRecorded = false)
        {
            ad12StatusReturn = null;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2700.AD12_ReturnAllCurrentProcessValue);
            if (SendStatusReturnCommand(DevId, out byte[] resCommCodeAndName, out byte[] response, out byte[] resBody, paraNumber, recommendedToBeRecorded, CurrentDeviceTypeIdentity) == false)
                return false;

            if (resBody != null)
            {
                ad12StatusReturn = new StatusReturn2700_20_AD12ReturnAllProcessValue(resBody, CurrentDeviceTypeIdentity);
            }

            return true;
        }

        public bool CheckValveStateFor2700_26(byte[] DevId, out StatusReturn2700_26_ValveState valveState, bool recommendedToBeRecorded = false)
        {
            valveState = null;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2700.ValveState);
            if (SendStatusReturnCommand(DevId, out byte[] resCommCodeAndName, out byte[] response, out byte[] resBody, paraNumber, recommendedToBeRecorded, CurrentDeviceTypeIdentity) == false)
                return false;

            if (resBody != null)
            {
                valveState = new StatusReturn2700_26_ValveState(resBody, CurrentDeviceTypeIdentity);
            }

            return true;
        }

        public bool CheckCurrentStatusFor2700_24(byte[] DevId, out StatusReturn2700_24_CurrentStatus currentStatus, bool recommendedToBeRecorded = false)
        {
            currentStatus = null;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2700.CurrentStatusOf2700);
            if (SendStatusReturnCommand(DevId, out byte[] resCommCodeAndName, out byte[] response, out byte[] resBody, paraNumber, recommendedToBeRecorded, CurrentDeviceTypeIdentity) == false)
                return false;

            if (resBody != null)
            {
                currentStatus = new StatusReturn2700_24_CurrentStatus(resBody, CurrentDeviceTypeIdentity);
            }

            return true;
        }
        /// <summary>
        /// Checked as a 2700, so E51 passes, but the object is still built with the current
        /// identity.
        /// </summary>
        public bool GetStatusReturn2700_01_GeneralDevice(byte[] DevId, out StatusReturn2700_01_GeneralDevice statusReturn2700_01_GeneralDevice, bool recommendedToBeRecorded = true)
        {
            statusReturn2700_01_GeneralDevice = null;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2700.GeneralDeviceCharacteristics);
            if (SendStatusReturnCommand(DevId, out byte[] resCommCodeAndName, out byte[] response, out byte[] resBody, paraNumber, recommendedToBeRecorded, Types.DeviceTypeIdentity.Instrument2700Legacy) == false)
                return false;

            if (resBody != null)
            {
                statusReturn2700_01_GeneralDevice = new StatusReturn2700_01_GeneralDevice(resBody, CurrentDeviceTypeIdentity);
            }

            return true;
        }

        public bool GetStatusReturn2700_03_AuxPortChar(byte[] DevId, out StatusReturn2700_03_AuxPortChar statusReturn2700_03_AuxPortChar, bool recommendedToBeRecorded = true)
        {
            statusReturn2700_03_AuxPortChar = null;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2700.AuxPortCharacteristics);
            if (SendStatusReturnCommand(DevId, out byte[] resCommCodeAndName, out byte[] response, out byte[] resBody, paraNumber, recommendedToBeRecorded, Types.DeviceTypeIdentity.Instrument2700Legacy) == false)
                return false;

            if (resBody != null)
            {
                statusReturn2700_03_AuxPortChar = new StatusReturn2700_03_AuxPortChar(resBody, CurrentDeviceTypeIdentity);
            }

            return true;
        }

        public bool GetStatusReturn2700_06_DetectorAndLampLimits(byte[] DevId, out StatusReturn2700_06_DetectorAndLampLimits statusReturn2700_06_DetectorAndLampLimits, bool recommendedToBeRecorded = true)
        {
            statusReturn2700_06_DetectorAndLampLimits = null;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2700.DetectorAndLampLimits);
            if (SendStatusReturnCommand(DevId, out byte[] resCommCodeAndName, out byte[] response, out byte[] resBody, paraNumber, recommendedToBeRecorded, Types.DeviceTypeIdentity.Instrument2700Legacy) == false)
                return false;

            if (resBody != null)
            {
                statusReturn2700_06_DetectorAndLampLimits = new StatusReturn2700_06_DetectorAndLampLimits(resBody, CurrentDeviceTypeIdentity);
            }

            return true;
        }

        public bool GetStatusReturn2700_08_IdleState(byte[] DevId, out StatusReturn2700_08_IdleState statusReturn2700_08_IdleState, bool recommendedToBeRecorded = true)
        {
            statusReturn2700_08_IdleState = null;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2700.IdleState);
            if (SendStatusReturnCommand(DevId, out byte[] resCommCodeAndName, out byte[] response, out byte[] resBody, paraNumber, recommendedToBeRecorded, Types.DeviceTypeIdentity.Instrument2700Legacy) == false)
                return false;

            if (resBody != null)
            {
                statusReturn2700_08_IdleState = new StatusReturn2700_08_IdleState(resBody, CurrentDeviceTypeIdentity);
            }

            return true;
        }

        public bool GetStatusReturn2700_09_PressureSensorParameters(byte[] DevId, out StatusReturn2700_09_PressureSensorParameters statusReturn2700_09_PressureSensorParameters, bool recommendedToBeRecorded = true)
        {
            statusReturn2700_09_PressureSensorParameters = null;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2700.PressureSensorParameters);
            if (SendStatusReturnCommand(DevId, out byte[] resCommCodeAndName, out byte[] response, out byte[] resBody, paraNumber, recommendedToBeRecorded, Types.DeviceTypeIdentity.Instrument2700Legacy) == false)
                return false;

            if (resBody != null)
            {
                statusReturn2700_09_PressureSensorParameters = new StatusReturn2700_09_PressureSensorParameters(resBody, CurrentDeviceTypeIdentity);
            }

            return true;
        }

        public bool GetStatusReturn2700_10_WaterDetectParameters(byte[] DevId, out StatusReturn2700_10_WaterDetectParameters statusReturn2700_10_WaterDetectParameters, bool recommendedToBeRecorded = true)
        {
            statusReturn2700_10_WaterDetectParameters = null;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2700.WaterDetectParameter);
            if (SendStatusReturnCommand(DevId, out byte[] resCommCodeAndName, out byte[] response, out byte[] resBody, paraNumber, recommendedToBeRecorded, Types.DeviceTypeIdentity.Instrument2700Legacy) == false)
                return false;

            if (resBody != null)
            {
                statusReturn2700_10_WaterDetectParameters = new StatusReturn2700_10_WaterDetectParameters(resBody, CurrentDeviceTypeIdentity);
            }

            return true;
        }

        public bool GetStatusReturn2700_12_WaterDetectAlarmAction(byte[] DevId, out StatusReturn2700_12_WaterDetectAlarmAction statusReturn2700_12_WaterDetectAlarmAction, bool recommendedToBeRecorded = true)
        {
            statusReturn2700_12_WaterDetectAlarmAction = null;

            string paraNumber = Types.ParameterNumberStr(Types.ParameterListFor2700.WaterDetectAlarmAction);
            if (SendStatusReturnCommand(DevId, out byte[] resCommCodeAndName, out byte[] response, out byte[] resBody, paraNumber, recommendedToBeRecorded, Types.DeviceTypeIdentity.Instrument2700Legacy) == false)
                return false;

            if (resBody != null)
            {
                statusReturn2700_12_WaterDetectAlarmAction = new StatusReturn2700_12_WaterDetectAlarmAction(resBody, CurrentDeviceTypeIdentity);
            }

            return true;
        }
    }
}
