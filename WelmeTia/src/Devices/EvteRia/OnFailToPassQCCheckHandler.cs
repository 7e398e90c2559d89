/*
 * Declares three event-argument types for worksheet items: failing a QC check, starting to run and
 * stopping. None of them carries data beyond System.EventArgs.
 */
namespace WelmeTia.Devices.EvteRia;

public class OnFailedToPassQCCheckEventArgs_SyrelorWorksheetItem : System.EventArgs
{
    public OnFailedToPassQCCheckEventArgs_SyrelorWorksheetItem()
    {

    }
}
public class OnStartedRunningEventArgs_SyrelorWorksheetItem : System.EventArgs
{
    public OnStartedRunningEventArgs_SyrelorWorksheetItem()
    {

    }
}

public class OnStoppedRunningEventArgs_SyrelorWorksheetItem : System.EventArgs
{
    public OnStoppedRunningEventArgs_SyrelorWorksheetItem()
    {

    }
}
