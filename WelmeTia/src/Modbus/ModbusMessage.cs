/*
 * Parses one Modbus TCP frame into a ModbusMessageBody and builds a converted copy for a device
 * with non-standard address offsets or byte order. ParseMessage checks the frame length for its
 * type and function code. It reads unit ID, function code, address, quantity and data body at
 * fixed offsets. It then runs the address, data and total-number conversions in that order, each
 * starting from the SendingMessage the previous one produced. RawMessage keeps the bytes as
 * received, so ChangeEndianness can re-parse with new settings at any time.
 */
namespace WelmeTia.Modbus
{
    public class ModbusMessage : ICloneable
    {
        public enum ModbusMessageType
        {
            Request,
            Response,
            WrongRequest,
            WrongResponse,
        }

        /// <summary>
        /// The public constructor sets this to a new time-ordered GUID. Sessions in
        /// ModbusCommunicationData are keyed by it, so a request and its response share a session
        /// only if the caller makes their keys equal.
        /// </summary>
        public Guid IndexKey { get; set; }
        public ModbusMessageBody Message { get { return _Message; } }

        /// <summary>
        /// Exposed read-only through Message. Only Clone replaces the instance; ParseMessage and
        /// the converters change its contents.
        /// </summary>
        private ModbusMessageBody _Message = new ModbusMessageBody();

        /// <summary>
        /// Used by Clone, which then fills IndexKey and the body itself.
        /// </summary>
        private ModbusMessage() { }
        /// <summary>
        /// Copies the three settings into the body before parsing; a null setting leaves that body
        /// setting at its defaults. src and dest are stored as given and are not read elsewhere in
        /// this file.
        /// </summary>
        public ModbusMessage(byte[] rawData, DateTime receivedDate, ModbusMessageType messageType, ModbusEndiannessAndAddressOffset dataBodyEndianness, object src, object dest, ModbusEndiannessAndAddressOffset dataAddressEndiannness, ModbusEndiannessAndAddressOffset dataTotalNumberEndianness)
        {
            Message.Source = src;
            Message.Destination = dest;

            IndexKey = Guid.CreateVersion7();

            if (dataBodyEndianness != null)
                Message.DataBodyEndianness.CopyFrom(dataBodyEndianness);
            if (dataTotalNumberEndianness != null)
                Message.DataTotalNumberEndianness.CopyFrom(dataTotalNumberEndianness);
            if (dataAddressEndiannness != null)
                Message.DataAddressEndianness.CopyFrom(dataAddressEndiannness);

            ParseMessage(rawData, receivedDate, messageType, 
                Message.DataBodyEndianness, 
                Message.DataAddressEndianness, 
                dataTotalNumberEndianness);
        }

        /// <summary>
        /// Fills the body from rawData. A frame is accepted only if it is non-empty, at least
        /// GetMinimumFrameLength bytes long, and receivedDate is not default(DateTime); otherwise
        /// the message is marked incorrect and becomes a Wrong variant. Byte positions follow the
        /// Modbus TCP layout: a 7-byte MBAP header ending with the unit ID at byte 6, the function
        /// code at byte 7, then the PDU fields from byte 8.
        /// </summary>
        public void ParseMessage(byte[] rawData, DateTime receivedDate, ModbusMessageType messageType, ModbusEndiannessAndAddressOffset dataBodyEndianness, ModbusEndiannessAndAddressOffset dataAddressEndiannness, ModbusEndiannessAndAddressOffset dataTotalNumberEndianness)
        {

            //=================|Message part|========================================

            if (dataBodyEndianness != null)
                _Message.DataBodyEndianness.CopyFrom(dataBodyEndianness);
            // A null setting keeps whatever the body already holds, so ChangeEndianness with a
            // null argument reuses the previous setting for the body.
            if (dataAddressEndiannness != null)
                _Message.DataAddressEndianness.CopyFrom(dataAddressEndiannness);
            if (dataTotalNumberEndianness != null)
                _Message.DataTotalNumberEndianness.CopyFrom(dataTotalNumberEndianness);

            // Example: a 0x03 request needs 12 bytes (header, function code, address and
            // quantity). An 11-byte frame, or one with an unset receivedDate, falls through to the
            // else branch.
            if (rawData is not null
                && rawData.Length != 0      //it has at least one data
                && rawData.Length >= GetMinimumFrameLength(rawData, messageType)
                && !object.Equals(receivedDate, default(DateTime)))
            {
                int rawDataLength = rawData.Length;

                // SendingMessage gets its own copy because the converters rebuild it. RawMessage
                // keeps the caller's array as received for later re-parsing.
                byte[] sendingMessage = new byte[rawData.Length];
                Array.Copy(rawData, sendingMessage, rawData.Length);

                _Message.SendingMessage = sendingMessage;
                _Message.RawMessage = rawData;
                _Message.ReceivedDate = receivedDate;
                _Message.FuncCode = rawData[7];
                _Message.UnitID = rawData[6];
                _Message.MessageType = messageType;


                if (messageType == ModbusMessageType.Request)
                {
                    // Address and quantity are read from bytes 8–9 and 10–11, before any offset is
                    // removed or any byte is swapped.
                    _Message.DataAddress = Utilities_Modbus.BytesToUShorts(
                        new byte[2] { rawData[8], rawData[9], })[0];

                    _Message.TotalNumberOfRequestData = Utilities_Modbus.BytesToUShorts(
                        new byte[2] { rawData[10], rawData[11], })[0];


                    // Single writes carry one value at bytes 10–11 instead of a quantity, so the
                    // body is everything from byte 10 and the count is forced to 1. A 12-byte 0x06
                    // request yields a 2-byte body.
                    if (_Message.FuncCode == 0x05 || Message.FuncCode == 0x06)
                    {
                        byte[] requestDataBody = new byte[rawDataLength - 10];
                        Array.Copy(rawData, 10, requestDataBody, 0, requestDataBody.Length);
                        _Message.RequestDataBody = requestDataBody;

                        _Message.TotalNumberOfRequestData = 0x01;
                    }
                    else if (_Message.FuncCode == 0x0F || Message.FuncCode == 0x10)
                    {
                        // Multiple writes have a byte count at byte 12, so data starts at byte 13.
                        // A 17-byte 0x10 request writing two registers yields a 4-byte body.
                        byte[] requestDataBody = new byte[rawDataLength - 13];
                        Array.Copy(rawData, 13, requestDataBody, 0, requestDataBody.Length);
                        _Message.RequestDataBody = requestDataBody;
                    }
                }
                else if (messageType == ModbusMessageType.Response)
                {
                    // For read responses, byte 8 is the byte count and no address is echoed, so
                    // the address stays 0.
                    _Message.TotalNumberOfResponseData = rawData[8];
                    _Message.DataAddress = 0;


                    //Write Single Coil / Register
                    if (_Message.FuncCode == 0x05 || Message.FuncCode == 0x06)
                    {
                        // Single-write responses echo address and value, so the count is fixed at
                        // 2 and the address comes from bytes 8–9.
                        _Message.TotalNumberOfResponseData = 0x02;


                        _Message.DataAddress = Utilities_Modbus.BytesToUShorts(
                            new byte[2] { rawData[8], rawData[9], })[0];
                    }
                    //Write Multiple Coils / Register
                    else if (_Message.FuncCode == 0x0F || Message.FuncCode == 0x10)
                    {
                        // Multiple-write responses echo the address at 8–9 and the quantity at
                        // 10–11. The quantity replaces the byte-8 value read above.
                        _Message.TotalNumberOfResponseData = Utilities_Modbus.BytesToUShorts(
                            new byte[2] { rawData[10], rawData[11], })[0];


                        _Message.DataAddress = Utilities_Modbus.BytesToUShorts(
                            new byte[2] { rawData[8], rawData[9], })[0];
                    }


                    // The body runs from byte 9 to the end for every response; for write echoes it
                    // starts at the low address byte. A 12-byte 0x06 response gives bytes 9–11, 3
                    // bytes in all.
                    byte[] respondDataBody = new byte[rawDataLength - 9];
                    Array.Copy(rawData, 9, respondDataBody, 0, respondDataBody.Length);
                    _Message.RespondDataBody = respondDataBody;
                }


                // Other function codes still go through the conversions below. Only
                // IsCorrectMessage records that they are not among the eight handled codes.
                if (_Message.FuncCode != 0x01 && Message.FuncCode != 0x02
                     && Message.FuncCode != 0x03 && Message.FuncCode != 0x04
                     && Message.FuncCode != 0x05 && Message.FuncCode != 0x06
                     && Message.FuncCode != 0x0F && Message.FuncCode != 0x10)
                {
                    _Message.IsCorrectMessage = false;
                }


                // Each converter copies the current SendingMessage, so the address, data and
                // quantity changes accumulate in one frame. Each receives the argument passed to
                // this method, so a null argument skips that conversion even though the body keeps
                // an earlier setting.
                ConvertFromIncompatibleAddress(ref _Message, dataAddressEndiannness);
                ConvertFromIncompatibleData(ref _Message, dataBodyEndianness);
                ConvertFromIncompatibleTotalNumber(ref _Message, dataTotalNumberEndianness);
            }
            else
            {
                // Every type other than Request becomes WrongResponse here.
                _Message.IsCorrectMessage = false;

                if (messageType == ModbusMessageType.Request)
                {
                    _Message.MessageType = ModbusMessageType.WrongRequest;
                }
                else
                {
                    _Message.MessageType = ModbusMessageType.WrongResponse;
                }
            }
        }

        /// <summary>
        /// Returns the smallest frame length the parser accepts for this type and function code.
        /// Frames under 8 bytes return 8, so the length check fails before byte 7 is read. Requests
        /// need 12 bytes, or 13 for 0x0F/0x10, whose byte count sits at byte 12. Responses need 12
        /// for multiple writes, 10 for single writes and 9 otherwise, where byte 8 is the byte
        /// count. Any other type needs 8.
        /// </summary>
        private static int GetMinimumFrameLength(byte[] rawData, ModbusMessageType messageType)
        {
            if (rawData.Length < 8)
                return 8;

            byte funcCode = rawData[7];
            if (messageType == ModbusMessageType.Request)
                return (funcCode == 0x0F || funcCode == 0x10) ? 13 : 12;
            if (messageType == ModbusMessageType.Response)
            {
                if (funcCode == 0x0F || funcCode == 0x10)
                    return 12;
                if (funcCode == 0x05 || funcCode == 0x06)
                    return 10;
                return 9;
            }
            return 8;
        }

        /// <summary>
        /// Re-parses the stored raw bytes with new settings. SendingMessage is rebuilt from the
        /// received frame, so conversions never stack across calls.
        /// </summary>
        public void ChangeEndianness(ModbusEndiannessAndAddressOffset dataBodyEndianness, ModbusEndiannessAndAddressOffset dataAddressEndianness, ModbusEndiannessAndAddressOffset dataTotalNumberEndianness)
        {
            ParseMessage(_Message.RawMessage, _Message.ReceivedDate, _Message.MessageType, dataBodyEndianness, dataAddressEndianness, dataTotalNumberEndianness);
        }

        /// <summary>
        /// Removes the configured offset from the address at bytes 8–9 of SendingMessage and writes
        /// it back with the high part in byte 8. Skips when the setting is null or standard, or
        /// when either array is shorter than 10 bytes.
        /// </summary>
        public static void ConvertFromIncompatibleAddress(ref ModbusMessageBody message, ModbusEndiannessAndAddressOffset sourceEndianness)
        {
            if (sourceEndianness is null || !sourceEndianness.IsIncompatibleModbusSetting())
                return;

            if(message.RawMessage is not null && message.RawMessage.Length >= 10
                && message.SendingMessage.Length >= 10)
            {
                byte[] convertedMessage = new byte[message.RawMessage.Length];
                Array.Copy(message.SendingMessage, convertedMessage, message.SendingMessage.Length);

                ushort address;
                // Little-endian settings read byte 9 as the high part; all others read byte 8 as
                // high. The write-back below always puts the high part in byte 8, so a
                // little-endian address with zero offset comes out with its two bytes swapped.
                if (sourceEndianness.Endianness == ModbusEndiannessAndAddressOffset.ModbusEndianness.InsideLittleEndian
                    || sourceEndianness.Endianness == ModbusEndiannessAndAddressOffset.ModbusEndianness.BothLittleEndian)
                    address = (ushort)(convertedMessage[9] * Utilities_Modbus.HighByteFactor + convertedMessage[8]);
                else
                    address = (ushort)(convertedMessage[8] * Utilities_Modbus.HighByteFactor + convertedMessage[9]);

                // Example: a 0x03 request with address 40001 and HoldingRegisterAddressOffset
                // IncompatibleOffset40001 becomes address 0. In an unchecked context, ushort
                // subtraction wraps, so an address smaller than its offset becomes a large value
                // instead of throwing.
                if(message.MessageType == ModbusMessageType.Request)
                {
                    switch(message.FuncCode)
                    {
                        case 0x01:     //01-Read Coil
                            address -= (ushort)sourceEndianness.CoilAddressOffset;
                            break;
                        case 0x02:     //02-Read Discrete Input
                            address -= (ushort)sourceEndianness.DiscreteInputAddressOffset;
                            break;
                        case 0x03:     //03-Read Holding Register
                            address -= (ushort)sourceEndianness.HoldingRegisterAddressOffset;
                            break;
                        case 0x04:     //04-Read Input Register
                            address -= (ushort)sourceEndianness.InputRegisterAddressOffset;
                            break;

                        case 0x05:     //05-Write Single Coil
                            address -= (ushort)sourceEndianness.CoilAddressOffset;
                            break;
                        case 0x06:     //06-Write Single Holding Register
                            address -= (ushort)sourceEndianness.HoldingRegisterAddressOffset;
                            break;

                        case 0x0F:     //15-Write Multiple Coils
                            address -= (ushort)sourceEndianness.CoilAddressOffset;
                            break;
                        case 0x10:     //16-Write Multiple Holding Registers
                            address -= (ushort)sourceEndianness.HoldingRegisterAddressOffset;
                            break;
                    }

                    convertedMessage[8] = (byte)(address / Utilities_Modbus.HighByteFactor);
                    convertedMessage[9] = (byte)(address - (convertedMessage[8] * Utilities_Modbus.HighByteFactor));
                }
                else if(message.MessageType == ModbusMessageType.Response)
                {
                    switch (message.FuncCode)
                    {
                        // Read responses echo no address, so the method returns before
                        // SendingMessage, DataAddress or the stored setting change.
                        case 0x01:     //01-Read Coil
                            return;
                        case 0x02:     //02-Read Discrete Input
                            return;
                        case 0x03:     //03-Read Holding Register
                            return;
                        case 0x04:     //04-Read Input Register
                            return;

                        case 0x05:     //05-Write Single Coil
                            address -= (ushort)sourceEndianness.CoilAddressOffset;
                            break;
                        case 0x06:     //06-Write Single Holding Register
                            address -= (ushort)sourceEndianness.HoldingRegisterAddressOffset;
                            break;

                        case 0x0F:     //15-Write Multiple Coils
                            address -= (ushort)sourceEndianness.CoilAddressOffset;
                            break;
                        case 0x10:     //16-Write Multiple Holding Registers
                            address -= (ushort)sourceEndianness.HoldingRegisterAddressOffset;
                            break;
                    }

                    convertedMessage[8] = (byte)(address / Utilities_Modbus.HighByteFactor);
                    convertedMessage[9] = (byte)(address - (convertedMessage[8] * Utilities_Modbus.HighByteFactor));
                }

                // For requests and write responses, an unknown function code keeps the address
                // unreduced but still re-encoded.
                message.DataAddress = address;
                message.SendingMessage = convertedMessage;

                message.DataAddressEndianness.CopyFrom(sourceEndianness);
            }

        }

        /// <summary>
        /// Reorders data bytes inside SendingMessage according to the setting's Endianness. Offsets
        /// only decide, through IsIncompatibleModbusSetting, whether this runs at all.
        /// </summary>
        public static void ConvertFromIncompatibleData(ref ModbusMessageBody message, ModbusEndiannessAndAddressOffset sourceEndianness)
        {
            if (sourceEndianness is null || !sourceEndianness.IsIncompatibleModbusSetting())
                return;

            if (message.RawMessage is not null && message.RawMessage.Length != 0)
            {
                byte[] convertedMessage = new byte[message.RawMessage.Length];
                Array.Copy(message.SendingMessage, convertedMessage, message.SendingMessage.Length);


                //3, 4, 16
                int dataBodyIndex = -1;
                int dataBodyLength = 0;

                if (message.MessageType == ModbusMessageType.Request)
                {
                    // The index stays -1 for request codes 0x01–0x04 and for unknown codes, which
                    // leaves the bytes unchanged; read requests carry no data.
                    dataBodyLength = message.RequestDataBody.Length;
                    switch (message.FuncCode)
                    {
                        case 0x05:     //05-Write Single Coil
                        case 0x06:     //06-Write Single Holding Register
                            dataBodyIndex = 10;
                            break;
                        case 0x0F:     //15-Write Multiple Coils
                        case 0x10:     //16-Write Multiple Holding Registers
                            dataBodyIndex = 13;
                            break;
                    }

                }
                else if (message.MessageType == ModbusMessageType.Response)
                {
                    // Read response data is taken from byte 9, which matches the start of
                    // RespondDataBody; single-write responses echo the value from byte 10.
                    dataBodyIndex = 9;
                    dataBodyLength = message.RespondDataBody.Length;
                    if (message.FuncCode == 0x05 || message.FuncCode == 0x06)
                    {
                        // Moving the start from 9 to 10 while shortening by one keeps the same
                        // end. A 12-byte 0x06 response has a 3-byte body, so bytes 10–11 are
                        // converted.
                        dataBodyIndex = 10;
                        dataBodyLength -= 1;
                    }
                    else if (message.FuncCode == 0x0F || message.FuncCode == 0x10)
                    {
                        // Multiple-write responses echo only address and quantity, so no data is
                        // converted.
                        dataBodyIndex = -1;
                    }
                }

                if (dataBodyIndex > -1)
                {
                    int dataBodyEndIndex = dataBodyIndex + dataBodyLength;

                    switch (sourceEndianness.Endianness)
                    {
                        case ModbusEndiannessAndAddressOffset.ModbusEndianness.BothLittleEndian:
                            // Register data (0x03, 0x04, 0x10) goes through the 4-byte conversion
                            // in steps of 4, for example at indexes 9 and 13 for an 8-byte read
                            // body. Other data gets adjacent bytes swapped instead.
                            if (message.FuncCode == 0x03 || message.FuncCode == 0x04 || message.FuncCode == 0x10)
                            {
                                for (int i = dataBodyIndex; i < dataBodyEndIndex; i += 4)
                                {
                                    Utilities_Modbus.ConvertCompatibleModBus4BytesDataToBeIncompatible(ref convertedMessage, i, message.DataBodyEndianness);
                                }
                            }
                            else
                            {
                                // Pairwise swap: [A, B, C, D] becomes [B, A, D, C]. An odd
                                // trailing byte stays in place, because i + 1 must be before the
                                // end.
                                for (int i = dataBodyIndex; i + 1 < dataBodyEndIndex && i + 1 < convertedMessage.Length; i += 2)
                                {
                                    WelmeTia.Utilities.GenericTools.Swap(ref convertedMessage[i], ref convertedMessage[i + 1]);
                                }
                            }
                            break;

                        // Only register data is converted; coil data is left as is.
                        case ModbusEndiannessAndAddressOffset.ModbusEndianness.InsideBigEndian:
                            if (message.FuncCode == 0x03 || message.FuncCode == 0x04 || message.FuncCode == 0x10)
                            {
                                for (int i = dataBodyIndex; i < dataBodyEndIndex; i += 4)
                                {
                                    Utilities_Modbus.ConvertCompatibleModBus4BytesDataToBeIncompatible(ref convertedMessage, i, message.DataBodyEndianness);
                                }
                            }
                            break;

                        // Swaps every byte pair, whatever the function code.
                        case ModbusEndiannessAndAddressOffset.ModbusEndianness.InsideLittleEndian:
                            for (int i = dataBodyIndex; i + 1 < dataBodyEndIndex && i + 1 < convertedMessage.Length; i += 2)
                            {
                                WelmeTia.Utilities.GenericTools.Swap(ref convertedMessage[i], ref convertedMessage[i + 1]);
                            }
                            break;
                    }

                }

                // SendingMessage and the stored setting are updated even when no bytes moved.
                message.SendingMessage = convertedMessage;
                message.DataBodyEndianness.CopyFrom(sourceEndianness);
            }

        }

        /// <summary>
        /// For little-endian settings, swaps the quantity at bytes 10–11 and recomputes the count
        /// from the swapped bytes. Big-endian settings leave both unchanged, and frames shorter
        /// than 12 bytes are skipped.
        /// </summary>
        public static void ConvertFromIncompatibleTotalNumber(ref ModbusMessageBody message, ModbusEndiannessAndAddressOffset sourceEndianness)
        {
            if (sourceEndianness is null || !sourceEndianness.IsIncompatibleModbusSetting())
                return;

            if (message.RawMessage is not null && message.RawMessage.Length != 0)
            {
                byte[] convertedMessage = new byte[message.RawMessage.Length];
                Array.Copy(message.SendingMessage, convertedMessage, message.SendingMessage.Length);

                try
                {
                    if (message.MessageType == ModbusMessageType.Request)
                    {
                        if ((sourceEndianness.Endianness == ModbusEndiannessAndAddressOffset.ModbusEndianness.InsideLittleEndian
                            || sourceEndianness.Endianness == ModbusEndiannessAndAddressOffset.ModbusEndianness.BothLittleEndian)
                            && convertedMessage.Length >= 12)
                        {
                            byte functionCode = message.FuncCode;

                            // Reads and multiple writes carry a quantity here. Single writes
                            // (0x05, 0x06) carry the value instead, so those bytes are not
                            // swapped.
                            if ((functionCode >= 0x01 && functionCode <= 0x04)        //01, 02, 03, 04, 
                             || functionCode == 0x0F || functionCode == 0x10)           //15, 16
                            {
                                WelmeTia.Utilities.GenericTools.Swap(ref convertedMessage[10], ref convertedMessage[11]);
                            }

                            message.TotalNumberOfRequestData = (ushort)((convertedMessage[10] * Utilities_Modbus.HighByteFactor) + convertedMessage[11]);
                        }
                    }
                    else if (message.MessageType == ModbusMessageType.Response)
                    {
                        if ((sourceEndianness.Endianness == ModbusEndiannessAndAddressOffset.ModbusEndianness.InsideLittleEndian
                            || sourceEndianness.Endianness == ModbusEndiannessAndAddressOffset.ModbusEndianness.BothLittleEndian)
                            && convertedMessage.Length >= 12)
                        {
                            byte functionCode = message.FuncCode;

                            // Only multiple-write responses echo a quantity at bytes 10–11. Read
                            // responses keep their byte count at byte 8, which is not touched.
                            if (functionCode == 0x0F || functionCode == 0x10)          //15, 16
                            {
                                WelmeTia.Utilities.GenericTools.Swap(ref convertedMessage[10], ref convertedMessage[11]);

                                message.TotalNumberOfResponseData = (ushort)((convertedMessage[10] * Utilities_Modbus.HighByteFactor) + convertedMessage[11]);
                            }
                        }
                    }

                    message.SendingMessage = convertedMessage; ;
                    message.DataTotalNumberEndianness.CopyFrom(sourceEndianness);
                    
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    // On this exception both assignments above are skipped, so the previous
                    // SendingMessage and setting are kept.
                    Utilities.DebugTools.HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Deep copy: the body's arrays and settings are cloned and IndexKey is kept, so the clone
        /// maps to the same session key.
        /// </summary>
        public object Clone()
        {
            var message = _Message?.Clone();

            return new ModbusMessage()
            {
                IndexKey = this.IndexKey,
                _Message = message is not null ? (ModbusMessageBody)message : new(),
            };
        }
    }

    /// <summary>
    /// Holds the parsed fields of one frame. These are the bytes as received (RawMessage), the
    /// converted frame (SendingMessage), the extracted request or response body, header values, and
    /// the three settings that produced SendingMessage.
    /// </summary>
    public class ModbusMessageBody : ICloneable
    {
        //=================|Message part|===================================
        public ModbusMessage.ModbusMessageType MessageType { get; set; } = ModbusMessage.ModbusMessageType.WrongRequest;

        /// <summary>
        /// Set by the ModbusMessage constructor. Clone shares it with the copy rather than copying
        /// it.
        /// </summary>
        public object Source { get; set; }
        public object Destination { get; set; }

        /// <summary>
        /// Arrays start empty rather than null, so Length and Clone calls work on a body that was
        /// never parsed.
        /// </summary>
        public byte[] RequestDataBody = Array.Empty<byte>();
        public byte[] RespondDataBody = Array.Empty<byte>();
        public byte[] RawMessage = Array.Empty<byte>();
        public byte[] SendingMessage = Array.Empty<byte>();

        public byte UnitID { get; set; }
        public byte FuncCode { get; set; }
        public ushort DataAddress { get; set; }
        public ushort TotalNumberOfRequestData { get; set; }
        public ushort TotalNumberOfResponseData { get; set; }

        /// <summary>
        /// ParseMessage sets this only from an accepted frame and rejects default(DateTime).
        /// </summary>
        public DateTime ReceivedDate { get; set; }

        /// <summary>
        /// Starts true; ParseMessage only ever sets it to false.
        /// </summary>
        public bool IsCorrectMessage { get; set; } = true;

        /// <summary>
        /// Records the settings applied to SendingMessage; each converter copies its setting here
        /// after it runs.
        /// </summary>
        public ModbusEndiannessAndAddressOffset DataBodyEndianness 
            = new ModbusEndiannessAndAddressOffset();
        public ModbusEndiannessAndAddressOffset DataAddressEndianness 
            = new ModbusEndiannessAndAddressOffset();
        public ModbusEndiannessAndAddressOffset DataTotalNumberEndianness 
            = new ModbusEndiannessAndAddressOffset();


        /// <summary>
        /// MemberwiseClone copies references, so the four arrays and three settings are replaced
        /// with copies. Source and Destination stay shared with the original.
        /// </summary>
        public object Clone()
        {
            var message = (ModbusMessageBody)MemberwiseClone();

            message.RequestDataBody = (byte[])RequestDataBody.Clone();
            message.RespondDataBody = (byte[])RespondDataBody.Clone();
            message.RawMessage = (byte[])RawMessage.Clone();
            message.SendingMessage = (byte[])SendingMessage.Clone();

            message.DataBodyEndianness 
                = (ModbusEndiannessAndAddressOffset)DataBodyEndianness.Clone();
            message.DataAddressEndianness 
                = (ModbusEndiannessAndAddressOffset)DataAddressEndianness.Clone();
            message.DataTotalNumberEndianness 
                = (ModbusEndiannessAndAddressOffset)DataTotalNumberEndianness.Clone();

            return message;
        }
    }
}
