/*
 * Defines a reusable sample pattern: a named, described list of items, each holding a sample name,
 * a sample position and a rinse position. A pattern is built from existing worksheet items or
 * started as a one-item default. CreateWorksheetItemsFromPattern turns it back into worksheet
 * items by combining each item's name and positions with method, calibration and QC arguments that
 * the caller supplies once for all items. The item factories replace a blank name with a single
 * space and a missing position with a wash-station position. Clone and the position-taking factory
 * copy positions, so patterns do not share position objects with each other or with worksheet
 * items.
 */
using LiteDB;

using WelmeTia.Data;

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using WelmeTia.Devices.AS;
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Utilities;
namespace WelmeTia.Devices.EvteRia;

/// <summary>
/// Class for Sample Pattern of Worksheet.
/// 
/// 样品模式工作表。
/// </summary>
public class SamplePattern : ICloneable
{
    public int Id { get; set; }

    /// <summary>
    /// The type of analytical method. The task of modifying workSheet should follow the method type.
    /// </summary>
    public virtual Types.MethodType MethodType { get; set; }

    #region Pattern
    /// <summary>
    /// Name of Pattern.
    /// </summary>
    [Display(Name = "Pattern: "           , Description = "Name of Pattern.")]
    public virtual string SamplePatternName { get; set; } = string.Empty;

    /// <summary>
    /// Description of Pattern.
    /// </summary>
    [Display(Name = "Description: "       , Description = "Description of Pattern.")]
    public virtual string Description       { get; set; } = string.Empty;
    #endregion

    /// <summary>
    /// Starts as an empty list. Clone still tolerates a null list assigned later.
    /// </summary>
    public virtual List<SamplePatternItem> ItemsOfPattern { get; set; } = new List<SamplePatternItem>();

    internal SamplePattern() { }
    /// <summary>
    /// Built from the current local time each time it is read. It is used when no usable name is
    /// given.
    /// </summary>
    private static string NewName => $"New Pattern {SystemTools.LogDateTimeDTS(DateTimeOffset.Now, true)}";

    /// <summary>
    /// Create a list of <see cref="SyrelorWorksheetItem"/> from the <see cref="SamplePattern"/>.
    /// </summary>
    /// <param name="methodType"></param>
    public List<SyrelorWorksheetItem> CreateWorksheetItemsFromPattern(Device26002700 device, Types.MethodType methodType, string methodName,
       AutoSampler autoSampler, double analysisVolume_Aqueous, double aliquot_Aqueous, double sample_mass_Aqueous,
       double externalDilutionFactor_Aqueous, double digestVolume_Aqueous, double brClLevel_Aqueous, CalibrationSettings calibrationSettings,
       IList<Data.DataProcess.Peak.PresetPeakAreaPosition> presetPeakAreaPositions, CalibrationResult calibrationResult, 
       OldQC_Settings qC_Settings, ETF_ETFX_Resources eTF_ETFX_Resources, ReportingUnitSettings reportingUnitSettings)
    {
        List<SyrelorWorksheetItem> worksheetItems = new List<SyrelorWorksheetItem>();
        // An item whose SyrelorWorksheetItem.Create returns null is skipped, so the result can
        // hold fewer rows than the pattern has items.
        foreach(var item in ItemsOfPattern)
        {
            // Every item receives the same method, calibration, QC and volume arguments. Only the
            // name and the two positions come from the pattern item.
            SyrelorWorksheetItem? worksheetItem = SyrelorWorksheetItem.Create(methodType, methodName, calibrationSettings, presetPeakAreaPositions, device, autoSampler, item.SamplePosition, item.RinsePosition, analysisVolume_Aqueous,
                aliquot_Aqueous, sample_mass_Aqueous, externalDilutionFactor_Aqueous, digestVolume_Aqueous, brClLevel_Aqueous,item.SampleName, calibrationResult, qC_Settings,
                eTF_ETFX_Resources, reportingUnitSettings);
            if (worksheetItem != null)
            {
                worksheetItems.Add(worksheetItem);
            }
        }
        return worksheetItems;
    }

    /// <summary>
    /// A blank name is replaced by NewName before the items are checked. A null or empty item
    /// sequence returns null, so the new name is then discarded. The name is trimmed, and the
    /// description is stored as given.
    /// </summary>
    public static SamplePattern? Create(string uniquePatternName, string description, IEnumerable<SyrelorWorksheetItem> worksheetItems)
    {
        if (string.IsNullOrWhiteSpace(uniquePatternName))
        {
            uniquePatternName = NewName;
        }
        if (worksheetItems == null || worksheetItems.Any() == false)
        {
            return null;
        }
        SamplePattern samplePattern = new SamplePattern()
        {
            SamplePatternName  = uniquePatternName.Trim(),
            Description        = description,
        };
        foreach(var item in worksheetItems)
        {
            // Each worksheet item is converted through SamplePatternItem.Create, which copies the
            // positions instead of sharing them.
            samplePattern.ItemsOfPattern.Add(SamplePatternItem.Create(item));
        }
        return samplePattern;
    }

    /// <summary>
    /// The default pattern holds one item with a blank name, sample position (1, 1) and rinse
    /// position (0, 0).
    /// </summary>
    public static SamplePattern Create()
    {
        return new SamplePattern()
        {
            SamplePatternName = NewName,
            Description       = "",
            ItemsOfPattern    = new List<SamplePatternItem>()
            {
                SamplePatternItem.Create(" ", new SamplePosition(1, 1), new SamplePosition(0,0)),
            }
        };
    }

    public object Clone()
    {
        SamplePattern samplePattern = (SamplePattern)MemberwiseClone();
        // A fresh list keeps the copy from sharing the source list. A null source list gives the
        // copy an empty list.
        samplePattern.ItemsOfPattern = new List<SamplePatternItem>();
        if (ItemsOfPattern != null)
        {
            foreach (var item in ItemsOfPattern)
            {
                samplePattern.ItemsOfPattern.Add((SamplePatternItem)item.Clone());
            }
        }
        return samplePattern;
    }

    public override string ToString()
    {
        return SamplePatternName;
    }
}

/// <summary>
/// A single item in the <see cref="SamplePattern"/>.
/// </summary>
public class SamplePatternItem : ICloneable
{
    /// <summary>
    /// A new item defaults to a one-space name and wash-station positions.
    /// </summary>
    public string? SampleName { get; set; } = " ";
    public SamplePosition? SamplePosition { get; set; } = SamplePosition.CreateWashStationPosition();
    public SamplePosition? RinsePosition { get; set; } = SamplePosition.CreateWashStationPosition();

    private SamplePatternItem()
    {
    }

    /// <summary>
    /// Reads "WS" when there is no sample position. Writing changes the existing position object in
    /// place, or builds a new one from the text when none exists.
    /// </summary>
    [BsonIgnore]
    public string? SamplePositionText 
    {
        get
        {
            if(SamplePosition == null)
            {
                return "WS";
            }
            else
            {
                return SamplePosition.ToString();
            }
        }
        set
        {
            if(SamplePosition != null)
            {
                SamplePosition.SetSamplePosition(value);
            }
            else
            {
                SamplePosition = SamplePosition.GetSamplePositionByPositionName(value);
            }
        }
    }

    /// <summary>
    /// Cloning goes through Create, so the copy also gets normalised. A blank name becomes " ", the
    /// name is trimmed, and a null position becomes a wash-station position rather than staying
    /// null.
    /// </summary>
    public object Clone()
    {
        return Create(SampleName, SamplePosition, RinsePosition);
    }

    public static SamplePatternItem Create()
    {
        return new SamplePatternItem()
        {
            SampleName = " ",
            SamplePosition = SamplePosition.CreateWashStationPosition(),
            RinsePosition = SamplePosition.CreateWashStationPosition(),
        };
    }

    public static SamplePatternItem Create(string? sampleName, SamplePosition? samplePosition, SamplePosition? rinsePosition)
    {
        return new SamplePatternItem()
        {
            SampleName     = string.IsNullOrWhiteSpace(sampleName) ? " " : sampleName.Trim(),
            SamplePosition = samplePosition == null ? SamplePosition.CreateWashStationPosition() : (SamplePosition)samplePosition.Clone(),
            RinsePosition  = rinsePosition == null ? SamplePosition.CreateWashStationPosition() : (SamplePosition)rinsePosition.Clone()
        };
    }

    /// <summary>
    /// Positions are parsed from their text names. This overload has no explicit fallback for null
    /// text.
    /// </summary>
    public static SamplePatternItem Create(string? sampleName, string? samplePositionString, string? rinsePositionString)
    {
        return new SamplePatternItem()
        {
            SampleName     = string.IsNullOrWhiteSpace(sampleName) ? " " : sampleName.Trim(),
            SamplePosition = SamplePosition.GetSamplePositionByPositionName(samplePositionString),
            RinsePosition  = SamplePosition.GetSamplePositionByPositionName(rinsePositionString)
        };
    }

    /// <summary>
    /// A null worksheet item yields a blank-named item with both positions given as "WS".
    /// </summary>
    public static SamplePatternItem Create(SyrelorWorksheetItem? worksheetItem)
    {
        if (worksheetItem == null)
        {
            return Create(" ", "WS", "WS");
        }
        return Create(worksheetItem.SampleName, worksheetItem.SamplePosition, worksheetItem.RinsePosition);
    }

    public override string ToString()
    {
        // A missing position shows as the text "null".
        var samplePosition = SamplePosition != null ? SamplePosition.ToString() : "null";
        var rinsePosition = RinsePosition != null ? RinsePosition.ToString() : "null";
        return $"Name: {SampleName}, Sample: {samplePosition}, Rinse: {rinsePosition}";
    }
}
