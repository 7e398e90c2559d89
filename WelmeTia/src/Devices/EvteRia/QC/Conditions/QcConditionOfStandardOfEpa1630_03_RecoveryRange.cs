/*
 * Reuses the base standard recovery condition with its range replaced by 0.65 to 1.35, set after
 * the base constructor runs.
 */
using WelmeTia.Data.DataProcess;
using WelmeTia.Devices.EvteRia.Worksheet;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionOfStandardOfEpa1630_03_RecoveryRange : QcConditionOfStandardOfEpa1631_03_RecoveryRange
    {
        public QcConditionOfStandardOfEpa1630_03_RecoveryRange() : base()
        {
            FloatingValueRange = new DataPoint(65.0e-2, 135.0e-2);
        }
    }
}
