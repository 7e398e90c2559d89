/*
 * Reuses the base MSD recovery condition, replacing its range with 0.65 to 1.35 after the base
 * constructor runs.
 */
using WelmeTia.Data.DataProcess;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionOfMsdOfEpa1630_02_RecoveryRange : QcConditionOfMsdOfEpa1631_02_RecoveryRange
    {
        public QcConditionOfMsdOfEpa1630_02_RecoveryRange() : base()
        {
            FloatingValueRange = new DataPoint(65.0e-2, 135.0e-2);
        }
    }
}
