/*
 * Checks that a finished, valid matrix-duplicate row has an RPD under a threshold, 0.20 by
 * default. Initialize fills in the threshold, the labels, the checkpoints, the target sample type
 * and the actions. CheckIfPassedQcCondition then reads that state to pass or fail one row.
 * GetDescription formats the threshold as text each time it is called.
 */
using WelmeTia.Devices.EvteRia.Worksheet;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.EvteRia.QC.Conditions;

/// <summary>
/// QC condition: MD samples should have their RPD below a configured threshold (default 20%).
/// </summary>
public class QcConditionOfMdOfEpa1631_01_RPD : AbstractQcCondition
{
    /// <summary>
    /// The guards run in a fixed order. A disabled condition passes, and a null row fails. A row
    /// that is not yet finished and valid passes, so it is not flagged before it has an RPD.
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

        return IsBelowFloatingValue(syrelorWorksheetItem.RPD);
    }

    public override string GetDescription()
    {
        return $"Check if the RPD of MD samples is lower than {FloatingValue:P2}.";
    }

    public override void Initialize()
    {
        FloatingValue = 0.20; // 20%
        IsFloatingValueDisplayedAsPercentage = true;
        IsIncludingFloatingValue = true;
        // Name formats FloatingValue once, here, so FloatingValue must be set first. A later
        // threshold change shows in GetDescription but not in Name.
        Name = $"MD RPD should be lower than {FloatingValue:P2} ";
        QCTargetType = QC_Target_Type.SingleSampleRow;
        QcConditionType = QC_Condition_Type.FloatingValue;
        QcCheckpointTypes =
        [
            QC_Checkpoint_Type.CheckWhenFinishedAndCalculatedASampleRow,
            QC_Checkpoint_Type.CheckWhenReCalculatedTheWorksheet
        ];
        QCTargetSampleTypes =
        [
            SampleTypeOf26002700.MatrixDuplicates
        ];
        Actions = new BaseQcActions(
        [
            new BaseQcAction(QC_Action_Type.Default, Name ?? ""),
            new BaseQcAction(QC_Action_Type.Mark_SampleRow, Name ?? ""),
        ]);
    }
}
