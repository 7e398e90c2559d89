/*
 * Empty abstract base shared by the device event-argument classes.
 */
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices;

public abstract class BaseEventArgs : System.EventArgs
{
    protected BaseEventArgs()
    {

    }
}
