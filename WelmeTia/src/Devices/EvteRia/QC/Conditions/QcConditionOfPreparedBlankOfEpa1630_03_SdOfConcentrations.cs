/*
 * Checks the spread of all finished valid prepared blank concentrations in the worksheet against
 * 0.015 ng/L, an exclusive bound set in Initialize. The mean is computed first and then reused in
 * a second pass over the same filtered values, so each check walks the worksheet items twice.
 * Every prepared blank row that triggers the check gets the same result. A failure adds a popup
 * warning to the default action.
 */
using System;
using System.Linq;
using WelmeTia.Devices.EvteRia.Worksheet;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionOfPreparedBlankOfEpa1630_03_SdOfConcentrations : AbstractQcCondition
    {
        public override bool CheckIfPassedQcCondition(SyrelorWorksheet syrelorWorksheet, SyrelorWorksheetItem syrelorWorksheetItem)
        {
            if (!IsEnabled) return true;

            if (syrelorWorksheet is null) return false;
            if (syrelorWorksheetItem is null) return false;
            // Unfinished or invalid rows pass; a missing worksheet or row fails.
            if (!syrelorWorksheetItem.IsFinishedAndValid) return true;

            // Calculate the sd:
            //
            //       _______________________________________
            //      /  (Value1 - Average)^2 + (Value2 - Average)^2 + ... + (ValueN - Average)^2
            // \   / --------------------------------------------------------------------------
            //  \ /                                     N
            //
            //
            double average = syrelorWorksheet.FinishedValidItems
                .Where(r => r.SampleType == SampleTypeOf26002700.Blank_Prepared)
                .Select(r => syrelorWorksheet.IsAqueousMethod ? r.FinalResult_AqueousDefaultNanoGramPerLiter : r.GrossConcentration)
                .Average();
            // Population standard deviation. For example, blanks of 0.01 and 0.03 give a mean of
            // 0.02, squared deviations of 0.0001 each, a mean of those of 0.0001 and an sd of
            // 0.01. A single blank gives 0, and no blank at all makes Average throw
            // InvalidOperationException.
            double sd = Math.Sqrt(
                syrelorWorksheet.FinishedValidItems
                .Where(r => r.SampleType == SampleTypeOf26002700.Blank_Prepared)
                .Select(r => syrelorWorksheet.IsAqueousMethod ? r.FinalResult_AqueousDefaultNanoGramPerLiter : r.GrossConcentration)
                .Select(value => Math.Pow(value - average, 2))
                .Average()
            );

            // The sd of 0.01 from that example passes the 0.015 limit.
            return IsBelowFloatingValue(sd);
        }

        public override string GetDescription()
        {
            return $"Check if SD of Prepared Blank Concentration is lower than {FloatingValue} ng/L.";
        }

        public override void Initialize()
        {
            FloatingValue = 1.5e-2;
            IsIncludingFloatingValue = false;
            Name = $"SD of Prepared Blank Concentration should be lower than {FloatingValue} ng/L";
            QCTargetType = QC_Target_Type.SingleSampleRow;
            QcConditionType = QC_Condition_Type.FloatingValue;
            QcCheckpointTypes = Enumerable.Empty<QC_Checkpoint_Type>().Append(QC_Checkpoint_Type.CheckWhenFinishedAndCalculatedASampleRow).Append(QC_Checkpoint_Type.CheckWhenReCalculatedTheWorksheet);
            QCTargetSampleTypes = Enumerable.Empty<SampleTypeOf26002700>().Append(SampleTypeOf26002700.Blank_Prepared);
            Actions = new BaseQcActions (
                new IQcAction[]{
                    new BaseQcAction(QC_Action_Type.Default, Name??string.Empty),
                    new BaseQcAction(QC_Action_Type.WarningWithPopupWindow, Name??string.Empty),
                }
            );
        }
    }
}
