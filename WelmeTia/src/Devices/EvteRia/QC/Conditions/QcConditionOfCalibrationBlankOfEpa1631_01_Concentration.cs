/*
 * Checks one calibration blank row against a fixed concentration limit. Initialize sets that limit
 * to 0.05 ng/L as an exclusive bound and applies the condition to calibration blank rows. The
 * check runs when a row finishes and when the worksheet is recalculated, and
 * CheckIfPassedQcCondition compares the row's value with the limit.
 */
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Utilities;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionOfCalibrationBlankOfEpa1631_01_Concentration : AbstractQcCondition
    {
        public override bool CheckIfPassedQcCondition(SyrelorWorksheet syrelorWorksheet, SyrelorWorksheetItem syrelorWorksheetItem)
        {
            if (!IsEnabled) return true;

            if (syrelorWorksheetItem is null) return false;
            // Rows not yet finished and valid are not judged, so they pass; only a missing row
            // fails.
            if (!syrelorWorksheetItem.IsFinishedAndValid) return true;

            // Aqueous rows are compared by their ng/L final result, other rows by gross
            // concentration.
            return IsBelowFloatingValue(syrelorWorksheetItem.IsAqueousMethod ? syrelorWorksheetItem.FinalResult_AqueousDefaultNanoGramPerLiter : syrelorWorksheetItem.GrossConcentration);
        }

        public override string GetDescription()
        {
            return $"Check if the calibration blank peak is lower than {FloatingValue} ng/L.";
        }

        public override void Initialize()
        {
            FloatingValue = 0.05;
            IsIncludingFloatingValue = false;
            Name = $"Calibration blank peak should be lower than {FloatingValue} ng/L";
            QCTargetType = QC_Target_Type.SingleSampleRow;
            QcConditionType = QC_Condition_Type.FloatingValue;
            QcCheckpointTypes = new QC_Checkpoint_Type[] { QC_Checkpoint_Type.CheckWhenFinishedAndCalculatedASampleRow, QC_Checkpoint_Type.CheckWhenReCalculatedTheWorksheet };
            QCTargetSampleTypes = new SampleTypeOf26002700[] { SampleTypeOf26002700.Blank_Calibration };
            Actions = new BaseQcActions (
                new IQcAction[]{
                    new BaseQcAction(QC_Action_Type.Default, Name??string.Empty),
                    new BaseQcAction(QC_Action_Type.Mark_SampleRow, Name??string.Empty),
                }
            );
        }
    }
}
