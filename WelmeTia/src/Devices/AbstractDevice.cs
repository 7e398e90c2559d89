/*
 * Empty abstract base class that the device classes derive from.
 */
namespace WelmeTia.Devices;

public abstract class AbstractDevice
{
    protected AbstractDevice()
    {
    }
}
