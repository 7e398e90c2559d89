/*
 * Lists why a running sequence stopped, with fixed numeric values.
 */
namespace WelmeTia.Devices;

#region some enums
public enum SequenceEndedReason
{
    EndedByReachedEndTime = 0,
    EndedByDoneCommand = 1,
    EndedByOperator = 2,
    EndedBySequenceError = 3,
    EndedByDeviceError = 4,
}
#endregion
