using WelmeTia.Data.DataProcess;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    /// <summary>
    /// EPA 1630 OPR recovery check. Only the range differs from 1631.
    /// </summary>
    public class QcConditionOfOprOfEpa1630_01_RecoveryRange : QcConditionOfOprOfEpa1631_01_RecoveryRange
    {
        public QcConditionOfOprOfEpa1630_01_RecoveryRange() : base()
        {
            // The OPR window is 67% to 133%, slightly narrower than the MS/MSD window.
            FloatingValueRange = new DataPoint(67.0e-2, 133.0e-2);
            // Name and the action texts are built again, as the base built them with its range.
            Name = $"OPR Recovery Range should be between {FloatingValueRange.Min:P2}  and  {FloatingValueRange.Max:P2} ";
            Actions = new BaseQcActions(
            [
                new BaseQcAction(Types.QC_Action_Type.Default, Name),
                new BaseQcAction(Types.QC_Action_Type.WarningWithPopupWindow, Name)
            ]);
        }
    }
}
