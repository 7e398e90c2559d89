namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    /// <summary>
    /// Quality control of MD, Matrix Duplicates.
    /// </summary>
    public class QcConditionsOfMdOfAstmD6350 : BaseQcConditions
    {
        /// <summary>
        /// No conditions are defined for this sample type under ASTM D6350.
        /// </summary>
        public QcConditionsOfMdOfAstmD6350() : base() { }
    }
}
