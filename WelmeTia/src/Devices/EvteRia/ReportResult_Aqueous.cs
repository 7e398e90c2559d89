/*
 * Holds a solid concentration both per digest and per gram, and converts the per-gram value to a
 * chosen report unit.
 */
namespace WelmeTia.Devices.EvteRia;

public class ReportResult_Aqueous
{
    public ReportResult_Aqueous() { }
    public double SolidConcentration_NanogramPerDigest               { get; set; }
    public double SolidConcentration_NanogramPerGram                 { get; set; }

    /// <summary>
    /// The coefficient is looked up relative to AqueousUnitBegin. If none is found, the per-gram
    /// value comes back unchanged, and the per-digest value is never used here.
    /// </summary>
    public double ConvertToOtherUnit(Types.ReportUnit targetUnit)
    {
        if (Types.TryGetConvertingCoefficient(targetUnit, Types.ReportUnit.AqueousUnitBegin, out double coefficient))
        {
            return SolidConcentration_NanogramPerGram * coefficient;
        }

        return SolidConcentration_NanogramPerGram;
    }
}
