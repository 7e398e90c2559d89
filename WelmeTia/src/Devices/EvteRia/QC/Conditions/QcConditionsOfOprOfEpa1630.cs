/*
 * The OPR condition set for EPA 1630, holding only its 67% to 133% recovery check.
 */
namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionsOfOprOfEpa1630 : BaseQcConditions
    {
        public QcConditionsOfOprOfEpa1630() : base()
        {
            this.AddCondition(new QcConditionOfOprOfEpa1630_01_RecoveryRange(), isCloning: true);
        }
    }
}
