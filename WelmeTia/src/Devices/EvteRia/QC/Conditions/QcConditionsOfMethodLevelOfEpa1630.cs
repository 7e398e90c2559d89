/*
 * Method-level EPA 1630 set holding cloned overload-peak and out-of-calibration-range conditions,
 * added in that order.
 */
namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionsOfMethodLevelOfEpa1630 : BaseQcConditions
    {
        public QcConditionsOfMethodLevelOfEpa1630() : base()
        {
            AddCondition(new QcConditionOfMethodLevelOfEpa1630_01_OverLoadPeak());
            AddCondition(new QcConditionOfMethodLevelOfEpa1630_02_PeakOutsideOfCalibrationRange());
        }
    }
}
