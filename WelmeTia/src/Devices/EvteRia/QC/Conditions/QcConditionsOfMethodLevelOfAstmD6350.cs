/*
 * Method-level condition set for ASTM D6350; it is constructed with no conditions.
 */
namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionsOfMethodLevelOfAstmD6350 : BaseQcConditions
    {
        public QcConditionsOfMethodLevelOfAstmD6350() : base() { }
    }
}
