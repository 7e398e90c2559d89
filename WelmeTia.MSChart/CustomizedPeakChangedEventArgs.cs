namespace WelmeTia.MSChart
{
    /// <summary>
    /// Raised by PMTChart after the user has dragged the beginning or ending of a peak; the peaks
    /// of PMTChart.ReadingCurvePoints hold the new customized positions.
    /// </summary>
    public class CustomizedPeakChangedEventArgs : EventArgs
    {
    }
}
