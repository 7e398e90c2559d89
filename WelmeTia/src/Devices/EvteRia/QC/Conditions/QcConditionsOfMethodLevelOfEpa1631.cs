/*
 * The method-level set, holding the overloaded-peak check and the calibration-range check, each
 * added with isCloning set, in that order.
 */
using WelmeTia.Devices.EvteRia.Worksheet;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionsOfMethodLevelOfEpa1631 : BaseQcConditions
    {
        public QcConditionsOfMethodLevelOfEpa1631() : base()
        {
            this.AddCondition(new QcConditionOfMethodLevelOfEpa1631_01_OverLoadPeak(), isCloning: true);
            this.AddCondition(new QcConditionOfMethodLevelOfEpa1631_02_PeakOutsideOfCalibrationRange(), isCloning: true);
        }
    }
}
