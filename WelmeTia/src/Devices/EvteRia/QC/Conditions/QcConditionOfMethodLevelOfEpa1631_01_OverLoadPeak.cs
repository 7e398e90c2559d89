/*
 * Fails a finished valid row whose peak the worksheet item reports as overloaded. It applies to
 * every sample type listed in Initialize, from clean and blank rows to regular samples. It runs
 * only when a row finishes and is calculated, not on worksheet recalculation, and it judges by the
 * row's IsOverloaded flag alone.
 */
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Utilities;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionOfMethodLevelOfEpa1631_01_OverLoadPeak : AbstractQcCondition
    {
        public override bool CheckIfPassedQcCondition(SyrelorWorksheet syrelorWorksheet, SyrelorWorksheetItem syrelorWorksheetItem)
        {
            if (!IsEnabled) return true;

            if (syrelorWorksheetItem is null) return false;
            // Unfinished or invalid rows pass; a missing row fails.
            if (!syrelorWorksheetItem.IsFinishedAndValid) return true;

            return !syrelorWorksheetItem.IsOverloaded;
        }

        public override string GetDescription()
        {
            return $"Check if the peak is overloaded. If the peak is overloaded, it indicates that the concentration of the analyte in the sample exceeds the lower and the upper limit of quantification, which may lead to inaccurate results. This QC condition helps to identify such cases and ensure the reliability of the analytical results.";
        }

        public override void Initialize()
        {
            Name = $"Overload Peak";
            // The target type is the multi-row one, although each call judges a single row.
            QCTargetType = QC_Target_Type.MultipleSampleRowsOrTheWholeWorksheet;
            // There is no numeric comparison, so no FloatingValue limit is configured.
            QcConditionType = QC_Condition_Type.NotANumericOrDateTimeCondition;
            QcCheckpointTypes = new QC_Checkpoint_Type[] { QC_Checkpoint_Type.CheckWhenFinishedAndCalculatedASampleRow };
            QCTargetSampleTypes = new SampleTypeOf26002700[] {
                SampleTypeOf26002700.Clean,
                SampleTypeOf26002700.Blank_Calibration,
                SampleTypeOf26002700.Blank_Prepared,
                SampleTypeOf26002700.Standard,
                SampleTypeOf26002700.IPR,
                SampleTypeOf26002700.OPR,
                SampleTypeOf26002700.MatrixDuplicates,
                SampleTypeOf26002700.MatrixSpike,
                SampleTypeOf26002700.MatrixSpikeDuplicates,
                SampleTypeOf26002700.CRM_LCS,
                SampleTypeOf26002700.RegularSample
            };
            // A failure lists three actions: Flush, the default action and invalidation of the
            // row, each carrying the condition name.
            Actions = new BaseQcActions (
                new IQcAction[]{
                    new BaseQcAction(QC_Action_Type.Flush, Name??string.Empty),
                    new BaseQcAction(QC_Action_Type.Default, Name??string.Empty),
                    new BaseQcAction(QC_Action_Type.InvalidateTheSampleRow, Name??string.Empty),
                }
            );
        }
    }
}
