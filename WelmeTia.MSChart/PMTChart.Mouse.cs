/*
 * Handles the mouse over the chart. Pressing the left button on a peak end marker starts a drag,
 * and moves then shift that end along the reading curve. Releasing recomputes the peak's
 * customized results and raises CustomizedPeakChanged. Without a drag, moves track the peak under
 * the mouse for the hover marker and show a tooltip for the nearest reading. Pixels and times are
 * converted with the painting code's PixelToX and ToPixel, so hit tests match what was drawn.
 */
using WelmeTia.Data.DataProcess;
using WelmeTia.Data.DataProcess.Peak;

namespace WelmeTia.MSChart
{
    public partial class PMTChart
    {
        private readonly ToolTip _toolTip = new();
        /// <summary>
        /// The text now shown, so a move that lands on the same reading does not show the tooltip
        /// again; HideChartToolTip empties it so the next show always happens.
        /// </summary>
        private string _toolTipText = string.Empty;
        private SamplePeak? _hoveredPeak;
        private SamplePeak? _draggedPeak;
        private bool _isDraggingBeginning;
        /// <summary>
        /// Stays false until an end actually changes, so a click on a marker without moving
        /// recomputes nothing and raises no event.
        /// </summary>
        private bool _hasDraggedPeakMoved;

        protected override void Dispose(bool disposing)
        {
            if (disposing) _toolTip.Dispose();
            base.Dispose(disposing);
        }

        public void HideChartToolTip()
        {
            _toolTip.Hide(this);
            _toolTipText = string.Empty;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left || !_showPeakEndMarkers) return;

            // Peaks are tried in order and each one's beginning before its ending, so where
            // markers overlap the first match wins.
            foreach (SamplePeak peak in ReadingCurvePoints.Peaks)
            {
                if (peak == null) continue;
                if (IsNearMarker(peak.BeginningPosCustomized, e.Location)) { StartDragging(peak, true); return; }
                if (IsNearMarker(peak.EndingPosCustomized, e.Location)) { StartDragging(peak, false); return; }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int index = NearestReadingIndex(PixelToX(e.X));

            // During a drag the mouse only moves the end; hover tracking and the tooltip wait
            // until the button is released.
            if (_draggedPeak != null)
            {
                MoveDraggedPeakEnd(index);
                return;
            }

            // The hovered peak is the first whose customized range, ends included, holds the
            // nearest reading; index -1 (no readings) means none.
            SamplePeak? hovered = index < 0 ? null : ReadingCurvePoints.Peaks.FirstOrDefault(a =>
                a != null && index >= a.BeginningPosCustomized && index <= a.EndingPosCustomized);
            // Repaints only when the hovered peak changes, not on every move.
            if (!ReferenceEquals(hovered, _hoveredPeak))
            {
                _hoveredPeak = hovered;
                if (ShowPeakMarkerWhenHover) Invalidate();
            }

            if (ShowHitTestHintToolTip) ShowReadingToolTip(e.Location);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // The release of any button ends a drag; capture is dropped so moves outside the
            // control stop arriving.
            if (_draggedPeak == null) return;

            _draggedPeak = null;
            Capture = false;
            if (_hasDraggedPeakMoved)
            {
                // The peak's results are recomputed from its new ends before the event, so
                // handlers read updated values.
                ReadingCurvePoints.CalculateCustomizedResultsOfPeak();
                Invalidate();
                CustomizedPeakChanged?.Invoke(this, new CustomizedPeakChangedEventArgs());
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            HideChartToolTip();
            if (_hoveredPeak != null)
            {
                _hoveredPeak = null;
                Invalidate();
            }
        }

        private void StartDragging(SamplePeak peak, bool isBeginning)
        {
            _draggedPeak = peak;
            _isDraggingBeginning = isBeginning;
            _hasDraggedPeakMoved = false;
            // Capturing the mouse keeps moves and the release coming even when the pointer leaves
            // the control mid-drag.
            Capture = true;
        }

        /// <summary>
        /// Moves the dragged end to the reading under the mouse, kept inside the strip that holds
        /// the peak (the whole curve when none does) and at least the fewest points a peak is
        /// detected on away from the other end.
        /// </summary>
        private void MoveDraggedPeakEnd(int index)
        {
            if (index < 0 || _draggedPeak == null) return;
            SamplePeak peak = _draggedPeak;

            int low = 0, high = ReadingCurvePoints.Count - 1;
            // The strip is found by the peak's detected position, not its customized one, and the
            // first strip of any marked area that holds it wins.
            StripLineOfCurve? strip = _markedAreas.SelectMany(a => a.StripLinesOfCurve_ToAxisX).FirstOrDefault(a =>
                peak.PeakPosition >= a.BeginPosAsDataPointIndex && peak.PeakPosition <= a.EndPosAsDataPointIndex);
            if (strip != null)
            {
                low = Math.Max(low, strip.BeginPosAsDataPointIndex);
                high = Math.Min(high, strip.EndPosAsDataPointIndex);
            }

            int minimumPoints = DetectPeak.DefaultMinimumPointsForDetectingPeak;
            if (_isDraggingBeginning)
            {
                // Example: in a strip from 100 to 200, with the ending at 180 and m the minimum
                // point count, the beginning may go from 100 to 180 - m, so a mouse at 190 is
                // clamped to 180 - m; when high falls below low nothing moves.
                high = Math.Min(high, peak.EndingPosCustomized - minimumPoints);
                if (high < low) return;
                index = Math.Clamp(index, low, high);
                // The same index as before changes nothing, so the moved flag and the repaint are
                // skipped.
                if (index == peak.BeginningPosCustomized) return;
                peak.BeginningPosCustomized = index;
            }
            else
            {
                low = Math.Max(low, peak.BeginningPosCustomized + minimumPoints);
                if (high < low) return;
                index = Math.Clamp(index, low, high);
                if (index == peak.EndingPosCustomized) return;
                peak.EndingPosCustomized = index;
            }
            _hasDraggedPeakMoved = true;
            Invalidate();
        }

        private bool IsNearMarker(int index, Point location)
        {
            if (!IsOnCurve(index)) return false;
            PointF p = ToPixel(ReadingCurvePoints[index]);
            // The hit box reaches MarkerSize pixels on each side of the reading, twice the
            // half-width of the drawn square.
            return Math.Abs(p.X - location.X) <= MarkerSize && Math.Abs(p.Y - location.Y) <= MarkerSize;
        }

        /// <summary>
        /// The reading of the reading curve nearest in time, or -1 without readings.
        /// </summary>
        private int NearestReadingIndex(double x)
        {
            List<DataPoint> points = ReadingCurvePoints.Points;
            if (points.Count == 0) return -1;
            // FirstIndexAtOrAfter returns Count past the last point, so it is pulled back to the
            // last reading.
            int index = Math.Min(FirstIndexAtOrAfter(points, x), points.Count - 1);
            // Takes the earlier neighbour only when strictly closer: readings at 1.0 and 2.0 with
            // x 1.4 give index 0, with x 1.5 give index 1.
            return index > 0 && x - points[index - 1].X < points[index].X - x ? index - 1 : index;
        }

        /// <summary>
        /// The first point at or after the given time (Count when none is), the points being in
        /// time order.
        /// </summary>
        private static int FirstIndexAtOrAfter(List<DataPoint> points, double x)
        {
            int low = 0, high = points.Count;
            while (low < high)
            {
                int middle = (low + high) / 2;
                // Lower-bound search: times 1, 2, 2, 3 with x 2 give 1, the first of the equal
                // times; x 4 gives 4.
                if (points[middle].X < x) low = middle + 1; else high = middle;
            }
            return low;
        }

        /// <summary>
        /// Shows the time and value of the reading nearest to the mouse, on any curve, when it is
        /// within a marker's size of it.
        /// </summary>
        private void ShowReadingToolTip(Point location)
        {
            DataPoint? nearest = null;
            double nearestDistance = MarkerSize;
            // Only points within MarkerSize pixels left or right of the mouse are measured, found
            // by binary search and ended at lastX, which keeps the scan short on long curves.
            double lastX = PixelToX(location.X + MarkerSize);
            // The reading curve comes last and a distance equal to the best so far replaces it, so
            // on a tie the reading curve's point is shown.
            foreach (DataPoints curve in _historicalCurves.Select(a => a.Points).Append(ReadingCurvePoints))
            {
                List<DataPoint> points = curve.Points;
                for (int i = FirstIndexAtOrAfter(points, PixelToX(location.X - MarkerSize)); i < points.Count && points[i].X <= lastX; i++)
                {
                    DataPoint point = points[i];
                    PointF p = ToPixel(point);
                    double distance = Math.Sqrt((p.X - location.X) * (p.X - location.X) + (p.Y - location.Y) * (p.Y - location.Y));
                    if (distance <= nearestDistance)
                    {
                        nearestDistance = distance;
                        nearest = point;
                    }
                }
            }

            if (nearest == null)
            {
                HideChartToolTip();
                return;
            }

            string text = $"{DateTime.FromOADate(nearest.X).ToString(DefaultChartDateTimeFormat)}\n{nearest.Y.ToString("F6")}";
            if (text == _toolTipText) return;
            _toolTipText = text;
            // Shown 12 pixels right of and below the mouse.
            _toolTip.Show(text, this, location.X + 12, location.Y + 12);
        }
    }
}
