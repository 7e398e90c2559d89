/*
 * Checks, when a worksheet starts running, that every BrCl level used in the worksheet has at
 * least one prepared blank at that level. It compares the worksheet's full level list with the
 * levels of its prepared-blank rows. Initialize sets the name, the checkpoint, the target type and
 * a single default action.
 */
using WelmeTia.Devices.EvteRia.Worksheet;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.EvteRia.QC.Conditions;

/// <summary>
/// QC condition:
/// 2. each BrCl level should have a Prepared Blank
/// </summary>
public class QcConditionOfPreparedBlankOfEpa1631_02_BrClLevel : AbstractQcCondition
{
    public override bool CheckIfPassedQcCondition(SyrelorWorksheet? syrelorWorksheet, SyrelorWorksheetItem? syrelorWorksheetItem)
    {
        if (!IsEnabled)
        {
            return true;
        }

        // The check covers the whole worksheet, so it fails when there is no worksheet.
        if (syrelorWorksheet is null)
        {
            return false;
        }

        var branchNames = syrelorWorksheet.GetAllBrClLevels();
        // The result depends only on the levels missing from this list. Duplicate blanks, and
        // blanks at levels the worksheet does not use, do not change it. For example, levels A and
        // B with blanks only at A leave B in the set difference, so the check fails. A worksheet
        // with no levels passes.
        var preparedBlanksBrClLevels = syrelorWorksheet.Items
            .Where(s => s.SampleType == SampleTypeOf26002700.Blank_Prepared)
            .Select(s => s.BrClConcentration_AqueousString)
            .ToList();

        if (branchNames is null || preparedBlanksBrClLevels is null)
        {
            return false;
        }

        // All of the BrCl levels in branchNames must be in preparedBlanksBrClLevels
        return branchNames.Except(preparedBlanksBrClLevels).Any() ? false : true;
    }

    public override string GetDescription()
    {
        return $"Check if each BrCl level has a corresponding Prepared Blank.";
    }

    public override void Initialize()
    {
        Name = "Each BrCl level should have a Prepared Blank";
        QCTargetType = QC_Target_Type.SingleSampleRow;
        // This is a non-numeric condition with no threshold, and it is evaluated only at the
        // start-of-run checkpoint.
        QcConditionType = QC_Condition_Type.NotANumericOrDateTimeCondition;
        QcCheckpointTypes =
        [
            QC_Checkpoint_Type.CheckWhenStartRunningAWorksheet
        ];
        QCTargetSampleTypes =
        [
            SampleTypeOf26002700.Blank_Prepared
        ];
        Actions = new BaseQcActions(
        [
            new BaseQcAction(QC_Action_Type.Default, Name ?? ""),
        ]);
    }
}
