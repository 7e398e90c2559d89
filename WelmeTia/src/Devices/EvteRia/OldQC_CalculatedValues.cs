/*
 * Holds the quality-control figures used for a run, with NaN marking a statistic that has not been
 * computed. Clone makes a full independent copy, since every member is a value type.
 * GetDescriptionOfValues formats Recovery, RSD and RPD for display.
 */
using System.Reflection.PortableExecutable;
using WelmeTia.Properties;

namespace WelmeTia.Devices.EvteRia;

public class OldQC_CalculatedValues : ICloneable
{
    public int QC_CalculatedValuesId { get; set; }

    public double BlankSD { get; set; }

    public double BlankReading { get; set; }

    public double PeakArea { get; set; }

    public double PeakAreaOfTheHighestStandard { get; set; }
 
    public double RecoveryForTheLowestStandard { get; set; } = 1;
    /// <summary>
    /// Recovery, RSD and RPD start as NaN until a value is assigned. GetDescriptionOfValues shows a
    /// NaN value as "----".
    /// </summary>
    public double Recovery { get; set; } = double.NaN;
    public double RSD {  get; set; } = double.NaN;
    public double RPD { get; set; } = double.NaN;
    public double R2 { get; set; } = 1;

    public int NumberOfSamplesBetweenTwoMatrixSpikes { get; set; } = 10;
    public bool IsAnyFinishedStandardRow { get; set; }

    public object Clone()
    {
        return this.MemberwiseClone();
    }

    public override string ToString()
    {
        return string.Empty;
    }

    public string GetDescriptionOfValues()
    {
        // The P2 format multiplies by 100 and keeps two decimals, so 0.9531 shows as about 95.31%,
        // with the symbol and spacing set by the current culture.
        var recovery = double.IsNaN(Recovery) ? "----" : $"{Recovery:P2}";
        var rsd = double.IsNaN(RSD) ? "----" : $"{RSD:P2}";
        var rpd = double.IsNaN(RPD) ? "----" : $"{RPD:P2}";

        return $"Recovery: {recovery}    RSD: {rsd}    RPD: {rpd}";
    }
}
