/*
 * Checks that a finished, valid prepared-blank row has a concentration under a limit, 0.5 ng/L by
 * default. The value judged depends on the row's method. Initialize sets the limit as not
 * inclusive, along with the labels, checkpoints, target type and actions. CheckIfPassedQcCondition
 * judges one row.
 */
using WelmeTia.Devices.EvteRia.Worksheet;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.EvteRia.QC.Conditions;

/// <summary>
/// QC condition:
/// 1. Prepared Blank Concentration should be lower than the configured value (default 0.5 ng/L).
/// </summary>
public class QcConditionOfPreparedBlankOfEpa1631_01_Concentration : AbstractQcCondition
{
    /// <summary>
    /// A disabled condition passes and a null row fails. An unfinished or invalid row passes, so it
    /// is not marked before it has a result.
    /// </summary>
    public override bool CheckIfPassedQcCondition(SyrelorWorksheet? syrelorWorksheet, SyrelorWorksheetItem? syrelorWorksheetItem)
    {
        if (!IsEnabled)
        {
            return true;
        }

        if (syrelorWorksheetItem is null)
        {
            return false;
        }

        if (!syrelorWorksheetItem.IsFinishedAndValid)
        {
            return true;
        }

        // Aqueous-method rows are judged on FinalResult_AqueousDefaultNanoGramPerLiter and all
        // other rows on GrossConcentration.
        return IsBelowFloatingValue(syrelorWorksheetItem.IsAqueousMethod
            ? syrelorWorksheetItem.FinalResult_AqueousDefaultNanoGramPerLiter
            : syrelorWorksheetItem.GrossConcentration);
    }

    public override string GetDescription()
    {
        return $"Check if Prepared Blank Concentration is lower than {FloatingValue} ng/L.";
    }

    public override void Initialize()
    {
        FloatingValue = 0.5; // ng/L
        // This limit is set as not inclusive, unlike the RPD limits. It is printed without P2
        // because it is a concentration, so 0.5 reads as "0.5 ng/L".
        IsIncludingFloatingValue = false;
        Name = $"Prepared Blank Concentration should be lower than {FloatingValue} ng/L";
        QCTargetType = QC_Target_Type.SingleSampleRow;
        QcConditionType = QC_Condition_Type.FloatingValue;
        QcCheckpointTypes =
        [
            QC_Checkpoint_Type.CheckWhenFinishedAndCalculatedASampleRow,
            QC_Checkpoint_Type.CheckWhenReCalculatedTheWorksheet
        ];
        QCTargetSampleTypes =
        [
            SampleTypeOf26002700.Blank_Prepared
        ];
        Actions = new BaseQcActions(
        [
            new BaseQcAction(QC_Action_Type.Default, Name ?? ""),
            new BaseQcAction(QC_Action_Type.Mark_SampleRow, Name ?? ""),
        ]);
    }
}
