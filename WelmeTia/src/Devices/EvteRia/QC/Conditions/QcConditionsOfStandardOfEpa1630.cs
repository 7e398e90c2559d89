/*
 * The standard condition set for EPA 1630 holds the start check for five non-zero points, then the
 * recovery range, RSD and coefficient of determination checks. The calculate check for five
 * non-zero points comes last, and each condition is added with isCloning set.
 */
using WelmeTia.Devices.EvteRia.Worksheet;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionsOfStandardOfEpa1630 : BaseQcConditions
    {
        public QcConditionsOfStandardOfEpa1630() : base()
        {
            this.AddCondition(new QcConditionOfStandardOfEpa1630_01_5NonZeroStandardPointsForStart(), isCloning: true);
            this.AddCondition(new QcConditionOfStandardOfEpa1630_03_RecoveryRange(), isCloning: true);
            this.AddCondition(new QcConditionOfStandardOfEpa1630_04_RSD(), isCloning: true);
            this.AddCondition(new QcConditionOfStandardOfEpa1630_05_CoefficientOfDetermination(), isCloning: true);
            this.AddCondition(new QcConditionOfStandardOfEpa1630_02_5NonZeroStandardPointsForCalculate(), isCloning: true);
        }
    }
}
