/*
 * Reuses the base calculate condition for five non-zero standard points unchanged; the constructor
 * only calls the base constructor.
 */
using WelmeTia.Devices.EvteRia.Worksheet;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionOfStandardOfEpa1630_02_5NonZeroStandardPointsForCalculate : QcConditionOfStandardOfEpa1631_02_5NonZeroStandardPointsForCalculate
    {
        public QcConditionOfStandardOfEpa1630_02_5NonZeroStandardPointsForCalculate() : base()
        {
        }

    }
}
