using System.Drawing.Drawing2D;

namespace WelmeTia.MSChart
{
    /// <summary>
    /// How a strip marking a peak area is filled and bordered.
    /// </summary>
    public class StripLineOfCurveStyle
    {
        public static int DefaultBorderWidth => 1;
        public static DashStyle DefaultBorderDashStyle => DashStyle.Dash;
        public static Color DefaultBorderColor => Color.DimGray;

        public Color BackColor { get; set; } = Color.FromArgb(40, Color.SteelBlue);
        public Color BorderColor { get; set; } = DefaultBorderColor;
        public int BorderWidth { get; set; } = DefaultBorderWidth;
        public DashStyle BorderDashStyle { get; set; } = DefaultBorderDashStyle;
    }
}
