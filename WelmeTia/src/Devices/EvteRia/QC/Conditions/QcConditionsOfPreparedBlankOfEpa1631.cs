namespace WelmeTia.Devices.EvteRia.QC.Conditions;

/// <summary>
/// The default QC conditions of Prepared Blank (Blank_Prepared) samples of EPA Method 1631.
/// </summary>
public class QcConditionsOfPreparedBlankOfEpa1631 : BaseQcConditions
{
    /// <summary>
    /// The concentration rule is per row, while the BrCl-level rule checks the whole worksheet.
    /// </summary>
    public QcConditionsOfPreparedBlankOfEpa1631()
    {
        AddCondition(new QcConditionOfPreparedBlankOfEpa1631_01_Concentration(), true);
        AddCondition(new QcConditionOfPreparedBlankOfEpa1631_02_BrClLevel(), true);
    }
}
