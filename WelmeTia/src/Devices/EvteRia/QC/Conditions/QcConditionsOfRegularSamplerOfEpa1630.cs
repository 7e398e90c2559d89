/*
 * A regular sample condition set for EPA 1630; its constructor adds no conditions.
 */
namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionsOfRegularSamplerOfEpa1630 : BaseQcConditions
    {
        public QcConditionsOfRegularSamplerOfEpa1630() : base()
        {
        }
    }
}
