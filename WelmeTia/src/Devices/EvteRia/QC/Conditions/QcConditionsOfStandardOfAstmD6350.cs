/*
 * Standard-sample conditions for ASTM D6350. Three derive from EPA 1631 standard checks with a
 * lowered point count or a new coefficient-of-determination threshold. The fourth compares each
 * finished standard's result with its labeled value as a ratio. The set class clones all four in
 * order, and the ratio check is tested only at the sample-row and worksheet-recalculation
 * checkpoints.
 */
using WelmeTia.Data.DataProcess;
using WelmeTia.Devices.EvteRia.Worksheet;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionOfStandardOfAstmD6350_01_2NonZeroStandardPointsForStart
        : QcConditionOfStandardOfEpa1631_01_5NonZeroStandardPointsForStart
    {
        public QcConditionOfStandardOfAstmD6350_01_2NonZeroStandardPointsForStart() : base()
        {
            // IntegerValue is set before Actions, so the messages below read "At least 2 non-zero
            // standard points are required."
            IntegerValue = 2;
            // Besides the warning and the popup, the Suspend_Run action makes NeedsToSuspendRun
            // true when this condition fails.
            Actions = new BaseQcActions(
            [
                new BaseQcAction(
                    Types.QC_Action_Type.Default,
                    $"At least {IntegerValue} non-zero standard points are required."),

                new BaseQcAction(
                    Types.QC_Action_Type.WarningWithPopupWindow,
                    $"At least {IntegerValue} non-zero standard points are required."),

                new BaseQcAction(
                    Types.QC_Action_Type.Suspend_Run,
                    $"At least {IntegerValue} non-zero standard points are required."),
            ]);
        }
    }

    public class QcConditionOfStandardOfAstmD6350_02_5NonZeroStandardPointsForCalculate
        : QcConditionOfStandardOfEpa1631_02_5NonZeroStandardPointsForCalculate
    {
        public QcConditionOfStandardOfAstmD6350_02_5NonZeroStandardPointsForCalculate() : base()
        {
            // Only IntegerValue changes, to 2; the actions come from the base class.
            IntegerValue = 2;
        }
    }

    public class QcConditionOfStandardOfAstmD6350_03_CoefficientOfDetermination
        : QcConditionOfStandardOfEpa1631_05_CoefficientOfDetermination
    {
        public QcConditionOfStandardOfAstmD6350_03_CoefficientOfDetermination() : base()
        {
            // Sets FloatingValue to 0.99 for the inherited coefficient-of-determination check.
            FloatingValue = 0.99;
        }
    }

    public class QcConditionOfStandardOfAstmD6350_04_FinalResultShiftFromLabeledValue
        : AbstractQcCondition
    {
        public override bool CheckIfPassedQcCondition(
            SyrelorWorksheet? syrelorWorksheet,
            SyrelorWorksheetItem? syrelorWorksheetItem)
        {
            // A disabled condition passes before any argument is looked at.
            if (!IsEnabled)
                return true;

            // Missing arguments fail the check rather than pass it.
            if (syrelorWorksheet == null || syrelorWorksheetItem == null)
                return false;

            var validStandards = syrelorWorksheet.FinishedValidStandards;
            // A null list, or fewer than two finished valid standards, counts as a pass.
            if (validStandards == null || validStandards.Count < 2)
                return true;

            // Much shift between the standards with valid results and the measured LabValue for the current sample results
            if (!syrelorWorksheetItem.IsFinishedAndValid)
                return true;

            // Aqueous rows use the result in ng/L; other rows use GrossConcentration.
            double finalResult = syrelorWorksheetItem.IsAqueousMethod
                ? syrelorWorksheetItem.FinalResult_AqueousDefaultNanoGramPerLiter
                : syrelorWorksheetItem.GrossConcentration;



            // Non-aqueous rows scale the labeled value by the gaseous unit coefficient to match
            // the final unit; aqueous rows use it as it is.
            double labelValue = syrelorWorksheetItem.LabeledValue * (syrelorWorksheetItem.IsAqueousMethod ? 1d : Calculations.Coefficient_LabeledUnit_To_FinalUnit_Gaseous);
            // Example: an aqueous result of 9.5 against a labeled 10 gives 0.95, which is inside
            // 0.9 to 1.1, so it passes; 11.5 gives 1.15 and fails. A labeled value of 0 yields
            // infinity or NaN rather than an exception.
            double shift = finalResult / labelValue;

            // Initialize sets both bound-inclusion flags to true for this range test.
            return IsWithinFloatingValueRange(shift);
        }

        /// <summary>
        /// Returns the same text as Name, formatted from the current range.
        /// </summary>
        public override string GetDescription()
        {
            return $"The final result of standard samples should be within the specified range " +
                              $"({FloatingValueRange.Min:P2} to {FloatingValueRange.Max:P2}) of labeled value.";
        }

        public override void Initialize()
        {
            // The range is set first because Name below formats it; with P2, 0.9 shows as 90.00%,
            // with spacing that depends on culture.
            FloatingValueRange = new DataPoint(0.9, 1.1);
            IsFloatingValueRangeDisplayedAsPercentage = true;
            IsIncludingHighBoundOfFloatingValueRange = true;
            IsIncludingLowBoundOfFloatingValueRange = true;

            Name = $"The final result of standard samples should be within the specified range " +
                              $"({FloatingValueRange.Min:P2} to {FloatingValueRange.Max:P2}) of labeled value.";
            // Single-row targeting with exactly one sample type places this condition in
            // GetQcConditionsForSampleType(Standard), not in the worksheet set.
            QCTargetType = Types.QC_Target_Type.SingleSampleRow;
            QcConditionType = Types.QC_Condition_Type.FloatingValueRange;
            // CheckIfPassedQcConditions considers this condition only when the caller's checkpoint
            // list contains at least one of these two.
            QcCheckpointTypes =
            [
                // If this condition fails, an auto re-calculation process might be needed before getting the finalResult.
                Types.QC_Checkpoint_Type.CheckWhenFinishedAndCalculatedASampleRow,
                Types.QC_Checkpoint_Type.CheckWhenReCalculatedTheWorksheet,
            ];

            QCTargetSampleTypes = [Types.SampleTypeOf26002700.Standard];

            // With one Default action, NeedsToSendWarning is the only Needs flag a failure sets.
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
    /// QC of standards
    /// </summary>
    public class QcConditionsOfStandardOfAstmD6350 : BaseQcConditions
    {
        public QcConditionsOfStandardOfAstmD6350() : base()
        {
            // Added in this order through cloning AddCondition, so descriptions and
            // failed-condition lists follow this order.
            AddCondition(new QcConditionOfStandardOfAstmD6350_01_2NonZeroStandardPointsForStart());
            AddCondition(new QcConditionOfStandardOfAstmD6350_02_5NonZeroStandardPointsForCalculate());
            AddCondition(new QcConditionOfStandardOfAstmD6350_03_CoefficientOfDetermination());
            AddCondition(new QcConditionOfStandardOfAstmD6350_04_FinalResultShiftFromLabeledValue());
        }
    }
}
