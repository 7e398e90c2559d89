/*
 * Checks that a finished, valid matrix-spike-duplicate row has a Recovery inside a range, 0.71 to
 * 1.25 by default, with both bounds marked inclusive. Initialize stores that range and the labels,
 * checkpoints, target type and actions. CheckIfPassedQcCondition applies the range to one row, and
 * GetDescription formats the range when called.
 */
using WelmeTia.Data.DataProcess;
using WelmeTia.Devices.EvteRia.Worksheet;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.EvteRia.QC.Conditions;

/// <summary>
/// QC condition: MSD sample recovery should be within the configured range (default 71% - 125%).
/// </summary>
public class QcConditionOfMsdOfEpa1631_02_RecoveryRange : AbstractQcCondition
{
    /// <summary>
    /// A disabled condition passes and a null row fails. Unfinished or invalid rows pass until they
    /// have a Recovery.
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

        return IsWithinFloatingValueRange(syrelorWorksheetItem.Recovery);
    }

    public override string GetDescription()
    {
        return $"Check if the recovery of MSD samples " +
            $"falls within the specified range of {FloatingValueRange.Min:P2} to {FloatingValueRange.Max:P2}.";
    }

    public override void Initialize()
    {
        // The Min and Max of this DataPoint are read by both Name and GetDescription, so they must
        // be set before Name.
        FloatingValueRange = new DataPoint(0.71, 1.25); // 71% - 125%
        IsFloatingValueRangeDisplayedAsPercentage = true;
        IsIncludingHighBoundOfFloatingValueRange = true;
        IsIncludingLowBoundOfFloatingValueRange = true;
        Name = $"MSD Recovery Range should be between {FloatingValueRange.Min:P2} and {FloatingValueRange.Max:P2} ";
        QCTargetType = QC_Target_Type.SingleSampleRow;
        QcConditionType = QC_Condition_Type.FloatingValueRange;
        QcCheckpointTypes =
        [
            QC_Checkpoint_Type.CheckWhenFinishedAndCalculatedASampleRow,
            QC_Checkpoint_Type.CheckWhenReCalculatedTheWorksheet
        ];
        // The MSD RPD condition also targets MatrixSpikeDuplicates, so an MSD row is judged on
        // both its recovery and its RPD.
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
