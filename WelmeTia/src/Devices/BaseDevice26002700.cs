using LiteDB;
using System;
using WelmeTia.Devices.DataFrame;
using WelmeTia.Devices.DataFrame.StatusReturnResults;
using WelmeTia.Devices.EventArgs;
using WelmeTia.Utilities;
using EventArgs = System.EventArgs;

namespace WelmeTia.Devices
{
    /// <summary>
    /// This work covers the common functionality between model 2600 (Instrument_1130, Instruemnt_1135) and model 2700 (Instrument_2537)
    /// </summary>
    public abstract class BaseDevice26002700 : AbstractDevice
    {
        #region Constants

        // This value was determined from testing the older models
        private const double FirmwareVersionThresholdOf2600SerialPortAndUSB = 1.0;
        #endregion

        #region Events
        // provide information about data collection --> and this could be output to log files depending on the data log settings
        public event EventHandler<InformationEventArgs> OnInformationEvent;

        public event EventHandler<ErrorInformationEventArgs> OnError;

        // The following events are triggered by serial interface when receiving data from the instrument
        /// <summary>
        /// On AB "X" Received, new calibration data have been received
        /// </summary>
        [BsonIgnore]
        public event EventHandler<ReceivedAD24DataEventArgs> OnReceivedAD24Data;
        public event EventHandler<WelmeTia.IO.Ports.SerialPort.ComPortGeneralErrorEventArgs> OnCOMPortGeneralError;

        // Received Data from a 2700 board, which is originally sent as a 32 bit queue, but can contain
        // similar data to that of the more recent 2600 boards
        [BsonIgnore]
        public EventHandler<Received2700BoardDataEventArgs> OnReceived2700BoardData { get; set; }

        // Triggered when the data is returned from the Pressure Line Status Return Command ("!" command)
        // Triggered only when a "!" command is issued, and the return status string is returned from the board
        public event EventHandler<ReceivedStatusReturnEventArgs> OnReceivedStatus;

        /// <summary>
        /// Triggered when a status return indicates water being detected.
        /// </summary>
        public event EventHandler<WaterDetectedAlarmEventArgs> OnWaterDetectedAlarm;

        // Instrument polling phrase related events
        // Used for GO (starting collect data) command

        /// <summary>
        /// Triggered before the event that a Start command command were been sent
        /// </summary>
        [BsonIgnore]
        public EventHandler<PollingStatusEventArgs> OnInstrumentStartingPolling { get; set; }

        /// <summary>
        /// Triggered after the event that a Start command has been sent and a correct respons was received
        /// </summary>
        [BsonIgnore]
        public EventHandler<PollingStatusEventArgs> OnInstrumentStartedPolling { get; set; }

        /// <summary>
        /// Triggered when the sotrage task checked the polling status of the instrument.
        /// </summary>
        /// <remarks>In normal condition, this event will keep triggering every N milliseconds </remarks>
        [BsonIgnore]
        public EventHandler<PollingStatusEventArgs> OnInstrumentIsPolling { get; set; }

        /// <summary>
        /// Triggered after the instruemnt has been stopped received a Stop command and as well as finishing sending out a correct response.
        /// </summary>
        [BsonIgnore]
        public EventHandler<PollingStatusEventArgs> OnInstrumentStoppedPolling { get; set; }

        #region RaiseInfoEvent
        /// <summary>
        /// Raises the event that information send to the parental UI
        /// </summary>
        /// <param name="info">The information to send</param>
        /// <param name="commType">Difference communication has different events's behavior</param>
        /// <remarks>The MethodImpl decorator guarantees inline behavior, and this value is not cacheable. </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public void RaiseInfoEvent(string info, Types.CommandTypeOf26002700 commType, bool isErrorMessage = false, bool isWarningMessage = false, bool recommendedToBeRecorded = true)
        {
            // Null text is dropped silently, so no info or error event is raised for it.
            if (info == null) { return; }

            OnInformationEvent?.Invoke(this, new InformationEventArgs()
            {
                Information = info,
                CommType = commType,
                IsErrorMessage = isErrorMessage,
                IsWarningMessage = isWarningMessage,
                RecommendedToBeRecorded = recommendedToBeRecorded,
                EventTimeStamp = DateTimeOffset.Now,
            });

            // Error messages reach OnError too, so listeners on both events see the same error
            // twice.
            if (isErrorMessage)
            {
                RaiseErrorEvent(info, commType);
            }
        }
        #endregion

        /// <summary>
        /// Overload edition that com with the error flag
        /// </summary>
        /// <param name="info"></param>
        /// <param name="commType"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public void RaiseErrorEvent(string info, Types.CommandTypeOf26002700 commType)
        {
            if (info == null) { return; }

            OnError?.Invoke(this, new ErrorInformationEventArgs()
            {
                ErrorInformation = info,
                CommandType = commType,
                EventTimeStamp = DateTimeOffset.Now
            });
        }

        #region RaiseReceived26002700DataEvent
        /// <summary>
        /// Raises the event that incoming data is ready for storage and storage. This data set will handle both readings and calibration data
        /// </summary>
        /// <param name="rawData">The incoming data in byte array format, 2600 AD(3/4), X2600 AD(1/3/5), AutoChem 2700 AD24, formatted in bytes</param>
        /// <param name="data">The incoming data in double array format, 24th only, 2700 AD24, formatted in doubles</param>
        /// <param name="readingLineCounter">Incremental counter for number of reading lines</param>
        /// <param name="isTheFirstReading">Flag indicating if this is the first reading of a set of reading</param>
        /// <remarks>The MethodImpl decorator guarantees inline behavior, and this value is not cacheable. </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public void RaiseReceived26002700DataEvent(byte[] rawData, double[] data, int readingLineCounter, bool isTheFirstReading)
        {
            // Nothing is raised and TheLastAD24Reading is kept when either array is null or empty.
            if (rawData == null || rawData.Length == 0 || data == null || data.Length == 0) { return; }

            OnReceivedAD24Data?.Invoke(this, new ReceivedAD24DataEventArgs()
            {
                RawData = rawData,
                Data = data,
                ReadingLineCounter = readingLineCounter,
                IsTheFirstReading = isTheFirstReading
            });

            // The last element of the set becomes the latest reading.
            TheLastAD24Reading = data[data.Length - 1];
        }
        #endregion

        /// <summary>
        /// Raises the event that a bit frame sent out by 2700 board
        /// </summary>
        /// <param name="dataFrame">The data sent out by 2700</param>
        /// <param name="isTheFirstReading">Flag indicating if this is the first reading of a set of reading</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public void RaiseReceived2700BoardDataEvent(double dataPoint, bool isTheFirstReading, ReadFrameOf2700Board dataFrame, bool isBoardReading, bool isInstrumentPolling)
        {
            OnReceived2700BoardData?.Invoke(this, new Received2700BoardDataEventArgs()
            {
                DataPoint = dataPoint,
                IsTheFirstReading = isTheFirstReading,
                DataFrame = dataFrame,
                IsBoardReading = isBoardReading,
                IsInstrumentPolling = isInstrumentPolling
            });

            // Updated after handlers run, so handlers still see the previous reading in
            // TheLastAD24Reading.
            TheLastAD24Reading = dataPoint;
        }
        #endregion

        #region RaiseStatusReturnEvent
        /// <summary>
        /// Raises the event that incoming data is ready for storage and storage
        /// </summary>
        /// <param name="resBody">The incoming data, formatted in bytes</param>
        /// <remarks>The MethodImpl decorator guarantees inline behavior, and this value is not cacheable. </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public void RaiseStatusReturnEvent(byte[] resBody, byte[] response, int parameterNumber, bool flagOfFirstReadings, Types.DeviceTypeIdentity deviceTypeIdentity, string serialNumber)
        {
            // The status event is raised first for every status; water parsing happens only for
            // the two combinations below.
            if (resBody == null || resBody.Length == 0) { return; }

            // Fill in the data from EventArgs
            OnReceivedStatus?.Invoke(this, new ReceivedStatusReturnEventArgs()
            {
                DataBody = resBody,
                Response = response,
                ParameterNumber = parameterNumber,
                FlagOfFirstReading = flagOfFirstReadings,
                DeviceTypeIdentity = deviceTypeIdentity
            });

            bool waterAlarm = false;

            // Raise the special fired events, this shouldn't be done inside GetStatusReturn, thus the separation
            if (deviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2700Legacy && parameterNumber == 24)
            {
                var pressureLineStatus2700_24 = new StatusReturn2700_24_CurrentStatus(resBody, deviceTypeIdentity);

                waterAlarm = pressureLineStatus2700_24.WaterDetected_11;

                SetWaterSensorAlarmStatus(waterAlarm);
            }
            else if (deviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2600HMI && parameterNumber == 20)
            {
                var pressureLineStatus_X1600 = new StatusReturn2600_20_AD12(resBody, deviceTypeIdentity);

                waterAlarm = pressureLineStatus_X1600.Status_WaterDetected;

                SetWaterSensorAlarmStatus(waterAlarm);
            }

            // The alarm event fires before the error text, and the error text also goes out
            // through OnError.
            if (waterAlarm)
            {
                RaiseWaterDetectedAlarmEvent(deviceTypeIdentity, serialNumber);

                RaiseInfoEvent("Water detected in the system, the system has halted!", Types.CommandTypeOf26002700.StatusReturnCommand, isErrorMessage: true, isWarningMessage: false);
            }
        }
        #endregion

        #region RaiseInstrumentPolling related Events
        /// <summary>
        /// Raises an event for the UI and logging event that a instrument is starting polling, which usually happening when preparing for sending a GO command
        /// </summary>
        /// <remarks>The MethodImpl decorator guarantees inline behavior, and this value is not cacheable. </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public void RaiseInstrumentStartingPollingEvent()
        {
            OnInstrumentStartingPolling?.Invoke(this, new PollingStatusEventArgs()
            {
                ToCreateNewRawFile = false
            });
        }

        /// <summary>
        /// Raises an event for the UI and logging event that a instrument has been started polling, which usually happening when preparing for sending a GO command
        /// </summary>
        /// <param name="needToCreateNewRawFile">It may take some time for the old board to recognize the first Go command, the polling phrase usually follows by multiple Go commands, whether which block needs to record into the raw file is what this argument determining.
        /// However, the normal conditions apply, which means the polling phrase isn't allow any interruptions. Any interruptions should stop the log even if the raw file is not created yet</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public void RaiseInstrumentStartedPollingEvent(bool needToCreateNewRawFile)
        {
            OnInstrumentStartedPolling?.Invoke(this, new PollingStatusEventArgs()
            {
                ToCreateNewRawFile = needToCreateNewRawFile
            });
        }

        /// <summary>
        /// Raises an event for the UI and logging event that an instrument is currently polling, which usually happening after received response from a GO command
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public void RaiseInstrumentIsPollingEvent()
        {
            OnInstrumentIsPolling?.Invoke(this, new PollingStatusEventArgs()
            {
                ToCreateNewRawFile = false
            });
        }

        /// <summary>
        /// Raises an event for the UI and logging event that a instrument is stopped to poll, which usually happening after received response from a STOP command
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public void RaiseInstrumentStoppedPollingEvent()
        {
            OnInstrumentStoppedPolling?.Invoke(this, new PollingStatusEventArgs()
            {
                ToCreateNewRawFile = false
            });
        }
        #endregion

        #region RaiseException2600Comm
        /// <summary>
        /// Raises the event that a general COM port error occurred
        /// </summary>
        /// <param name="sender">The object that called this method, usually the SerialPort object</param>
        /// <param name="info">The information printed about the exception</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public void RaiseComm26002700COMPortGeneralErrorEvent(object sender, IO.Ports.SerialPort.ComPortGeneralErrorEventArgs info)
        {
            OnCOMPortGeneralError?.Invoke(sender, info);
        }
        #endregion

        /// <summary>
        /// Raises a event when the alarm detected.
        /// </summary>
        /// <param name="deviceTypeIdentity">Instrument type</param>
        /// <param name="serialNumber">The device's serial number</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public void RaiseWaterDetectedAlarmEvent(Types.DeviceTypeIdentity deviceTypeIdentity, string serialNumber)
        {
            OnWaterDetectedAlarm?.Invoke(this, new WaterDetectedAlarmEventArgs(deviceTypeIdentity, serialNumber));
        }

        /// <summary>
        /// Private, so derived classes must pass an instrument type through the protected
        /// constructor.
        /// </summary>
        private BaseDevice26002700() : base() { }

        /// <summary>
        /// Constructs a device object of the given instrument type
        /// </summary>
        /// <param name="instrumentType">Specify the instrument's hardware technology type and specifications</param>
        protected BaseDevice26002700(Types.LegacyInstrumentTypeOf26002700 instrumentType) : this()
        {
            CurrentLegacyInstrumentType = instrumentType;
        }

        /// <summary>
        /// Max number of retries when sending GO command and response incorrectly.
        /// </summary>
        /// <remarks>
        /// This number is not used by the 2600A board because it is not using serial port protocol.
        /// </remarks>
        internal static int MaxReTriesForSendingGoCommand => 10;
        internal static string CorrectGoNonZeroCommandResponseOf2700And2600 => "A/D Started";
        internal static string CorrectGoZeroCommandResponseOf2700And2600 => "A/D Stopped";

        /// <summary>
        /// The preset method used to give the AutoChem board the right identity even the initial implementation of the setting page wasn't completed.
        /// </summary>
        /// <param name="instrumentType">Original instrument type</param>
        /// <param name="instrumentVersion">Instrument protocol difference</param>
        public void PresetCurrentInstrumentType(Types.LegacyInstrumentTypeOf26002700 instrumentType, int instrumentVersion)
        {
            CurrentLegacyInstrumentType = instrumentType;

            if (instrumentType == Types.LegacyInstrumentTypeOf26002700.Instrument2600)
            {
                // Out-of-range 2600 versions fall back to BeginFlag.
                if (instrumentVersion > (int)Types.Instrument2600Version.Version2 || instrumentVersion < (int)Types.Instrument2600Version.BeginFlag)
                {
                    instrumentVersion = (int)Types.Instrument2600Version.BeginFlag;
                }

                InstrumentVersion = instrumentVersion;
            }
            else if (instrumentType == Types.LegacyInstrumentTypeOf26002700.Instrument2700)
            {
                // For 2700 every value other than BeginFlag is replaced by BeginFlag.
                if (instrumentVersion > (int)Types.Instrument2700Version.BeginFlag || instrumentVersion < (int)Types.Instrument2700Version.BeginFlag)
                {
                    instrumentVersion = (int)Types.Instrument2700Version.BeginFlag;
                }

                InstrumentVersion = instrumentVersion;
            }
        }

        /// <summary>
        /// This is a old property that indicating which board type is being used, however this name may lead users to misunderstand.
        /// </summary>
        [Obsolete("CurrentInstrumentType is outdated, use CurrentDeviceTypeIdentityForEvteRia instead.")]
        public Types.LegacyInstrumentTypeOf26002700 CurrentLegacyInstrumentType { get; protected set; }

        /// <summary>
        /// This property combines the two internal variables(CurrentLegacyInstrumentType & InstrumentVersion) to outcome a deviceTypeIdentity to indicate which hardw are type it is.
        /// </summary>
        public Types.DeviceTypeIdentity CurrentDeviceTypeIdentity
        {
            get
            {
                if (CurrentLegacyInstrumentType == Types.LegacyInstrumentTypeOf26002700.Instrument2600)
                {
                    // 2600 versions not matched here fall through to the Instrument2700Legacy
                    // return below.
                    switch (CurrentInstrument2600Version)
                    {
                        case Types.Instrument2600Version.BeginFlag:
                            {
                                return Types.DeviceTypeIdentity.BeginFlag;
                            }
                        case Types.Instrument2600Version.Version2:
                            {
                                return Types.DeviceTypeIdentity.Instrument2600HMI;
                            }
                    }
                }
                else
                {
                    return Types.DeviceTypeIdentity.Instrument2700Legacy;
                }

                return Types.DeviceTypeIdentity.Instrument2700Legacy;
            }
        }

        /// <summary>
        /// This property combines the two internal variables(CurrentLegacyInstrumentType & InstrumentVersion) to outcome a deviceTypeIdentity to indicate which hardw are type it is.
        /// </summary>
        public Types.Instrument2600Version CurrentInstrument2600Version
        {
            get
            {
                // Any stored value outside BeginFlag..Version2 reads back as BeginFlag.
                if (InstrumentVersion > (int)Types.Instrument2600Version.Version2 || InstrumentVersion < (int)Types.Instrument2600Version.BeginFlag)
                {
                    //Ensure the 2600 boards that didn't follow the guide of the difference between version1 and version2
                    return Types.Instrument2600Version.BeginFlag;
                }
                
                return (Types.Instrument2600Version)InstrumentVersion;
            }
            set
            {
                InstrumentVersion = (int)value;
            }
        }

        protected int InstrumentVersion { get; private set; }

        /// <summary>
        /// This property combines the two internal variables(CurrentLegacyInstrumentType & CurrentInstrument2700Version) to outcome a deviceTypeIdentity to indicate which hardw are type it is.
        /// </summary>
        public Types.Instrument2700Version CurrentInstrument2700Version => Types.Instrument2700Version.BeginFlag;

        public string SerialNumber { get; protected set; } = string.Empty;

        public string FirmwareRevision { get; protected set; } = string.Empty;

        public double FirmwareRevisionNumber
        {
            get
            {
                double number;

                // An unparseable or empty revision counts as 0.0, which is below the 1.0
                // threshold.
                if (StringTools.TryParseDoubleWithOrWithoutCulture(FirmwareRevision, out number))
                {
                    return number;
                }

                return 0.0;
            }
        }

        public string ExtraInformationToDistinguishSerialPortAndUSBVersionOf2600
        {
            get
            {
                if (IsSerialPortVersionOfLegacy2600)
                {
                    return "Serial Port Version";
                }
                else if (IsUSBVersionOfLegacy2600)
                {
                    return "USB Version";
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// On serial port the 2600 could not take in the command correctly if the sending speed is being too fast, this value is being used as the delay time
        /// </summary>
        public int DelayBetweenBytesInMillisecond
        {
            // Together with HowManyBytesBetweenDelay this sends one byte per 1 ms on the
            // serial-port 2600; 0 turns pacing off in SendData.
            get
            {
                if (IsSerialPortVersionOfLegacy2600)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// With the DelayBetweenBytesInMillisecond, having the amount of bytes that separated by the timelapse could make the sending more stable
        /// </summary>
        public int HowManyBytesBetweenDelay
        {
            get
            {
                if (IsSerialPortVersionOfLegacy2600)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        public bool IsSerialPortVersionOfLegacy2600
        {
            get
            {
                // Firmware below 1.0 is treated as the serial-port board, 1.0 and above as the USB
                // board.
                return CurrentDeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2600Legacy && CurrentInstrument2600Version == Types.Instrument2600Version.BeginFlag && FirmwareRevisionNumber < FirmwareVersionThresholdOf2600SerialPortAndUSB;
            }
        }

        public bool IsUSBVersionOfLegacy2600
        {
            get
            {
                return CurrentDeviceTypeIdentity == Types.DeviceTypeIdentity.Instrument2600Legacy && CurrentInstrument2600Version == Types.Instrument2600Version.BeginFlag && FirmwareRevisionNumber >= FirmwareVersionThresholdOf2600SerialPortAndUSB;
            }
        }

        private int counterForTestWaterAlarm;

        /// <summary>
        /// Used for showing warning message on the UI
        /// </summary>
        public bool IsWaterSensorAlarmActivated { get; private set; }

        protected void ActivateWaterSensorAlarm()
        {
            SetWaterSensorAlarmStatus(true);
        }

        protected void ClearWaterSensorAlarmStatus()
        {
            SetWaterSensorAlarmStatus(false);
        }

        private void SetWaterSensorAlarmStatus(bool status)
        {
            // Set only from the water status parsing or the protected helpers; nothing here clears
            // it automatically.
            IsWaterSensorAlarmActivated = status;
        }

        /// <summary>
        /// The last valid reading that used as an indication whether the TekDevice reading was successful
        /// </summary>
        public double TheLastAD24Reading { get; set; }

        /// <summary>
        /// Distinguish which instrument this is
        /// </summary>
        public virtual bool IsDevice2600 => CurrentLegacyInstrumentType == Types.LegacyInstrumentTypeOf26002700.Instrument2600;

        /// <summary>
        /// Distinguish which instrument this is
        /// </summary>
        public virtual bool IsDevice2700 => CurrentLegacyInstrumentType == Types.LegacyInstrumentTypeOf26002700.Instrument2700;
    }
}
