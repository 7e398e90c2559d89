/*
 * Holds the chosen reporting unit for each result kind along with an Id. SetToDefault resets the
 * units, and Clone copies the object via MemberwiseClone.
 */
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices;

public class ReportingUnitSettings : ICloneable
{
    public int Id { get; set; }
    public FinalResultAqueousReportingUnit FinalResultAqueousReportingUnit { get; set; }
    public SolidConcentrationAqueousReportingUnit SolidConcentrationAqueousReportingUnit { get; set; }
    public GrossConcentrationGaseousReportingUnit GrossConcentrationGaseousReportingUnit { get; set; }
    /// <summary>
    /// Only this unit has an initializer. The other three start at their type's default value until
    /// SetToDefault assigns Begin to them.
    /// </summary>
    public RawResultGaseousReportingUnit RawResultGaseousReportingUnit { get; set; } = RawResultGaseousReportingUnit.ngPerTrap;

    public void SetToDefault()
    {
        FinalResultAqueousReportingUnit = FinalResultAqueousReportingUnit.Begin;
        SolidConcentrationAqueousReportingUnit = SolidConcentrationAqueousReportingUnit.Begin;
        GrossConcentrationGaseousReportingUnit = GrossConcentrationGaseousReportingUnit.Begin;
        RawResultGaseousReportingUnit = RawResultGaseousReportingUnit.ngPerTrap;
    }

    public object Clone()
    {
        return MemberwiseClone();
    }
}
