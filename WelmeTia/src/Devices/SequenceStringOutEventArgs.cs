/*
 * Carries a single nullable output string for sequence string-out events.
 */
namespace WelmeTia.Devices;

public class SequenceStringOutEventArgs : BaseEventArgs
{
    public string? OutputString { get; set; }
}
