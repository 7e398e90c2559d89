namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    /// <summary>
    /// Quality control of clean sample.
    /// </summary>
    public class QcConditionsOfCleanOfEpa1630 : BaseQcConditions
    {
        public QcConditionsOfCleanOfEpa1630() : base() { }
    }
}
