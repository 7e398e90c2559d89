/*
 * A condition set for clean samples whose constructor adds no conditions.
 */
using WelmeTia.Devices.EvteRia.Worksheet;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionsOfCleanOfEpa1631 : BaseQcConditions
    {
        public QcConditionsOfCleanOfEpa1631() : base()
        {
        }
    }
}
