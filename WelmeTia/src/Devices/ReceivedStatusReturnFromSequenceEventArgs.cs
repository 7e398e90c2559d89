/*
 * Reports a status return received during a sequence. It stores a cloned copy of the record and
 * exposes it through typed AD12 views for the 2600 and 2700 devices.
 */
using WelmeTia.Devices.DataFrame;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices;

public class ReceivedStatusReturnFromSequenceEventArgs : BaseEventArgs
{
    private ReceivedStatusReturnFromSequenceEventArgs()
    {

    }

    public ReceivedStatusReturnFromSequenceEventArgs(double startTime, DeviceTypeIdentity deviceTypeIdentity, int sequenceCommandType, StatusReturn? statusReturn)
    {
        DeviceTypeIdentity = deviceTypeIdentity;

        SequenceCommandType = sequenceCommandType;

        StartTime = startTime;

        if (statusReturn != null)
        {
            // When statusReturn is null, _StatusReturn stays null; both IsAD12 flags are then
            // false and every result view returns null.
            _StatusReturn = (StatusReturn)statusReturn.Clone();
        }
    }

    /// <summary>
    /// Because IsFlushSequence is required and the constructor does not set it, callers must set it
    /// in an object initializer or compilation fails.
    /// </summary>
    public required bool IsFlushSequence { get; set; }

    public double StartTime { get; set; }

    public DeviceTypeIdentity DeviceTypeIdentity { get; init; }

    public int SequenceCommandType { get; init; }

    protected StatusReturn? _StatusReturn { get; init; }

    public StatusReturn? StatusReturn
    {
        get
        {
            // A record of any type other than the two AD12 types also yields null here, because
            // the 2700 cast using as fails.
            return IsAD12_2600 ? AD12_Result_2600 : AD12_Result_2700;
        }
    }

    public bool IsAD12_2600
    {
        get
        {
            return _StatusReturn is StatusReturn2600_20_AD12;
        }
    }

    public bool IsAD12_2700
    {
        get
        {
            return _StatusReturn is StatusReturn2700_20_AD12ReturnAllProcessValue;
        }
    }

    public StatusReturn2600_20_AD12? AD12_Result_2600 => _StatusReturn as StatusReturn2600_20_AD12;

    public StatusReturn2700_20_AD12ReturnAllProcessValue? AD12_Result_2700 => _StatusReturn as StatusReturn2700_20_AD12ReturnAllProcessValue;
}
