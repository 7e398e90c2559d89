namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    /// <summary>
    /// Quality control of MS, Matrix Spike.
    /// </summary>
    public class QcConditionsOfMsOfAstmD6350 : BaseQcConditions
    {
        /// <summary>
        /// No conditions are defined for this sample type under ASTM D6350.
        /// </summary>
        public QcConditionsOfMsOfAstmD6350() : base() { }
    }
}
