namespace WelmeTia.Devices.EvteRia.QC.Conditions;

/// <summary>
/// The default QC conditions of standard samples (sample type == Types.SampleTypeOf26002700.Standard) of EPA Method 1631.
/// </summary>
public class QcConditionsOfStandardOfEpa1631 : BaseQcConditions
{
    /// <summary>
    /// The start rule checks the whole worksheet when a run begins. The calculate rule blocks
    /// results on other row types. The recovery, RSD and R2 rules can suspend the run.
    /// </summary>
    public QcConditionsOfStandardOfEpa1631()
    {
        AddCondition(new QcConditionOfStandardOfEpa1631_01_5NonZeroStandardPointsForStart(), true);
        AddCondition(new QcConditionOfStandardOfEpa1631_02_5NonZeroStandardPointsForCalculate(), true);
        AddCondition(new QcConditionOfStandardOfEpa1631_03_RecoveryRange(), true);
        AddCondition(new QcConditionOfStandardOfEpa1631_04_RSD(), true);
        AddCondition(new QcConditionOfStandardOfEpa1631_05_CoefficientOfDetermination(), true);
    }
}
