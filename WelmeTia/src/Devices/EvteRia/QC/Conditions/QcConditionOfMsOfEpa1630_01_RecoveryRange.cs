/*
 * Reuses the base MS recovery condition with its range replaced by 0.65 to 1.35, that is 65% to
 * 135%.
 */
using WelmeTia.Data.DataProcess;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionOfMsOfEpa1630_01_RecoveryRange : QcConditionOfMsOfEpa1631_01_RecoveryRange
    {
        public QcConditionOfMsOfEpa1630_01_RecoveryRange() : base()
        {
            FloatingValueRange = new DataPoint(65.0e-2, 135.0e-2);
        }
    }
}
