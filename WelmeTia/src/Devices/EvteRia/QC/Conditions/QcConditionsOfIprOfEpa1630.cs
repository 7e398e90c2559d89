/*
 * The EPA 1630 IPR recovery check is taken from EPA 1631 with its own range, and the IPR set holds
 * one cloned copy of it.
 */
namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionOfIprOfEpa1630_01_RecoveryRange
        : QcConditionOfIprOfEpa1631_01_RecoveryRange
    {
        public QcConditionOfIprOfEpa1630_01_RecoveryRange() : base()
        {
            // Overrides the base range with 0.69 to 1.31.
            FloatingValueRange = new(0.69, 1.31);
        }
    }

    /// <summary>
    /// Quality control of IPR, Initial Precision and Recovery.
    /// </summary>
    public class QcConditionsOfIprOfEpa1630 : BaseQcConditions
    {
        public QcConditionsOfIprOfEpa1630() : base()
        {
            AddCondition(new QcConditionOfIprOfEpa1630_01_RecoveryRange());
        }
    }

}
