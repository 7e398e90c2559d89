namespace WelmeTia.Devices.EvteRia.QC.Conditions;

/// <summary>
/// The default QC conditions of Matrix Duplicate (MD) samples of EPA Method 1631.
/// </summary>
public class QcConditionsOfMdOfEpa1631 : BaseQcConditions
{
    /// <summary>
    /// The second argument is passed as true for the only MD rule.
    /// </summary>
    public QcConditionsOfMdOfEpa1631()
    {
        AddCondition(new QcConditionOfMdOfEpa1631_01_RPD(), true);
    }
}
