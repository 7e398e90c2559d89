namespace WelmeTia.Devices;

public class SequenceEndedEventArgs : BaseEventArgs
{
    public required bool IsFlushSequence { get; set; }

    public SequenceEndedReason EndedReason { get; set; }

    /// <summary>
    /// Operator stop, reaching the sequence's end time and a done command count as expected;
    /// any other reason is treated as unexpected.
    /// </summary>
    public bool IsEndedAsExpected
    {
        get
        {
            return EndedReason == SequenceEndedReason.EndedByOperator || EndedReason == SequenceEndedReason.EndedByReachedEndTime || EndedReason == SequenceEndedReason.EndedByDoneCommand;
        }
    }
}
