/*
 * The EPA 1630 matrix-duplicate RPD check is taken from EPA 1631 with FloatingValue 0.35 and is
 * the only condition of the MD set.
 */
namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionOfMdOfEpa1630_01_RPD
        : QcConditionOfMdOfEpa1631_01_RPD
    {
        public QcConditionOfMdOfEpa1630_01_RPD() : base()
        {
            //MD限度为35
            FloatingValue = 0.35;
        }
    }

    /// <summary>
    /// Quality control of MD, Matrix Duplicates.
    /// </summary>
    public class QcConditionsOfMdOfEpa1630 : BaseQcConditions
    {
        public QcConditionsOfMdOfEpa1630() : base()
        {
            AddCondition(new QcConditionOfMdOfEpa1630_01_RPD());
        }
    }
}
