namespace WelmeTia.Devices.EvteRia.QC.Conditions;

/// <summary>
/// The default QC conditions of Ongoing Precision and Recovery (OPR) samples of EPA Method 1631.
/// </summary>
public class QcConditionsOfOprOfEpa1631 : BaseQcConditions
{
    /// <summary>
    /// The OPR set holds only the recovery rule.
    /// </summary>
    public QcConditionsOfOprOfEpa1631()
    {
        AddCondition(new QcConditionOfOprOfEpa1631_01_RecoveryRange(), true);
    }
}
