/*
 * A time-stamped text log entry stored through LiteDB. LogDateTimeString is formatted on each read
 * from LogDateTime and, being BsonIgnore, is never persisted. LogDateTime and Log are required, so
 * initializers must set both.
 */
using LiteDB;
using System.Collections.Concurrent;
using WelmeTia.Utilities;

namespace WelmeTia.Devices.EvteRia.Worksheet;

public class SyrelorWorksheetRunningLogRecord
{
    public SyrelorWorksheetRunningLogRecord()
    {
    }

    public int SyrelorWorksheetRunningLogRecordId
    {
        get;
        set;
    }

    public required DateTimeOffset LogDateTime
    {
        get;
        set;
    }

    [BsonIgnore]
    public string LogDateTimeString
    {
        get => SystemTools.LogDateTimeDTS(this.LogDateTime, true);
    }

    public required string Log
    {
        get;
        set;
    }
}
