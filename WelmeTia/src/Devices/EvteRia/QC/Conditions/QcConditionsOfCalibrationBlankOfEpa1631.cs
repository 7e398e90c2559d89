/*
 * Builds the calibration blank set in its constructor by adding three new conditions in order:
 * per-row concentration, then mean concentration, then SD of concentration. The factory builds a
 * new set on every call, so each set owns its own instances.
 */
using WelmeTia.Devices.EvteRia.Worksheet;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    /// <summary>
    /// Holds the single-value, mean and SD checks for calibration blanks.
    /// </summary>
    public class QcConditionsOfCalibrationBlankOfEpa1631 : BaseQcConditions
    {
        public QcConditionsOfCalibrationBlankOfEpa1631() : base()
        {
            this.AddCondition(new QcConditionOfCalibrationBlankOfEpa1631_01_Concentration(), isCloning: true);
            this.AddCondition(new QcConditionOfCalibrationBlankOfEpa1631_02_MeanConcentration(), isCloning: true);
            this.AddCondition(new QcConditionOfCalibrationBlankOfEpa1631_03_SdOfConcentration(), isCloning: true);
        }
    }
}
