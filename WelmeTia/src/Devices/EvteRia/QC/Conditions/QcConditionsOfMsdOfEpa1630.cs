/*
 * The MSD condition set for EPA 1630, holding its RPD check followed by its recovery range check.
 */
namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionsOfMsdOfEpa1630 : BaseQcConditions
    {
        public QcConditionsOfMsdOfEpa1630() : base()
        {
            this.AddCondition(new QcConditionOfMsdOfEpa1630_01_RPD(), isCloning: true);
            this.AddCondition(new QcConditionOfMsdOfEpa1630_02_RecoveryRange(), isCloning: true);
        }
    }
}
