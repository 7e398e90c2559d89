/*
 * A condition set for CRM/LCS samples; its constructor adds no conditions.
 */
namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionsOfCrmLcsOfEpa1631 : BaseQcConditions
    {
        public QcConditionsOfCrmLcsOfEpa1631() : base()
        {
        }
    }
}
