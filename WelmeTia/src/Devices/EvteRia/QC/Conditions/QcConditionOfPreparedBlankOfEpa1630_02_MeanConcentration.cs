/*
 * Checks the mean concentration of all finished valid prepared blanks in the worksheet against
 * 0.045 ng/L. Initialize sets this as an inclusive bound, unlike the other limits here. Each check
 * triggered by a prepared blank row recomputes the mean over the whole worksheet, so every such
 * row gets the same answer.
 */
using System.Linq;
using WelmeTia.Devices.EvteRia.Worksheet;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionOfPreparedBlankOfEpa1630_02_MeanConcentration : AbstractQcCondition
    {
        public override bool CheckIfPassedQcCondition(SyrelorWorksheet syrelorWorksheet, SyrelorWorksheetItem syrelorWorksheetItem)
        {
            if (!IsEnabled) return true;

            if (syrelorWorksheet is null) return false;
            if (syrelorWorksheetItem is null) return false;
            // Unfinished or invalid rows pass; a missing worksheet or row fails.
            if (!syrelorWorksheetItem.IsFinishedAndValid) return true;

            // The unit follows the worksheet's IsAqueousMethod, not the row's. If
            // FinishedValidItems holds no prepared blank, Average throws
            // InvalidOperationException.
            double average = syrelorWorksheet.FinishedValidItems
                .Where(r => r.SampleType == SampleTypeOf26002700.Blank_Prepared)
                .Select(r => syrelorWorksheet.IsAqueousMethod ? r.FinalResult_AqueousDefaultNanoGramPerLiter : r.GrossConcentration)
                .Average();

            return IsBelowFloatingValue(average);
        }

        public override string GetDescription()
        {
            return $"Check if the average of Prepared Blank Concentration is lower than {FloatingValue} ng/L.";
        }

        public override void Initialize()
        {
            FloatingValue = 4.5e-2;
            IsIncludingFloatingValue = true;
            Name = $"Average Prepared Blank Concentration should be lower than {FloatingValue} ng/L";
            QCTargetType = QC_Target_Type.SingleSampleRow;
            QcConditionType = QC_Condition_Type.FloatingValue;
            QcCheckpointTypes = Enumerable.Empty<QC_Checkpoint_Type>().Append(QC_Checkpoint_Type.CheckWhenFinishedAndCalculatedASampleRow).Append(QC_Checkpoint_Type.CheckWhenReCalculatedTheWorksheet);
            QCTargetSampleTypes = Enumerable.Empty<SampleTypeOf26002700>().Append(SampleTypeOf26002700.Blank_Prepared);
            // A failure runs only the default action, with no warning.
            Actions = new BaseQcActions (
                new IQcAction[]{
                    new BaseQcAction(QC_Action_Type.Default, Name??string.Empty),
                }
            );
        }
    }
}
