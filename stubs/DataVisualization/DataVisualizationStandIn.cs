// Stand-in: the two enums of System.Windows.Forms.DataVisualization.Charting that this project's
// code names (SampleRowPeaksWithOldPMTChartView sets them on a StripLineOfCurve). That charting
// library is not served for .NET; PMTChart draws with System.Drawing and reads only these values.
namespace System.Windows.Forms.DataVisualization.Charting
{
    /// <summary>
    /// The unit of a strip's offset or width on the time axis.
    /// </summary>
    public enum DateTimeIntervalType
    {
        /// <summary>The axis' own unit: days, as OLE Automation dates count them.</summary>
        Auto,
        Seconds
    }

    /// <summary>
    /// How a strip's text is turned.
    /// </summary>
    public enum TextOrientation
    {
        /// <summary>Written upwards along the strip, which is tall and narrow.</summary>
        Auto,
        Horizontal
    }
}
