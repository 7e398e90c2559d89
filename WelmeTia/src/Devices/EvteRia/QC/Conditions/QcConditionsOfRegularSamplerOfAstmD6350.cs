namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    /// <summary>
    /// Quality control of regular sample.
    /// </summary>
    public class QcConditionsOfRegularSamplerOfAstmD6350 : BaseQcConditions
    {
        /// <summary>
        /// No conditions are defined for this sample type under ASTM D6350.
        /// </summary>
        public QcConditionsOfRegularSamplerOfAstmD6350() : base() { }
    }
}
