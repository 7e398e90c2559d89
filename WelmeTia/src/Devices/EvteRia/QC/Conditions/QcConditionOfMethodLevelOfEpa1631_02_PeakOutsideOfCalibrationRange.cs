/*
 * Fails a finished valid row whose concentration lies above that of the highest finished valid
 * standard. Only the upper end is tested, so a value below the lowest standard still passes. It
 * applies to IPR, OPR, matrix, CRM/LCS and regular sample rows, not to blanks or standards. It
 * runs when a row finishes and when the worksheet is recalculated.
 */
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Utilities;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionOfMethodLevelOfEpa1631_02_PeakOutsideOfCalibrationRange : AbstractQcCondition
    {
        public override bool CheckIfPassedQcCondition(SyrelorWorksheet syrelorWorksheet, SyrelorWorksheetItem syrelorWorksheetItem)
        {
            if (!IsEnabled) return true;

            if (syrelorWorksheet is null) return false;
            if (syrelorWorksheetItem is null) return false;
            if (!syrelorWorksheetItem.IsFinishedAndValid) return true;
            // With fewer than two finished valid standards there is nothing to compare against, so
            // the row passes.
            if (syrelorWorksheet.NumberOfStandards_FinishedValid < 2) return true;

            var standard = syrelorWorksheet.TheHighestStandard_FinishedValid;
            // Two or more standards but no highest one returned fails the row.
            if (standard is null) return false;

            var peakConcentration = syrelorWorksheetItem.IsAqueousMethod ? syrelorWorksheetItem.FinalResult_AqueousDefaultNanoGramPerLiter : syrelorWorksheetItem.GrossConcentration;
            // The row's IsAqueousMethod flag picks the unit for both values, so the standard is
            // read the same way as the row.
            var standardPointConcentration = syrelorWorksheetItem.IsAqueousMethod ? standard.FinalResult_AqueousDefaultNanoGramPerLiter : standard.GrossConcentration;

            // Passes when the row is at or below the standard within 1e-12; for example, 5.0
            // against 5.0 passes and 5.1 fails.
            return NumericTools.DblEqualOrLower(peakConcentration, standardPointConcentration, 1e-12);
        }

        public override string GetDescription()
        {
            return $"Check if the peak is above of the calibration range.";
        }

        public override void Initialize()
        {
            Name = $"Peak Outside of Calibration Range";
            QCTargetType = QC_Target_Type.MultipleSampleRowsOrTheWholeWorksheet;
            QcConditionType = QC_Condition_Type.NotANumericOrDateTimeCondition;
            QcCheckpointTypes = new QC_Checkpoint_Type[] { 
                QC_Checkpoint_Type.CheckWhenFinishedAndCalculatedASampleRow,
                QC_Checkpoint_Type.CheckWhenReCalculatedTheWorksheet 
            };
            QCTargetSampleTypes = new SampleTypeOf26002700[] {
                SampleTypeOf26002700.IPR,
                SampleTypeOf26002700.OPR,
                SampleTypeOf26002700.MatrixDuplicates,
                SampleTypeOf26002700.MatrixSpike,
                SampleTypeOf26002700.MatrixSpikeDuplicates,
                SampleTypeOf26002700.CRM_LCS,
                SampleTypeOf26002700.RegularSample
            };
            Actions = new BaseQcActions (
                new IQcAction[]{
                    new BaseQcAction(QC_Action_Type.Default, Name??string.Empty),
                    new BaseQcAction(QC_Action_Type.Mark_SampleRow, Name??string.Empty),
                }
            );
        }
    }
}
