/*
 * Paints the chart with GDI+ and supplies the coordinate mapping that the mouse handling also
 * uses. Times in OLE Automation days map across the plot from _viewBegin over one PageWidth, and
 * values map up the plot from _chartYMinimum to _chartYMaximum. OnPaint draws axes and labels
 * unclipped, then clips to the plot area for strips, historical curves, the reading curve,
 * baselines and peak markers, in that order so later ones lie on top. The legend is drawn last,
 * outside the clip.
 */
using System.Drawing.Drawing2D;
using WelmeTia.ChartsDefinitions;
using WelmeTia.Data.DataProcess;
using System.Windows.Forms.DataVisualization.Charting;

namespace WelmeTia.MSChart
{
    public partial class PMTChart
    {
        /// <summary>
        /// Both the side of the drawn markers in pixels and the reach of the mouse hit tests and
        /// tooltip search.
        /// </summary>
        private const int MarkerSize = 8;
        private static readonly Color InterpolationBaselineColor = Color.OrangeRed;
        private static readonly Color PeakEndMarkerColor = Color.DarkOrange;

        /// <summary>
        /// The area inside the axes.
        /// </summary>
        private Rectangle PlotArea => new(70, 10, Math.Max(1, ClientSize.Width - 80), Math.Max(1, ClientSize.Height - 40));

        /// <summary>
        /// Example: a time half a page after _viewBegin lands at the middle of the plot width;
        /// PixelToX below is its inverse.
        /// </summary>
        private float XToPixel(double x) => (float)(PlotArea.Left + (x - _viewBegin) / PageWidth * PlotArea.Width);

        /// <summary>
        /// PlotArea is at least one pixel wide, so this never divides by zero on a collapsed
        /// control.
        /// </summary>
        private double PixelToX(float pixel) => _viewBegin + (pixel - PlotArea.Left) / PlotArea.Width * PageWidth;

        private float YToPixel(double y)
        {
            double range = _chartYMaximum - _chartYMinimum;
            // Screen Y grows downward, so higher values rise from the bottom edge; an empty or
            // inverted range puts every value on the bottom edge.
            return range <= 0 ? PlotArea.Bottom : (float)(PlotArea.Bottom - (y - _chartYMinimum) / range * PlotArea.Height);
        }

        private PointF ToPixel(DataPoint point) => new(XToPixel(point.X), YToPixel(point.Y));

        /// <summary>
        /// Guards each index into the reading curve before it is read, since peak positions may lie
        /// off the curve.
        /// </summary>
        private bool IsOnCurve(int index) => index >= 0 && index < ReadingCurvePoints.Count;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Rectangle plot = PlotArea;

            DrawAxes(g, plot);

            // Everything up to ResetClip is cut at the plot border, so strips and lines running
            // past the view do not cover the axis labels.
            g.SetClip(plot);
            // Marked areas are placed from Origin, while historical strips start from each curve's
            // own first point.
            foreach (MarkedArea area in _markedAreas) DrawStrips(g, area, Origin);
            foreach (HistoricalCurve curve in _historicalCurves)
            {
                if (curve.Points.Count > 0) DrawStrips(g, curve.Strips, curve.Points[0].X);
            }

            // UsingFastLine sets the quality of the curves only; the markers drawn after them are
            // always smoothed.
            g.SmoothingMode = UsingFastLine ? SmoothingMode.HighSpeed : SmoothingMode.AntiAlias;
            foreach (HistoricalCurve curve in _historicalCurves) DrawCurve(g, curve.Points, curve.Color);
            DrawCurve(g, ReadingCurvePoints, ForInstrumentsTester.TheReadingsCurveColor);

            g.SmoothingMode = SmoothingMode.AntiAlias;
            DrawBaselineInterpolations(g);
            DrawPeakEndMarkers(g);
            DrawHoveredPeakMarker(g);
            g.ResetClip();

            if (_legendsEnabled) DrawLegends(g, plot);
        }

        private void DrawAxes(Graphics g, Rectangle plot)
        {
            using var gridPen = new Pen(Color.Gainsboro) { DashStyle = DashStyle.Dot };
            using var axisPen = new Pen(ForeColor);
            using var textBrush = new SolidBrush(ForeColor);
            using var rightAligned = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center };
            using var centred = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Near };

            if (_yInterval > 0 && _chartYMaximum > _chartYMinimum)
            {
                // The small tolerance keeps a top line lost to rounding: 0.3 over 0.1 is
                // 2.9999999999999996 in doubles, which would floor to 2 and drop the line at 0.3;
                // at most 101 lines are drawn.
                int lines = (int)Math.Min(100, Math.Floor((_chartYMaximum - _chartYMinimum) / _yInterval + 1e-9));
                for (int i = 0; i <= lines; i++)
                {
                    double y = _chartYMinimum + i * _yInterval;
                    float py = YToPixel(y);
                    g.DrawLine(gridPen, plot.Left, py, plot.Right, py);
                    // Each label sits in a box two font heights tall, centred on its grid line and
                    // ending 4 pixels left of the plot.
                    g.DrawString(y.ToString("F" + ForInstrumentsTester.DefaultChartYScalePrecisionPMT), Font, textBrush,
                        new RectangleF(0, py - Font.Height, plot.Left - 4, 2 * Font.Height), rightAligned);
                }
            }

            // The time axis is cut into as many steps as the Y scale, each label giving the time
            // under its grid line.
            int steps = ForInstrumentsTester.ChartYScaleSteps;
            for (int i = 0; i <= steps; i++)
            {
                float px = plot.Left + plot.Width * i / (float)steps;
                g.DrawLine(gridPen, px, plot.Top, px, plot.Bottom);
                string label = DateTime.FromOADate(PixelToX(px)).ToString(DefaultChartDateTimeFormat);
                g.DrawString(label, Font, textBrush, new RectangleF(px - 50, plot.Bottom + 4, 100, Font.Height + 2), centred);
            }

            g.DrawRectangle(axisPen, plot);
        }

        /// <summary>
        /// Draws the strips of one curve, placed from that curve's first point.
        /// </summary>
        private void DrawStrips(Graphics g, MarkedArea area, double origin)
        {
            double viewEnd = _viewBegin + PageWidth;
            foreach (StripLineOfCurve strip in area.StripLinesOfCurve_ToAxisX)
            {
                // Width and offset are converted to days to match the time axis; the first copy
                // begins that offset after the origin.
                double width = StripLineOfCurve.ToDays(strip.StripWidth, strip.StripWidthType);
                double begin = origin + StripLineOfCurve.ToDays(strip.IntervalOffset, strip.IntervalOffsetType);
                // Copies repeat, adding Interval to the start each time, until one would begin
                // past the view or 1000 are drawn; a non-positive Interval draws one.
                for (int repeat = 0; repeat < 1000 && begin < viewEnd; repeat++)
                {
                    float left = XToPixel(begin), right = XToPixel(begin + width);
                    // Kept at least one pixel wide so a very narrow strip still shows.
                    var bounds = new RectangleF(left, PlotArea.Top, Math.Max(1, right - left), PlotArea.Height);
                    using (var fill = new SolidBrush(strip.BackColor)) g.FillRectangle(fill, bounds);
                    using (var border = new Pen(strip.BorderColor, strip.BorderWidth) { DashStyle = strip.BorderDashStyle })
                    {
                        g.DrawLine(border, left, bounds.Top, left, bounds.Bottom);
                        g.DrawLine(border, right, bounds.Top, right, bounds.Bottom);
                    }
                    DrawStripText(g, strip, bounds);

                    if (strip.Interval <= 0) break;
                    begin += strip.Interval;
                }
            }
        }

        private void DrawStripText(Graphics g, StripLineOfCurve strip, RectangleF bounds)
        {
            if (string.IsNullOrEmpty(strip.Text)) return;
            using var textBrush = new SolidBrush(ForeColor);
            using var format = new StringFormat { Alignment = strip.TextAlignment, LineAlignment = StringAlignment.Near };
            if (strip.TextOrientation == TextOrientation.Horizontal)
            {
                g.DrawString(strip.Text, Font, textBrush, new RectangleF(bounds.X, bounds.Y + 2, bounds.Width, bounds.Height), format);
                return;
            }

            // For vertical text the origin moves to the strip's bottom-left and turns a quarter
            // left, so text runs upward with the layout box's width and height swapped; Save and
            // Restore return the transform for later drawing.
            var state = g.Save();
            g.TranslateTransform(bounds.Left, bounds.Bottom);
            g.RotateTransform(-90);
            g.DrawString(strip.Text, Font, textBrush, new RectangleF(0, 0, bounds.Height, bounds.Width), format);
            g.Restore(state);
        }

        /// <summary>
        /// Draws the points of the curve that fall in the view, from its min/max reduction when it
        /// has one fitting the page and miniatures are in use.
        /// </summary>
        private void DrawCurve(Graphics g, DataPoints curve, Color color)
        {
            if (curve.Count < 2) return;
            List<DataPoint> points = curve.Points;
            // A miniature level that fits the page size and plot width replaces the full points; a
            // negative level index keeps them.
            if (!DoNotUseMiniature && curve.IsUsingMiniature)
            {
                int levelIndex = curve.GetMiniatureLevelIndexFitsMost(_pageSizeInPoints, PlotArea.Width);
                if (levelIndex >= 0) points = curve.MiniatureDataPointsList[levelIndex];
            }

            double viewEnd = _viewBegin + PageWidth;
            var pixels = new List<PointF>();
            for (int i = 0; i < points.Count; i++)
            {
                // One point on each side of the view keeps the line running to the edges.
                bool inView = points[i].X >= _viewBegin && points[i].X <= viewEnd;
                // Example: points at times 1 to 5 with a view from 2.5 to 3.5 keep 2 (last
                // before), 3 (inside) and 4 (first after), dropping 1 and 5; with no point inside,
                // the two straddling the view still draw a line across it.
                bool nextInView = i + 1 < points.Count && points[i + 1].X >= _viewBegin && points[i].X < _viewBegin;
                bool previousInView = i > 0 && points[i - 1].X <= viewEnd && points[i].X > viewEnd;
                // Points with NaN values are dropped, so the line joins the readings on either
                // side of the gap.
                if ((inView || nextInView || previousInView) && !double.IsNaN(points[i].Y)) pixels.Add(ToPixel(points[i]));
            }
            if (pixels.Count < 2) return;

            using var pen = new Pen(color, ForInstrumentsTester.ChartLineThickness);
            g.DrawLines(pen, pixels.ToArray());
        }

        private void DrawBaselineInterpolations(Graphics g)
        {
            if (_baselineInterpolationAreas == null) return;
            using var pen = new Pen(InterpolationBaselineColor, 2) { DashStyle = DashStyle.Dash };
            // Only the list's length is read here: each index i is looked up with IsPeakExisted,
            // and an index without a peak draws nothing.
            for (int i = 0; i < _baselineInterpolationAreas.Count; i++)
            {
                if (!ReadingCurvePoints.IsPeakExisted(i, out int peakIndex)) continue;
                SamplePeak peak = ReadingCurvePoints.Peaks[peakIndex];
                if (!IsOnCurve(peak.BeginningPosCustomized) || !IsOnCurve(peak.EndingPosCustomized)) continue;
                g.DrawLine(pen, ToPixel(ReadingCurvePoints[peak.BeginningPosCustomized]), ToPixel(ReadingCurvePoints[peak.EndingPosCustomized]));
            }
        }

        private void DrawPeakEndMarkers(Graphics g)
        {
            if (!_showPeakEndMarkers) return;
            using var fill = new SolidBrush(PeakEndMarkerColor);
            foreach (SamplePeak peak in ReadingCurvePoints.Peaks)
            {
                if (peak == null) continue;
                foreach (int index in new[] { peak.BeginningPosCustomized, peak.EndingPosCustomized })
                {
                    if (!IsOnCurve(index)) continue;
                    PointF p = ToPixel(ReadingCurvePoints[index]);
                    // A square of MarkerSize pixels centred on the reading.
                    g.FillRectangle(fill, p.X - MarkerSize / 2f, p.Y - MarkerSize / 2f, MarkerSize, MarkerSize);
                }
            }
        }

        private void DrawHoveredPeakMarker(Graphics g)
        {
            if (!ShowPeakMarkerWhenHover || _hoveredPeak == null || !IsOnCurve(_hoveredPeak.PeakPositionCustomized)) return;
            PointF top = ToPixel(ReadingCurvePoints[_hoveredPeak.PeakPositionCustomized]);
            using var pen = new Pen(PeakEndMarkerColor) { DashStyle = DashStyle.Dash };
            // A dashed drop from the hovered peak's customized top to the plot bottom, with a
            // circle around the top.
            g.DrawLine(pen, top.X, top.Y, top.X, PlotArea.Bottom);
            g.DrawEllipse(pen, top.X - MarkerSize / 2f, top.Y - MarkerSize / 2f, MarkerSize, MarkerSize);
        }

        private void DrawLegends(Graphics g, Rectangle plot)
        {
            var entries = new List<(string Name, Color Color)>();
            // The reading curve is listed first and only when it has readings; historical curves
            // follow in their order, even empty ones.
            if (ReadingCurvePoints.Count > 0)
                entries.Add((CurveName(ReadingCurvePoints), ForInstrumentsTester.TheReadingsCurveColor));
            foreach (HistoricalCurve curve in _historicalCurves)
                entries.Add((CurveName(curve.Points), curve.Color));
            if (entries.Count == 0) return;

            // The 30 extra pixels hold the 4-pixel margin, the 16-pixel line sample and the gap
            // before the name.
            float width = entries.Max(a => g.MeasureString(a.Name, Font).Width) + 30;
            float top = plot.Top + 4, left = plot.Right - width - 4;
            using var textBrush = new SolidBrush(ForeColor);
            // An alpha of 200 lets curves under the legend show through faintly.
            using var background = new SolidBrush(Color.FromArgb(200, BackColor));
            // The box sits 4 pixels inside the plot's top right corner, one row of font height
            // plus 2 per entry.
            g.FillRectangle(background, left, top, width, entries.Count * (Font.Height + 2) + 4);
            for (int i = 0; i < entries.Count; i++)
            {
                float y = top + 2 + i * (Font.Height + 2);
                using var pen = new Pen(entries[i].Color, ForInstrumentsTester.ChartLineThickness);
                g.DrawLine(pen, left + 4, y + Font.Height / 2f, left + 20, y + Font.Height / 2f);
                g.DrawString(entries[i].Name, Font, textBrush, left + 24, y);
            }
        }

        /// <summary>
        /// An unnamed curve falls back to the default series name.
        /// </summary>
        private static string CurveName(DataPoints curve) =>
            string.IsNullOrWhiteSpace(curve.Name) ? ForInstrumentsTester.DefaultChartSerieName : curve.Name;
    }
}
