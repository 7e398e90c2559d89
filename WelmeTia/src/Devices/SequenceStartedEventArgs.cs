/*
 * Signals that a sequence has started; StartTime defaults to the local time at construction.
 */
namespace WelmeTia.Devices;

public class SequenceStartedEventArgs : BaseEventArgs
{
    public required bool IsFlushSequence { get; set; }

    public DateTimeOffset StartTime { get; set; } = DateTimeOffset.Now;
}
