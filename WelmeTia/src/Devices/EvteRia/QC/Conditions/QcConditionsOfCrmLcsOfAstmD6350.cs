namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    /// <summary>
    /// Quality control of CRM/LCS.
    /// </summary>
    public class QcConditionsOfCrmLcsOfAstmD6350 : BaseQcConditions
    {
        /// <summary>
        /// No conditions are defined for this sample type under ASTM D6350.
        /// </summary>
        public QcConditionsOfCrmLcsOfAstmD6350() : base() { }
    }
}
