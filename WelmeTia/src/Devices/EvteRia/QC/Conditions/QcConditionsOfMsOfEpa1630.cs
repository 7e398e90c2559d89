/*
 * The MS condition set for EPA 1630, holding only its 65% to 135% recovery check.
 */
namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionsOfMsOfEpa1630 : BaseQcConditions
    {
        public QcConditionsOfMsOfEpa1630() : base()
        {
            this.AddCondition(new QcConditionOfMsOfEpa1630_01_RecoveryRange(), isCloning: true);
        }
    }
}
