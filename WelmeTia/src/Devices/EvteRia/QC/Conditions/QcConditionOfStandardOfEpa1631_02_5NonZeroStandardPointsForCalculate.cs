/*
 * Checks that enough finished non-zero standard points exist to calculate results, five by
 * default. The standards come from an imported calibration or from the worksheet's own finished
 * valid standards. The check narrows them to labeled values and compares the positive count with
 * IntegerValue. It targets result-bearing sample types, and a failure attaches an action that
 * stops calculating that row's result.
 */
using WelmeTia.Devices.EvteRia.Worksheet;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.EvteRia.QC.Conditions;

/// <summary>
/// QC condition: finished standard points should be at least five non-zero standard points.
/// </summary>
public class QcConditionOfStandardOfEpa1631_02_5NonZeroStandardPointsForCalculate : AbstractQcCondition
{
    /// <summary>
    /// A disabled condition passes and a missing worksheet fails. The row itself is not inspected,
    /// so every targeted row gets the same verdict for a given worksheet.
    /// </summary>
    public override bool CheckIfPassedQcCondition(SyrelorWorksheet? syrelorWorksheet, SyrelorWorksheetItem? syrelorWorksheetItem)
    {
        if (!IsEnabled)
        {
            return true;
        }

        if (syrelorWorksheet is null)
        {
            return false;
        }

        // With an imported calibration, rows are filtered only on IsFinished and the Standard
        // type. Otherwise the worksheet's FinishedValidStandards are used. The Where query is
        // deferred, so Count() and the label lookup each enumerate it again.
        var finishedLabeledValues = syrelorWorksheet.IsUsingImportedCalibration
            ? syrelorWorksheet.ImportedCalibrationSampleRows.Where(a => a.IsFinished && a.SampleType == SampleTypeOf26002700.Standard)
            : syrelorWorksheet.FinishedValidStandards;

        if (finishedLabeledValues is null || finishedLabeledValues.Count() < IntegerValue)
        {
            return false;
        }

        // Labeled values are taken only from the finished standards counted above.
        var finishedLabeledValuesList = SyrelorWorksheet.GetGetLabeledValuesFromStandards(finishedLabeledValues);

        // The label list gets its own length check, because the positive count below is taken from
        // this list, not from the standards.
        if (finishedLabeledValuesList is null || finishedLabeledValuesList.Count < IntegerValue)
        {
            return false;
        }

        return IsAboveIntegerValue(finishedLabeledValuesList.Count(a => a > 0));
    }

    public override string GetDescription()
    {
        return $"Check if there are at least {IntegerValue} finished non-zero standard points for calculating results.";
    }

    public override void Initialize()
    {
        IntegerValue = 5;
        IsIncludingIntegerValue = true;
        Name = $"This worksheet requires at least {IntegerValue} finished standard points to calculate results.";
        QCTargetType = QC_Target_Type.SingleSampleRow;
        QcConditionType = QC_Condition_Type.IntegerValue;
        QcCheckpointTypes =
        [
            QC_Checkpoint_Type.CheckWhenFinishedAndCalculatedASampleRow,
            QC_Checkpoint_Type.CheckWhenReCalculatedTheWorksheet
        ];
        QCTargetSampleTypes =
        [
            SampleTypeOf26002700.IPR,
            SampleTypeOf26002700.OPR,
            SampleTypeOf26002700.MatrixDuplicates,
            SampleTypeOf26002700.MatrixSpike,
            SampleTypeOf26002700.MatrixSpikeDuplicates,
            SampleTypeOf26002700.CRM_LCS,
            SampleTypeOf26002700.RegularSample
        ];
        // DoNotCalculateResultForTheSampleRow is attached, so a failure blocks the result of each
        // sample row of the types listed above.
        Actions = new BaseQcActions(
        [
            new BaseQcAction(QC_Action_Type.Default, $"At least {IntegerValue} finished standard points are required."),
            new BaseQcAction(QC_Action_Type.DoNotCalculateResultForTheSampleRow, $"At least {IntegerValue} finished standard points are required."),
        ]);
    }
}
