/*
 * Helpers for Modbus data: naming function codes, checking address and count limits of requests
 * and responses, and turning raw payload bytes into ushort, float and int values. The byte
 * converters depend on two settings. IsSystemLittleEndian decides how big-endian bytes are placed
 * into native order, and the Endianness of a ModbusEndiannessAndAddressOffset selects how bytes
 * are grouped or reordered first. The float and int converters reorder the caller's array in place
 * before reading it. Also holds the enums and tables for error codes, endianness editing choices
 * and default address offsets.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using WelmeTia.Utilities;
using static WelmeTia.Modbus.ModbusEndiannessAndAddressOffset;

namespace WelmeTia.Modbus
{
    public static class Utilities_Modbus
    {
        /// <summary>
        /// Values are the protocol's function code bytes and match the keys of
        /// FunctionCodeNameDictionary.
        /// </summary>
        public enum FunctionCode : byte
        {
            ReadCoils = 0x01,
            ReadDiscreteInputs = 0x02,
            ReadHoldingRegisters = 0x03,
            ReadInputRegisters = 0x04,
            WriteSingleCoil = 0x05,
            WriteSingleRegister = 0x06,
            WriteMultipleCoils = 0x0F,
            WriteMultipleRegisters = 0x10
        }

        // Object match-able parts
        public const int HighWordFactor = 65536;
        /// <summary>
        /// HighWordFactor and LowWordMask join or split a 32-bit value as two 16-bit words:
        /// 0x12345678 equals 0x1234 * 65536 + (0x12345678 &amp; 0xFFFF).
        /// </summary>
        public const int LowWordMask = 0x0000FFFF;

        /// <summary>
        /// Byte counterparts of the word constants: 0x1234 equals 0x12 * 256 + (0x1234 &amp; 0xFF).
        /// </summary>
        public const int HighByteFactor = 256;
        public const int LowByteMask = 0x000000FF;

        /// <summary>
        /// Equals ushort.MaxValue, 65535.
        /// </summary>
        public const ushort InvalidModbusAddress = 0xFFFF;

        /// <summary>
        /// Maximum length of the data body in a Modbus response
        /// </summary>
        public const int MaxLengthOfModbusDataBody = 250;


        /// <summary>
        /// Settable so callers can override the platform's byte order; BytesToUShorts and the float
        /// and int converters read it on every call.
        /// </summary>
        public static bool IsSystemLittleEndian { get; set; } = BitConverter.IsLittleEndian;

        /// <summary>
        /// Codes not in the dictionary, such as 0x07, return "Invalid".
        /// </summary>
        public static string GetModbusFunctionCodeName(byte funcCode)
        {
            if (FunctionCodeNameDictionary.TryGetValue(funcCode, out string? name)) return name;
            else return "Invalid";
        }

        /// <summary>
        /// Keys are the raw code bytes, one entry for each FunctionCode value.
        /// </summary>
        private static readonly Dictionary<byte, string> FunctionCodeNameDictionary = new()
        {
            {0x01, "Read Coils"  },
            {0x02, "Read Discrete Inputs" },
            {0x03, "Read Multi. Holding Reg."},
            {0x04, "Read Input Registers" },
            {0x05, "Write Single Coil" },
            {0x06, "Write Single Holding Reg."},
            {0x0F, "Write Multi. Coils"},
            {0x10, "Write Multi. Holding Reg."}
        };

        // Change each pair of bytes in AIn into one ushort
        public static ushort[] BytesToUShorts(byte[] AIn)
        {
            // Bytes are taken in pairs, so an odd trailing byte is dropped: 5 bytes give 2 values.
            ushort[] uArray = new ushort[AIn.Length / 2];
            int byteIndex;


            for (int i = 0; i < uArray.Length; i++)
            {
                byteIndex = i + i;
                // With IsSystemLittleEndian true, the first byte of each pair is the high byte, so
                // {0x12, 0x34} gives 0x12 * 256 + 0x34 = 0x1234 (4660). With it false, the same
                // pair gives 0x3412.
                if (IsSystemLittleEndian)
                    uArray[i] = Convert.ToUInt16(AIn[byteIndex] * HighByteFactor + AIn[byteIndex + 1]);
                else
                    uArray[i] = Convert.ToUInt16(AIn[byteIndex + 1] * HighByteFactor + AIn[byteIndex]);
            }

            return uArray;
        }

        /// <summary>
        /// Check the address and the length of the paramter in ModBus messages
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static ModBusAddressAndDataNumberError CheckModBusAddressAndDataNumberError(ModbusMessage message)
        {
            // Stays NoObviousError for function codes not listed below, so only the eight known
            // codes are checked.
            ModBusAddressAndDataNumberError error = ModBusAddressAndDataNumberError.NoObviousError;



            if (message != null)
            {
                switch (message.Message.MessageType)
                {
                    case ModbusMessage.ModbusMessageType.Request:
                        // Requests fail on addresses above 9999 for every code. Counts may not
                        // exceed 2000 for the bit codes 0x01, 0x02 and 0x0F, or 125 for the
                        // register codes 0x03, 0x04 and 0x10. The address test runs first, so a
                        // message failing both reports the address error.
                        switch (message.Message.FuncCode)
                        {
                            // 0x01 Read coils
                            case 0x01:
                                if (message.Message.DataAddress > 9999) error = ModBusAddressAndDataNumberError.CoilReadRequestAddressError;
                                else if (message.Message.TotalNumberOfRequestData > 2000) error = ModBusAddressAndDataNumberError.TotalNumberOfRequestError;
                                break;
                            // 0x02 Read discrete inputs
                            case 0x02:
                                if (message.Message.DataAddress > 9999) error = ModBusAddressAndDataNumberError.DiscreteInputReadRequestAddressError;
                                else if (message.Message.TotalNumberOfRequestData > 2000) error = ModBusAddressAndDataNumberError.TotalNumberOfRequestError;
                                break;
                            // 0x03 Read holding registers in 4x reference
                            case 0x03:
                                if (message.Message.DataAddress > 9999) error = ModBusAddressAndDataNumberError.HoldingRegisterReadRequestAddressError;
                                else if (message.Message.TotalNumberOfRequestData > 125) error = ModBusAddressAndDataNumberError.TotalNumberOfRequestError;
                                break;
                            // 0x04 Read input registers in 3x reference
                            case 0x04:
                                if (message.Message.DataAddress > 9999) error = ModBusAddressAndDataNumberError.InputRegisterReadRequestAddressError;
                                else if (message.Message.TotalNumberOfRequestData > 125) error = ModBusAddressAndDataNumberError.TotalNumberOfRequestError;
                                break;
                            // 0x05 Write single coil
                            case 0x05:
                                if (message.Message.DataAddress > 9999) error = ModBusAddressAndDataNumberError.SingleCoilWriteRequestAddressError;
                                break;
                            // 0x06 Write single holding register in 4x reference
                            case 0x06:
                                if (message.Message.DataAddress > 9999) error = ModBusAddressAndDataNumberError.SingleRegisterWriteRequestAddressError;
                                break;
                            // 0x0F Force multiple coils
                            case 0x0F:
                                if (message.Message.DataAddress > 9999) error = ModBusAddressAndDataNumberError.MultiCoilsWriteRequestAddressError;
                                else if (message.Message.TotalNumberOfRequestData > 2000) error = ModBusAddressAndDataNumberError.TotalNumberOfRequestError;
                                break;
                            // 0x10 Write multiple holding registers in 4x reference
                            case 0x10:
                                if (message.Message.DataAddress > 9999) error = ModBusAddressAndDataNumberError.MultiRegistersWriteRequestAddressError;
                                else if (message.Message.TotalNumberOfRequestData > 125) error = ModBusAddressAndDataNumberError.TotalNumberOfRequestError;
                                break;
                        }
                        break;
                    case ModbusMessage.ModbusMessageType.Response:
                        // Read responses are checked only against the 250 body limit. Write
                        // responses are checked on address like requests, with counts limited to
                        // 2000 for 0x0F and 125 for 0x10.
                        switch (message.Message.FuncCode)
                        {
                            // 0x01 Read coils
                            case 0x01:
                                if (message.Message.TotalNumberOfResponseData > MaxLengthOfModbusDataBody) error = ModBusAddressAndDataNumberError.TotalNumberOfResponseError;
                                break;
                            // 0x02 Read discrete inputs
                            case 0x02:
                                if (message.Message.TotalNumberOfResponseData > MaxLengthOfModbusDataBody) error = ModBusAddressAndDataNumberError.TotalNumberOfResponseError;
                                break;
                            // 0x03 Read holding registers in 4x reference
                            case 0x03:
                                if (message.Message.TotalNumberOfResponseData > MaxLengthOfModbusDataBody) error = ModBusAddressAndDataNumberError.TotalNumberOfResponseError;
                                break;
                            // 0x04 Read input registers in 3x reference
                            case 0x04:
                                if (message.Message.TotalNumberOfResponseData > MaxLengthOfModbusDataBody) error = ModBusAddressAndDataNumberError.TotalNumberOfResponseError;
                                break;
                            // 0x05 Write single coil
                            case 0x05:
                                if (message.Message.DataAddress > 9999) error = ModBusAddressAndDataNumberError.SingleCoilWriteResponseAddressError;
                                break;
                            // 0x06 Write single holding register in 4x reference
                            case 0x06:
                                if (message.Message.DataAddress > 9999) error = ModBusAddressAndDataNumberError.SingleRegisterWriteResponseAddressError;
                                break;
                            // 0x0F Force multiple coils
                            case 0x0F:
                                if (message.Message.DataAddress > 9999) error = ModBusAddressAndDataNumberError.MultiCoilstWriteResponseAddressError;
                                else if (message.Message.TotalNumberOfResponseData > 2000) error = ModBusAddressAndDataNumberError.TotalNumberOfResponseError;
                                break;
                            // 0x10 Write multiple holding registers in 4x reference
                            case 0x10:
                                if (message.Message.DataAddress > 9999) error = ModBusAddressAndDataNumberError.MultiRegistersWriteResponseAddressError;
                                else if (message.Message.TotalNumberOfResponseData > 125) error = ModBusAddressAndDataNumberError.TotalNumberOfResponseError;
                                break;
                        }
                        break;
                    // Any message type other than Request or Response is a format error, as is a
                    // null message.
                    default:
                        error = ModBusAddressAndDataNumberError.MessageFormatError;
                        break;
                }
            }
            else error = ModBusAddressAndDataNumberError.MessageFormatError;


            return error;
        }

        /// <summary>
        /// Grouped by tens: 10 to 17 for request addresses, 20 to 27 for response addresses, 30 and
        /// 31 for counts and 90 for format. Within a group the values do not follow function-code
        /// order, so use the trailing code comments to match them.
        /// </summary>
        public enum ModBusAddressAndDataNumberError
        {
            NoObviousError = 0,

            /*****************Request Errors*****************/
            CoilReadRequestAddressError = 10,// 0x01
            DiscreteInputReadRequestAddressError = 11,// 0x02
            InputRegisterReadRequestAddressError = 12,// 0x04
            HoldingRegisterReadRequestAddressError = 13,// 0x03
            SingleCoilWriteRequestAddressError = 14,// 0x05
            MultiCoilsWriteRequestAddressError = 15,// 0x0F
            SingleRegisterWriteRequestAddressError = 16,// 0x06
            MultiRegistersWriteRequestAddressError = 17,// 0x10

            /*****************Response Errors*****************/
            ResponseAddressError = 20,
            SingleCoilWriteResponseAddressError = 24,// 0x05
            MultiCoilstWriteResponseAddressError = 25,// 0x0F
            SingleRegisterWriteResponseAddressError = 26,// 0x06
            MultiRegistersWriteResponseAddressError = 27,// 0x10

            // Common
            TotalNumberOfRequestError = 30,
            TotalNumberOfResponseError = 31,

            MessageFormatError = 90
        }

        /// <summary>
        /// Convert bytes into ushorts following the endianness setting; an odd last byte is padded with zero
        /// </summary>
        /// <param name="AnIn"></param>
        /// <param name="EndiannessAndOffset"></param>
        /// <returns></returns>
        public static ushort[] BytesToUShortsForImcompatibleModbus(byte[] AnIn, ModbusEndiannessAndAddressOffset EndiannessAndOffset)
        {
            // Rounds the byte count up, so 3 bytes give 2 values, and the missing partner of a
            // last odd byte counts as zero. IsSystemLittleEndian plays no part here.
            ushort[] UArray = new ushort[(AnIn.Length + 1) / 2];

            ushort highByte = 0;
            ushort lowByte = 0;
            for (int i = 0; i < UArray.Length; i++)
            {
                switch (EndiannessAndOffset.Endianness)
                {
                    // Big-endian variants put the even-indexed byte high: {0x12, 0x34, 0x56} gives
                    // 0x1234 and 0x5600.
                    case ModbusEndianness.InsideBigEndian:
                    case ModbusEndianness.BothBigEndian:
                        highByte = AnIn[i * 2];
                        if (i * 2 + 1 < AnIn.Length) lowByte = AnIn[i * 2 + 1];
                        else lowByte = 0;
                        break;
                    // Little-endian variants put the even-indexed byte low: the same input gives
                    // 0x3412 and 0x0056.
                    case ModbusEndianness.InsideLittleEndian:
                    case ModbusEndianness.BothLittleEndian:
                        lowByte = AnIn[i * 2];
                        if (i * 2 + 1 < AnIn.Length) highByte = AnIn[i * 2 + 1];
                        else highByte = 0;
                        break;
                }
                // If the Endianness value is none of the four listed, highByte and lowByte keep the
                // values from the previous pass, and both start at 0.
                UArray[i] = Convert.ToUInt16(highByte * HighByteFactor + lowByte);
            }
            return UArray;
        }

        public static float[] BytesToSinglesForIncompatibleModbus(byte[] AIn, ModbusEndiannessAndAddressOffset EndiannessAndOffset)
        {
            // Only whole four-byte groups are converted: 10 bytes give 2 values and the last 2
            // bytes are ignored.
            float[] SingleArray = new float[AIn.Length / 4];

            int byteIndex;
            // Only the first four bytes are filled and read.
            byte[] NumberBytes = new byte[5];

            for (int i = 0; i < SingleArray.Length; i++)
            {
                byteIndex = i * 4;


                // Swaps bytes inside AIn itself, so the caller's array keeps the reordered layout
                // after this method returns.
                Utilities_Modbus.ConvertCompatibleModBus4BytesDataToBeIncompatible(ref AIn, byteIndex, EndiannessAndOffset);

                // After the reorder the bytes are treated as big-endian. On a little-endian system
                // they are reversed into NumberBytes so BitConverter reads the intended value;
                // otherwise they are copied unchanged.
                if (IsSystemLittleEndian)
                {
                    NumberBytes[0] = AIn[byteIndex + 3];
                    NumberBytes[1] = AIn[byteIndex + 2];
                    NumberBytes[2] = AIn[byteIndex + 1];
                    NumberBytes[3] = AIn[byteIndex];
                }
                else Array.Copy(AIn, byteIndex, NumberBytes, 0, 4);

                SingleArray[i] = BitConverter.ToSingle(NumberBytes, 0);
            }
            return SingleArray;
        }

        public static int[] BytesToIntegersForIncompatibleModbus(byte[] AIn, ModbusEndiannessAndAddressOffset EndiannessAndOffset)
        {
            int[] IntegerArray = new int[AIn.Length / 4];

            int byteIndex;
            byte[] NumberBytes = new byte[5];
            for (int i = 0; i < IntegerArray.Length; i++)
            {
                byteIndex = i * 4;

                // Same steps as the float converter, read as a signed 32-bit integer: {0x00, 0x00,
                // 0x01, 0x00} with BothBigEndian on a little-endian system gives 256.
                Utilities_Modbus.ConvertCompatibleModBus4BytesDataToBeIncompatible(ref AIn, byteIndex, EndiannessAndOffset);

                if (IsSystemLittleEndian)
                {
                    NumberBytes[0] = AIn[byteIndex + 3];
                    NumberBytes[1] = AIn[byteIndex + 2];
                    NumberBytes[2] = AIn[byteIndex + 1];
                    NumberBytes[3] = AIn[byteIndex];
                }
                else Array.Copy(AIn, byteIndex, NumberBytes, 0, 4);


                IntegerArray[i] = BitConverter.ToInt32(NumberBytes, 0);
            }
            return IntegerArray;
        }

        /// <summary>
        /// Reorders the four bytes at StartIndex in place. With bytes a b c d, BothLittleEndian
        /// gives d c b a, InsideBigEndian swaps the words to c d a b, InsideLittleEndian swaps
        /// within each word to b a d c, and any other value leaves them unchanged. Each reorder
        /// undoes itself if applied twice. StartIndex + 3 must lie inside the array.
        /// </summary>
        public static void ConvertCompatibleModBus4BytesDataToBeIncompatible(ref byte[] Bytes, int StartIndex, ModbusEndiannessAndAddressOffset EndiannessAndOffset)
        {
            switch (EndiannessAndOffset.Endianness)
            {
                case ModbusEndianness.BothLittleEndian:
                    GenericTools.Swap(ref Bytes[StartIndex + 3], ref Bytes[StartIndex]);
                    GenericTools.Swap(ref Bytes[StartIndex + 2], ref Bytes[StartIndex + 1]);
                    break;
                case ModbusEndianness.InsideBigEndian:
                    GenericTools.Swap(ref Bytes[StartIndex + 3], ref Bytes[StartIndex + 1]);
                    GenericTools.Swap(ref Bytes[StartIndex + 2], ref Bytes[StartIndex]);
                    break;
                case ModbusEndianness.InsideLittleEndian:
                    GenericTools.Swap(ref Bytes[StartIndex + 3], ref Bytes[StartIndex + 2]);
                    GenericTools.Swap(ref Bytes[StartIndex + 1], ref Bytes[StartIndex]);
                    break;
                default:// including ModbusEndianness.BothBigEndian
                    break;
            }
        }

        /// <summary>
        /// Designed initially for ComboList0 (AddressOffsetComboList)
        /// </summary>
        public static readonly string[] EndiannessEditingTypeTitles =
            [
                "Endianness Setting for Request Data Analyze",
                "Endianness Setting for Response Data Analyze",
                "Endianness Setting for Request Address",
                "Endianness Setting for Request Data Body",
                "Endianness Setting for Total Number of Request Units",
                "Endianness Setting for Response Address",
                "Endianness Setting for Response Data Body",
                "Endianness Setting for Total Number of Response Units/Bytes"
                ];

        /// <summary>
        /// Keep this order matched to the eight EndiannessEditingTypeTitles entries, which describe
        /// these members in the same sequence.
        /// </summary>
        public enum EndiannessEditingType
        {
            EditForRequestDataAnalyze,
            EditForResponseDataAnalyze,
            EditForRequestAddress,
            EditForRequestDataBody,
            EditForRequestTotalNumberOfUnits,
            EditForResponseAddress,
            EditForResponseDataBody,
            EditForResponseTotalNumberOfUnitsBytes
        };

        /// <summary>
        /// The usual Modbus reference bases for 0x, 1x, 3x and 4x numbering, each naming the first
        /// item of its table.
        /// </summary>
        public enum DefaultAddressOffset : ushort
        {
            Coil = 1,
            DiscreteInput = 10001,
            InputRegister = 30001,
            HoldingRegister = 40001,
        }

        /// <summary>
        /// Enum.GetValues returns members sorted by value, not declaration order. Each value is
        /// converted to ushort, and one outside 0 to 65535 makes Convert.ToUInt16 throw
        /// OverflowException.
        /// </summary>
        public static ushort[] GetModbusInputRegisterAddressOffsetValueList()
        {
            var values = Enum.GetValues(typeof(ModbusInputRegisterAddressOffset));
            ushort[] uArray = new ushort[values.Length];
            for (int i = 0; i < uArray.Length; i++) uArray[i] = Convert.ToUInt16(values.GetValue(i));
            return uArray;
        }

        /// <summary>
        /// Works the same as the input-register list, for ModbusHoldingRegisterAddressOffset.
        /// </summary>
        public static ushort[] GetModbusHoldingRegisterAddressOffsetValueList()
        {
            var values = Enum.GetValues(typeof(ModbusHoldingRegisterAddressOffset));
            ushort[] uArray = new ushort[values.Length];
            for (int i = 0; i < uArray.Length; i++) uArray[i] = Convert.ToUInt16(values.GetValue(i));
            return uArray;
        }
    }
}
