/*
 * Two EPA 1630 method-level conditions reuse the EPA 1631 overload-peak and
 * out-of-calibration-range conditions unchanged; each constructor only calls the base one.
 */
using WelmeTia.Data;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionOfMethodLevelOfEpa1630_01_OverLoadPeak
        : QcConditionOfMethodLevelOfEpa1631_01_OverLoadPeak
    {
        public QcConditionOfMethodLevelOfEpa1630_01_OverLoadPeak() : base() { }
    }

    public class QcConditionOfMethodLevelOfEpa1630_02_PeakOutsideOfCalibrationRange
        : QcConditionOfMethodLevelOfEpa1631_02_PeakOutsideOfCalibrationRange
    {
        public QcConditionOfMethodLevelOfEpa1630_02_PeakOutsideOfCalibrationRange() : base() { }
    }
}
