using System.Windows.Forms.DataVisualization.Charting;

namespace WelmeTia.MSChart
{
    /// <summary>
    /// A band across the time axis over a peak area of a curve. It is drawn from IntervalOffset
    /// after the curve's first point, StripWidth wide, and again every Interval (in days) when
    /// Interval is above 0. The data-point indexes bound the dragging of that peak's end markers.
    /// </summary>
    public class StripLineOfCurve : StripLineOfCurveStyle
    {
        public int BeginPosAsDataPointIndex { get; set; }
        public int EndPosAsDataPointIndex { get; set; }

        public double Interval { get; set; }
        public double IntervalOffset { get; set; }
        public DateTimeIntervalType IntervalOffsetType { get; set; }
        public double StripWidth { get; set; }
        public DateTimeIntervalType StripWidthType { get; set; }

        public string Text { get; set; } = string.Empty;
        public StringAlignment TextAlignment { get; set; } = StringAlignment.Center;
        public TextOrientation TextOrientation { get; set; }

        /// <summary>
        /// A length in the given unit as days, the unit of the time axis.
        /// </summary>
        internal static double ToDays(double value, DateTimeIntervalType type) =>
            type == DateTimeIntervalType.Seconds ? value / 86400.0 : value;
    }
}
