/*
 * Keeps a timestamped private copy of an AD12 status reply for a worksheet row. The constructor
 * records the start time and hands the reply to SetScanResult. SetScanResult stores a clone only
 * when the reply is one of the two AD12 reply types, and otherwise clears it. The two typed
 * getters narrow that stored reply to one type each and yield null for the other. Clone copies the
 * wrapper and then gives the copy its own clone of the reply, so the two snapshots never share one
 * reply object.
 */
using LiteDB;

using WelmeTia.Devices.DataFrame;

namespace WelmeTia.Devices.EvteRia;

/// <summary>
/// A snapshot of the process data for worksheet.
/// </summary>
public class AD12ScanResultForWorkSheet : ICloneable
{
    /// <summary>
    /// A snapshot made this way has StartTime 0 and no stored reply.
    /// </summary>
    private AD12ScanResultForWorkSheet() { }

    public AD12ScanResultForWorkSheet(double startTime, StatusReturn statusReturn)
    {
        StartTime = startTime;
        SetScanResult( statusReturn);
    }
    
    /// <summary>
    /// Any other reply type clears the stored reply, and so does a null argument, because a null
    /// never matches an "is" pattern. After that, ScanResult and both typed getters return null.
    /// </summary>
    public void SetScanResult(StatusReturn statusReturn)
    {
        if (statusReturn is StatusReturn2700_20_AD12ReturnAllProcessValue ad12Of2700)
        {
            // A clone is stored rather than the caller's instance, so later changes to the
            // caller's reply object do not reach this snapshot.
            _ScanResult = (StatusReturn2700_20_AD12ReturnAllProcessValue)ad12Of2700.Clone();
        }
        else if (statusReturn is StatusReturn2600_20_AD12 ad12Of2600)
        {
            _ScanResult = (StatusReturn2600_20_AD12)ad12Of2600.Clone();
        }
        else
        {
            _ScanResult = null;
        }
    }

    /// <summary>
    /// LiteDB internal identity no.
    /// </summary>
    public int AD12ScanResultForWorkSheetId { get; set; }
    [BsonIgnore]
    public StatusReturn2600_20_AD12? Get2600AD12ScanResult
    {
        get
        {
            if(ScanResult is StatusReturn2600_20_AD12 value)
            {
                return value;
            }
            else
            {
                return null;
            }
        }
    }
    [BsonIgnore]
    public StatusReturn2700_20_AD12ReturnAllProcessValue? Get2700AD12ScanResult
    {
        get
        {
            if (ScanResult is StatusReturn2700_20_AD12ReturnAllProcessValue value)
            {
                return value;
            }
            else
            {
                return null;
            }
        }
    }
    public double StartTime { get; init; }



    private StatusReturn? _ScanResult { get; set; } = null;

    /// <summary>
    /// ScanResult
    /// </summary>
    [BsonIgnore]
    public StatusReturn? ScanResult
    {
        get => _ScanResult;
    }



    /// <summary>
    /// Clone
    /// </summary>
    /// <returns></returns>
    public object Clone()
    {
        // MemberwiseClone copies only the reference to the stored reply. Without the branch below,
        // both snapshots would share one reply object.
        AD12ScanResultForWorkSheet resultForWorkSheet = (AD12ScanResultForWorkSheet)MemberwiseClone();
        if (ScanResult != null)
        {
            // SetScanResult stores nothing but these two types, so for any non-null reply one of
            // these branches runs.
            if (resultForWorkSheet.ScanResult is StatusReturn2600_20_AD12)
           {
                resultForWorkSheet._ScanResult = (StatusReturn2600_20_AD12)ScanResult.Clone();
            }
            else if (resultForWorkSheet.ScanResult is StatusReturn2700_20_AD12ReturnAllProcessValue)
            {
                resultForWorkSheet._ScanResult = (StatusReturn2700_20_AD12ReturnAllProcessValue)ScanResult.Clone();
            }
        }
        return resultForWorkSheet;
    }
}
