/*
 * Carries a device status return: the body and response bytes, the parameter number, a
 * first-reading flag and the responding device type.
 */
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices;

public class ReceivedStatusReturnEventArgs : BaseEventArgs
{
    public byte[]? DataBody { get; set; }

    public byte[]? Response { get; set; }

    public int ParameterNumber { get; set; }

    public bool FlagOfFirstReading { get; set; }

    public DeviceTypeIdentity DeviceTypeIdentity { get; set; }
}
