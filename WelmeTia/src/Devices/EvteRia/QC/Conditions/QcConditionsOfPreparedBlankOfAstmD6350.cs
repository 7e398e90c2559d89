namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    /// <summary>
    /// Quality control of prepared blank.
    /// </summary>
    public class QcConditionsOfPreparedBlankOfAstmD6350 : BaseQcConditions
    {
        /// <summary>
        /// No conditions are defined for this sample type under ASTM D6350.
        /// </summary>
        public QcConditionsOfPreparedBlankOfAstmD6350() : base() { }
    }
}
