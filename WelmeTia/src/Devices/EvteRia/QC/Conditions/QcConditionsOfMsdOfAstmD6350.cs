namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    /// <summary>
    /// Quality control of MSD, Matrix Spike Duplicates.
    /// </summary>
    public class QcConditionsOfMsdOfAstmD6350 : BaseQcConditions
    {
        /// <summary>
        /// No conditions are defined for this sample type under ASTM D6350.
        /// </summary>
        public QcConditionsOfMsdOfAstmD6350() : base() { }
    }
}
