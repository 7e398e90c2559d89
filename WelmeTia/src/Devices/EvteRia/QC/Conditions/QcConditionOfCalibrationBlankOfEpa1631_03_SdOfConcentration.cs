/*
 * Checks the standard deviation of the worksheet's finished valid calibration blanks against 0.01
 * ng/L, set in Initialize as an exclusive bound. Like the mean check, it ignores the row argument
 * and reads a value the worksheet computes, so each calibration blank row sees the same result. A
 * failure adds a popup warning to the default action.
 */
using System;
using System.Linq;
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Utilities;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionOfCalibrationBlankOfEpa1631_03_SdOfConcentration : AbstractQcCondition
    {
        public override bool CheckIfPassedQcCondition(SyrelorWorksheet syrelorWorksheet, SyrelorWorksheetItem syrelorWorksheetItem)
        {
            if (!IsEnabled) return true;

            if (syrelorWorksheet is null) return false;
            // A standard deviation needs at least two values, so with zero or one finished valid
            // blank the check passes.
            if (syrelorWorksheet.FinishedValidCalibrationBlanks.Count < 2) return true;

            double sd = syrelorWorksheet.StandardDeviationOfFinishedValidCalibrationBlanks_FinalResultsOrGrossConcentration;

            return IsBelowFloatingValue(sd);
        }

        public override string GetDescription()
        {
            return $"Check if the standard deviation of the calibration blank is lower than {FloatingValue} ng/L.";
        }

        public override void Initialize()
        {
            // 0.01 ng/L, shown as 0.01 in the name and description.
            FloatingValue = 1.0e-2;
            IsIncludingFloatingValue = false;
            Name = $"Standard deviation of calibration blank should be lower than {FloatingValue} ng/L";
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
