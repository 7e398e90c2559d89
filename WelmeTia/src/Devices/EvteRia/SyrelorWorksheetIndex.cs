/*
 * Index entry that links a method, by unique and friendly name, to a worksheet file URI, along
 * with database ids and created and updated timestamps. The ...DateString properties format those
 * timestamps through SystemTools.LogDateTimeDTS. Clone is a memberwise copy, and it is independent
 * because every member is a string or a value type.
 */
using System.ComponentModel;
using System.IO;
using Syncfusion.Windows.Tools;
using WelmeTia.Properties;
using WelmeTia.Utilities;

namespace WelmeTia.Devices.EvteRia;

public class SyrelorWorksheetIndex : ICloneable
{
    [Browsable(false)]
    public int SyrelorWorksheetIndexId { get; set; }

    [Browsable(false)]
    public int SyrelorWorksheetId { get; set; }
    public string WorksheetFileNameWithoutExtension
    {
        get
        {
            // A whitespace or null URI gives an empty string. Otherwise only the file name without
            // its extension is returned, so "C:\sheets\Run1.xlsx" gives "Run1".
            if (string.IsNullOrWhiteSpace(WorksheetUri))
            {
                return string.Empty;
            }

            return Path.GetFileNameWithoutExtension(WorksheetUri);
        }
    }
    public required string MethodUniqueName { get; set; }
    public required string MethodFriendlyName { get; set; }
    public required string WorksheetUri { get; set; }
    /// <summary>
    /// Because the property is required, every object initializer must set it, which replaces the
    /// DateTimeOffset.Now initial value. CreatedDate works the same way.
    /// </summary>
    public required DateTimeOffset UpdatedDate { get; set; } = DateTimeOffset.Now;
    public string UpdatedDateString => SystemTools.LogDateTimeDTS(UpdatedDate, true);
    public required DateTimeOffset CreatedDate { get; set; } = DateTimeOffset.Now;
    public string CreatedDateString => SystemTools.LogDateTimeDTS(CreatedDate, true);
    public object Clone()
    {
        return this.MemberwiseClone();
    }
}
