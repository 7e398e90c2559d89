/*
 * Checks the mean of all finished valid calibration blanks in the worksheet against a limit of
 * 0.05 ng/L, set in Initialize as an exclusive bound. The row argument is not used, so every check
 * of any calibration blank row tests the same worksheet-wide mean. A failure raises a popup
 * warning besides the default action.
 */
using System;
using System.Linq;
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Utilities;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionOfCalibrationBlankOfEpa1631_02_MeanConcentration : AbstractQcCondition
    {
        public override bool CheckIfPassedQcCondition(SyrelorWorksheet syrelorWorksheet, SyrelorWorksheetItem syrelorWorksheetItem)
        {
            if (!IsEnabled) return true;

            // A missing worksheet fails, while an empty set of finished valid blanks passes below,
            // since there is no mean to test.
            if (syrelorWorksheet is null) return false;
            if (syrelorWorksheet.FinishedValidCalibrationBlanks.Count <= 0) return true;

            // The worksheet supplies the mean itself; this condition does no averaging.
            double mean = syrelorWorksheet.AverageOfFinishedValidCalibrationBlanks_FinalResultsOrGrossConcentration;

            return IsBelowFloatingValue(mean);
        }

        public override string GetDescription()
        {
            return $"Check if the average calibration blank is lower than {FloatingValue} ng/L.";
        }

        public override void Initialize()
        {
            FloatingValue = 0.05;
            IsIncludingFloatingValue = false;
            Name = $"Average calibration blank should be lower than {FloatingValue} ng/L";
            QCTargetType = QC_Target_Type.SingleSampleRow;
            QcConditionType = QC_Condition_Type.FloatingValue;
            QcCheckpointTypes = new QC_Checkpoint_Type[] { QC_Checkpoint_Type.CheckWhenFinishedAndCalculatedASampleRow, QC_Checkpoint_Type.CheckWhenReCalculatedTheWorksheet };
            QCTargetSampleTypes = new SampleTypeOf26002700[] { SampleTypeOf26002700.Blank_Calibration };
            Actions = new BaseQcActions (
                new IQcAction[]{
                    new BaseQcAction(QC_Action_Type.Default, Name??string.Empty),
                    new BaseQcAction(QC_Action_Type.WarningWithPopupWindow, Name??string.Empty),
                }
            );
        }
    }
}
