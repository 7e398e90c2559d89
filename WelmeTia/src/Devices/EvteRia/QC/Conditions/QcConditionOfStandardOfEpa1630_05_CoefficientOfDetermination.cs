/*
 * Reuses the base coefficient of determination condition for standards unchanged; the constructor
 * only calls the base constructor.
 */
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Utilities;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionOfStandardOfEpa1630_05_CoefficientOfDetermination : QcConditionOfStandardOfEpa1631_05_CoefficientOfDetermination
    {
        public QcConditionOfStandardOfEpa1630_05_CoefficientOfDetermination() : base()
        {
        }
    }
}
