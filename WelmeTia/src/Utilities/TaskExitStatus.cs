namespace WelmeTia.Utilities
{
    /// <summary>
    /// Shared between a running task and the FormBusy dialog that waits for it: the task sets
    /// IsFinished and the dialog closes.
    /// </summary>
    public class TaskExitStatus
    {
        public volatile bool IsFinished;
    }
}
