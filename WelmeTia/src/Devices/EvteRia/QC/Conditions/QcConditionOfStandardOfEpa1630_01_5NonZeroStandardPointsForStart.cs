/*
 * Reuses the base start condition for five non-zero standard points unchanged; the constructor
 * only calls the base constructor.
 */
using WelmeTia.Devices.EvteRia.Worksheet;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionOfStandardOfEpa1630_01_5NonZeroStandardPointsForStart : QcConditionOfStandardOfEpa1631_01_5NonZeroStandardPointsForStart
    {
        public QcConditionOfStandardOfEpa1630_01_5NonZeroStandardPointsForStart() : base()
        {
        }
    }
}
