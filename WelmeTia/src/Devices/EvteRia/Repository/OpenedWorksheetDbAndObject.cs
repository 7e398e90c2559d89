using WelmeTia.Devices.EvteRia.Worksheet;
using LiteDB;

namespace WelmeTia.Devices.EvteRia.Repository
{
    //Repository for Local database
    internal class OpenedWorksheetDbAndObjectForLocal()
    {
        /// <summary>
        /// Keeps the open LiteDB handle next to the worksheet loaded from it and the path of its
        /// file.
        /// </summary>
        public LiteDatabase? Database { get; set; }
        public SyrelorWorksheet? Worksheet { get; set; }
        public string WorksheetFilePath { get; set; } = string.Empty;
    }

    /// <summary>
    /// A worksheet loaded in memory, with the name and the location it came from.
    /// </summary>
    public class OpenedWorksheetObject
    {

        /// <summary>
        /// All three members are required, so an instance cannot be built without a worksheet and
        /// its names.
        /// </summary>
        public required SyrelorWorksheet Worksheet { get; set; }
        public required string WorksheetNameWithoutExtension { get; set; } = string.Empty;
        /// <summary>
        /// It can be file path or file url.
        /// </summary>
        public required string WorksheetUriPath { get; set; } = string.Empty;
    }
}
