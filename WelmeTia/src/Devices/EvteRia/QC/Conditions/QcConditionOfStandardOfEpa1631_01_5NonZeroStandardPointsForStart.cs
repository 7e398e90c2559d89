/*
 * Checks, before a worksheet starts running, that it has enough non-zero standard points, five by
 * default. It reads the labeled values of all standards from the worksheet, rejects lists that are
 * too short, and passes the count of positive values to the inherited integer comparison.
 * Initialize sets the count, its inclusive flag, the labels, the checkpoint, the target type and
 * the actions.
 */
using WelmeTia.Devices.EvteRia.Worksheet;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.EvteRia.QC.Conditions;

/// <summary>
/// QC condition: the worksheet should include at least five non-zero standard points.
/// </summary>
public class QcConditionOfStandardOfEpa1631_01_5NonZeroStandardPointsForStart : AbstractQcCondition
{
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

        var labeledValues = syrelorWorksheet.GetLabeledValuesOfAllStandards();

        // All labeled values, zeros included, are counted first. A list with fewer than
        // IntegerValue entries cannot hold enough non-zero points, so the check fails early.
        if (labeledValues is null || labeledValues.Count < IntegerValue)
        {
            return false;
        }

        // For example, labeled values 0, 1, 2, 5, 10, 20 give a total of 6, which clears the first
        // check. Their 5 positive values are then compared with IntegerValue.
        return IsAboveIntegerValue(labeledValues.Count(a => a > 0));
    }

    public override string GetDescription()
    {
        return $"Check if there are at least {IntegerValue} finished or unfinished non-zero standard points to start running. " +
            $"\nThe results may not be calculated without enough finished non-zero standard points.";
    }

    public override void Initialize()
    {
        IntegerValue = 5;
        IsIncludingIntegerValue = true;
        Name = $"A worksheet should have at least {IntegerValue} finished or unfinished non-zero standard points.";
        QCTargetType = QC_Target_Type.MultipleSampleRowsOrTheWholeWorksheet;
        QcConditionType = QC_Condition_Type.IntegerValue;
        QcCheckpointTypes =
        [
            QC_Checkpoint_Type.CheckWhenStartRunningAWorksheet
        ];
        QCTargetSampleTypes =
        [
            SampleTypeOf26002700.Standard
        ];
        // The action text embeds IntegerValue as it is at this point, so IntegerValue must be set
        // above this line.
        Actions = new BaseQcActions(
        [
            new BaseQcAction(QC_Action_Type.Default, $"At least {IntegerValue} non-zero standard points are required."),
            new BaseQcAction(QC_Action_Type.WarningWithPopupWindow, $"At least {IntegerValue} non-zero standard points are required.")
        ]);
    }
}
