namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    /// <summary>
    /// EPA 1630 matrix spike duplicate RPD check. It keeps the 1631 logic and replaces only the
    /// limit.
    /// </summary>
    public class QcConditionOfMsdOfEpa1630_01_RPD : QcConditionOfMsdOfEpa1631_01_RPD
    {
        public QcConditionOfMsdOfEpa1630_01_RPD() : base()
        {
            // 0.35 is a fraction, so RPD values up to 35% are within the limit.
            FloatingValue = 35.0e-2;
            // Name and the action texts are built again, as the base built them with its 24%.
            Name = $"MSD RPD should be lower than {FloatingValue:P2} ";
            Actions = new BaseQcActions(
            [
                new BaseQcAction(Types.QC_Action_Type.Default, Name),
                new BaseQcAction(Types.QC_Action_Type.Mark_SampleRow, Name),
            ]);
        }
    }
}
