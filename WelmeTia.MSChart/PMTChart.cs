using WelmeTia.ChartsDefinitions;
using WelmeTia.Data.DataProcess;
using WelmeTia.Data.DataProcess.Peak;
using System.Windows.Forms.DataVisualization.Charting;

namespace WelmeTia.MSChart
{
    /// <summary>
    /// The PMT readings chart: a time axis (OLE Automation dates, shown as the time since the
    /// curve's first point) against the detector signal. It shows either one reading curve with
    /// the markers of its peaks (peak-area strips, interpolation baselines, draggable peak ends),
    /// or several historical curves laid over each other with their own strips.
    /// </summary>
    public partial class PMTChart : UserControl
    {
        private static double PointsPerSecond => ForInstrumentsTester.NumberOfPointsPerSecondFor26002700;

        private static readonly Color[] StripColors =
        [
            Color.FromArgb(70, Color.Orange), Color.FromArgb(70, Color.DodgerBlue), Color.FromArgb(70, Color.LimeGreen),
            Color.FromArgb(70, Color.Violet), Color.FromArgb(70, Color.Gold), Color.FromArgb(70, Color.Turquoise)
        ];

        private static readonly Color[] CurveColors =
        [
            ForInstrumentsTester.TheReadingsCurveColor, Color.Red, Color.ForestGreen, Color.DarkOrange,
            Color.Purple, Color.Teal, Color.Brown, Color.DeepPink
        ];

        private sealed record HistoricalCurve(DataPoints Points, Color Color, MarkedArea Strips);

        private readonly List<HistoricalCurve> _historicalCurves = new();
        private readonly List<MarkedArea> _markedAreas = new();
        private List<PresetPeakAreaPosition>? _baselineInterpolationAreas;
        private List<string> _stripNames = new();
        private bool _showPeakEndMarkers;
        private bool _legendsEnabled = true;

        private double _chartYMinimum = ForInstrumentsTester.DefaultChartYMinimum;
        private double _chartYMaximum = ForInstrumentsTester.DefaultChartYMaximum;
        private double _yInterval = ForInstrumentsTester.DefaultChartYInterval;
        private bool _isAutoSetChartYScale = true;
        private bool _isUsingMinimumYRange;
        private double _minimumYRange;

        private int _pageSizeInPoints = (int)ForInstrumentsTester.EnumChartPageSize.OneMinute;
        private bool _autoScrollWithNewReadings = true;
        private double _viewBegin = ForInstrumentsTester.DefaultChartStartTime.ToOADate();

        public PMTChart()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
            BackColor = Color.White;
        }

        /// <summary>
        /// Raised when the user has moved the beginning or ending of a peak on the chart.
        /// </summary>
        public event EventHandler<CustomizedPeakChangedEventArgs>? CustomizedPeakChanged;

        /// <summary>
        /// The single reading curve; its peaks carry the customized positions the user drags.
        /// </summary>
        public DataPoints ReadingCurvePoints { get; private set; } = new();

        public string DefaultChartDateTimeFormat { get; set; } = "HH:mm:ss";

        /// <summary>
        /// True draws the curves as plain lines, fast; false smooths them.
        /// </summary>
        public bool UsingFastLine { get; set; } = true;

        /// <summary>
        /// Shows the time and value of the reading under the mouse.
        /// </summary>
        public bool ShowHitTestHintToolTip { get; set; }

        /// <summary>
        /// Marks the top of the peak the mouse is over.
        /// </summary>
        public bool ShowPeakMarkerWhenHover { get; set; }

        /// <summary>
        /// False draws long curves from their min/max reductions (DataPoints' miniature) when
        /// they have them.
        /// </summary>
        public bool DoNotUseMiniature { get; set; }

        public Color StripBorderColor => StripLineOfCurveStyle.DefaultBorderColor;

        public double ChartYMaximum
        {
            get => _chartYMaximum;
            set { _chartYMaximum = value; Invalidate(); }
        }

        public double ChartYMinimum
        {
            get => _chartYMinimum;
            set { _chartYMinimum = value; Invalidate(); }
        }

        public void EnableLegends(bool enable)
        {
            _legendsEnabled = enable;
            Invalidate();
        }

        /// <summary>
        /// Shows the given points as the only curve, from its first point, without the markers of
        /// the curve before.
        /// </summary>
        public void ReplaceReadingCurvePoints(DataPoints dataPoints)
        {
            ReadingCurvePoints = dataPoints ?? new DataPoints();
            _historicalCurves.Clear();
            ClearMarkedArea();
            _viewBegin = Origin;
        }

        /// <summary>
        /// Adds one reading to the reading curve. Its time is placed after the chart's start time
        /// as far as it lies after baselineDateTime. When the reading leaves the view (past the
        /// page while scrolling with new readings, or outside the Y scale while auto-scaling), the
        /// view glides there: each call moves it by 1/animationSteps of the distance still to go,
        /// and that distance is handed back in animationCurrentOffsetX (days) and
        /// animationCurrentOffsetY.
        /// </summary>
        public void AddReadingsXY(DateTime baselineDateTime, double xValue, double yValue, int animationSteps,
            ref double animationCurrentOffsetY, ref double animationCurrentOffsetX)
        {
            double x = ForInstrumentsTester.DefaultChartStartTime.ToOADate() + (xValue - baselineDateTime.ToOADate());
            ReadingCurvePoints.AddXY(x, yValue);
            int steps = Math.Max(1, animationSteps);

            if (ReadingCurvePoints.Count == 1) _viewBegin = x;
            animationCurrentOffsetX = _autoScrollWithNewReadings ? Math.Max(0, x - (_viewBegin + PageWidth)) : 0;
            _viewBegin += animationCurrentOffsetX / steps;
            animationCurrentOffsetX -= animationCurrentOffsetX / steps;

            animationCurrentOffsetY = 0;
            if (_isAutoSetChartYScale && !double.IsNaN(yValue))
            {
                if (yValue > _chartYMaximum) animationCurrentOffsetY = yValue - _chartYMaximum;
                else if (yValue < _chartYMinimum) animationCurrentOffsetY = yValue - _chartYMinimum;
                double step = animationCurrentOffsetY / steps;
                if (step > 0) _chartYMaximum += step; else _chartYMinimum += step;
                animationCurrentOffsetY -= step;
            }
            Invalidate();
        }

        /// <summary>
        /// Lays the given curves over each other, each with strips over its peak areas, styled by
        /// the matching entry of stripStyles. A null curve is skipped.
        /// </summary>
        public void AddMultiHistoricalDataFromDataPoints(List<DataPoints> dataPointsList,
            List<List<PresetPeakAreaPosition>> presetPeakAreaPositions, List<List<StripLineOfCurveStyle>> stripStyles,
            bool clearExistingData, bool autoScrollWithNewReadings, bool fitChartToData)
        {
            if (clearExistingData)
            {
                ReadingCurvePoints = new DataPoints();
                _historicalCurves.Clear();
                ClearMarkedArea();
            }

            for (int i = 0; i < dataPointsList.Count; i++)
            {
                DataPoints dataPoints = dataPointsList[i];
                if (dataPoints == null) continue;

                var strips = new MarkedArea();
                var areas = i < presetPeakAreaPositions?.Count ? presetPeakAreaPositions[i] : null;
                var styles = i < stripStyles?.Count ? stripStyles[i] : null;
                for (int k = 0; areas != null && k < areas.Count; k++)
                {
                    PresetPeakAreaPosition area = areas[k];
                    if (area == null || area.PeakWidth() < 0) continue;
                    var style = styles != null && k < styles.Count && styles[k] != null ? styles[k] : new StripLineOfCurveStyle();
                    strips.StripLinesOfCurve_ToAxisX.Add(new StripLineOfCurve
                    {
                        BeginPosAsDataPointIndex = area.PeakIndexBegin,
                        EndPosAsDataPointIndex = area.PeakIndexEnd,
                        IntervalOffset = area.PeakIndexBegin / PointsPerSecond,
                        IntervalOffsetType = DateTimeIntervalType.Seconds,
                        StripWidth = area.PeakWidth() / PointsPerSecond,
                        StripWidthType = DateTimeIntervalType.Seconds,
                        Text = area.PeakAreaName,
                        BackColor = style.BackColor,
                        BorderColor = style.BorderColor,
                        BorderWidth = style.BorderWidth,
                        BorderDashStyle = style.BorderDashStyle
                    });
                }

                Color color = dataPoints.Color.IsEmpty ? CurveColors[_historicalCurves.Count % CurveColors.Length] : dataPoints.Color;
                _historicalCurves.Add(new HistoricalCurve(dataPoints, color, strips));
            }

            _autoScrollWithNewReadings = autoScrollWithNewReadings;
            if (fitChartToData && _historicalCurves.Count > 0)
            {
                ChangeChartPageSize(ForInstrumentsTester.GetTheBestFitPageSizeIndex(_historicalCurves.Max(a => a.Points.Count)), autoScrollWithNewReadings);
                if (_isAutoSetChartYScale) AutoSetChartYScale();
            }
            Invalidate();
        }

        #region Markers

        public void AddMarkedArea(MarkedArea markedArea)
        {
            if (markedArea == null) return;
            _markedAreas.Add(markedArea);
            Invalidate();
        }

        /// <summary>
        /// Removes the strips, the interpolation baselines, the peak end markers and the strip
        /// names.
        /// </summary>
        public void ClearMarkedArea()
        {
            _markedAreas.Clear();
            _baselineInterpolationAreas = null;
            _showPeakEndMarkers = false;
            _stripNames = new List<string>();
            Invalidate();
        }

        /// <summary>
        /// Draws, for each of these peak areas that holds a peak, the straight baseline between
        /// the readings at the peak's customized beginning and ending.
        /// </summary>
        public void AddBaselineInterpolations(List<PresetPeakAreaPosition> presetPeakAreas)
        {
            _baselineInterpolationAreas = presetPeakAreas == null ? null : new List<PresetPeakAreaPosition>(presetPeakAreas);
            Invalidate();
        }

        /// <summary>
        /// Shows draggable markers on the customized beginning and ending of each peak of the
        /// reading curve; peaks whose positions lie off the curve get none.
        /// </summary>
        public void SafeAddPeakEndMarkers()
        {
            _showPeakEndMarkers = true;
            Invalidate();
        }

        public void CustomizedStripNames(List<string> stripNames)
        {
            _stripNames = stripNames == null ? new List<string>() : new List<string>(stripNames);
        }

        public string GetStripName(int zeroBasedIndex) =>
            zeroBasedIndex >= 0 && zeroBasedIndex < _stripNames.Count ? _stripNames[zeroBasedIndex] : string.Empty;

        /// <summary>
        /// The fill of the strip of the given peak area; the colours repeat after six areas.
        /// </summary>
        public Color GetStripColor(int zeroBasedIndex) => StripColors[Math.Max(0, zeroBasedIndex) % StripColors.Length];

        #endregion

        #region Scales

        /// <summary>
        /// Sets the time axis to a page of the given ForInstrumentsTester page size. Scrolling
        /// with new readings keeps the newest reading in view; otherwise the page starts at the
        /// first point.
        /// </summary>
        public void ChangeChartPageSize(int pageWidthUnitIndex, bool autoScrollWithNewReadings)
        {
            _pageSizeInPoints = (int)ForInstrumentsTester.GetPageSizeByIndex(pageWidthUnitIndex);
            _autoScrollWithNewReadings = autoScrollWithNewReadings;
            _viewBegin = autoScrollWithNewReadings && ReadingCurvePoints.Count > 0
                ? Math.Max(Origin, ReadingCurvePoints[ReadingCurvePoints.Count - 1].X - PageWidth)
                : Origin;
            Invalidate();
        }

        /// <summary>
        /// Whether readings added later widen the Y scale to take them in.
        /// </summary>
        public void SwitchAutoSetChartYScale(bool isAutoSetChartYScale) => _isAutoSetChartYScale = isAutoSetChartYScale;

        public void SetIsUsingMinimumURange(bool isUsingMinimumYRange) => _isUsingMinimumYRange = isUsingMinimumYRange;

        public void SetMinimumYRange(double minimumYRange) => _minimumYRange = Math.Max(0, minimumYRange);

        /// <summary>
        /// Fits the Y scale to all the curves shown; with no readings it is left as it is.
        /// </summary>
        public void AutoSetChartYScale()
        {
            var curves = _historicalCurves.Select(a => a.Points).Append(ReadingCurvePoints).Where(a => a.Count > 0).ToList();
            if (curves.Count == 0) return;
            AutoSetChartYScale(curves.Max(a => a.GetMaxY()), curves.Min(a => a.GetMinY()));
        }

        /// <summary>
        /// Fits the Y scale to the two extremes, given in either order, with a margin on each side
        /// and, when a minimum range is in use, at least that range above the bottom.
        /// </summary>
        public void AutoSetChartYScale(double maxValue, double minValue)
        {
            if (!double.IsFinite(maxValue) || !double.IsFinite(minValue)) return;
            double top = Math.Max(maxValue, minValue), bottom = Math.Min(maxValue, minValue);
            double span = top - bottom;
            top += span * ForInstrumentsTester.AutoScaleFactorForMaxSide;
            bottom -= span * ForInstrumentsTester.AutoScaleFactorForMinSide;
            if (_isUsingMinimumYRange && top - bottom < _minimumYRange) top = bottom + _minimumYRange;
            if (top <= bottom)
            {
                top += ForInstrumentsTester.DefaultChartYInterval / 2;
                bottom -= ForInstrumentsTester.DefaultChartYInterval / 2;
            }
            SetChartYScale(bottom, top, (top - bottom) / ForInstrumentsTester.ChartYScaleSteps);
        }

        /// <summary>
        /// Sets the Y scale and the spacing of its grid lines (a tenth of the scale when not
        /// above 0).
        /// </summary>
        public void SetChartYScale(double minimum, double maximum, double interval)
        {
            _chartYMinimum = minimum;
            _chartYMaximum = maximum;
            _yInterval = interval > 0 ? interval : (maximum - minimum) / ForInstrumentsTester.ChartYScaleSteps;
            Invalidate();
        }

        /// <summary>
        /// Width of the page in days.
        /// </summary>
        private double PageWidth => _pageSizeInPoints / PointsPerSecond / 86400.0;

        /// <summary>
        /// Time of the first point shown: the reading curve's, else the first historical curve's.
        /// </summary>
        private double Origin =>
            ReadingCurvePoints.Count > 0 ? ReadingCurvePoints[0].X
            : _historicalCurves.FirstOrDefault(a => a.Points.Count > 0)?.Points[0].X
              ?? ForInstrumentsTester.DefaultChartStartTime.ToOADate();

        #endregion
    }
}
