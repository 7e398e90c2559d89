using WelmeTia.Data.DataProcess;
using WelmeTia.Devices.EvteRia.Worksheet;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.EvteRia.QC.Conditions;

/// <summary>
/// QC condition: standard sample recovery should be within the configured range (default 75% - 125%).
/// This is a warning condition, which will not block the calculation of the worksheet.
/// </summary>
public class QcConditionOfStandardOfEpa1631_03_RecoveryRange : AbstractQcCondition
{
    /// <summary>
    /// Both the worksheet and the row are needed, and either being null fails the rule.
    /// </summary>
    public override bool CheckIfPassedQcCondition(SyrelorWorksheet? syrelorWorksheet, SyrelorWorksheetItem? syrelorWorksheetItem)
    {
        if (!IsEnabled)
        {
            return true;
        }

        if (syrelorWorksheet is null || syrelorWorksheetItem is null)
        {
            return false;
        }

        // With fewer than 2 finished, valid standards the rule passes, so early standards cannot
        // suspend the run.
        var stdPts = syrelorWorksheet.FinishedValidStandards;

        // If there are less than 2 no-zero standard points, do not check
        if (stdPts is null || stdPts.Count < 2)
        {
            return true;
        }

        // !!! If the row is unfinished, return true. Otherwise, it will block the form
        if (!syrelorWorksheetItem.IsFinishedAndValid)
        {
            return true;
        }

        // Both bounds are inclusive, so recoveries from 0.75 to 1.25 pass.
        return IsWithinFloatingValueRange(syrelorWorksheetItem.Recovery);
    }

    public override string GetDescription()
    {
        return $"Check if the recovery of standard samples falls within the specified range of {FloatingValueRange.Min:P2} to {FloatingValueRange.Max:P2}.";
    }

    public override void Initialize()
    {
        FloatingValueRange = new DataPoint(0.75, 1.25); // 75% - 125%
        IsFloatingValueRangeDisplayedAsPercentage = true;
        IsIncludingHighBoundOfFloatingValueRange = true;
        IsIncludingLowBoundOfFloatingValueRange = true;
        Name = $"Standard Recovery Range should be between {FloatingValueRange.Min:P2} and {FloatingValueRange.Max:P2} ";
        QCTargetType = QC_Target_Type.SingleSampleRow;
        QcConditionType = QC_Condition_Type.FloatingValueRange;
        QcCheckpointTypes =
        [
            QC_Checkpoint_Type.CheckWhenFinishedAndCalculatedASampleRow,
            QC_Checkpoint_Type.CheckWhenReCalculatedTheWorksheet
        ];
        QCTargetSampleTypes =
        [
            SampleTypeOf26002700.Standard
        ];
        // On failure the user is warned and the run is suspended.
        Actions = new BaseQcActions(
        [
            new BaseQcAction(QC_Action_Type.Default, Name ?? ""),
            new BaseQcAction(QC_Action_Type.WarningWithPopupWindow, Name ?? ""),
            new BaseQcAction(QC_Action_Type.Suspend_Run, Name ?? ""),
        ]);
    }
}
