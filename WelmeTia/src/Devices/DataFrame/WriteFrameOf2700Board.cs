/*
 * Builds a nine-byte command frame that sets one value on a board. Byte 0 is 'C', bytes 1 and 2
 * are fixed at 0x04 and 0x00, byte 3 is the command index, bytes 4 to 6 carry the value least
 * significant byte first, byte 7 is a checksum and byte 8 is 'E'. Each Set property writes its
 * index and value into the shared array and into _SetValue, so the last property assigned decides
 * the frame, and every getter reads that same last value back. Double-valued properties convert
 * through ReadFrameOf2700Board or fixed scale factors, and Output fills in the checksum before
 * returning the array.
 */
using System;

namespace WelmeTia.Devices.DataFrame
{
    public class WriteFrameOf2700Board : BaseDataFrame
    {
        public const int LengthOfWriteFrameOf2700Board = 9;

        /// <summary>
        /// Holds the last value written by any setter, whichever command it belonged to.
        /// </summary>
        private uint _SetValue;
        private readonly byte[] _rawData = new byte[LengthOfWriteFrameOf2700Board];

        public WriteFrameOf2700Board(WelmeTia.Devices.Types.BoardADCType type) : base(type)
        {
            _rawData[0] = (byte)'C';
            _rawData[1] = (byte)0x04;
            _rawData[2] = (byte)0x00;
            _rawData[8] = (byte)'E';
        }

        /// <summary>
        /// Recomputes the checksum on every read and returns the internal array itself, so a
        /// caller's changes to it alter this frame.
        /// </summary>
        public byte[] Output
        {
            get
            {
                CalcCheckSum();
                return _rawData;
            }
        }

        public uint CommandSetValue
        {
            get
            {
                return _SetValue;
            }
        }

        public byte CommandIndex
        {
            get
            {
                // Reads byte 3, which is 0 until some setter has run.
                return _rawData[3];
            }
        }

        public UInt16 SetPmtGainInt
        {
            get
            {
                return (UInt16)_SetValue;
            }
            set
            {
                // Uses index 1 and splits the value into low byte then high byte, so 300 gives 44
                // and 1; byte 6 is cleared because a UInt16 needs only two bytes.
                _rawData[3] = (byte)1;
                _rawData[4] = (byte)(value % 256);
                _rawData[5] = (byte)(value / 256);
                _rawData[6] = (byte)0;
                _SetValue = value;
            }
        }

        public double SetPmtGainDouble
        {
            get
            {
                return ReadFrameOf2700Board.PMTGainIntToDouble_UDM(SetPmtGainInt);
            }
            set
            {
                SetPmtGainInt = (UInt16)ReadFrameOf2700Board.PMTGainDoubleToInt_UDM(value);
            }
        }

        public UInt16 SetPmtOffsetInt
        {
            get
            {
                return (UInt16)_SetValue;
            }
            set
            {
                // Uses index 2, with the same two-byte layout as the gain.
                _rawData[3] = (byte)2;
                _rawData[4] = (byte)(value % 256);
                _rawData[5] = (byte)(value / 256);
                _rawData[6] = (byte)0;
                _SetValue = value;
            }
        }

        public double SetPmtOffsetDouble
        {
            get
            {
                return ReadFrameOf2700Board.PMTOffsetIntToDouble_UDM(SetPmtOffsetInt);
            }
            set
            {
                SetPmtOffsetInt = (UInt16)ReadFrameOf2700Board.PMTOffsetDoubleToInt_UDM(value);
            }
        }

        public UInt16 SetPmtHVUInt
        {
            get
            {
                return (UInt16)_SetValue;
            }
            set
            {
                _rawData[3] = (byte)3;
                _rawData[4] = (byte)(value % 256);
                _rawData[5] = (byte)(value / 256);
                _rawData[6] = (byte)0;
                _SetValue = value;
            }
        }

        /// <summary>
        /// Converting From Integer PMT HV Ouput (UInt16 SetPmtHVUInt) To Double/Voltage PMT HV Ouput (SetPmtHVDouble)
        /// </summary>
        public double SetPmtHVDouble
        {
            get
            {
                // Scales the raw count by 1.22/1024, so 512 reads back as 0.61.
                return (SetPmtHVUInt * 1.22 / 1024.0);
            }
            set
            {
                try
                {
                    // Convert.ToUInt16 rounds the inverse-scaled value, and results outside
                    // 0-65535 raise OverflowException. For example, 100.0 scales to about 83934,
                    // which is logged and rethrown with a message.
                    SetPmtHVUInt = Convert.ToUInt16(value * 1024.0 / 1.22);
                }
                catch (OverflowException e)
                {
                    WelmeTia.Utilities.DebugTools.HandleException(e);
                    throw new OverflowException("The setting value of PMT High Voltage is out of range");
                }
            }
        }

        public UInt32 SetLampTemperatureUInteger
        {
            get
            {
                return _SetValue;
            }
            set
            {
                // Uses index 7 with a 24-bit value, so 70000 gives bytes 112, 17 and 1, since
                // 1*65536 + 17*256 + 112 = 70000.
                _rawData[3] = (byte)7;
                _rawData[4] = (byte)(value % 256);
                UInt32 data = value / 256;
                _rawData[5] = (byte)(data % 256);
                _rawData[6] = (byte)(data / 256);
                _SetValue = value;
            }
        }

        public double SetLampTemperatureDouble
        {
            get
            {
                // Old ADC boards use the _Old conversion and every other board type the _UDM one,
                // in both the getter and the setter.
                if (BoardADCType == Devices.Types.BoardADCType.Old)
                    return ReadFrameOf2700Board.LampTemperatureIntToDouble_Old(SetLampTemperatureUInteger);
                else
                    return ReadFrameOf2700Board.LampTemperatureIntToDouble_UDM(SetLampTemperatureUInteger);
            }
            set
            {
                if (BoardADCType == Devices.Types.BoardADCType.Old)
                    SetLampTemperatureUInteger = ReadFrameOf2700Board.LampTemperatureDoubleToInt_old(value);
                else
                    SetLampTemperatureUInteger = ReadFrameOf2700Board.LampTemperatureDoubleToInt_UDM(value);
            }
        }

        public UInt32 SetLampDoutUInteger
        {
            get
            {
                return _SetValue;
            }
            set
            {
                // Uses index 8, with the same 24-bit layout as the lamp temperature.
                _rawData[3] = (byte)8;
                _rawData[4] = (byte)(value % 256);
                UInt32 data = value / 256;
                _rawData[5] = (byte)(data % 256);
                _rawData[6] = (byte)(data / 256);
                _SetValue = value;
            }
        }

        public double SetLampDoutDouble
        {
            get
            {
                return (SetLampDoutUInteger * 4.096 / Constants.VoltCalcDenominatorFor2700);
            }
            set
            {
                // Convert.ToUInt32 rounds to the nearest integer and throws OverflowException when
                // the scaled result rounds below zero or above UInt32.MaxValue.
                SetLampDoutUInteger = Convert.ToUInt32(value * Constants.VoltCalcDenominatorFor2700 / 4.096);
            }
        }

        public bool SetPMTDataFilterStatus
        {
            get
            {
                // True only when the shared last value is 1, so it also reads true after another
                // setter has stored 1.
                return _SetValue == 1;
            }
            set
            {
                // Uses index 10 with 1 or 0 in byte 4 and the other two value bytes cleared.
                _rawData[3] = (byte)10;
                UInt32 data = value ? (UInt32)1 : (UInt32)0;
                _rawData[4] = (byte)data;
                _rawData[5] = (byte)0;
                _rawData[6] = (byte)0;
                _SetValue = data;
            }
        }

        /// <summary>
        /// Sums bytes 0-6 and keeps the low byte. For a gain of 300: 'C' (67) + 4 + 0 + 1 + 44 + 1
        /// + 0 = 117.
        /// </summary>
        private void CalcCheckSum()
        {
            UInt32 CheckSum = 0;

            for (int i = 0; i <= 6; i++)
            {
                CheckSum += _rawData[i];
            }

            _rawData[7] = (byte)(CheckSum % 256);
        }
    }
}
