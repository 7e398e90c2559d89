namespace WelmeTia.MSChart
{
    /// <summary>
    /// The strips that mark the peak areas of one curve.
    /// </summary>
    public class MarkedArea
    {
        public List<StripLineOfCurve> StripLinesOfCurve_ToAxisX { get; } = new();
    }
}
