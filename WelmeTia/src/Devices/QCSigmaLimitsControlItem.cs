/*
 * Represents one QC result row: worksheet, sample, finish time, recovery, final result and peak
 * area. It also exposes read-only string forms for display. Each string getter formats the current
 * raw value on every read, using SystemTools or SyrelorWorksheetItem.
 */
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Utilities;

namespace WelmeTia.Devices;

public class QCSigmaLimitsControlItem
{
    public QCSigmaLimitsControlItem(string worksheetName, DateTimeOffset finishDateTimeOffset, string sampleName, double recovery, double finalResult, double peakArea)
    {
        WorksheetName = worksheetName;
        FinishDateTimeOffset = finishDateTimeOffset;
        Recovery = recovery;
        FinalResult = finalResult;
        SampleName = sampleName;
        PeakArea = peakArea;
    }

    public string WorksheetName { get; set; }
    public DateTimeOffset FinishDateTimeOffset { get; set; }

    public string FinishDateTimeOffsetString
    {
        get
        {
            return SystemTools.LogDateTimeDTS(FinishDateTimeOffset, true);
        }
    }

    public DateTime FinishedDateTime
    {
        get
        {
            // DateTimeOffset.DateTime drops the offset and returns the clock time with an
            // unspecified Kind. FinishDateTimeString therefore shows that time with no zone
            // information.
            return FinishDateTimeOffset.DateTime;
        }
    }

    public string FinishDateTimeString
    {
        get
        {
            return SystemTools.LogDate_DT(FinishedDateTime);
        }
    }

    public double Recovery { get; set; }

    public string RecoveryString
    {
        get
        {
            // The P2 format multiplies by 100 and shows two decimals in the current culture, so a
            // stored 0.9534 displays as roughly 95.34 %.
            return Recovery.ToString("P2");
        }
    }
    public double FinalResult { get; set; }

    /// <summary>
    /// GrossConcentration and GrossConcentrationString are aliases of the final result and hold no
    /// separate value.
    /// </summary>
    public double GrossConcentration
    {
        get
        {
            return FinalResult;
        }
    }

    public string FinalResultString
    {
        get
        {
            return SyrelorWorksheetItem.ConvertDoubleToString(FinalResult);
        }
    }

    public string GrossConcentrationString
    {
        get
        {
            return FinalResultString;
        }
    }

    public string SampleName { get; set; }

    public double PeakArea { get; set; }

    public string PeakAreaString
    {
        get
        {
            return SyrelorWorksheetItem.ConvertDoubleToString(PeakArea);
        }
    }
}
