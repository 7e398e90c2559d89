namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    /// <summary>
    /// Quality control of calibration blank.
    /// </summary>
    public class QcConditionsOfCalibrationBlankOfAstmD6350 : BaseQcConditions
    {
        /// <summary>
        /// No conditions are defined for this sample type under ASTM D6350.
        /// </summary>
        public QcConditionsOfCalibrationBlankOfAstmD6350() : base() { }
    }
}
