/*
 * Checks that a finished, valid matrix-spike-duplicate row has an RPD under a threshold, 0.24 by
 * default. Initialize sets the threshold, its inclusive flag, the labels, the checkpoints, the
 * target type and the actions. CheckIfPassedQcCondition reads those values to judge one row, and
 * GetDescription formats the threshold at call time.
 */
using WelmeTia.Devices.EvteRia.Worksheet;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.EvteRia.QC.Conditions;

/// <summary>
/// QC condition: MSD samples should have their RPD lower than a configured threshold (default 24%).
/// </summary>
public class QcConditionOfMsdOfEpa1631_01_RPD : AbstractQcCondition
{
    /// <summary>
    /// A disabled condition passes and a null row fails. A row that is not finished and valid
    /// passes, so a row still being measured is not marked.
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
        return $"Check if the RPD of MSD samples is lower than {FloatingValue:P2}.";
    }

    public override void Initialize()
    {
        FloatingValue = 0.24; // 24%
        IsFloatingValueDisplayedAsPercentage = true;
        IsIncludingFloatingValue = true;
        // FloatingValue has to be set before this line because Name captures it here. With P2,
        // 0.24 is shown as 24.00%.
        Name = $"MSD RPD should be lower than {FloatingValue:P2} ";
        QCTargetType = QC_Target_Type.SingleSampleRow;
        QcConditionType = QC_Condition_Type.FloatingValue;
        QcCheckpointTypes =
        [
            QC_Checkpoint_Type.CheckWhenFinishedAndCalculatedASampleRow,
            QC_Checkpoint_Type.CheckWhenReCalculatedTheWorksheet
        ];
        QCTargetSampleTypes =
        [
            SampleTypeOf26002700.MatrixSpikeDuplicates
        ];
        Actions = new BaseQcActions(
        [
            new BaseQcAction(QC_Action_Type.Default, Name ?? ""),
            new BaseQcAction(QC_Action_Type.Mark_SampleRow, Name ?? ""),
        ]);
    }
}
