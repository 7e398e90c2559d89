/*
 * A prepared blank condition set for EPA 1630 whose constructor adds no conditions.
 */
namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionsOfPreparedBlankOfEpa1630 : BaseQcConditions
    {
        public QcConditionsOfPreparedBlankOfEpa1630() : base()
        {
        }
    }
}
