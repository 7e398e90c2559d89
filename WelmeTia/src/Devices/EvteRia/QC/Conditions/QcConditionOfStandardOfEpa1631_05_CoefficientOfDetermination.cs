/*
 * Checks, on standard rows, that the worksheet's primary-species calibration R2 is above a
 * threshold, 0.995 by default. The check is skipped with a pass while there are fewer than two
 * finished valid standards, while the row is unfinished, or while no calibration result exists.
 * Initialize turns the condition off by default, so it has effect only after it is enabled.
 */
using WelmeTia.Devices.EvteRia.Worksheet;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.EvteRia.QC.Conditions;

/// <summary>
/// QC condition: Coefficient of Determination (R2) of standard samples should above the configured value (default 0.995).
/// </summary>
public class QcConditionOfStandardOfEpa1631_05_CoefficientOfDetermination : AbstractQcCondition
{
    /// <summary>
    /// A disabled condition passes, and because Initialize disables it, this is the default
    /// outcome. A null worksheet or row fails.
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

        // Without a primary-species calibration result there is no R2 to judge, so the row passes
        // instead of failing.
        if (syrelorWorksheet.PrimarySpeciesCalibrationResult is null)
        {
            return true;
        }

        // R2 belongs to the worksheet's calibration, not the row, so every standard row checked
        // against the same calibration gets the same verdict. For example, an R2 of 0.9982 is
        // compared with 0.995.
        var r2 = syrelorWorksheet.PrimarySpeciesCalibrationResult.R2;
        return IsAboveFloatingValue(r2);
    }

    public override string GetDescription()
    {
        return $"Check if the Coefficient of Determination of standard samples (R2) is above the specified value of {FloatingValue}.";
    }

    public override void Initialize()
    {
        IsEnabled = false; // Default: disabled
        // IsFloatingValueDisplayedAsPercentage is not set here and Name uses no P2 format, so the
        // threshold reads as the plain number 0.995.
        FloatingValue = 0.995;
        IsIncludingFloatingValue = true;
        Name = $"Standard Coefficient of Determination (R2) should be above {FloatingValue}";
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
