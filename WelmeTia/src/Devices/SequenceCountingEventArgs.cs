/*
 * Reports sequence time progress. The integer views truncate toward zero, so a CounterOfTime of
 * 12.9 reads as 12.
 */
namespace WelmeTia.Devices;

public class SequenceCountingEventArgs : BaseEventArgs
{
    public required bool IsFlushSequence { get; set; }

    public double CounterOfTime { get; set; }

    public double TotalOfTime { get; set; }

    public double DoneStartTime { get; set; }

    public int CounterOfTimeInteger => (int)CounterOfTime;

    public int TotalOfTimeInteger => (int)TotalOfTime;

    public int DoneStartTimeInteger => (int)DoneStartTime;
}
