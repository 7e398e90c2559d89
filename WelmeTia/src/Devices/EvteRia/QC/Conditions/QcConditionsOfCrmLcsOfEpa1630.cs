namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    /// <summary>
    /// QC of CRM/LCS.
    /// </summary>
    public class QcConditionsOfCrmLcsOfEpa1630 : BaseQcConditions
    {
        public QcConditionsOfCrmLcsOfEpa1630() : base() { }
    }
}
