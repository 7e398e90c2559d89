/*
 * Reuses the base standard RSD condition with every setting unchanged; its constructor adds
 * nothing.
 */
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Utilities;

namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionOfStandardOfEpa1630_04_RSD : QcConditionOfStandardOfEpa1631_04_RSD
    {
        public QcConditionOfStandardOfEpa1630_04_RSD() : base()
        {
        }
    }
}
