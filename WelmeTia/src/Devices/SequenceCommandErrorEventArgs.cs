/*
 * Reports an error in one sequence command, identified by its zero-based index. The message
 * defaults to an empty string.
 */
namespace WelmeTia.Devices;

public class SequenceCommandErrorEventArgs : BaseEventArgs
{
    public required bool IsFlushSequence { get; set; }

    /// <summary>
    /// 0-based
    /// </summary>
    public int CommandZeroBasedIndex { get; set; }

    public string Message { get; set; } = string.Empty;
}
