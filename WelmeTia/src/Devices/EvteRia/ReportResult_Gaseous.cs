/*
 * Holds a gas concentration in ng/m³ and converts it to a chosen report unit.
 */
namespace WelmeTia.Devices.EvteRia;

public class ReportResult_Gaseous
{
    public ReportResult_Gaseous() { }
    public double GasConcentration_NanogramPerCubicMeter
    {
        get;
        set;
    }

    /// <summary>
    /// The coefficient is looked up relative to GaseousUnitBegin. If none is found, the stored
    /// value comes back unchanged.
    /// </summary>
    public double ConvertToOtherUnit(Types.ReportUnit targetUnit)
    {
        if (Types.TryGetConvertingCoefficient(targetUnit, Types.ReportUnit.GaseousUnitBegin, out double coefficient))
        {
            return GasConcentration_NanogramPerCubicMeter * coefficient;
        }

        return GasConcentration_NanogramPerCubicMeter;
    }
}
