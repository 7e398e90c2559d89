using WelmeTia.Data.DataProcess;
using WelmeTia.Devices.EvteRia.Worksheet;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    /// <summary>
    /// Passes when the IPR result divided by its labeled value lies within the range, for example
    /// 9.5 / 10 = 0.95, which is inside 0.9 to 1.1.
    /// </summary>
    public class QcConditionOfIprOfAstmD6350_01_FinalResultShiftFromLabeledValue
        : AbstractQcCondition
    {
        public override bool CheckIfPassedQcCondition(
            SyrelorWorksheet? syrelorWorksheet,
            SyrelorWorksheetItem? syrelorWorksheetItem)
        {
            if (!IsEnabled)
                return true;

            // A missing worksheet or row counts as a failure, not a skip.
            if (syrelorWorksheet == null || syrelorWorksheetItem == null)
                return false;

            var validStandards = syrelorWorksheet.FinishedValidStandards;
            // With fewer than two valid standards there is no usable calibration, so the check is
            // skipped as passed.
            if (validStandards == null || validStandards.Count < 2)
                return true;

            // Much shift between the standards with valid results and the measured LabValue for the current sample results
            if (!syrelorWorksheetItem.IsFinishedAndValid)
                return true;

            // Aqueous methods compare the result in ng/L; other methods compare the gross
            // concentration (ng/m3) against the labeled value (ng/L) scaled to ng/m3.
            double finalResult = syrelorWorksheetItem.IsAqueousMethod
                ? syrelorWorksheetItem.FinalResult_AqueousDefaultNanoGramPerLiter
                : syrelorWorksheetItem.GrossConcentration;



            double labelValue = syrelorWorksheetItem.LabeledValue * (syrelorWorksheetItem.IsAqueousMethod ? 1d : Calculations.Coefficient_LabeledUnit_To_FinalUnit_Gaseous);
            double shift = finalResult / labelValue;

            return IsWithinFloatingValueRange(shift);
        }

        public override string GetDescription()
        {
            return $"Check if the shift between the final result of IPR samples and the labeled value " +
                   $"falls within the specified range of {FloatingValueRange.Min:P2} to {FloatingValueRange.Max:P2}.";
        }

        public override void Initialize()
        {
            // Both bounds are inclusive, so ratios of exactly 0.9 or 1.1 pass.
            FloatingValueRange = new DataPoint(0.9, 1.1);
            IsFloatingValueRangeDisplayedAsPercentage = true;
            IsIncludingHighBoundOfFloatingValueRange = true;
            IsIncludingLowBoundOfFloatingValueRange = true;

            Name = $"The final result of IPR samples should be within the specified range " +
                              $"({FloatingValueRange.Min:P2} to {FloatingValueRange.Max:P2}) of labeled value.";
            QCTargetType = Types.QC_Target_Type.SingleSampleRow;
            QcConditionType = Types.QC_Condition_Type.FloatingValueRange;
            QcCheckpointTypes =
            [
                // If this condition fails, an auto re-calculation process might be needed before getting the finalResult.
                Types.QC_Checkpoint_Type.CheckWhenFinishedAndCalculatedASampleRow,
                Types.QC_Checkpoint_Type.CheckWhenReCalculatedTheWorksheet,
            ];

            QCTargetSampleTypes = [Types.SampleTypeOf26002700.IPR];

            Actions
                = new BaseQcActions(
                [
                    new BaseQcAction(
                        Types.QC_Action_Type.Default,
                        Name ?? ""),

                ]);
        }
    }

    /// <summary>
    /// Quality control of IPR, Initial Precision and Recovery.
    /// </summary>
    public class QcConditionsOfIprOfAstmD6350 : BaseQcConditions
    {
        public QcConditionsOfIprOfAstmD6350() : base()
        {
            // IPR should have a result with 90%-110% of the labeled value.
            AddCondition(new QcConditionOfIprOfAstmD6350_01_FinalResultShiftFromLabeledValue());
        }

    }
}
