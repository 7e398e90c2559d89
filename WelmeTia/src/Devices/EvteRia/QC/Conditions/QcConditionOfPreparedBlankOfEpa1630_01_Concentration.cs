/*
 * Reuses the base prepared blank concentration check with its limit replaced by 0.02 ng/L.
 */
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Utilities;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionOfPreparedBlankOfEpa1630_01_Concentration : QcConditionOfPreparedBlankOfEpa1631_01_Concentration
    {
        public QcConditionOfPreparedBlankOfEpa1630_01_Concentration() : base()
        {
            FloatingValue = 2.0e-2;

            // The base actions are replaced by a default action and a popup warning, both carrying
            // the current Name.
            Actions = new BaseQcActions (
                new IQcAction[]{
                    new BaseQcAction(QC_Action_Type.Default, Name??string.Empty),
                    new BaseQcAction(QC_Action_Type.WarningWithPopupWindow, Name??string.Empty),
                }
            );
        }
    }
}
