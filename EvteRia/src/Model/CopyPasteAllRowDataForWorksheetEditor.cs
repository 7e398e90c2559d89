/*
 * Builds a copyable snapshot of worksheet rows and round-trips it through JSON text. The list
 * constructor turns each SyrelorWorksheetItem into one entry, in input order, and records whether
 * the worksheet is liquid-based; the gas flag is simply the inverse of that. ToJson writes the
 * whole object, indented unless other options are given, and FromJson reads it back. Both JSON
 * methods swallow any exception and return an empty string or null instead. The parameterless
 * constructors let the deserializer create instances and fill them through the public setters.
 */
using System.Text.Json;

using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Utilities;

namespace EvteRia.Model
{
    public class CopyPasteAllRowDataForWorksheetEditor
    {
        /// <summary>
        /// Used only when ToJson is called without options; being a private field, the serializer
        /// leaves it out of the JSON.
        /// </summary>
        private readonly JsonSerializerOptions DefaultJsonWriteOption = new JsonSerializerOptions { WriteIndented = true };

        public List<CopyPasteAllRowDataForWorksheetEditorEntry> Rows { get; set; } = new List<CopyPasteAllRowDataForWorksheetEditorEntry>();

        public CopyPasteAllRowDataForWorksheetEditor() { }

        /// <summary>
        /// A null list throws at the foreach, while an empty list gives an editor with no rows.
        /// </summary>
        public CopyPasteAllRowDataForWorksheetEditor(List<SyrelorWorksheetItem> syrelorWorksheetItems,
                                                     bool isForLiquidBasedWorksheet)
        {
            IsForLiquidBasedWorksheet = isForLiquidBasedWorksheet;
            foreach (SyrelorWorksheetItem syrelorWorksheetItem in syrelorWorksheetItems)
            {

                Rows.Add(new CopyPasteAllRowDataForWorksheetEditorEntry(syrelorWorksheetItem));
            }
        }

        public bool IsForLiquidBasedWorksheet { get; set; }

        /// <summary>
        /// Read-only, so the JSON contains it but deserialization skips it; only
        /// IsForLiquidBasedWorksheet carries the worksheet kind back.
        /// </summary>
        public bool IsForGasBasedWorksheet { get { return !IsForLiquidBasedWorksheet; } }

        /// <summary>
        /// Returns null both for malformed text and for the literal JSON null, so callers must
        /// check before using Rows.
        /// </summary>
        public static CopyPasteAllRowDataForWorksheetEditor? FromJson(string json)
        {
            try
            {
                return JsonSerializer.Deserialize<CopyPasteAllRowDataForWorksheetEditor>(json);
            }
            catch (Exception) 
            {
                return null;
            }
        }

        /// <summary>
        /// An empty string here means serialization failed, not that there were no rows, since even
        /// an empty Rows list still produces an object.
        /// </summary>
        public string ToJson(JsonSerializerOptions? options = null)
        {
            try
            {
                return JsonSerializer.Serialize(this, options ?? DefaultJsonWriteOption);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }

    public class CopyPasteAllRowDataForWorksheetEditorEntry
    {
        public string SampleName { get; set; } = string.Empty;
        public string Current_ETF_ETFX_Filename_Of_Sequence { get; set; } = string.Empty;

        public string SamplePositionText { get; set; } = string.Empty;
        public int SampleGroupNumber { get; set; } = 0;

        public double BrClConcentration { get; set; } = 0;
        public double Aliquot { get; set; } = 0;
        public double AnalysisVolume { get; set; } = 0;
        public double ExternalDilutionFactor { get; set; } = 0;
        public double DigestVolume { get; set; } = 0;
        public double SampleMass { get; set; } = 0;
        public string TrapId { get; set; } = string.Empty;

        public double SampleVolume { get; set; } = 0;

        public CopyPasteAllRowDataForWorksheetEditorEntry() { }

        /// <summary>
        /// Both the _Aqueous values and the _Gaseous sample volume are copied whatever the
        /// worksheet kind; the entry has no flag of its own, so the container's
        /// IsForLiquidBasedWorksheet must travel with the rows.
        /// </summary>
        public CopyPasteAllRowDataForWorksheetEditorEntry(SyrelorWorksheetItem syrelorWorksheetItem)
        {
            SampleName = syrelorWorksheetItem.SampleName;
            Current_ETF_ETFX_Filename_Of_Sequence = syrelorWorksheetItem.Current_ETF_ETFX_Filename_Of_Sequence;

            SamplePositionText = syrelorWorksheetItem.SamplePositionText;
            SampleGroupNumber = syrelorWorksheetItem.SampleGroupNumber;
            BrClConcentration = syrelorWorksheetItem.BrClConcentration_Aqueous;

            Aliquot = syrelorWorksheetItem.Aliquot_Aqueous;
            AnalysisVolume = syrelorWorksheetItem.AnalysisVolume_Aqueous;
            ExternalDilutionFactor = syrelorWorksheetItem.ExternalDilutionFactor_Aqueous;
            DigestVolume = syrelorWorksheetItem.DigestVolume_Aqueous;
            SampleMass = syrelorWorksheetItem.SampleMass_Aqueous;
            TrapId = syrelorWorksheetItem.TrapId;

            SampleVolume = syrelorWorksheetItem.SampleVolume_Gaseous;
        }

    }
}
