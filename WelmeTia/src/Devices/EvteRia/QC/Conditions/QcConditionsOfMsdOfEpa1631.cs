namespace WelmeTia.Devices.EvteRia.QC.Conditions;

/// <summary>
/// The default QC conditions of Matrix Spike Duplicate (MSD) samples of EPA Method 1631.
/// </summary>
public class QcConditionsOfMsdOfEpa1631 : BaseQcConditions
{
    /// <summary>
    /// The MSD set holds both the RPD rule and the recovery rule, and each is added with true.
    /// </summary>
    public QcConditionsOfMsdOfEpa1631()
    {
        AddCondition(new QcConditionOfMsdOfEpa1631_01_RPD(), true);
        AddCondition(new QcConditionOfMsdOfEpa1631_02_RecoveryRange(), true);
    }
}
