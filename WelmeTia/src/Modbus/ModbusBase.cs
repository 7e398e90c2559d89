namespace WelmeTia.Modbus
{
    using System;

    /// <summary>
    /// Holds the shared communication data plus endianness settings for the master and slave sides.
    /// </summary>
    public abstract class ModbusBase
    {
        public ModbusCommunicationData ModbusComm { get; } = new ModbusCommunicationData();

        /// <summary>
        /// A public field, not an event, so outside code can overwrite or invoke it directly.
        /// </summary>
        public EventHandler OnNewModbusCommComing;

        public ModbusEndiannessAndAddressOffset MasterDataBodyEndianness = new();

        public ModbusEndiannessAndAddressOffset MasterDataAddressEndianness = new();

        public ModbusEndiannessAndAddressOffset MasterDataTotalNumberEndianness = new();

        public ModbusEndiannessAndAddressOffset SlaveDataBodyEndianness = new();

        public ModbusEndiannessAndAddressOffset SlaveDataAddressEndianness = new();

        public ModbusEndiannessAndAddressOffset SlaveDataTotalNumberEndianness = new();

        /// <summary>
        /// Copies the settings into ModbusComm; ModbusViaTCP copies them again before each message,
        /// so a later change applies from the next message. The two total-number settings are
        /// never passed on here.
        /// </summary>
        public ModbusBase()
        {
            ModbusComm.SetMasteDataBodyEndianness(MasterDataBodyEndianness);
            ModbusComm.SetMasteDataAddressEndianness(MasterDataAddressEndianness);
            ModbusComm.SetSlaveDataBodyEndianness(SlaveDataBodyEndianness);
            ModbusComm.SetSlaveDataAddressEndianness(SlaveDataAddressEndianness);
        }
    }
}
