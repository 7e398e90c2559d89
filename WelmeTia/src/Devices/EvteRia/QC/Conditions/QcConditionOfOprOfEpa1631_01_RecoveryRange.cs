/*
 * Checks that a finished, valid OPR row has a Recovery inside a range, 0.77 to 1.23 by default.
 * Initialize stores that range with both bounds marked inclusive, along with the labels,
 * checkpoints, target type and actions. CheckIfPassedQcCondition applies the range to one row, and
 * GetDescription formats the range when called.
 */
using WelmeTia.Data.DataProcess;
using WelmeTia.Devices.EvteRia.Worksheet;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.EvteRia.QC.Conditions;

/// <summary>
/// QC condition: OPR sample recovery should be within the configured range (default 77% - 123%).
/// </summary>
public class QcConditionOfOprOfEpa1631_01_RecoveryRange : AbstractQcCondition
{
    /// <summary>
    /// A disabled condition passes and a null row fails. A row that is not finished and valid
    /// passes until its Recovery exists.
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
        return $"Check if the recovery of OPR samples " +
            $"falls within the specified range of {FloatingValueRange.Min:P2}  to  {FloatingValueRange.Max:P2}.";
    }

    public override void Initialize()
    {
        // With P2 formatting, these bounds print as 77.00% and 123.00% in an en-US culture.
        FloatingValueRange = new DataPoint(0.77, 1.23); // 77% - 123%
        IsFloatingValueRangeDisplayedAsPercentage = true;
        IsIncludingHighBoundOfFloatingValueRange = true;
        IsIncludingLowBoundOfFloatingValueRange = true;
        Name = $"OPR Recovery Range should be between {FloatingValueRange.Min:P2}  and  {FloatingValueRange.Max:P2} ";
        QCTargetType = QC_Target_Type.SingleSampleRow;
        QcConditionType = QC_Condition_Type.FloatingValueRange;
        QcCheckpointTypes =
        [
            QC_Checkpoint_Type.CheckWhenFinishedAndCalculatedASampleRow,
            QC_Checkpoint_Type.CheckWhenReCalculatedTheWorksheet
        ];
        QCTargetSampleTypes =
        [
            SampleTypeOf26002700.OPR
        ];
        // A failure here raises a popup warning, where the MS and MSD recovery conditions mark the
        // sample row instead.
        Actions = new BaseQcActions(
        [
            new BaseQcAction(QC_Action_Type.Default, Name ?? ""),
            new BaseQcAction(QC_Action_Type.WarningWithPopupWindow, Name ?? "")
        ]);
    }
}
