namespace WelmeTia.Data.DataProcess
{
    /// <summary>
    /// The class is to record data and settings necessary for the next run for user expected historical raw data that possibly changed, at the same time.
    /// </summary>
    public class RawDataAndSettings
    {
        /// <summary>
        /// Each member stays null until a run records it. Together they are the data and settings
        /// to restore for the next run over historical raw data.
        /// </summary>
        public DataPoints CurrentOriginalDataPoints { get; set; } = null;
        public Peak.ParametersForBalancing? CurrentParametersBalancing { get; set; } = null;
        public Peak.ParametersForDetectPeak? CurrentParametersDetectPeak { get; set; } = null;
        public Peak.ParametersForSmoothing? CurrentParametersSmoothing { get; set; } = null;
    }
}
