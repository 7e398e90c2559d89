/*
 * Describes how a device departs from standard Modbus framing: one byte-order choice plus a
 * separate address offset for each of the four data tables (coils, discrete inputs, input
 * registers and holding registers). ModbusMessage's conversion methods read these values to
 * subtract offsets and reorder bytes. They treat an all-standard, both-big-endian setting as
 * needing no conversion. Instances are copied by value with CopyFrom or Clone rather than shared.
 */
namespace WelmeTia.Modbus
{
    [Serializable()]
    public class ModbusEndiannessAndAddressOffset : ICloneable
    {
        /// <summary>
        /// Controls how ModbusMessage handles multi-byte fields. BothBigEndian means no reordering.
        /// InsideLittleEndian swaps the two bytes of each 16-bit word. BothLittleEndian also reads
        /// the address low byte first and passes register data to a 4-byte conversion.
        /// InsideBigEndian applies only that 4-byte conversion, and only to register data.
        /// </summary>
        public enum ModbusEndianness
        {
            BothBigEndian,
            BothLittleEndian,
            InsideLittleEndian,
            InsideBigEndian,
        }
        /// <summary>
        /// These values are subtracted from the address field of coil frames (function codes 0x01,
        /// 0x05 and 0x0F), so IncompatibleOffset1 turns a sent address of 1 into 0.
        /// </summary>
        public enum ModbusCoilAddressOffset : ushort
        {
            Standard = 0,
            IncompatibleOffset1 = 1,
        }
        public enum ModbusDiscreteInputAddressOffset : ushort
        {
            Standard = 0,
            IncompatibleOffset1 = 1,
            IncompatibleOffset10000 = 10000,
            IncompatibleOffset10001 = 10001,
        }
        public enum ModbusInputRegisterAddressOffset : ushort
        {
            Standard = 0,
            IncompatibleOffset1 = 1,
            IncompatibleOffset30000 = 30000,
            IncompatibleOffset30001 = 30001,
        }
        public enum ModbusHoldingRegisterAddressOffset : ushort
        {
            Standard = 0,
            IncompatibleOffset1 = 1,
            IncompatibleOffset40000 = 40000,
            IncompatibleOffset40001 = 40001,
        }

        /// <summary>
        /// Lists the numeric enum values, here {0, 1}. Enum.GetValues orders them by value, which
        /// matches declaration order in these enums.
        /// </summary>
        public static ushort[] GetModbusCoilAddressOffsetValueList()
        {
            var list = Enum.GetValues(typeof(ModbusCoilAddressOffset));
            ushort[] result = new ushort[list.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = Convert.ToUInt16(list.GetValue(i));
            }

            return result;
        }

        public static ushort[] GetModbusDiscreteInputAddressOffsetValueList()
        {
            var list = Enum.GetValues(typeof(ModbusDiscreteInputAddressOffset));
            ushort[] result = new ushort[list.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = Convert.ToUInt16(list.GetValue(i));
            }

            return result;
        }
        public static ushort[] GetModbusInputRegisterAddressOffsetValueList()
        {
            var list = Enum.GetValues(typeof(ModbusInputRegisterAddressOffset));
            ushort[] result = new ushort[list.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = Convert.ToUInt16(list.GetValue(i));
            }

            return result;
        }
        /// <summary>
        /// Returns {0, 1, 40000, 40001}. The other three lists are built the same way from their
        /// own enums.
        /// </summary>
        public static ushort[] GetModbusHoldingRegisterAddressOffsetValueList()
        {
            var list = Enum.GetValues(typeof(ModbusHoldingRegisterAddressOffset));
            ushort[] result = new ushort[list.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = Convert.ToUInt16(list.GetValue(i));
            }

            return result;
        }

        /// <summary>
        /// Starts at the standard setting, so a new instance reports IsIncompatibleModbusSetting
        /// false and causes no conversion.
        /// </summary>
        public ModbusEndiannessAndAddressOffset()
        {
            SetDefaultModbusSettingForRequest();
        }

        public ModbusCoilAddressOffset CoilAddressOffset { get; set; }
        public ModbusDiscreteInputAddressOffset DiscreteInputAddressOffset { get; set; }
        public ModbusInputRegisterAddressOffset InputRegisterAddressOffset { get; set; }
        public ModbusHoldingRegisterAddressOffset HoldingRegisterAddressOffset { get; set; }

        public ModbusEndianness Endianness { get; set; }

        public void SetDefaultModbusSettingForRequest()
        {
            CoilAddressOffset = ModbusCoilAddressOffset.Standard;
            DiscreteInputAddressOffset = ModbusDiscreteInputAddressOffset.Standard;
            HoldingRegisterAddressOffset = ModbusHoldingRegisterAddressOffset.Standard;
            InputRegisterAddressOffset = ModbusInputRegisterAddressOffset.Standard;

            Endianness = ModbusEndianness.BothBigEndian;
        }

        /// <summary>
        /// Sets the non-zero offsets 1, 10001, 40001 and 30001 while keeping big-endian order. The
        /// setting is therefore incompatible and triggers address conversion in ModbusMessage.
        /// </summary>
        public void SetDefaultModbusSettingForResponse()
        {
            CoilAddressOffset = ModbusCoilAddressOffset.IncompatibleOffset1;
            DiscreteInputAddressOffset = ModbusDiscreteInputAddressOffset.IncompatibleOffset10001;
            HoldingRegisterAddressOffset = ModbusHoldingRegisterAddressOffset.IncompatibleOffset40001;
            InputRegisterAddressOffset = ModbusInputRegisterAddressOffset.IncompatibleOffset30001;

            Endianness = ModbusEndianness.BothBigEndian;
        }

        /// <summary>
        /// Copies every field by value. modbusSetting must not be null, which is why callers check
        /// for null before calling.
        /// </summary>
        public void CopyFrom(ModbusEndiannessAndAddressOffset modbusSetting)
        {
            CoilAddressOffset = modbusSetting.CoilAddressOffset;
            DiscreteInputAddressOffset = modbusSetting.DiscreteInputAddressOffset;
            HoldingRegisterAddressOffset = modbusSetting.HoldingRegisterAddressOffset;
            InputRegisterAddressOffset = modbusSetting.InputRegisterAddressOffset;

            Endianness = modbusSetting.Endianness;
        }

        /// <summary>
        /// Returns true as soon as any offset differs from Standard or the order is not
        /// BothBigEndian. ModbusMessage's three ConvertFromIncompatible methods return early when
        /// this is false.
        /// </summary>
        public bool IsIncompatibleModbusSetting()
        {
            if (CoilAddressOffset != ModbusCoilAddressOffset.Standard)
                return true;

            if (DiscreteInputAddressOffset != ModbusDiscreteInputAddressOffset.Standard)
                return true;

            if (HoldingRegisterAddressOffset != ModbusHoldingRegisterAddressOffset.Standard)
                return true;

            if (InputRegisterAddressOffset != ModbusInputRegisterAddressOffset.Standard)
                return true;

            if (Endianness != ModbusEndianness.BothBigEndian)
                return true;

            return false;
        }

        /// <summary>
        /// A shallow copy is enough, because every property holds an enum value.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
