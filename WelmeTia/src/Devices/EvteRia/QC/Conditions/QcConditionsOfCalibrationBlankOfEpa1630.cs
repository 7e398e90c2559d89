/*
 * EPA 1630 calibration-blank conditions, each derived from its EPA 1631 counterpart with a new
 * FloatingValue; the first two also replace their action lists. The set class adds one of each, in
 * order.
 */
namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionOfCalibrationBlankOfEpa1630_01_Concentration
        : QcConditionOfCalibrationBlankOfEpa1631_01_Concentration
    {
        public QcConditionOfCalibrationBlankOfEpa1630_01_Concentration() : base()
        {
            // Both values replace what the base constructor set; the check that reads them is in
            // the base class.
            FloatingValue = 0.020;
            IsIncludingFloatingValue = true;

            // Replaces the inherited actions with a Default action, which makes NeedsToSendWarning
            // true, and a WarningWithPopupWindow action, which makes
            // NeedsToShowWarningInPopupWindow true. Both carry Name, or an empty string when Name
            // is null.
            Actions
                = new BaseQcActions(
                [
                    new BaseQcAction(
                        Types.QC_Action_Type.Default,
                        Name ?? ""),

                    new BaseQcAction(
                        Types.QC_Action_Type.WarningWithPopupWindow,
                        Name ?? ""),
                ]);
        }
    }

    public class QcConditionOfCalibrationBlankOfEpa1630_02_MeanConcentration
        : QcConditionOfCalibrationBlankOfEpa1631_02_MeanConcentration
    {
        public QcConditionOfCalibrationBlankOfEpa1630_02_MeanConcentration() : base()
        {
            FloatingValue = 0.045;
            // Only a Default action is kept, so a failure sets NeedsToSendWarning but not
            // NeedsToShowWarningInPopupWindow.
            Actions
                = new BaseQcActions(
                [
                    new BaseQcAction(
                        Types.QC_Action_Type.Default,
                        Name ?? ""),
                ]);
        }
    }

    public class QcConditionOfCalibrationBlankOfEpa1630_03_SdOfConcentration
        : QcConditionOfCalibrationBlankOfEpa1631_03_SdOfConcentration
    {
        public QcConditionOfCalibrationBlankOfEpa1630_03_SdOfConcentration() : base()
        {
            // Actions are inherited unchanged.
            FloatingValue = 0.015;
        }
    }

    /// <summary>
    /// Quality control of calibration blank.
    /// </summary>
    public class QcConditionsOfCalibrationBlankOfEpa1630 : BaseQcConditions
    {
        public QcConditionsOfCalibrationBlankOfEpa1630() : base()
        {
            // AddCondition clones by default, so the set stores copies of these new instances.
            AddCondition(new QcConditionOfCalibrationBlankOfEpa1630_01_Concentration());
            AddCondition(new QcConditionOfCalibrationBlankOfEpa1630_02_MeanConcentration());
            AddCondition(new QcConditionOfCalibrationBlankOfEpa1630_03_SdOfConcentration());
        }
    }
}
