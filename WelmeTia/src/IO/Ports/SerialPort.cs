using System;
using System.Management;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using WelmeTia.Utilities;

namespace WelmeTia.IO.Ports
{
    /// <summary>
    /// Wraps one System.IO.Ports.SerialPort at a time; the port lists below are static, so they are
    /// shared by every instance and rebuilt only by SearchAllCOMPortNamesAndVidPid.
    /// </summary>
    public class SerialPort : IDisposable
    {
        #region Constants
        /// <summary>
        /// Used to set the 'ReadTimeout' of the 'SerialPort'
        /// </summary>
        /// <remarks>Value is in MILLISECONDS!</remarks>
        public const int COMPortReadTimeout = 500;

        /// <summary>
        /// Used to set the 'WriteTimeout' of the 'SerialPort'
        /// </summary>
        /// <remarks>Value is in MILLISECONDS!</remarks>
        public const int COMPortWriteTimeout = 500;

        /// <summary>
        /// Delay from reading of the received bytes until answering
        /// </summary>
        /// <remarks>Value is in MILLISECONDS!</remarks>
        public const int COMPortAnswerDelay = 100;

        /// <summary>
        /// Used to size the 'ReadBufferSize' of the 'SerialPort'
        /// </summary>
        public const int COMPortReadBufferSize = 1024 * 20;
        #endregion

        #region Simple Comparison (Object)
        /// <summary>
        /// Short form of 'StringComparison.OrdinalIgnoreCase'
        /// </summary>
        public const StringComparison SimpleNoCase = StringComparison.OrdinalIgnoreCase;

        /// <summary>
        /// Short form of 'StringComparison.Ordinal'
        /// </summary>
        public const StringComparison SimpleCase = StringComparison.Ordinal;
        #endregion

        #region IgnoreCase (Shortcut)
        /// <summary>
        /// Short form of 'StringComparison.CurrentCultureIgnoreCase'
        /// </summary>
        public const StringComparison NoCase = StringComparison.CurrentCultureIgnoreCase;
        #endregion

        #region Serial Port Access
        /// <summary>
        /// The current COM port
        /// </summary>
        protected System.IO.Ports.SerialPort _port;

        /// <summary>
        /// The current COM port
        /// </summary>
        public System.IO.Ports.SerialPort Port => _port;

        /// <summary>
        /// The name of the current COM port
        /// </summary>
        public string PortName => _port?.PortName ?? "";

        /// <summary>
        /// How many bytes are in the buffer of the current COM Port
        /// </summary>
        public int BytesToRead => _port?.BytesToRead ?? -1;

        /// <summary>
        /// Extra delay time needed after the data is received
        /// </summary>
        private int _extraReadDelayTime;

        /// <summary>
        /// A list that holds just COM port's names, like "COM1"
        /// </summary>
        public static List<string> CurrentCOMPortNameList { get; } = new List<string>();

        /// <summary>
        /// A list that holds current COM port's name and the descriptions, like "COM1: Prolific USB-To-Serial Comm Port"
        /// </summary>
        public static List<string> CurrentFullCOMPortNameList { get; } = new List<string>();

        /// <summary>
        /// A list that holds current sorted COM port's name and the descriptions, like "COM1: Prolific USB-To-Serial Comm Port". And the sorting is based on users' command.
        /// </summary>
        public static List<string> CurrentSortedFullCOMPortNameList { get; } = new List<string>();

        /// <summary>
        /// A list that holds current COM port's name and the VID and PID, like "COM1: VID_0FFF PID_7000"
        /// </summary>
        public static List<VidPid> CurrentCOMPortsVidPidList { get; } = new List<VidPid>();

        /// <summary>
        /// A string for clarifying both port name and its device description, for example "COM1: FTDI USB Serial Port.
        /// This value is used for manually cutting the name from the 'COM1: FTDI USB Serial Port'
        /// </summary>
        public const string COMPortFullNameDevider = ": ";

        public event EventHandler<EventArgs> OnCOMPortDataReceived;

        #region Port_DataReceived
        /// <summary>
        /// This method holds the event for when the com port receives data
        /// </summary>
        /// <param name="sender">The object which called the method</param>
        /// <param name="e">The event arguments</param>
        private void Port_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            // Raised on the SerialPort event thread, not the UI thread; handlers that touch
            // controls must marshal back themselves.
            OnCOMPortDataReceived?.Invoke(this, new EventArgs());
        }
        #endregion
        #endregion

        #region Events... Event Arguments and related enums
        /// <summary>
        /// This is an event that triggers when reading from the COM port timed out
        /// </summary>
        public event EventHandler<EventArgs> OnCOMPortReadingTimeOut;

        /// <summary>
        /// Stores the data sent or received through the COM port
        /// </summary>
        public class ComPortCommunicationEventArgs : EventArgs
        {
            /// <summary>
            /// Defines if the communication is outgoing (to the instrument) or incoming (from to instrument)
            /// </summary>
            public CommunicationDirection Direction { get; set; }

            /// <summary>
            /// Defines the byte array of the data process in the COM port
            /// </summary>
            public byte[] Body { get; set; }
        }

        /// <summary>
        /// Storage container for general COM port error message
        /// </summary>
        public class ComPortGeneralErrorEventArgs : EventArgs
        {
            /// <summary>
            /// Error information
            /// </summary>
            public string Information { get; set; }

            /// <summary>
            /// Timestamp
            /// </summary>
            public DateTimeOffset TimeStamp { get; set; } = DateTimeOffset.Now;
        }

        /// <summary>
        /// This event is used for creating the message in the log file of an attempted communication between instrument and terminal.
        /// </summary>
        public event EventHandler<ComPortCommunicationEventArgs> OnCOMPortCommunicating;

        public event EventHandler<ComPortGeneralErrorEventArgs> OnCOMPortGeneralError;

        public event EventHandler<ComPortGeneralErrorEventArgs> OnCOMPortInvalidOperationError;

        public event EventHandler<ComPortGeneralErrorEventArgs> OnCOMPortIOError;

        /// <summary>
        /// The direction of the communication that the data flows 
        /// </summary>
        public enum CommunicationDirection : int { IN = 0, OUT }

        /// <summary>
        /// Common baud rate list for computer based serial communication; LPT based one usually supports 2400 bps or lower, you would better to not any settings other than 2400 bps.
        /// </summary>
        public enum BaudRate : int
        {
            Baud2400 = 2400,
            Baud4800 = 4800,
            Baud9600 = 9600,
            Baud19200 = 19200,
            Baud38400 = 38400,
            Baud57600 = 57600,
            Baud115200 = 115200
        }

        #endregion

        #region Open && Close COM Port
        /// <summary>
        /// Opens the communication between the computer and the COM port
        /// </summary>
        /// <param name="COMPortName">The name of the port to be opened</param>
        /// <param name="ExtraReadDelay">Additional delay after the data read is triggered</param>
        /// <param name="bRate">The baud rate to be set for the port</param>
        /// <param name="cParity">The parity bit to be set for the port</param>
        /// <param name="cStopBits">The Stop bits to be set for the port</param>
        /// <param name="cHandshake">The handshake method to be set for the port</param>
        /// <param name="cDataBits">How many bits for one byte, should be 8 in any moments</param>
        /// <param name="dDataReceivedThreshold">Minimun amount of bytes to trigger receiving data event.</param>
        /// <returns>The opened COM port object</returns>
        public System.IO.Ports.SerialPort OpenCOMPort(string COMPortName, int ExtraReadDelay = 0,
            int bRate = 19200,
            Parity cParity = Parity.None, StopBits cStopBits = StopBits.One,
            Handshake cHandshake = Handshake.RequestToSend, int cDataBits = 8, int dDataReceivedThreshold = 10)
        {
            // A second open on the same instance first closes the previous port, so only one
            // handle is ever held.
            if (_port != null)
            {
                CloseCOMPort();
            }

            // RtsEnable is set together with RequestToSend handshake so the device sees RTS
            // asserted as soon as the port opens.
            _port = new System.IO.Ports.SerialPort
            {
                PortName = COMPortName,
                ReadTimeout = COMPortReadTimeout,
                WriteTimeout = COMPortWriteTimeout,
                ReadBufferSize = COMPortReadBufferSize,
                DataBits = cDataBits,
                BaudRate = bRate,
                Parity = cParity,
                StopBits = cStopBits,
                Handshake = cHandshake,
                RtsEnable = true
            };

            // Stored before Open so the delay applies even to the first ReadData after a
            // successful open.
            _extraReadDelayTime = ExtraReadDelay;

            try
            {
                // ReceivedBytesThreshold and the handler are set only after Open succeeds; if Open
                // throws, neither is applied.
                _port.Open();
                _port.ReceivedBytesThreshold = dDataReceivedThreshold;
                _port.DataReceived += Port_DataReceived;
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);

                // On any failure _port is cleared, so the method returns null and IsConnected
                // stays false.
                CloseCOMPort();
            }

            // Null here means the open failed; callers must check before using the port.
            return _port;
        }
        #endregion
        #region Close COM Port
        /// <summary>
        /// Closes the communication between the computer and the COM port
        /// </summary>
        public string CloseCOMPort()
        {
            if (_port != null)
            {
                // Close errors are returned as text instead of thrown; an empty string means
                // closed or nothing to close.
                try
                {
                    _port.Close();

                    return "";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
                finally
                {
                    // Runs even when Close throws, so the instance never keeps a half-closed port.
                    _port = null;
                }
            }

            return "";
        }
        #endregion

        #region public void CleanBuffer()
        /// <summary>
        /// Removes all buffered data in the in COM port
        /// </summary>
        public void DiscardInBuffer()
        {
            if (_port != null)
            {
                try
                {
                    // The port can be closed by another thread between the outer check and here,
                    // hence the second check.
                    if (_port != null && _port.IsOpen)
                    {
                        _port.DiscardInBuffer();
                    }
                }
                catch (System.IO.IOException ex)
                {
                    WelmeTia.Utilities.DebugTools.HandleException(ex);

                }
            }
        }
        #endregion

        public bool IsConnected()
        {
            return _port != null && _port.IsOpen;
        }

        #region public bool SendData(byte[] data, int insertDelayPerHowManyBytes, int delayBetweenBytesInMillisecond)
        /// <summary>
        /// Sends one byte array through the COM port.
        /// </summary>
        /// <param name="data">The byte array to be sent</param>
        /// <param name="insertDelayPerHowManyBytes"></param>
        /// <param name="delayBetweenBytesInMillisecond"></param>
        /// <returns>True if it was sent OK.</returns>
        public bool SendData(byte[] data, int insertDelayPerHowManyBytes, int delayBetweenBytesInMillisecond)
        {
            bool bRet = false;

            if (data != null && _port != null && IsConnected())
            {
                try
                {
                    // Chunked mode applies only when both values are positive. Example: 10 bytes,
                    // chunk 4, delay 1 ms writes 4, 4, 2 with a 1 ms pause after each, including
                    // the last.
                    if (delayBetweenBytesInMillisecond > 0 && insertDelayPerHowManyBytes > 0)
                    {
                        for (int i = 0; i < data.Length; i += insertDelayPerHowManyBytes)
                        {
                            if (i + insertDelayPerHowManyBytes > data.Length)
                            {
                                _port.Write(data, i, data.Length - i);
                            }
                            else
                            {
                                _port.Write(data, i, insertDelayPerHowManyBytes);
                            }

                            Utilities.ThreadingTools.TakeADelay(delayBetweenBytesInMillisecond);
                        }
                    }
                    else
                    {
                        // Without pacing the whole array goes out in one write, bounded by the 500
                        // ms WriteTimeout.
                        _port.Write(data, 0, data.Length);
                    }

                    bRet = true;

                    if (data != null)
                    {
                        // A copy is logged so listeners cannot alter the caller's buffer.
                        OnCOMPortCommunicating?.Invoke(this, new ComPortCommunicationEventArgs { Direction = CommunicationDirection.OUT, Body = (byte[])data.Clone() });
                    }
                }
                catch (Exception ex)
                {
                    DebugTools.HandleException(ex);
                    // Any write failure, including a write timeout, is reported only as false; the
                    // exception goes to DebugTools.
                    bRet = false;
                }
            }

            return bRet;
        }

        public bool WriteText(string data, int insertDelayPerHowManyBytes, int delayBetweenBytesInMillisecond)
        {
            bool bRet = false;

            // Null, empty or whitespace-only text is never sent and returns false.
            if (string.IsNullOrWhiteSpace(data) == false && IsConnected())
            {
                try
                {
                    var encDefault = System.Text.Encoding.Default;
                    var encAscii = System.Text.Encoding.ASCII;

                    var sendingMessage = encDefault.GetBytes(data);
                    // The text is re-encoded to ASCII, so characters outside ASCII are sent as '?'
                    // rather than as multi-byte sequences.
                    var sendingMessageInAscii = System.Text.Encoding.Convert(encDefault, encAscii, sendingMessage);

                    bRet = SendData(sendingMessageInAscii, insertDelayPerHowManyBytes, delayBetweenBytesInMillisecond);
                }
                catch (InvalidOperationException ex)
                {
                    DebugTools.HandleException(ex);
                    bRet = false;
                }
            }

            return bRet;
        }

        #endregion
        #region public Byte[] ReadData(Int32 TimeOutMilliseconds) --> Wait a specified amount of time, then read all bytes in the buffer
        /// <summary>
        /// Takes only what is already buffered; returns null when nothing is waiting or on error,
        /// and logs the bytes only when some were read.
        /// </summary>
        protected byte[] ReadDataInternal()
        {
            byte[] bRet = null;

            try
            {
                if (_port != null)
                {
                    int bytesToRead = _port.BytesToRead;

                    if (bytesToRead > 0)
                    {
                        bRet = new byte[bytesToRead];

                        // Start reading
                        int readCount = _port.Read(bRet, 0, bytesToRead);

                        if (readCount < bytesToRead)
                        {
                            Array.Resize(ref bRet, readCount);
                        }

                        if (bRet != null)
                        {
                            OnCOMPortCommunicating?.Invoke(this, new ComPortCommunicationEventArgs { Direction = CommunicationDirection.IN, Body = (byte[])bRet.Clone() });
                        }
                    }
                }
            }
            catch (TimeoutException)
            {
                OnCOMPortReadingTimeOut?.Invoke(this, new EventArgs());
            }
            catch (Exception ex)
            {
                OnCOMPortGeneralError?.Invoke(this, new ComPortGeneralErrorEventArgs
                {
                    Information = ex.Message,
                    TimeStamp = DateTime.Now
                });
            }

            return bRet;
        }

        /// <summary>
        /// This function reads data until a specified character or delay.
        /// </summary>
        /// <param name="dataEndFlag">The specified data that flags the end of the string needed to read</param>
        /// <param name="timeOutMilliseconds">If the specified character isn't read within this time, stop reading and return data</param>
        /// <returns></returns>
        /// <remarks></remarks>
        public byte[] ReadData(byte[] dataEndFlag, int timeOutMilliseconds = 500)
        {
            byte[] bRet = null;

            if (_port != null && IsConnected())
            {
                System.Collections.Generic.Queue<byte> data = new System.Collections.Generic.Queue<byte>();

                // This ReadTimeout stays on the port after the call and also affects later reads.
                _port.ReadTimeout = timeOutMilliseconds;

                try
                {
                    DateTime startTime = DateTime.Now;

                    // Read bytes, verifying the time delay
                    int nextByte = 0;

                    // Each ReadByte can block up to the timeout, so one call can take close to
                    // twice timeOutMilliseconds in total.
                    while ((DateTime.Now - startTime).TotalMilliseconds < timeOutMilliseconds)
                    {
                        nextByte = _port.ReadByte();

                        // Exit if we have reached EOF.  No more data.
                        if (nextByte == -1)
                        {
                            break;
                        }

                        var b = System.Convert.ToByte(nextByte);

                        data.Enqueue(b);

                        // Comparison starts only once more bytes than the flag length have
                        // arrived; bRet is assigned only here, so a shorter reply returns null.
                        if (dataEndFlag != null && dataEndFlag.Length > 0 && data.Count > dataEndFlag.Length)
                        {
                            var isPatternMismatch = false;

                            bRet = data.ToArray();

                            for (var i = dataEndFlag.Length; i > 0; i--)
                            {
                                var dataEndFlagIndex = dataEndFlag.Length - i;

                                if (bRet[bRet.Length - i] != dataEndFlag[dataEndFlagIndex])
                                {
                                    // isPatternMismatch is set when a trailing byte differs from the
                                    // flag; the loop ends only when every trailing byte equals the
                                    // flag.
                                    isPatternMismatch = true;

                                    break;
                                }

                            }

                            if (!isPatternMismatch)
                            {
                                break;
                            }
                        }
                    }

                }
                catch (TimeoutException)
                {
                    // On timeout the bytes gathered so far (if any were assigned to bRet) are
                    // still returned and logged below.
                    OnCOMPortReadingTimeOut?.Invoke(this, new EventArgs());
                }
            }

            if (bRet != null)
            {
                OnCOMPortCommunicating?.Invoke(this, new ComPortCommunicationEventArgs { Direction = CommunicationDirection.IN, Body = (byte[])bRet.Clone() });
            }

            return bRet;
        }

        /// <summary>
        /// This function reads data until a specified delay.
        /// </summary>
        /// <param name="maxWaitingTimeMilliSeconds">If the specified character isn't read within this time, stop reading and return data</param>
        /// <param name="expectedBytesToRead">Defines how many bytes will sent by the COM Port, it won't stop reading if this value is less than 0</param>
        public byte[] ReadData(int maxWaitingTimeMilliSeconds = 0, int expectedBytesToRead = 0)
        {
            byte[] bRet = null;

            DateTime thisMoment = DateTime.Now;

            DateTime endTime = thisMoment.AddMilliseconds(maxWaitingTimeMilliSeconds);

            // When an extra read delay is configured, it is waited once up front and polling then
            // uses 25 ms steps instead of 1 ms.
            bool needExtraReadDelay = _extraReadDelayTime > 0;

            if (needExtraReadDelay)
            {
                Utilities.ThreadingTools.TakeADelay(_extraReadDelayTime);
            }

            try
            {
                // With maxWaitingTimeMilliSeconds of 0 there is no waiting at all, just one read
                // of whatever is buffered.
                if (_port != null && maxWaitingTimeMilliSeconds > 0)
                {
                    // Decremented so the loop condition "<=" exits once the expected count is
                    // reached. Example: expecting 12 waits while 11 or fewer bytes are buffered.
                    if (expectedBytesToRead > 0) { expectedBytesToRead--; }

                    while (_port.BytesToRead <= expectedBytesToRead && DateTime.Now.CompareTo(endTime) < 0)
                    {
                        if (needExtraReadDelay)
                        {
                            Utilities.ThreadingTools.TakeADelay(25);
                        }
                        else
                        {
                            Utilities.ThreadingTools.TakeADelay(1);
                        }
                    }
                }

                // Short pause before reading so the driver can move in bytes still in transit.
                Utilities.ThreadingTools.TakeADelay(1);

                bRet = ReadDataInternal();
            }
            catch (TimeoutException)
            {
                OnCOMPortReadingTimeOut?.Invoke(this, new EventArgs());
            }
            catch (Exception ex)
            {
                OnCOMPortGeneralError?.Invoke(this, new ComPortGeneralErrorEventArgs
                {
                    Information = ex.Message,
                    TimeStamp = DateTime.Now
                });
            }

            return bRet;
        }

        /// <summary>
        /// Unlike DiscardInBuffer, this does not check IsOpen and swallows every exception type.
        /// </summary>
        public void CleanBuffer()
        {
            try
            {
                _port?.DiscardInBuffer();
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
            }
        }

        #endregion

        #region public string ReadLine()
        /// <summary>
        /// This function reads one line through the COM port, until carriage return (CR Enter key) or line feed (LF). Not with the discard
        /// </summary>
        /// /// <param name="timeOut">Max waiting time, after this time, stops reading process, and if there is nothing read yet, an exception happens. -1 means infinity</param>
        /// <returns></returns>
        /// <remarks></remarks>
        public string ReadLine(int timeOut = -1)
        {
            if (_port != null && IsConnected())
            {
                // Zero or negative timeouts mean wait forever; a call can then block until a line
                // arrives or the port is closed.
                _port.ReadTimeout = timeOut > 0 ? timeOut : System.IO.Ports.SerialPort.InfiniteTimeout;

                try
                {
                    string s = _port.ReadLine();

                    if (string.IsNullOrWhiteSpace(s) == false)
                    {
                        // The logged bytes are re-encoded from the string, so the line terminator
                        // is not part of the logged body.
                        OnCOMPortCommunicating?.Invoke(this, new ComPortCommunicationEventArgs { Direction = CommunicationDirection.IN, Body = System.Text.Encoding.Default.GetBytes(s) });
                    }

                    return s;
                }
                catch (InvalidOperationException ex)
                {
                    OnCOMPortInvalidOperationError?.Invoke(this, new ComPortGeneralErrorEventArgs
                    {
                        Information = ex.Message,
                        TimeStamp = DateTime.Now
                    });
                }
                catch (System.IO.IOException ex)
                {
                    OnCOMPortIOError?.Invoke(this, new ComPortGeneralErrorEventArgs
                    {
                        Information = ex.Message,
                        TimeStamp = DateTime.Now
                    });
                }
                catch (TimeoutException)
                {
                    OnCOMPortReadingTimeOut?.Invoke(this, new EventArgs());
                }
            }

            // Null covers not connected, timeout and port errors alike; the cause is only visible
            // through the events.
            return null;
        }

        public byte[] ReadLineToBytes(int timeOut = -1)
        {
            string line = ReadLine(timeOut);

            // Blank lines are folded into null, same as a failed read.
            if (string.IsNullOrWhiteSpace(line) == false)
            {
                return System.Text.Encoding.Default.GetBytes(line);
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region public ComPortAndDescriptions.Field GetVID_PIDofTheCurrentCOMPort() --> Finding the VID and PID of the current COM port
        /// <summary>
        /// All four lists are cleared together so their entries stay index-aligned per port.
        /// </summary>
        private static void ClearAllLists()
        {
            CurrentCOMPortNameList.Clear();
            CurrentFullCOMPortNameList.Clear();
            CurrentSortedFullCOMPortNameList.Clear();
            CurrentCOMPortsVidPidList.Clear();
        }

        /// <summary>
        /// Returns the cleaned COM port name
        /// </summary>
        /// <param name="fullName">the string containing both COM port name and the name of it, like &quot;COM1: Prolific USB-To-Serial Comm Port&quot;</param>
        public static string GetCOMPortFromFullName(string fullName)
        {
            if (string.IsNullOrWhiteSpace(fullName))
            {
                return string.Empty;
            }

            // Everything before the first ": " is the port name; a name without the divider is
            // returned unchanged.
            int startIndex = fullName.IndexOf(COMPortFullNameDevider, StringComparison.InvariantCultureIgnoreCase);

            if (startIndex > -1)
            {
                return fullName.Substring(0, startIndex);
            }
            else
            {
                return fullName;
            }
        }

        /// <summary>
        /// Searching all avaiable COM Ports as well as their full Names and VID and PID. Results can be found in below public list object
        ///
        /// <see cref="CurrentCOMPortNameList"/> that holds just COM port's names, like &quot;COM1&quot;
        ///
        /// <see cref="CurrentFullCOMPortNameList"/> that holds current COM port's name and the descriptions, like &quot;COM1: Prolific USB-To-Serial Comm Port&quot;
        ///
        /// <see cref="CurrentCOMPortsVidPidList"/> that holds current COM port's name and the VID and PID, like &quot;COM1: VID_0FFF PID_7000&quot;
        ///
        /// </summary>
        public static void SearchAllCOMPortNamesAndVidPid(string includingNameThatPutOnTheFront = "")
        {
            var commPortsSort = System.IO.Ports.SerialPort.GetPortNames();

            // Sorts numerically so COM10 follows COM9; names that are not "COM" plus a number sort
            // as 0 and come first.
            commPortsSort = commPortsSort.OrderBy(x =>
            {
                int sortResult;

                if (int.TryParse(x.Replace("COM", ""), out sortResult))
                {
                    return sortResult;
                }
                else
                {
                    return 0;
                }
            }).ToArray();

            using (var mos = new ManagementObjectSearcher(@"root\cimv2", "SELECT * FROM Win32_SerialPort"))
            {
                var managementObjecs = mos.Get();

                // Lists are cleared only after the WMI query succeeded, so a failing query leaves
                // the previous results in place.
                ClearAllLists();

                foreach (var portName in commPortsSort)
                {
                    string portVid, portPid;

                    string fullName = COMPortFullNameAndPidVidByID(managementObjecs, portName, out portVid, out portPid);

                    CurrentCOMPortNameList.Add(portName);

                    // Ports unknown to Win32_SerialPort (for example some virtual ports) are
                    // listed by name only.
                    if (string.IsNullOrWhiteSpace(fullName) == false)
                    {
                        CurrentFullCOMPortNameList.Add(portName + COMPortFullNameDevider + fullName);
                        CurrentSortedFullCOMPortNameList.Add(portName + COMPortFullNameDevider + fullName);
                    }
                    else
                    {
                        CurrentFullCOMPortNameList.Add(portName);
                        CurrentSortedFullCOMPortNameList.Add(portName);
                    }


                    // Every port gets an entry; VID and PID stay empty when the device id has no
                    // VID_/PID_ part.
                    CurrentCOMPortsVidPidList.Add(new VidPid()
                    {
                        VID = portVid,
                        PID = portPid,
                        COMPortName = portName
                    }
                    );

                }

                if (string.IsNullOrWhiteSpace(includingNameThatPutOnTheFront) == false)
                {
                    // Make the special COM port be at the top of the sorted list
                    CurrentSortedFullCOMPortNameList.Sort((a, b) =>
                    {
                        bool aHasFrontName = a.IndexOf(includingNameThatPutOnTheFront, StringComparison.InvariantCultureIgnoreCase) > -1;
                        bool bHasFrontName = b.IndexOf(includingNameThatPutOnTheFront, StringComparison.InvariantCultureIgnoreCase) > -1;

                        if (aHasFrontName && !bHasFrontName)
                        {
                            return -1;
                        }
                        else if (!aHasFrontName && bHasFrontName)
                        {
                            return 1;
                        }
                        else
                        {
                            return 0;
                        }
                    });
                }

            }
        }

        /// <summary>
        /// Lookup the COM port full name and related PID vs VIV string via its port ID such as "COM1"
        /// </summary>
        /// <param name="wmiObjects">Any ManagementObjectCollection object that can be queued from the WMI</param>
        /// <param name="portID">Like "COM1", "COM2"</param>
        /// <param name="vid"></param>
        /// <param name="pid"></param>
        /// <returns>Full name of the given COM port</returns>
        public static string COMPortFullNameAndPidVidByID(ManagementObjectCollection wmiObjects, string portID, out string vid, out string pid)
        {
            string comPortFullName = null;

            vid = string.Empty;
            pid = string.Empty;

            foreach (var mb in wmiObjects)
            {
                if (mb != null)
                {
                    var deviceID = mb["DeviceID"].ToString();
                    if (deviceID != null && deviceID.Equals(portID, StringComparison.OrdinalIgnoreCase))
                    {
                        comPortFullName = mb["Name"].ToString();

                        string pnpDeviceID = mb["PNPDeviceID"].ToString();
                        if (pnpDeviceID != null && pnpDeviceID.Length > 0)
                        {
                            int vidIndex = pnpDeviceID.IndexOf("VID_");
                            int pidIndex = pnpDeviceID.IndexOf("PID_");

                            const int vidPidLength = 4;

                            // Each id needs 8 characters ("VID_" plus 4 digits) after its start.
                            // Example: "...VID_0FFF&PID_7000..." gives VID "0FFF" and PID "7000".
                            if (pidIndex > -1 && vidIndex > -1 && pnpDeviceID.Length > (vidIndex > pidIndex ? vidIndex : pidIndex) + 7)
                            {
                                vid = pnpDeviceID.Substring(vidIndex + 4, vidPidLength);
                                pid = pnpDeviceID.Substring(pidIndex + 4, vidPidLength);
                            }
                        }

                        // Only the first matching WMI object is used.
                        break;
                    }
                }
            }

            return comPortFullName;
        }

        /// <summary>
        /// Matches on the WMI Name, not DeviceID, and returns an empty string when no port matches.
        /// </summary>
        public static string COMPortID(string portName)
        {
            string comPortID = string.Empty;

            using (var mos = new ManagementObjectSearcher(@"root\cimv2", "SELECT * FROM Win32_SerialPort"))
            {
                var managementObjecs = mos.Get();

                foreach (var mb in managementObjecs)
                {
                    var name = mb["Name"].ToString();
                    if (name != null && name.Equals(portName, StringComparison.OrdinalIgnoreCase))
                    {
                        comPortID = mb["DeviceID"].ToString();
                        break;
                    }
                }

                return comPortID;
            }

        }

        /// <summary>
        /// Finding the VID and PID of the current COM port
        ///
        /// This will return null if COM port not found
        /// </summary>
        /// <param name="comPortName"></param>
        /// <returns></returns>
        public static VidPid FindVID_PIDviaCOMPortName(string comPortName)
        {
            // Reads the lists from the last search; returns null if the port was not found or no
            // search has run yet.
            var result = CurrentCOMPortsVidPidList.Where(x => x.COMPortName.Equals(comPortName, StringComparison.OrdinalIgnoreCase)).ToList();

            if (result.Count > 0)
            {
                return result[0];
            }
            else
            {
                return null;
            }
        }


        public VidPid GetVID_PIDofTheCurrentCOMPort() => FindVID_PIDviaCOMPortName(PortName);
        #endregion

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// Dispose only closes the port once; later calls are no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    CloseCOMPort();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // 請勿變更這個程式碼。請將清除程式碼撰寫到 Dispose (Boolean) 中。
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
