/*
 * OPR conditions for ASTM D6350: the IPR labeled-value check retargeted to OPR rows, and the EPA
 * 2457 IPR-to-OPR time-span check reused unchanged, both added to the OPR set.
 */
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionOfOprOfAstmD6350_01_FinalResultShiftFromLabeledValue
        : QcConditionOfIprOfAstmD6350_01_FinalResultShiftFromLabeledValue
    {
        public QcConditionOfOprOfAstmD6350_01_FinalResultShiftFromLabeledValue() : base()
        {
            // Name is rebuilt from FloatingValueRange as it stands after the base constructor; the
            // range and the check logic stay inherited.
            Name = $"The final result of OPR samples should be within the specified range " +
                              $"({FloatingValueRange.Min:P2} to {FloatingValueRange.Max:P2}) of labeled value.";

            // With OPR as its only sample type, sample-type filtering in BaseQcConditions matches
            // this condition against OPR rows and no longer against IPR rows.
            QCTargetSampleTypes = [Types.SampleTypeOf26002700.OPR];
        }

        public override string GetDescription()
        {
            return $"Check if the shift between the final result of OPR samples and the labeled value " +
                   $"falls within the specified range of {FloatingValueRange.Min:P2} to {FloatingValueRange.Max:P2}.";
        }
    }

    public class QcConditionOfOprOfAstmD6350_02_IprOprTimeSpan
        : QcConditionOfOprOfEpa2457_02_IprOprTimeSpan
    {

    }

    /// <summary>
    /// Quality control for OPR, Ongoing Precision and Recovery.
    /// </summary>
    public class QcConditionsOfOprOfAstmD6350 : BaseQcConditions
    {
        public QcConditionsOfOprOfAstmD6350() : base()
        {
            // OPR should have a result with 90%-110% of the labeled value.
            AddCondition(new QcConditionOfOprOfAstmD6350_01_FinalResultShiftFromLabeledValue());

            AddCondition(new QcConditionOfOprOfAstmD6350_02_IprOprTimeSpan());
        }
    }
}
