namespace WelmeTia.Devices.EvteRia.QC.Conditions;

/// <summary>
/// The default QC conditions of Matrix Spike (MS) samples of EPA Method 1631.
/// </summary>
public class QcConditionsOfMsOfEpa1631 : BaseQcConditions
{
    /// <summary>
    /// The MS set holds only the recovery rule.
    /// </summary>
    public QcConditionsOfMsOfEpa1631()
    {
        AddCondition(new QcConditionOfMsOfEpa1631_01_RecoveryRange(), true);
    }
}
