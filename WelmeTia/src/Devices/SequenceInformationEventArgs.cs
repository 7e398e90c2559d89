/*
 * Passes a sequence message, flagged as an error or not, for both flush and normal runs.
 */
namespace WelmeTia.Devices;

public class SequenceInformationEventArgs : BaseEventArgs
{
    public required bool IsFlushSequence { get; set; }

    public string? Information { get; set; }

    public required bool IsErrorMessage { get; set; }
}
