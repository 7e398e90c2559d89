/*
 * The IPR condition set, holding only the IPR recovery range check, added with isCloning set.
 */
using WelmeTia.Devices.EvteRia.Worksheet;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionsOfIprOfEpa1631 : BaseQcConditions
    {
        public QcConditionsOfIprOfEpa1631()
        {
            this.AddCondition(new QcConditionOfIprOfEpa1631_01_RecoveryRange(), isCloning: true);
        }
    }
}
