namespace WelmeTia.Devices.EvteRia.QC.Conditions;

/// <summary>
/// The default QC conditions of regular samples of EPA Method 1631.
/// </summary>
public class QcConditionsOfRegularSamplerOfEpa1631 : BaseQcConditions
{
    /// <summary>
    /// This set is left empty, so regular samples get no rules of their own here. The
    /// standard-count rule still targets them.
    /// </summary>
    public QcConditionsOfRegularSamplerOfEpa1631()
    {
    }
}
