/*
 * Polling status event data whose flag defaults to not creating a new raw file.
 */
namespace WelmeTia.Devices;

public class PollingStatusEventArgs : BaseEventArgs
{
    public bool ToCreateNewRawFile { get; set; } = false;

}
