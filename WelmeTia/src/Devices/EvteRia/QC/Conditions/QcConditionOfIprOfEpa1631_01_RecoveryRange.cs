/*
 * Checks that an IPR row's recovery lies within 79% to 121%, with Initialize marking both bounds
 * as included. Recovery is held as a fraction, so the range is stored as 0.79 and 1.21 and
 * formatted as a percentage for the name and description. A failing row triggers a default action,
 * a popup warning and a suspension of the run.
 */
using Syncfusion.Windows.Shared;
using System.Linq;
using WelmeTia.Data.DataProcess;
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Utilities;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionOfIprOfEpa1631_01_RecoveryRange : AbstractQcCondition
    {
        public override bool CheckIfPassedQcCondition(SyrelorWorksheet syrelorWorksheet, SyrelorWorksheetItem syrelorWorksheetItem)
        {
            if (!IsEnabled) return true;

            if (syrelorWorksheetItem is null) return false;
            // Unfinished or invalid rows pass unjudged; only a missing row fails.
            if (!syrelorWorksheetItem.IsFinishedAndValid) return true;

            return IsWithinFloatingValueRange(syrelorWorksheetItem.Recovery);
        }

        public override string GetDescription()
        {
            return $"Check if the recovery of IPR samples " +
                $"falls within the specified range of {FloatingValueRange.Min:P2}  to  {FloatingValueRange.Max:P2}.";
        }

        public override void Initialize()
        {
            // Min and Max of this DataPoint are the lower and upper recovery fractions; for
            // example, a recovery of 1.05 (105%) lies inside.
            FloatingValueRange = new DataPoint(79.0e-2, 121.0e-2);
            IsFloatingValueRangeDisplayedAsPercentage = true;
            IsIncludingLowBoundOfFloatingValueRange = true;
            IsIncludingHighBoundOfFloatingValueRange = true;
            Name = $"IPR Recovery Range should be between {FloatingValueRange.Min:P2}  and  {FloatingValueRange.Max:P2} ";
            QCTargetType = QC_Target_Type.SingleSampleRow;
            QcConditionType = QC_Condition_Type.FloatingValueRange;
            // Built as appended enumerables rather than arrays, giving the same two checkpoints as
            // the array form used elsewhere.
            QcCheckpointTypes = Enumerable.Empty<QC_Checkpoint_Type>().Append(QC_Checkpoint_Type.CheckWhenFinishedAndCalculatedASampleRow).Append(QC_Checkpoint_Type.CheckWhenReCalculatedTheWorksheet);
            QCTargetSampleTypes = Enumerable.Empty<SampleTypeOf26002700>().Append(SampleTypeOf26002700.IPR);
            Actions = new BaseQcActions (
                new IQcAction[]{
                    new BaseQcAction(QC_Action_Type.Default, Name??string.Empty),
                    new BaseQcAction(QC_Action_Type.WarningWithPopupWindow, Name??string.Empty),
                    new BaseQcAction(QC_Action_Type.Suspend_Run, Name??string.Empty),
                }
            );
        }
    }
}
