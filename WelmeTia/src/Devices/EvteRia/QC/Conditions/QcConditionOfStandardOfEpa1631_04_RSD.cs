/*
 * Checks, on standard rows, that a finished, valid row's RSD is under a threshold, 0.15 by
 * default. The check applies only once the worksheet has at least three finished valid standards.
 * Initialize sets the threshold, its inclusive flag, the labels, the checkpoints, the target type
 * and actions that include suspending the run.
 */
using WelmeTia.Devices.EvteRia.Worksheet;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.EvteRia.QC.Conditions;

/// <summary>
/// QC condition: standard sample RSD should be lower than the configured value (default 15%).
/// </summary>
public class QcConditionOfStandardOfEpa1631_04_RSD : AbstractQcCondition
{
    /// <summary>
    /// A disabled condition passes. A missing worksheet or row fails, because both the worksheet
    /// gate and the row's RSD are needed.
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

        // The gate counts the whole worksheet's finished valid standards, not this row. With only
        // 2 of them, a row with an RSD of 0.40 still passes.
        var stdPts = syrelorWorksheet.FinishedValidStandards;

        // If there are less than 3 no-zero standard points, do not check
        if (stdPts is null || stdPts.Count < 3)
        {
            return true;
        }

        // !!! If the row is unfinished, return true. Otherwise, it will block the form
        if (!syrelorWorksheetItem.IsFinishedAndValid)
        {
            return true;
        }

        // By this point the worksheet gate and the row-state check have both been cleared. The
        // row's own RSD is compared with FloatingValue, which is marked inclusive.
        return IsBelowFloatingValue(syrelorWorksheetItem.RSD);
    }

    public override string GetDescription()
    {
        return $"Check if the RSD of standard samples is lower than the specified value of {FloatingValue:P2}.";
    }

    public override void Initialize()
    {
        // With P2 formatting, this value is shown as 15.00% in Name and GetDescription.
        FloatingValue = 0.15; // 15%
        IsFloatingValueDisplayedAsPercentage = true;
        IsIncludingFloatingValue = true;
        Name = $"Standard RSD should be lower than {FloatingValue:P2}";
        QCTargetType = QC_Target_Type.SingleSampleRow;
        QcConditionType = QC_Condition_Type.FloatingValue;
        QcCheckpointTypes =
        [
            QC_Checkpoint_Type.CheckWhenFinishedAndCalculatedASampleRow,
            QC_Checkpoint_Type.CheckWhenReCalculatedTheWorksheet
        ];
        QCTargetSampleTypes =
        [
            SampleTypeOf26002700.Standard
        ];
        Actions = new BaseQcActions(
        [
            new BaseQcAction(QC_Action_Type.Default, Name ?? ""),
            new BaseQcAction(QC_Action_Type.WarningWithPopupWindow, Name ?? ""),
            new BaseQcAction(QC_Action_Type.Suspend_Run, Name ?? ""),
        ]);
    }
}
