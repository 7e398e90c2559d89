/*
 * Holds one 52-byte status frame from a 2700 board and decodes its fields into raw integers,
 * engineering values and display strings. Frames enter through InputRawData, which accepts a frame
 * only when the byte-50 checksum matches and copies it into the _rawData buffer under
 * _accessMutex. InputHexStringArray parses 52 hex strings and forwards them to InputRawData, and
 * OutputRawData copies the buffer back out under the same mutex. Every property recomputes from
 * _rawData on each read, and several conversions switch formula on the BoardADCType fixed at
 * construction. Static conversion methods map raw counts to temperature, PMT gain and offset and
 * back, and the EvteRia methods assemble the lamp and detector readings into a multi-line report.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Threading;

using static WelmeTia.Devices.Types;
using WelmeTia.Utilities;

namespace WelmeTia.Devices.DataFrame;
public class ReadFrameOf2700Board : BaseDataFrame, ICloneable
{
    #region Class Fields and Properties
    /// <summary>
    /// Status texts used by DetectorBoardStatusString; OK is returned only when neither error bit
    /// of byte 48 is set.
    /// </summary>
    protected const string OKStatusString = "OK";
    protected const string Board_Status_NoCommunicationStatusString = "Lamp Communication Error";
    protected const string Board_Status_ADCError = "ADC Error";

    /// <summary>
    /// Frame size: bytes 0–49 carry data and byte 50 the checksum. The decoders read bytes 3–13 and
    /// 27–49, and byte 51 is copied but never read here.
    /// </summary>
    public const int LengthOfDataFrameOf2700Board = 52;

    /// <summary>
    /// F6 is used for voltages and most values; TemperatureDoubleToStringFormat (F2) is used only
    /// by LampTempActualDoubleString.
    /// </summary>
    public const string DoubleToStringFormat = "F6";
    public const string TemperatureDoubleToStringFormat = "F2";

    /// <summary>
    /// Multiplier applied to the raw count in both old-board temperature conversions.
    /// </summary>
    public const double F_old = 5.208333333333334E-07;
    /// <summary>
    /// Voltage preference of the Voltage divider
    /// </summary>
    public const double Vref_old = 1.25;
    /// <summary>
    /// Resistor of the Voltage divider - R1
    /// </summary>
    public const int R_old = 5600; //Ω
    /// <summary>
    /// Temperature preference of the thermistor in K
    /// </summary>
    public const double Tref_old = 298.15; //In K, 25℃
    public const double Tk_old = 273.15; //Preference temperature of convert from Celsius to Kelvin
    /// <summary>
    /// Resistor preference of the thermistor
    /// </summary>
    public const int Rref_old = 10000;
    /// <summary>
    /// B variance coefficient of the thermistor
    /// </summary>
    public const int Beta_old = 4000;

    /// <summary>
    /// Vinput_ref of ADC converter
    /// </summary>
    public const double Vinput_ref_UDM = 3.3;
    /// <summary>
    /// Voltage preference value
    /// </summary>
    public const double Vref_UDM = 5d; // V
    /// <summary>
    /// Precision of ADC converter
    /// </summary>
    public const double Precision_UDM = 4096d;
    /// <summary>
    /// B variance coefficient of thermistor
    /// </summary>
    public const double Beta_UDM = 3976d;
    /// <summary>
    /// Resistor preference value of the thermistor
    /// </summary>
    public const double Ro_UDM = 10000d; //Ω
    /// <summary>
    /// The preference temperature value of the thermistor
    /// </summary>
    public const double To_UDM = 298.15;//K, 25℃
    /// <summary>
    /// Resistor of voltage divider
    /// </summary>
    public const double Lt_UDM = 0.000551;

    public const double Tk_UDM = 273.15;

    /// <summary>
    /// Guards the copies into and out of _rawData in InputRawData and OutputRawData; the property
    /// getters read _rawData directly without taking it.
    /// </summary>
    protected Mutex _accessMutex { get; } = new Mutex();
    /// <summary>
    /// The single frame buffer, allocated once at 52 bytes; each accepted frame overwrites its
    /// contents in place, and it is never resized or replaced.
    /// </summary>
    protected byte[] _rawData { get; } = new byte[LengthOfDataFrameOf2700Board];


    #endregion Class Fields and Properties

    #region Constructors
    /// <summary>
    /// The ADC type selects the temperature, current, gain/offset and version-string formulas and
    /// cannot change after construction.
    /// </summary>
    public ReadFrameOf2700Board(BoardADCType type) : base(type)
    {
    }

    #endregion Constructors

    #region Checksum
    /// <summary>
    /// get checksum
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    protected static bool CheckSum(byte[] data)
    {
        // Sums bytes 0–49 into a uint (at most 50 × 255 = 12750, so it cannot overflow), keeps the
        // low 8 bits and compares them with byte 50. Null or short arrays return false without
        // logging; only a mismatch is reported through DebugTools.
        bool _Out_CheckSum = false;

        if (data != null
            && data.Length >= LengthOfDataFrameOf2700Board)
        {
            uint tempint = 0;
            for (int i = 0; i <= 49; i++)
            {
                tempint = tempint + data[i];
            }

            // Example: bytes summing to 300 give 300 % 256 = 44, so byte 50 must be 44.
            tempint %= 256;


            if (tempint == data[50])
            {
                _Out_CheckSum = true;
            }
            else
            {
                DebugTools.HandleExceptionWithExtraMessage(
                    $"Checksum error",
                    null);
            }

        }
        return _Out_CheckSum;
    }

    #endregion Checksum

    #region Input / Output

    /// <summary>
    /// Copies exactly the first 52 bytes, so longer arrays are accepted and their extra bytes
    /// ignored. On a checksum failure, mutex timeout or copy exception it returns false and the
    /// previous frame stays in place.
    /// </summary>
    public virtual bool InputRawData(byte[] data)
    {
        bool _result = false;

        if (CheckSum(data))
        {
            // MutexWaitingTime (10000) is a 10-second timeout in milliseconds. When the wait
            // times out, the frame is not stored and the method returns false.
            if (_accessMutex.WaitOne(Constants.MutexWaitingTime))
            {
                try
                {
                    Array.Copy(data, 0, _rawData, 0, LengthOfDataFrameOf2700Board);
                    _result = true;
                }
                catch (Exception ex)
                {
                    DebugTools.HandleException(ex);
                }
                finally
                {
                    // Released in finally so that an exception during the copy cannot leave the
                    // mutex held by this thread.
                    _accessMutex.ReleaseMutex();
                }
            }
        }

        return _result;
    }

    /// <summary>
    /// Requires exactly 52 strings, unlike InputRawData's "at least 52". Each string is parsed with
    /// NumberStyles.HexNumber, so "1F" becomes 31 and surrounding whitespace is allowed, while a
    /// "0x" prefix or a value above FF fails.
    /// </summary>
    public virtual bool InputHexStringArray(string[] data)
    {
        bool result = true;
        byte[] bData = new byte[LengthOfDataFrameOf2700Board];

        if (data != null
            && data.Length == LengthOfDataFrameOf2700Board)
        {
            byte bItem = 0;
            for (int itemCounter = 0; itemCounter < LengthOfDataFrameOf2700Board; itemCounter++)
            {
                if (byte.TryParse(data[itemCounter],
                    NumberStyles.HexNumber, null,
                    out bItem))
                {
                    bData[itemCounter] = bItem;
                }
                else
                {
                    // Parsing stops at the first bad item and nothing is stored, so a partly valid
                    // array never overwrites the current frame.
                    result = false;
                    break;
                }
            }
        }
        else
        {
            result = false;
        }

        if (result)
        {
            // Final validation, including the checksum, is left to InputRawData.
            return InputRawData(bData);
        }

        return result;
    }

    /// <summary>
    /// Returns a fresh 52-byte copy so callers cannot alter _rawData; if the mutex wait times out,
    /// the returned buffer is all zeros.
    /// </summary>
    public virtual byte[] OutputRawData()
    {
        byte[] dataBuffer = new byte[LengthOfDataFrameOf2700Board];

        if (_accessMutex.WaitOne(Constants.MutexWaitingTime))
        {
            try
            {
                Array.Copy(_rawData, dataBuffer,
                    LengthOfDataFrameOf2700Board);
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
            }
            finally
            {
                _accessMutex.ReleaseMutex();
            }
        }

        return dataBuffer;
    }
    #endregion Input / Output


    #region Detector Signal
    /// <summary>
    /// 24-bit little-endian count from bytes 7 (low), 8 and 9 (high): bytes 0x10, 0x00, 0x01 give
    /// 16 + 0 + 65536 = 65552. The CompareExchange against a fresh local null always stores the
    /// value, so the getter returns exactly that count; the same pattern recurs in the other
    /// getters.
    /// </summary>
    public virtual uint DetectorSignalUInteger
    {
        get
        {
            object _out_value = null;

            _ = Interlocked.CompareExchange(ref _out_value,
                Convert.ToUInt32(
                    _rawData[7] + _rawData[8] * 256 + _rawData[9] * 65536),
                null);

            return Convert.ToUInt32(_out_value);
        }
    }
    public virtual double DetectorSignalDouble
    {
        get
        {
            // The count is multiplied by 4.096 and divided by VoltCalcDenominatorFor2700;
            // LampDoutDouble and LampDoutSetDouble share this scale.
            return DetectorSignalUInteger * 4.096 / Constants.VoltCalcDenominatorFor2700;
        }
    }
    public virtual string DetectorSignalDoubleString
    {
        get
        {
            return DetectorSignalDouble.ToString(DoubleToStringFormat);
        }
    }
    public virtual string DetectorSignalDouble_OutputString
    {
        get
        {
            return "Detector Signal: " + DetectorSignalDoubleString + " V.";
        }
    }
    #endregion Detector Signal

    #region PMT Gain and Offset
    /// <summary>
    /// 10-bit value made of byte 3 plus the low two bits of byte 4 times 256, giving a range of
    /// 0–1023 (bytes 0xFF, 0x03 give 1023). The upper six bits of byte 4 are ignored.
    /// </summary>
    public virtual uint PmtGainInt
    {
        get
        {
            object _out_value = null;
            _ = Interlocked.CompareExchange(ref _out_value,
                Convert.ToUInt32(
                    _rawData[3] + (_rawData[4] & 0x03) * 256),
                null);

            return Convert.ToUInt32(_out_value);
        }
    }
    public virtual string PmtGainIntString
    {
        get
        {
            return PmtGainInt.ToString();
        }
    }
    public virtual double PmtGainDouble
    {
        get
        {
            // Only UDM boards have a gain conversion; every other type reports 0 here, while
            // PmtGainInt still holds the raw count.
            if (BoardADCType == BoardADCType.UDM)
            {
                return PMTGainIntToDouble_UDM(PmtGainInt);
            }
            else
            {
                return 0;
            }
        }
    }
    public virtual string PmtGainDoubleString
    {
        get
        {
            return PmtGainDouble.ToString(DoubleToStringFormat);
        }
    }

    /// <summary>
    /// Same 10-bit layout as the gain, taken from byte 5 and the low two bits of byte 6.
    /// </summary>
    public virtual uint PmtOffsetInt
    {
        get
        {
            object _out_value = null;

            _ = Interlocked.CompareExchange(ref _out_value,
                Convert.ToUInt32(_rawData[5] + (_rawData[6] & 0x03) * 256),
                null);

            return Convert.ToUInt32(_out_value);
        }
    }
    public virtual string PmtOffsetIntString
    {
        get
        {
            return PmtOffsetInt.ToString();
        }
    }
    public virtual double PmtOffsetDouble
    {
        get
        {
            // As with gain, non-UDM boards get 0.
            if (BoardADCType == BoardADCType.UDM)
            {
                return PMTOffsetIntToDouble_UDM(PmtOffsetInt);
            }
            else
            {
                return 0;
            }
        }
    }

    public virtual string PmtOffsetDoubleString
    {
        get
        {
            return PmtOffsetDouble.ToString(DoubleToStringFormat);
        }
    }
    #endregion PMT Gain and Offset

    #region PMT High Voltage
    /// <summary>
    /// 16-bit little-endian set-point from bytes 10 and 11.
    /// </summary>
    public virtual uint PmtHvSetUInteger
    {
        get
        {
            object _out_value = null;

            _ = Interlocked.CompareExchange(ref _out_value,
                Convert.ToUInt32(_rawData[10] + _rawData[11] * 256),
                null);

            return Convert.ToUInt32(_out_value);
        }
    }
    public virtual double PmtHvSetDouble
    {
        get
        {
            // Fixed linear scale: a count of 1000 gives 0.119140625 / 100 × 1000 ≈ 1.191406.
            return 0.119140625 / 100 * PmtHvSetUInteger;
        }
    }
    public virtual string PmtHvSetDoubleString
    {
        get
        {
            return PmtHvSetDouble.ToString(DoubleToStringFormat);
        }
    }

    /// <summary>
    /// 16-bit little-endian actual reading from bytes 12 and 13.
    /// </summary>
    public virtual uint PmtHvActualUInteger
    {
        get
        {
            object _out_value = null;
            _ = Interlocked.CompareExchange(ref _out_value,
                Convert.ToUInt32(_rawData[12] + _rawData[13] * 256),
                null);

            return Convert.ToUInt32(_out_value);
        }
    }
    public virtual double PmtHvActualDouble
    {
        get
        {
            // Uses the detector-signal scale multiplied by 255, so it depends on
            // VoltCalcDenominatorFor2700 like the 24-bit readings.
            return PmtHvActualUInteger * 4.096 * 255 / Constants.VoltCalcDenominatorFor2700;
        }
    }
    public virtual string PmtHvActualDoubleString
    {
        get
        {
            return PmtHvActualDouble.ToString(DoubleToStringFormat);
        }
    }
    #endregion PMT High Voltage

    #region Lamp Dout
    /// <summary>
    /// 24-bit little-endian value from bytes 27–29.
    /// </summary>
    public virtual uint LampDoutUInteger
    {
        get
        {
            object _out_value = null;

            _ = Interlocked.CompareExchange(ref _out_value,
                Convert.ToUInt32(_rawData[27]
                    + _rawData[28] * 256
                    + _rawData[29] * 65536),
                null);

            return Convert.ToUInt32(_out_value);
        }
    }
    public virtual double LampDoutDouble
    {
        get
        {
            return LampDoutUInteger * 4.096 / Constants.VoltCalcDenominatorFor2700;
        }
    }
    public virtual string LampDoutDoubleString
    {
        get
        {
            return LampDoutDouble.ToString(DoubleToStringFormat);
        }
    }
    #endregion Lamp Dout

    #region Lamp Temperature
    /// <summary>
    /// 24-bit little-endian raw temperature set-point from bytes 30–32.
    /// </summary>
    public virtual uint LampTempSetInteger
    {
        get
        {
            object _out_value = null;

            _ = Interlocked.CompareExchange(ref _out_value,
                Convert.ToUInt32(_rawData[30] + _rawData[31] * 256 + _rawData[32] * 65536),
                null);

            return Convert.ToUInt32(_out_value);

        }
    }
    public virtual double LampTempSetDouble
    {
        get
        {
            // Old boards use the old thermistor formula; every other ADC type, not only UDM, falls
            // through to the UDM formula.
            if (BoardADCType == BoardADCType.Old)
            {
                return LampTemperatureIntToDouble_Old(LampTempSetInteger);
            }
            else
            {
                return LampTemperatureIntToDouble_UDM(LampTempSetInteger);
            }
        }
    }
    public virtual string LampTempSetDoubleString
    {
        get
        {
            return LampTempSetDouble.ToString(DoubleToStringFormat);
        }
    }

    /// <summary>
    /// Bytes 33–35, in the same layout as the set-point.
    /// </summary>
    public virtual uint LampTempActualInteger
    {
        get
        {
            object _out_value = null;

            _ = Interlocked.CompareExchange(ref _out_value,
                Convert.ToUInt32(_rawData[33] + _rawData[34] * 256 + _rawData[35] * 65536),
                null);

            return Convert.ToUInt32(_out_value);
        }
    }
    public virtual string LampTempActualIntegerString
    {
        get
        {
            return LampTempActualInteger.ToString();
        }
    }
    public virtual double LampTempActualDouble
    {
        get
        {
            if (BoardADCType == BoardADCType.Old)
            {
                return LampTemperatureIntToDouble_Old(LampTempActualInteger);
            }
            else
            {
                return LampTemperatureIntToDouble_UDM(LampTempActualInteger);
            }

        }
    }
    public virtual string LampTempActualDoubleString
    {
        get
        {
            // Two decimals, unlike the set-point string, which uses F6.
            return LampTempActualDouble.ToString(TemperatureDoubleToStringFormat);
        }
    }

    #endregion Lamp Temperature

    #region Lamp Drive Voltage
    /// <summary>
    /// 16-bit little-endian value from bytes 36 and 37.
    /// </summary>
    public virtual uint LampDriveVoltageUInteger
    {
        get
        {
            object _out_value = null;

            _ = Interlocked.CompareExchange(ref _out_value,
                Convert.ToUInt32(
                    _rawData[36] + _rawData[37] * 256),
                null);

            return Convert.ToUInt32(_out_value);
        }
    }
    public virtual double LampDriveVoltageDouble
    {
        get
        {
            // Scaled as a 12-bit reading against 3.3 V for every ADC type: a count of 2048 gives
            // 2048 × 3.3 / 4096 = 1.65.
            return LampDriveVoltageUInteger * Vinput_ref_UDM / Precision_UDM;
        }
    }
    public virtual string LampDriveVoltageDoubleString
    {
        get
        {
            return LampDriveVoltageDouble.ToString(DoubleToStringFormat);
        }

    }
    #endregion Lamp Drive Voltage

    #region Lamp Firmware Version
    /// <summary>
    /// Single raw bytes: byte 38 for the detector firmware and byte 39, read by FwVersionLampDrv,
    /// for the lamp driver firmware.
    /// </summary>
    public virtual byte FwVersionDetector
    {
        get
        {
            object _out_value = null;

            _ = Interlocked.CompareExchange(ref _out_value, _rawData[38], null);

            return Convert.ToByte(_out_value);
        }
    }
    public virtual string FwVersionDetectorString
    {
        get
        {
            return FwVersionDetector.ToString();
        }
    }
    public virtual byte FwVersionLampDrv
    {
        get
        {
            object _out_value = null;

            _ = Interlocked.CompareExchange(ref _out_value, _rawData[39], null);

            return Convert.ToByte(_out_value);
        }
    }
    public virtual string FwVersionLampDrvString
    {
        get
        {
            return FwVersionLampDrv.ToString();
        }
    }
    #endregion Lamp Firmware Version

    #region Lamp DoutSet Intensity
    /// <summary>
    /// 24-bit little-endian value from bytes 40–42, scaled like LampDoutDouble.
    /// </summary>
    public virtual uint LampDoutSetUInteger
    {
        get
        {
            object _out_value = null;

            _ = Interlocked.CompareExchange(ref _out_value,
              Convert.ToUInt32(_rawData[40]
                  + _rawData[41] * 256
                  + _rawData[42] * 65536),
              null);

            return Convert.ToUInt32(_out_value);
        }
    }
    public virtual double LampDoutSetDouble
    {
        get
        {
            return LampDoutSetUInteger * 4.096 / Constants.VoltCalcDenominatorFor2700;
        }
    }
    public virtual string LampDoutSetDoubleString
    {
        get
        {
            return LampDoutSetDouble.ToString(DoubleToStringFormat);
        }
    }
    #endregion Lamp DoutSet Intensity

    #region Lamp Current
    /// <summary>
    /// 24-bit little-endian value from bytes 43–45; only the Old branch of LampCurrentDouble uses
    /// it.
    /// </summary>
    public virtual uint LampCurrentUInteger
    {
        get
        {
            object _out_value = null;

            _ = Interlocked.CompareExchange(ref _out_value,
                Convert.ToUInt32(
                    _rawData[43] + _rawData[44] * 256 + _rawData[45] * 65536),
                null);

            return Convert.ToUInt32(_out_value);
        }
    }
    public virtual double LampCurrentDouble
    {
        get
        {
            // Old boards use a linear fit of the scaled count (× 31.01612, then − 0.90692). Other
            // types ignore bytes 43–45 and derive the value from LampDoutDouble divided by 100.
            if (BoardADCType == BoardADCType.Old)
            {
                return LampCurrentUInteger * 4.096 * 31.01612 / Constants.VoltCalcDenominatorFor2700 - 0.90692;
            }
            else
            {
                return LampDoutDouble / 100;
            }
        }
    }
    public virtual string LampCurrentDoubleString
    {
        get
        {
            return LampCurrentDouble.ToString(DoubleToStringFormat);
        }
    }
    #endregion Lamp Current

    #region LampBoardStatus
    /// <summary>
    /// Decodes byte 46 into a new 8-bit array on each call. Only bits 0 (heater), 5 (driver) and
    /// 6–7 (mode) are copied, so bits 1–4 always read false.
    /// </summary>
    public virtual BitArray LampBoardStatus
    {
        get
        {
            object _out_value=null;

            _ = Interlocked.CompareExchange(ref _out_value, _rawData[46], null);

            BitArray _out_state = new(8);

            _out_state.SetAll(false);

            _out_state[0] = (Convert.ToByte(_out_value) & 0x01) != 0;
            _out_state[5] = (Convert.ToByte(_out_value) & 0x20) != 0;
            _out_state[6] = (Convert.ToByte(_out_value) & 0x40) != 0;
            _out_state[7] = (Convert.ToByte(_out_value) & 0x80) != 0;

            return _out_state;
        }
    }

    /// <summary>
    /// Mode comes from bits 6 and 7: both clear is Auto, only bit 7 set is Fixed, and any pattern
    /// with bit 6 set is Unknown. The three sections are separated by blank lines.
    /// </summary>
    public virtual string LampBoardStatusString_Old
    {
        get
        {
            StringBuilder _out_string = new StringBuilder();

            BitArray _currentLampStatus = (BitArray)LampBoardStatus.Clone();

            _out_string.Append("Stabilizer Board Mode Switch: ");
            if (!_currentLampStatus[6]
                && !_currentLampStatus[7])
            {
                _out_string.Append("Auto Mode" + Environment.NewLine + Environment.NewLine);
            }
            else if (!_currentLampStatus[6]
                && _currentLampStatus[7])
            {
                _out_string.Append("Fixed Mode" + Environment.NewLine + Environment.NewLine);
            }
            else
            {
                _out_string.Append("Unknown Mode" + Environment.NewLine + Environment.NewLine);
            }

            _out_string.Append("Driver State: ");
            if (_currentLampStatus[5])
            {
                _out_string.Append("ON" + Environment.NewLine + Environment.NewLine);
            }
            else
            {
                _out_string.Append("OFF" + Environment.NewLine + Environment.NewLine);
            }

            _out_string.Append("Heater State: ");
            if (_currentLampStatus[0])
            {
                _out_string.Append("ON");
            }
            else
            {
                _out_string.Append("OFF");
            }

            return _out_string.ToString();
        }
    }

    /// <summary>
    /// Same bit 6/7 mode rule as LampBoardStatusString_Old, but without trailing newlines, for use
    /// in the one-line report.
    /// </summary>
    public virtual string LampBoardStatusDriveMode
    {
        get
        {
            StringBuilder _out_string = new StringBuilder();

            BitArray _currentLampStatus = (BitArray)LampBoardStatus.Clone();
            
            _out_string.Append("Drive Mode: ");
            if (!_currentLampStatus[6]
                && !_currentLampStatus[7])
            {
                _out_string.Append("Auto");
            }
            else if (!_currentLampStatus[6]
                && _currentLampStatus[7])
            {
                _out_string.Append("Fixed");
            }
            else
            {
                _out_string.Append("Unknown");
            }

            return _out_string.ToString();
        }
    }

    /// <summary>
    /// Reports bit 5 of byte 46.
    /// </summary>
    public virtual string LampBoardStatusDriverState
    {
        get
        {
            StringBuilder _out_string = new StringBuilder();

            BitArray _currentLampStatus = (BitArray)LampBoardStatus.Clone();
            
            _out_string.Append("Driver State: ");
            if (_currentLampStatus[5])
            {
                _out_string.Append("ON");
            }
            else
            {
                _out_string.Append("OFF");
            }

            return _out_string.ToString();
        }
    }

    /// <summary>
    /// Reports bit 0 of byte 46.
    /// </summary>
    public virtual string LampBoardStatusHeaterState
    {
        get
        {
            StringBuilder _out_string = new StringBuilder();
            
            BitArray _currentLampStatus = (BitArray)LampBoardStatus.Clone();

            _out_string.Append("Heater State: ");
            if (_currentLampStatus[0])
            {
                _out_string.Append("ON");
            }
            else
            {
                _out_string.Append("OFF");
            }

            return _out_string.ToString();
        }
    }

    #endregion LampBoardStatus

    #region Lamp Board Version
    /// <summary>
    /// Raw byte 47, which also forms the first part of the non-Old DetectorBoardVersionString.
    /// </summary>
    public virtual byte LampBoardVersion
    {
        get
        {
            object _temp_value = null;

            _ = Interlocked.CompareExchange(ref _temp_value, _rawData[47], null);

            return Convert.ToByte(_temp_value);
        }
    }
    public virtual string LampBoardVersionString
    {
        get
        {
            return LampBoardVersion.ToString();
        }
    }
    #endregion Lamp Board Version

    #region Detector Board Status
    /// <summary>
    /// True when bit 7 or bit 0 of byte 48 is set; the PMT data filter bit (bit 1) is not counted
    /// as an error.
    /// </summary>
    public virtual bool DetectorBoardStatus_HasError
    {
        get
        {
            return DetectorBoardStatus_Lamp_Communication_Error
                || DetectorBoardStatus_ADC_Error;
        }
    }

    public virtual bool DetectorBoardStatus_Lamp_Communication_Error
    {
        get
        {
            object temp_value=null;
            _ = Interlocked.CompareExchange(ref temp_value, _rawData[48], null);
            return (Convert.ToByte(temp_value) & 0x80) != 0;
        }
    }

    public virtual bool DetectorBoardStatus_ADC_Error
    {
        get
        {
            object temp_value = null;
            _ = Interlocked.CompareExchange(ref temp_value, _rawData[48], null);
            return (Convert.ToByte(temp_value) & 0x01) != 0;
        }
    }

    public virtual bool DetectorBoardStatus_PMT_Data_Filter
    {
        get
        {
            object temp_value=null;
            _ = Interlocked.CompareExchange(ref temp_value, _rawData[48], null);
            return (Convert.ToByte(temp_value) & 0x02) != 0;
        }
    }

    /// <summary>
    /// Puts each error on its own line, joined with "\n" rather than Environment.NewLine. Both bits
    /// set gives "Lamp Communication Error\nADC Error", and no error bits gives "OK".
    /// </summary>
    public virtual string DetectorBoardStatusString
    {
        get
        {
            StringBuilder _out_string = new StringBuilder();

            if (DetectorBoardStatus_Lamp_Communication_Error)
            {
                _out_string.Append(Board_Status_NoCommunicationStatusString);
            }

            if (DetectorBoardStatus_ADC_Error)
            {
                if (_out_string.Length > 0)
                {
                    _out_string.Append("\n");
                }
                _out_string.Append(Board_Status_ADCError);
            }

            if (_out_string.Length > 0)
            {
                return _out_string.ToString();
            }
            return OKStatusString;

        }
    }
    #endregion Detector Board Status

    #region Detector Board Version
    /// <summary>
    /// Raw byte 49.
    /// </summary>
    public virtual byte DetectorBoardVersion
    {
        get
        {
            object temp_value=null;

            _ = Interlocked.CompareExchange(ref temp_value, _rawData[49], null);

            return Convert.ToByte(temp_value);
        }
    }

    public virtual string DetectorBoardVersionString
    {
        get
        {
            // Old boards show byte 49 alone. Other types show "<byte 47>.<byte 49>" with the
            // second part zero-padded to at least two digits, so 3 and 5 give "3.05" and 3 and 120
            // give "3.120".
            if (BoardADCType == BoardADCType.Old)
            {
                return DetectorBoardVersion
                    .ToString("D", StringTools.CurrentAppCultureInfo);
            }
            else
            {
                StringBuilder _out_string = new StringBuilder();

                _out_string.Append(
                    LampBoardVersion
                    .ToString("D", StringTools.CurrentAppCultureInfo));

                _out_string.Append(@".");

                if (DetectorBoardVersion > 99)
                {
                    _out_string.Append(
                    DetectorBoardVersion
                    .ToString("D3", StringTools.CurrentAppCultureInfo));
                }
                else
                {
                    _out_string.Append(
                    DetectorBoardVersion
                    .ToString("D2", StringTools.CurrentAppCultureInfo));
                }

                return _out_string.ToString();
            }
        }
    }
    #endregion Detector Board Version

    #region Output String For EvteRia

    /// <summary>
    /// Builds a three-line lamp block with fields separated by eight spaces. The last line has no
    /// trailing newline, so the caller decides what follows.
    /// </summary>
    public string LampInformationForEvteRia()
    {
        StringBuilder sb=new();

        _ = sb.AppendLine("Lamp:");
        _ = sb.AppendLine(@"        "
            + LampBoardStatusDriveMode + @"        "
            + LampBoardStatusDriverState + @"        "
            + LampBoardStatusHeaterState + @"        "
            + @"Driver Firmware Version: " + FwVersionLampDrvString + @"        "
            + @"Board Version: " + LampBoardVersionString
            );

        _ = sb.AppendLine(@"        "
            + @"Lamp Dout (Intensity): "
                + LampDoutDoubleString + @" v."
            + @"        "
            + @"Lamp Current: "
                + LampCurrentDoubleString + " mA"
            + @"        "
            + @"Driver Voltage: "
                + LampDriveVoltageDoubleString + " v."
            );

        _ = sb.Append(@"        "
            + @"Lamp Temperature: "
                + LampTempActualDoubleString + " °C"
            + @"        "
            + @"Lamp Temperature ADC: "
                + LampTempActualIntegerString + " units");
        return sb.ToString();
    }
    /// <summary>
    /// Builds a two-line detector block; if both error bits are set, the status text contains "\n"
    /// and splits its line. Gain and offset are printed as raw counts, not as UDM-converted values.
    /// </summary>
    public string DetectorInformationForEvteRia()
    {
        StringBuilder _sb = new StringBuilder();

        _ = _sb.AppendLine("Detector:");
        _ = _sb.AppendLine(@"        "
            + @"Detector Board Version: " + DetectorBoardVersionString
            + @"        "
            + @"Detector Board Status: " + DetectorBoardStatusString
            );

        _ = _sb.Append(@"        "
            + @"Detector Signal: "
                + DetectorSignalDoubleString + " v."
            + @"        "
            + @"Detector Gain: "
                + PmtGainIntString + " units"
            + @"        "
            + @"Detector Offset: "
                + PmtOffsetIntString + " units"
            + @"        "
            + @"Detector High Voltage: "
                + PmtHvActualDoubleString + " v."
            );
        return _sb.ToString();
    }

    /// <summary>
    /// Lamp block, a line break, a blank line, then the detector block; the result ends without a
    /// newline.
    /// </summary>
    public string ToStringForEvteRia()
    {
        StringBuilder _sb = new StringBuilder();
        _ = _sb.AppendLine(LampInformationForEvteRia());
        _ = _sb.AppendLine();
        _ = _sb.Append(DetectorInformationForEvteRia());
        return _sb.ToString();
    }

    #endregion Output String For EvteRia

    #region Conversion Methods
    /// <summary>
    /// Castech from intenal mode to temperature value. This mode equation is based on 
    /// the old ADC board 
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public static double LampTemperatureIntToDouble_Old(uint input)
    {
        // The first step gives the thermistor resistance in ohms from the count. The return solves
        // the Beta equation 1/T = 1/Tref + ln(R/Rref)/Beta for T and shifts it from K to °C. An
        // input of about 6,685,714 gives R ≈ 10000 = Rref, so the log term is 0 and the result is
        // 298.15 − 273.15 = 25 °C. When input × F_old ≤ 1.25, R is zero or negative and Math.Log
        // gives −∞ or NaN.
        double TempVoltageOfThermistor
            = (input * F_old - Vref_old) * R_old / Vref_old;

        return Beta_old * Tref_old /
            (Beta_old + Tref_old * (Math.Log(TempVoltageOfThermistor) - Math.Log(Rref_old)))
            - Tk_old;
    }
    /// <summary>
    /// Castech from temperature value to intenal mode. This mode equation is based on 
    /// the old ADC board 
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public static uint LampTemperatureDoubleToInt_old(double input)
    {
        // Inverse of LampTemperatureIntToDouble_Old: resistance from the Beta equation, then back
        // through the divider relation, then divided by F_old. For 25 °C, exp(0) = 1, so (10000 ×
        // 1.25 / 5600 + 1.25) / F_old ≈ 6,685,714. Convert.ToUInt32 rounds to the nearest integer
        // and throws OverflowException for negative or out-of-range results.
        return Convert.ToUInt32(
            (Rref_old * Math.Pow(Math.E, Beta_old * (1 / (input + Tk_old) - 1 / Tref_old))
            * Vref_old / R_old + Vref_old
            )
            / F_old);
    }

    /// <summary>
    /// Castech from intenal mode to temperature value
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public static double LampTemperatureIntToDouble_UDM(uint input)
    {
        // Converts the count to volts against the 3.3 V reference; (5 − V) / Lt_UDM then gives the
        // resistance, and the Beta equation returns kelvin, where + 25 − To_UDM equals − 273.15.
        // Input 0 gives R = 5 / 0.000551 ≈ 9074 Ω and about 27.19 °C, and larger counts lower R
        // and raise the result. Counts above 6206 make R negative, and Math.Log then yields NaN.
        double TempVoltageOfThermistor
            = (input / Precision_UDM * Vinput_ref_UDM);

        double TempResistorOfThermistor
            = (Vref_UDM - TempVoltageOfThermistor)
            / Lt_UDM;

        return 1.0
            / (Math.Log(TempResistorOfThermistor / Ro_UDM) / Beta_UDM + 1 / To_UDM)
            + 25d - To_UDM;
    }

    /// <summary>
    /// Castech from temperature value to intenal mode
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public static uint LampTemperatureDoubleToInt_UDM(double input)
    {
        // Inverse of the UDM conversion: the resistance from the Beta equation times Lt_UDM is
        // subtracted from 5 V and scaled back to a 12-bit count. About 27.19 °C maps to 0; colder
        // temperatures give a negative result, which Convert.ToUInt32 rejects with
        // OverflowException.
        return Convert.ToUInt32(
            (Math.Exp((1 / (input - 25d + To_UDM) - 1 / To_UDM) * Beta_UDM) *
            Ro_UDM * Lt_UDM - Vref_UDM) * (-1) / Vinput_ref_UDM * Precision_UDM);
    }

    /// <summary>
    /// Castech from intenal mode to PMT gain value
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public static double PMTGainIntToDouble_UDM(uint input)
    {
        // Maps the 10-bit range 0–1023 onto 0.0–1.0; 512 gives about 0.50049.
        return input / 1023.0;
    }

    /// <summary>
    /// Castech from PMT gain value to intenal mode
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public static uint PMTGainDoubleToInt_UDM(double input)
    {
        // The cast truncates toward zero: 0.5 × 1023 = 511.5 becomes 511.
        return (uint)(input * 1023);
    }

    public static double PMTOffsetIntToDouble_UDM(uint input)
    {
        // 512 is the zero point: 612 gives 0.1, 0 gives −0.512 and 1023 gives 0.511.
        return (input - 512d) / 1000d;
    }

    public static uint PMTOffsetDoubleToInt_UDM(double input)
    {
        // Inverse with truncation: 0.1 gives 612.
        return (uint)(input * 1000 + 512);
    }

    #endregion Conversion Methods

    public object Clone()
    {
        // The clone gets its own buffer and mutex. The data passes through InputRawData, so the
        // checksum is checked again, and a buffer that fails it leaves the clone's bytes at zero.
        ReadFrameOf2700Board clone = new(BoardADCType);

        clone.InputRawData(_rawData);

        return clone;
    }

}
