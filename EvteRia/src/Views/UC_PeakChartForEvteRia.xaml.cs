/*
 * Draws a sample row's original and processed readings as line curves, with retention-area strip
 * lines, dashed peak baselines and draggable peak begin/end markers, and prints the chart with a
 * peak table. Callers pass a worksheet, a selected index and the selected items through the Set
 * methods, then call SafeUpdatePeakChart, which sets the overlap and multi-row print modes and
 * runs InitiateChart; that rebuilds the curve collections, strip lines and marker series from the
 * readings and pushes the axis ranges. A one-second DispatcherTimer, started by
 * StartRealTimeCheck, rebuilds the chart while the shown row runs and raises events on progress
 * and completion. Dragging a marker is bounded while it moves and is reported on release through
 * OnPeakHasBeenManuallyChanged, without changing any readings here. Y-axis limits are auto-scaled
 * from the plotted minimum and maximum or set by hand, and the X axis always spans at least 50
 * seconds at ten points per second.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;
using EvteRia.CustomEventArgs;
using EvteRia.Localization;
using EvteRia.Model;
using EvteRia.Utilities;
using EvteRia.ViewModel;
using WelmeTia.Data.DataProcess;
using WelmeTia.Data.DataProcess.Peak;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Utilities;
using Syncfusion.UI.Xaml.Charts;
using Syncfusion.Windows.Shared;

namespace EvteRia.Views;

/// <summary>
/// Interaction logic for UC_PeakChartForEvteRia.xaml
/// </summary>
public partial class UC_PeakChartForEvteRia : BaseUserControl
{
    /// <summary>
    /// Current worksheet.
    /// </summary>
    public static readonly DependencyProperty CurrentWorksheetProperty = DependencyProperty.Register(
        "CurrentWorksheet",
        typeof(SyrelorWorksheet),
        typeof(UC_PeakChartForEvteRia),
        new FrameworkPropertyMetadata(
            default(SyrelorWorksheet),
            FrameworkPropertyMetadataOptions.AffectsRender,
            new PropertyChangedCallback(OnCurrentMethodChanged),
            new CoerceValueCallback(OnCurrentMethodCoerced)
        )
    );

    /// <summary>
    /// Current selected item index in workbooks.
    /// </summary>
    public static readonly DependencyProperty CurrentSelectedItemIndexProperty = DependencyProperty.Register(
        "CurrentSelectedItemIndex",
        typeof(int),
        typeof(UC_PeakChartForEvteRia),
        new FrameworkPropertyMetadata(
            DefaultCurrentSelectedItemIndex,
            FrameworkPropertyMetadataOptions.AffectsRender,
            null, null)
    );

    /// <summary>
    /// Current selected items in workbooks.
    /// </summary>
    public static readonly DependencyProperty CurrentSelectedItemsProperty = DependencyProperty.Register(
        "CurrentSelectedItems",
        typeof(ObservableCollection<object>),
        typeof(UC_PeakChartForEvteRia),
        new FrameworkPropertyMetadata(
            default(ObservableCollection<object>),
            FrameworkPropertyMetadataOptions.AffectsRender,
            null, null)
    );

    /// <summary>
    /// The four curve names are the XAML names of their series, so both the Tag set on a curve and
    /// a legend item's Series.Name start with them. The Y axis starts auto-scaled over the default
    /// range, and the timer that follows a running row ticks every TimerIntervalSecond.
    /// </summary>
    public UC_PeakChartForEvteRia()
    {
        // The X and Y binding paths come from DataPointForPeakChartView and are reused for every
        // baseline and marker series built in code, so those series bind to the same point type as
        // the four curves.
        DefaultXBindingPath = DataPointForPeakChartView.XBindingName;
        DefaultYBindingPath = DataPointForPeakChartView.YBindingName;
        // IsOriginalSeriesBySeriesName and IsProcessedSeriesBySeriesName compare legend series
        // names against these by prefix, and all four are also handed to the chart image export
        // when printing.
        OriginalCurveSeriesName = nameof(lineSeriesForOriginal);
        ProcessedCurveSeriesName = nameof(lineSeriesForProcessed);
        OriginalOverlappedCurveSeriesName = nameof(lineSeriesOverlappedForOriginal);
        ProcessedOverlappedCurveSeriesName = nameof(lineSeriesOverlappedForProcessed);
        // Dash arrays are measured in multiples of the stroke thickness: 2,2 gives short, evenly
        // spaced dashes for the crosshair, and 4,2 gives longer dashes with short gaps for the
        // peak baselines.
        CrossHairStrokeDashArray = new DoubleCollection([2, 2]);
        InterpolationBaseLineStrokeDashArray = new DoubleCollection([4, 2]);
        // The four collections are created once and are only cleared and refilled after this, so
        // the ItemsSource assignments in InitOriginalAndProcessedCurves keep pointing at the same
        // instances.
        Line_OriginalCurve = [];
        Line_ProcessedCurve = [];
        Line_OverlappedOriginalCurve = [];
        Line_OverlappedProcessedCurve = [];

        // Backing fields are written instead of the properties because the IsAutoScaleY setter
        // calls SetScaleForChart, which uses axis elements that exist only after
        // InitializeComponent. The Y axis starts at 0 to 5.5, which is 5 plus 10%, with a minimum
        // range of 0.002, and the three *Setting inputs mirror these values.
        _IsAutoScaleY = true;
        _YAxisMinRange = YMinRangeSetting = DefaultYAxisMinRange;
        _YAxisMin = YAxisMinSetting = DefaultYMinValue;
        _YAxisMax = YAxisMaxSetting = DefaultYAxisMaxValue;

        // The timer is only created and wired here. It ticks after StartRealTimeCheck is called
        // and stops on StopRealTimeCheck.
        _dispatcherTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(TimerIntervalSecond) };
        _dispatcherTimer.Tick += _dispatcherTimer_Tick;

        InitializeComponent();
    }

    #region things to construct chart
    public string DefaultXBindingPath { get; }
    public string DefaultYBindingPath { get; }

    /// <summary>
    /// Used by GetLabelForCurves. In overlap mode they follow the sample name, as in "S1 -
    /// Original".
    /// </summary>
    private const string OriginalCurveLabelPrefix = "Original",
        ProcessedCurveLabelPrefix = "Processed";

    public string OriginalCurveSeriesName { get; }
    /// <summary>
    /// True only when the name starts with lineSeriesForOriginal; null, empty or blank names give
    /// false. The overlapped curve's name, lineSeriesOverlappedForOriginal, does not start with it
    /// and so is not matched.
    /// </summary>
    public bool IsOriginalSeriesBySeriesName(string seriesName)
    {
        if (string.IsNullOrWhiteSpace(seriesName))
        {
            return false;
        }

        return seriesName.StartsWith(OriginalCurveSeriesName);
    }

    public string ProcessedCurveSeriesName { get; }
    /// <summary>
    /// Legend check boxes use this to decide whether toggling a series also toggles the baselines
    /// and peak markers. lineSeriesOverlappedForProcessed does not match the prefix, so toggling
    /// the overlapped processed curve leaves them alone.
    /// </summary>
    public bool IsProcessedSeriesBySeriesName(string seriesName)
    {
        if (string.IsNullOrWhiteSpace(seriesName))
        {
            return false;
        }

        return seriesName.StartsWith(ProcessedCurveSeriesName);
    }
    public string OriginalOverlappedCurveSeriesName { get; }
    public string ProcessedOverlappedCurveSeriesName { get; }

    /// <summary>
    /// Elements built in code are found by these prefixes: strip lines on the primary axis, and
    /// baselines and peak markers in the series collection. Removal, visibility and theme updates
    /// all select with StartsWith on them, so any new element name must not begin with one of these
    /// prefixes by accident.
    /// </summary>
    private static string RetentionAreaStripLineNamePrefix => "RetentionAreaStripLine";
    private static string InterpolationBaselineSeriesNamePrefix => "INTBaseline";
    private static string PeakBeginEndScatterSeriesNamePrefix => "PeakScatter";

    /// <summary>
    /// Period of _dispatcherTimer in seconds, which also sets how often a running row is redrawn.
    /// </summary>
    private static int TimerIntervalSecond => 1;
    private static double DefaultYMinValue => 0d;
    private static double DefaultYMaxValue => 5d;
    /// <summary>
    /// Evaluates to 5 + 5 × 0.1 = 5.5, the Y-axis maximum used before any data is plotted.
    /// </summary>
    private static double DefaultYAxisMaxValue => DefaultYMaxValue + (DefaultYMaxValue * DefaultYMaxValueToYAxisMaxRatio);
    private static double DefaultXAxisBeginValue => 0d;
    /// <summary>
    /// XAxisEnd never returns less than this, so a short row of 200 points (20 s) is still shown on
    /// a 50 s axis.
    /// </summary>
    private static double DefaultXAxisMinEndValue => 50d;
    private static double DataPointsPerSecond => 10d;
    private static double XAxisStep => 1d / DataPointsPerSecond; // the step on X axis between the adjacent points, and it requires 0.1s for each step (10 sample points per second)

    /// <summary>
    /// Auto-scale padding. The top is raised by 10% and the bottom lowered by 5% of the plotted Y
    /// span; see CalcReferenceAutoYAxisMax and CalcReferenceAutoYAxisMin.
    /// </summary>
    private static double DefaultYMaxValueToYAxisMaxRatio => 0.1d;
    private static double DefaultYMinValueToYAxisMinRatio => 0.05d;
    /// <summary>
    /// Smallest allowed gap between the Y-axis minimum and maximum. YAxisMinRange falls back to it
    /// for zero or negative input, and YAxisMax is never below YAxisMin plus the current range.
    /// </summary>
    private static double DefaultYAxisMinRange => 0.002d;
    /// <summary>
    /// Also the value CurrentSelectedItemIndex returns when a negative index is stored.
    /// </summary>
    public static int DefaultCurrentSelectedItemIndex => 0;
    /// <summary>
    /// Indexes into the UIColorTools palettes; GetCurveColor picks the light or dark brush at each
    /// index according to the theme.
    /// </summary>
    private static int DefaultOriginalCurveColorIndex => 6;
    private static int DefaultProcessedCurveColorIndex => 7;
    private static int DefaultOverlappedOriginalCurveColorIndex => 11;
    private static int DefaultOverlappedProcessedCurveColorIndex => 14;
    /// <summary>
    /// Peak markers are drawn 12 by 12 units.
    /// </summary>
    private static double DefaultRetentionAreaScatterPointWidth => 12;
    private static double DefaultRetentionAreaScatterPointHeight => DefaultRetentionAreaScatterPointWidth;
    /// <summary>
    /// Returned by the name-parsing helpers when no valid index can be read from a name.
    /// </summary>
    private static int InvalidRetentionAreaIndex => -1;
    private static double DefaultStripLineOpacity => 0.7;
    private static int DefaultInterpolationBaselineColorIndex => 15;
    private static int DefaultScatterColorIndex => 20;

    private DoubleCollection CrossHairStrokeDashArray { get; }
    private DoubleCollection InterpolationBaseLineStrokeDashArray { get; }

    private static double InterpolationBaseLineThickness => 2d;
    private static double ReadingChartThickness => 2d;

    /// <summary>
    /// Pixel size of the chart image that GenerateFlowDocument exports for printing.
    /// </summary>
    private static int DefaultChartImageWidth => 880; // width in pixels
    private static int DefaultChartImageHeight => 480; // height in pixels

    /// <summary>
    /// Applied in InitAxisLabelFormat: seconds with one decimal on X, and six decimals on Y.
    /// </summary>
    private static string DefaultNumericalAxisForXAxisLabelFormat => "0.0 s";
    private static string DefaultNumericalAxisForYAxisLabelFormat => "0.000000 v";

    /// <summary>
    /// Get strip line name from zero based retention area index.
    /// </summary>
    /// <param name="zeroBasedRetentionAreaIndex">From 0 to 9.</param>
    /// <returns>e.g. RetentionAreaStripLine0.</returns>
    private static string GetRetentionAreaStripLineName(int zeroBasedRetentionAreaIndex) => $"{RetentionAreaStripLineNamePrefix}{zeroBasedRetentionAreaIndex}";

    /// <summary>
    /// Try to resolve zero based retention area index from strip line name.
    /// </summary>
    /// <param name="stripLineName">e.g. RetentionAreaStripLine0.</param>
    /// <returns>Zero based retention area index in range 0-9. Return -1 when failed.</returns>
    private static int GetZeroBasedRetentionAreaIndexFromStripLineName(string stripLineName)
    {
        // Accepts only the prefix followed by a non-negative integer. RetentionAreaStripLine3
        // gives 3, while RetentionAreaStripLine, RetentionAreaStripLineX or null give -1. The
        // length test rejects the bare prefix before any parsing.
        int prefixLength = RetentionAreaStripLineNamePrefix.Length;

        if (!string.IsNullOrWhiteSpace(stripLineName) &&
            stripLineName.Length > prefixLength &&
            stripLineName.StartsWith(RetentionAreaStripLineNamePrefix) &&
            int.TryParse(stripLineName.Substring(prefixLength), out int zeroBasedRetentionAreaIndex) &&
            zeroBasedRetentionAreaIndex > -1)
        {
            return zeroBasedRetentionAreaIndex;
        }

        return InvalidRetentionAreaIndex;
    }

    /// <summary>
    /// Get scatter point name.
    /// </summary>
    /// <param name="isFirstPoint">True if is first point, false if is ending point.</param>
    /// <param name="zeroBasedRetentionAreaIndex">From 0 to 9.</param>
    /// <returns>e.g. PeakScatterB0.</returns>
    private static string GetScatterPointName(bool isFirstPoint, int zeroBasedRetentionAreaIndex) => $"{PeakBeginEndScatterSeriesNamePrefix}{(isFirstPoint ? "B" : "E")}{zeroBasedRetentionAreaIndex}";

    /// <summary>
    /// Check if an element is the begin peak point.
    /// </summary>
    /// <param name="scatterPointName">e.g. PeakScatterB0.</param>
    /// <returns>True if the element is the begin peak point. False means it is the ending point.</returns>
    private static bool IsScatterPointBeginPoint(string scatterPointName) => scatterPointName.Contains($"{PeakBeginEndScatterSeriesNamePrefix}B");


    /// <summary>
    /// Looks up the marker for one end of an area by exact name, e.g. PeakScatterE2 for the end
    /// point of area index 2. Returns null when no such series is in the chart or the match is not
    /// a ScatterSeries. DragDelta uses it to read the opposite marker's position.
    /// </summary>
    private ScatterSeries GetScatterSeries(bool isFirstPoint, int zeroBasedRetentionAreaIndex)
    {
        IEnumerable<ChartSeries> foundSeries = sfChartPeakCurves.Series.Where((a) => a.Name.Equals(GetScatterPointName(isFirstPoint, zeroBasedRetentionAreaIndex)));
        if (foundSeries.Any())
        {
            return foundSeries.First() as ScatterSeries;
        }

        return null;
    }


    /// <summary>
    /// Try to resolve zero based retention area index from scatter point series name.
    /// </summary>
    /// <param name="scatterPointName">e.g. PeakScatterB0.</param>
    /// <returns>Zero based retention area index in range 0-9. Return -1 when fail.</returns>
    private static int GetZeroBasedRetentionAreaIndexFromScatterPointName(string scatterPointName)
    {
        // The name must have the form made by GetScatterPointName. For PeakScatterB0 the prefix is
        // 11 characters plus the B/E letter, so parsing starts at position 12 and reads 0. A name
        // exactly 12 characters long leaves an empty string and gives -1.
        int prefixLength = PeakBeginEndScatterSeriesNamePrefix.Length + 1; // plus 1 because there is a single character 'B' or 'E' before the index

        if (int.TryParse(scatterPointName.Substring(prefixLength), out int zeroBasedRetentionAreaIndex) && zeroBasedRetentionAreaIndex > -1)
        {
            return zeroBasedRetentionAreaIndex;
        }

        return InvalidRetentionAreaIndex;
    }

    /// <summary>
    /// Get the name for interpolation baseline.
    /// </summary>
    /// <param name="zeroBasedRetentionAreaIndex">From 0 to 9.</param>
    /// <returns>e.g. INTBaseline2.</returns>
    private static string GetInterpolationBaselineName(int zeroBasedRetentionAreaIndex) => $"{InterpolationBaselineSeriesNamePrefix}{zeroBasedRetentionAreaIndex}";

    /// <summary>
    /// Try to get a interpolation baseline series from current chart.
    /// </summary>
    /// <param name="zeroBasedRetentionAreaIndex">From 0 to 9.</param>
    /// <returns>The found interpolation baseline series.</returns>
    private ChartSeries GetInterpolationBaselineSeries(int zeroBasedRetentionAreaIndex)
    {
        // Exact-name lookup of the dashed baseline for one area, e.g. INTBaseline2. Returns null
        // when InitInterpolationBaselinesAndScatterPointsForCustomizingPeaks created none for that
        // area.
        IEnumerable<ChartSeries> foundSeries = sfChartPeakCurves.Series.Where((a) => a.Name.Equals(GetInterpolationBaselineName(zeroBasedRetentionAreaIndex)));
        if (foundSeries.Any())
        {
            return foundSeries.First();
        }

        return null;
    }
    #endregion

    #region Dependency properties and realted methods.
    /// <summary>
    /// Runs on every assignment of CurrentWorksheet, before the value is stored, and copies any
    /// worksheet into CurrentWorksheetLocal. A null assignment passes through but leaves the local
    /// copy unchanged, because that setter ignores null. The value is returned as given.
    /// </summary>
    private static object OnCurrentMethodCoerced(DependencyObject d, object value)
    {
        if (value is SyrelorWorksheet syrelorWorkSheet)
        {
            (d as UC_PeakChartForEvteRia).CurrentWorksheetLocal = syrelorWorkSheet;
        }

        return value;
    }

    /// <summary>
    /// The change callback is empty; the worksheet is picked up in OnCurrentMethodCoerced instead.
    /// </summary>
    private static void OnCurrentMethodChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { }

    /// <summary>
    /// Public setters like this one assign the protected properties inside SafeInvoke. None of them
    /// redraws the chart; that happens on SafeUpdatePeakChart or on a timer tick.
    /// </summary>
    public void SetCurrentWorksheet(SyrelorWorksheet syrelorWorksheet)
    {
        SafeInvoke(() =>
        {
            this.CurrentWorksheet = syrelorWorksheet;
        });
    }

    /// <summary>
    /// Returns null when the dependency property holds no worksheet. CurrentPeaksDetails reads this
    /// property, while the curves and the running checks use CurrentWorksheetLocal.
    /// </summary>
    protected SyrelorWorksheet CurrentWorksheet
    {
        get
        {
            if (GetValue(CurrentWorksheetProperty) is SyrelorWorksheet o)
            {
                return o;
            }
            else
            {
                return null;
            }
        }
        set
        {
            SetValue(CurrentWorksheetProperty, value);
        }
    }

    /// <summary>
    /// This is to store selected current worksheet, and it is required, because when loading a different worksheet and opening its
    /// peak chart, if we do not use it, some pointers will be kept and unable to release, so we should use a local variable to store the worksheet data.
    /// </summary>
    private SyrelorWorksheet _CurrentWorksheetLocal { get; set; }
    protected SyrelorWorksheet CurrentWorksheetLocal
    {
        get {  return _CurrentWorksheetLocal; }
        set
        {
            // Null is ignored, so the last non-null worksheet stays in place and no notification
            // is raised.
            if(value != null)
            {
                _CurrentWorksheetLocal = value;
                OnPropertyChanged(nameof(this.CurrentWorksheetLocal));
            }
        }
    }

    public void SetCurrentSelectedItemIndex(int index)
    {
        SafeInvoke(() =>
        {
            this.CurrentSelectedItemIndex = index;
        });
    }

    /// <summary>
    /// Negative stored values read as 0, so the worksheet lookups always use an index of at least
    /// 0. Indexes at or past the item count are handled by each caller's Count check.
    /// </summary>
    protected int CurrentSelectedItemIndex
    {
        get
        {
            object o = GetValue(CurrentSelectedItemIndexProperty);

            if (o is int rtn)
            {
                if (rtn > -1)
                {
                    return rtn;
                }
            }

            return DefaultCurrentSelectedItemIndex;
        }
        set
        {
            SetValue(CurrentSelectedItemIndexProperty, value);
        }
    }

    public void SetCurrentBaseViewModel(BaseViewModel viewModel)
    {
        SafeInvoke(() =>
        {
            this.CurrentBaseViewModel = viewModel;
        });
    }

    /// <summary>
    /// Set only through SetCurrentBaseViewModel. Printing returns early while it is null, and
    /// CheckLicenseStatus calls into it.
    /// </summary>
    protected BaseViewModel CurrentBaseViewModel { get; set; }

    public void SetCurrentSelectedItems(ObservableCollection<object> items)
    {
        SafeInvoke(() =>
        {
            this.CurrentSelectedItems = items;
        });
    }

    /// <summary>
    /// The count of this collection chooses between single-item, multi-item and overlap mode, while
    /// CurrentSelectedItemIndex chooses which worksheet item single-item mode shows.
    /// </summary>
    protected ObservableCollection<object> CurrentSelectedItems
    {
        get
        {
            if (GetValue(CurrentSelectedItemsProperty) is ObservableCollection<object> o)
            {
                return o;
            }
            else
            {
                return null;
            }
        }
        set
        {
            SetValue(CurrentSelectedItemsProperty, value);
        }
    }

    /// <summary>
    /// True when any selected entry is a running worksheet item. PrintMultipleSampleRows refuses to
    /// print while this holds.
    /// </summary>
    protected bool IsAnySampleRowRunningInSelectedItems
    {
        get
        {
            if (CurrentSelectedItems != null)
            {
                return CurrentSelectedItems.Any((a) => (a is SyrelorWorksheetItem item) && item.IsRunning);
            }

            return false;
        }
    }

    /// <summary>
    /// In single-item mode the answer comes from the worksheet item at CurrentSelectedItemIndex in
    /// CurrentWorksheetLocal, not from CurrentSelectedItems. In overlap mode it is true when either
    /// of the two selected items runs. Any other selection gives false.
    /// </summary>
    protected bool IsCurrentSampleRowRunning
    {
        get
        {
            if (this.SelectedOnlyOneItem)
            {
                if (this.CurrentWorksheetLocal != null && this.CurrentWorksheetLocal.Items != null && CurrentWorksheetLocal.Items.Count > this.CurrentSelectedItemIndex)
                {
                    SyrelorWorksheetItem item = this.CurrentWorksheetLocal.Items[this.CurrentSelectedItemIndex];
                    if (item != null && item.IsRunning)
                    {
                        return true;
                    }
                }
            }
            else if (this.IsShowingOverlappingPeaks)
            {
                // IsShowingOverlappingPeaks requires exactly two selected entries, so indexes 0
                // and 1 exist here.
                if (CurrentSelectedItems[0] is SyrelorWorksheetItem item1)
                {
                    if (CurrentSelectedItems[1] is SyrelorWorksheetItem item2)
                    {
                        return item1.IsRunning || item2.IsRunning;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Works like IsCurrentSampleRowRunning but with IsFinished, except that overlap mode needs
    /// both items finished. A finished single row is what makes its peak markers draggable.
    /// </summary>
    protected bool IsCurrentSampleRowFinished
    {
        get
        {
            if (this.SelectedOnlyOneItem)
            {
                if (this.CurrentWorksheetLocal != null && this.CurrentWorksheetLocal.Items != null && CurrentWorksheetLocal.Items.Count > this.CurrentSelectedItemIndex)
                {
                    SyrelorWorksheetItem item = this.CurrentWorksheetLocal.Items[this.CurrentSelectedItemIndex];
                    if (item != null && item.IsFinished)
                    {
                        return true;
                    }
                }
            }
            else if (this.IsShowingOverlappingPeaks)
            {
                if (CurrentSelectedItems[0] is SyrelorWorksheetItem item1)
                {
                    if (CurrentSelectedItems[1] is SyrelorWorksheetItem item2)
                    {
                        return item1.IsFinished && item2.IsFinished;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// PrintMultipleSampleRows sets this for each row in turn, so that CurrentSelectedItem,
    /// SelectedOnlyOneItem and CurrentPeaksDetails describe that row while its page is built.
    /// </summary>
    private void SetCurrentItemForMultipleSampleRowsPrinting(SyrelorWorksheetItem item) => this.CurrentItemForMultipleSampleRowsPrinting = item;
    private SyrelorWorksheetItem CurrentItemForMultipleSampleRowsPrinting { get; set; }
    /// <summary>
    /// Outside multi-row printing this is the worksheet item at CurrentSelectedItemIndex, or null
    /// when the worksheet, its items or that slot are missing. In print mode it is the row set by
    /// SetCurrentItemForMultipleSampleRowsPrinting.
    /// </summary>
    protected SyrelorWorksheetItem CurrentSelectedItem
    {
        get
        {
            if (!this.IsForPrintingMultipleSampleRows)
            {
                if (this.CurrentWorksheetLocal != null && this.CurrentWorksheetLocal.Items != null && CurrentWorksheetLocal.Items.Count > this.CurrentSelectedItemIndex)
                {
                    SyrelorWorksheetItem item = this.CurrentWorksheetLocal.Items[this.CurrentSelectedItemIndex];
                    if (item != null)
                    {
                        return item;
                    }
                }
            }
            else if (this.CurrentItemForMultipleSampleRowsPrinting != null)
            {
                return this.CurrentItemForMultipleSampleRowsPrinting;
            }

            return null;
        }
    }

    /// <summary>
    /// The first running item of the whole worksheet, regardless of the selection; the timer passes
    /// it to the worksheet's running-item calculation. Null for a missing or empty worksheet, or
    /// when nothing runs.
    /// </summary>
    protected SyrelorWorksheetItem CurrentSelectedRunningItem
    {
        get
        {
            if(this.CurrentWorksheetLocal != null && this.CurrentWorksheetLocal.Items != null && this.CurrentWorksheetLocal.Items.Count > 0)
            {
                return this.CurrentWorksheetLocal.Items.FirstOrDefault((a) => a.IsRunning);
            }

            return null;
        }
    }

    /// <summary>
    /// With three rows selected and both flags off, SelectedMultipleItems is true and the curves
    /// are drawn end to end. With one row selected, SelectedOnlyOneItem holds. In print mode
    /// SelectedOnlyOneItem holds whenever a print row is set and the selection is not null,
    /// whatever its size, and SelectedMultipleItems is false.
    /// </summary>
    protected bool SelectedMultipleItems => !this.IsShowingOverlappingPeaks && !this.IsForPrintingMultipleSampleRows && this.CurrentSelectedItems != null && this.CurrentSelectedItems.Count > 1;
    protected bool SelectedOnlyOneItem
        => (!this.IsShowingOverlappingPeaks && this.CurrentSelectedItems != null && this.CurrentSelectedItems.Count == 1 && this.CurrentSelectedItem != null)
        || (this.IsForPrintingMultipleSampleRows && this.CurrentSelectedItems != null && this.CurrentSelectedItem != null);

    private bool _IsShowingOverlappingPeaks { get; set; } = false;
    /// <summary>
    /// Requires both the flag from SafeUpdatePeakChart and exactly two selected entries. With the
    /// flag on but three entries selected, this is false and the chart falls back to the multi-item
    /// layout.
    /// </summary>
    protected bool IsShowingOverlappingPeaks => this._IsShowingOverlappingPeaks && this.CurrentSelectedItems != null && this.CurrentSelectedItems.Count == 2;

    private bool _IsForPrintingMultipleSampleRows { get; set; } = false;
    /// <summary>
    /// Setting the property raises a notification; UpdatePeakChart writes the backing field
    /// directly instead.
    /// </summary>
    protected bool IsForPrintingMultipleSampleRows { get => _IsForPrintingMultipleSampleRows; set { _IsForPrintingMultipleSampleRows = value; OnPropertyChanged(nameof(this.IsForPrintingMultipleSampleRows)); } }
    #endregion


    #region Y Axis ranges.
    public int DoubleDigits => 8;
    public bool IsManualScaleY => !IsAutoScaleY;
    private bool _IsAutoScaleY { get; set; }
    /// <summary>
    /// Setting this re-notifies both bound flags and applies the axis limits at once through
    /// SetScaleForChart, so switching modes takes effect without rebuilding the curves.
    /// </summary>
    public bool IsAutoScaleY
    {
        get => _IsAutoScaleY;
        set
        {
            _IsAutoScaleY = value;
            OnPropertyChanged(nameof(this.IsAutoScaleY));
            OnPropertyChanged(nameof(this.IsManualScaleY));
            this.SetScaleForChart();
        }
    }

    /// <summary>
    /// Extremes of every Y value plotted in the last rebuild. They are seeded in
    /// InitOriginalAndProcessedCurves and widened by UpdateYValueMinAndMax, and auto-scaling
    /// derives both axis limits from them.
    /// </summary>
    public double YMinValue { get; set; }
    public double YMaxValue { get; set; }

    private double _YAxisMinRange { get; set; }
    /// <summary>
    /// Non-positive input stores the 0.002 default. YAxisMax is then reassigned from YAxisMin plus
    /// the given value and clamped by its own setter. With a minimum of 1, input 0.5 gives a range
    /// of 0.5 and a maximum of 1.5. Input -1 gives a range of 0.002 and a requested maximum of 0,
    /// which is clamped to 1.002.
    /// </summary>
    public double YAxisMinRange
    {
        get => _YAxisMinRange;
        set
        {
            if (value <= 0)
            {
                _YAxisMinRange = DefaultYAxisMinRange;
            }
            else
            {
                _YAxisMinRange = value;
            }

            this.YAxisMax = this.YAxisMin + value;
            OnPropertyChanged(nameof(this.YAxisMinRange));
            OnPropertyChanged(nameof(this.YAxisMax));
        }
    }

    private void UpdateYValueMinAndMax(double inputYValue)
    {
        // Widens the range but never narrows it. A value of 3 with YMinValue 1 and YMaxValue 2
        // moves only the maximum, to 3.
        YMinValue = YMinValue > inputYValue ? inputYValue : YMinValue;
        YMaxValue = YMaxValue < inputYValue ? inputYValue : YMaxValue;
    }

    /// <summary>
    /// Example: YMinValue 1 and YMaxValue 3 give a span of 2, so the auto maximum is 3 + 0.2 = 3.2
    /// and the auto minimum is 1 − 0.1 = 0.9.
    /// </summary>
    private double CalcReferenceAutoYAxisMax() => YMaxValue + ((YMaxValue - YMinValue) * DefaultYMaxValueToYAxisMaxRatio);

    private double CalcReferenceAutoYAxisMin() => YMinValue - ((YMaxValue - YMinValue) * DefaultYMinValueToYAxisMinRatio);

    private double _YAxisMin { get; set; }
    /// <summary>
    /// In auto mode each read overwrites the stored minimum with the computed one. After switching
    /// to manual, the axis therefore starts from the last auto value until a new minimum is set.
    /// </summary>
    public double YAxisMin
    {
        get
        {
            if (this.IsAutoScaleY)
            {
                this._YAxisMin = CalcReferenceAutoYAxisMin();
            }

            return this._YAxisMin;
        }
        set
        {
            this._YAxisMin = value;
            OnPropertyChanged(nameof(this.YAxisMin));
        }
    }

    private double _YAxisMax { get; set; }
    /// <summary>
    /// Auto mode returns the padded maximum when it exceeds YAxisMin + YAxisMinRange. Otherwise,
    /// including every read in manual mode, where reference stays at double.MinValue, the stored
    /// maximum is raised to at least that sum and returned. Manual example: minimum 1, range 0.002
    /// and stored maximum 0.5 give 1.002, which is also kept.
    /// </summary>
    public double YAxisMax
    {
        get
        {
            double reference = double.MinValue;
            double refAddedMinRange = this.YAxisMin + this.YAxisMinRange;

            if (this.IsAutoScaleY)
            {
                reference = this.CalcReferenceAutoYAxisMax();
            }

            if (reference > refAddedMinRange)
            {
                return reference;
            }
            else
            {
                this._YAxisMax = refAddedMinRange > this._YAxisMax ? refAddedMinRange : this._YAxisMax;
                return this._YAxisMax;
            }
        }
        // Values below YAxisMin + YAxisMinRange are replaced by that sum, so YAxisMin must be
        // assigned first when both change.
        set
        {
            double refAddedMinRange = this.YAxisMin + this.YAxisMinRange;

            if (value < refAddedMinRange)
            {
                this._YAxisMax = refAddedMinRange;
            }
            else
            {
                this._YAxisMax = value;
            }

            OnPropertyChanged(nameof(this.YAxisMax));
        }
    }

    /// <summary>
    /// Bound inputs for manual scaling. They take effect only through the two Set buttons, and
    /// InitOriginalAndProcessedCurves refreshes the minimum and maximum ones from the current
    /// limits after each rebuild that has data.
    /// </summary>
    public double YMinRangeSetting { get; set; }
    public double YAxisMinSetting { get; set; }
    public double YAxisMaxSetting { get; set; }
    #endregion

    #region X Axis ranges.
    public double XAxisBegin => DefaultXAxisBeginValue;
    /// <summary>
    /// The longest curve length divided by ten points per second, never below 50 s. For example,
    /// 600 original and 580 processed points give 60 s. In overlap mode the second row's curves
    /// count too, so a second row of 900 points makes it 90 s.
    /// </summary>
    public double XAxisEnd
    {
        get
        {
            if (this.Line_OriginalCurve != null || this.Line_ProcessedCurve != null)
            {
                int originalCount = this.Line_OriginalCurve != null ? this.Line_OriginalCurve.Count : 0;
                int processedCount = this.Line_ProcessedCurve != null ? this.Line_ProcessedCurve.Count : 0;
                double referenceXMaxValue = Math.Max(originalCount, processedCount) / DataPointsPerSecond;

                if (IsShowingOverlappingPeaks)
                {
                    int originalOverlappedCount = this.Line_OverlappedOriginalCurve != null ? this.Line_OverlappedOriginalCurve.Count : 0;
                    int processedOverlappedCount = this.Line_OverlappedProcessedCurve != null ? this.Line_OverlappedProcessedCurve.Count : 0;
                    double referenceXOverlappedMaxValue = Math.Max(originalOverlappedCount, processedOverlappedCount) / DataPointsPerSecond;
                    referenceXMaxValue = Math.Max(referenceXMaxValue, referenceXOverlappedMaxValue);
                }

                return referenceXMaxValue > DefaultXAxisMinEndValue ? referenceXMaxValue : DefaultXAxisMinEndValue;
            }
            else
            {
                return DefaultXAxisMinEndValue;
            }
        }
    }

    /// <summary>
    /// Writes the computed limits straight onto the axis objects, then raises notifications for the
    /// bound labels and ranges. It is called from the auto-scale toggle, from the two Set buttons,
    /// and after a rebuild in auto mode.
    /// </summary>
    private void SetScaleForChart()
    {
        this.numericalAxisForXAxis.Minimum = this.XAxisBegin;
        this.numericalAxisForXAxis.Maximum = this.XAxisEnd;
        this.numericalAxisForYAxis.Minimum = this.YAxisMin;
        this.numericalAxisForYAxis.Maximum = this.YAxisMax;
        this.RefreshChart();
    }

    /// <summary>
    /// YAxisMin is assigned first because the YAxisMax setter clamps against it. With a range of
    /// 0.002, settings of 1 and 1.001 end as 1 and 1.002. In auto mode the getters keep returning
    /// the computed limits, so the stored values show only once manual mode is on.
    /// </summary>
    private void buttonAdvSetScaleY_Click(object sender, RoutedEventArgs e)
    {
        this.YAxisMin = this.YAxisMinSetting;
        this.YAxisMax = this.YAxisMaxSetting;

        this.SetScaleForChart();
    }

    /// <summary>
    /// Updates the minimum gap and, through that setter, YAxisMax, and then applies both axes.
    /// </summary>
    private void buttonAdvSetMinRangeY_Click(object sender, RoutedEventArgs e)
    {
        this.YAxisMinRange = this.YMinRangeSetting;

        this.SetScaleForChart();
    }

    /// <summary>
    /// Legend check boxes carry their LegendItem in Tag. Showing the processed curve also shows
    /// every baseline and peak marker, since these are drawn from processed readings, while the
    /// original curve toggles only itself.
    /// </summary>
    private void CheckBox_Checked(object sender, RoutedEventArgs e)
    {
        if (sender is CheckBox checkbox && checkbox.Tag is LegendItem item)
        {
            item.Series.IsSeriesVisible = true;

            if (this.IsProcessedSeriesBySeriesName(item.Series.Name))
            {
                this.SwitchVisibilityWhenCheckedOrUnchecked(true);
            }
        }
    }

    /// <summary>
    /// Counterpart of CheckBox_Checked: hiding the processed curve also hides its baselines and
    /// markers.
    /// </summary>
    private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        if (sender is CheckBox checkbox && checkbox.Tag is LegendItem item)
        {
            item.Series.IsSeriesVisible = false;

            if (this.IsProcessedSeriesBySeriesName(item.Series.Name))
            {
                this.SwitchVisibilityWhenCheckedOrUnchecked(false);
            }
        }
    }

    /// <summary>
    /// Baselines and peak markers follow the processed curve's visibility together, for every
    /// retention area at once.
    /// </summary>
    private void SwitchVisibilityWhenCheckedOrUnchecked(bool isChecked)
    {
        this.SwitchVisibilityForRetentionAreaScatterSeries(isChecked);
        this.SwitchVisibilityForInterpolationBaselineSeries(isChecked);
    }

    private void SwitchVisibilityForRetentionAreaScatterSeries(bool IsVisible) =>
        this.sfChartPeakCurves.Series.Where((a) => a.Name.StartsWith(PeakBeginEndScatterSeriesNamePrefix)).ToList().ForEach((series) =>
        {
            if (series is ScatterSeries seriesConverted)
            {
                seriesConverted.IsSeriesVisible = IsVisible;
            }
        });

    private void SwitchVisibilityForInterpolationBaselineSeries(bool IsVisible) =>
        this.sfChartPeakCurves.Series.Where((a) => a.Name.StartsWith(InterpolationBaselineSeriesNamePrefix)).ToList().ForEach((series) =>
        {
            if (series != null)
            {
                var seriesAccommodated = series as ChartSeries;
                seriesAccommodated.IsSeriesVisible = IsVisible;
            }
        });


    #endregion

    #region chart data
    /// <summary>
    /// Exposed as text for binding: "Visible" in overlap mode, otherwise "Collapsed".
    /// </summary>
    public string Visibility_OverlappedLines => this.IsShowingOverlappingPeaks ? Visibility.Visible.ToString() : Visibility.Collapsed.ToString();

    public ObservableCollection<DataPointForPeakChartView> Line_OriginalCurve { get; }
    public ObservableCollection<DataPointForPeakChartView> Line_ProcessedCurve { get; }
    public ObservableCollection<DataPointForPeakChartView> Line_OverlappedOriginalCurve { get; }
    public ObservableCollection<DataPointForPeakChartView> Line_OverlappedProcessedCurve { get; }

    public string OriginalCurveLabel => this.GetLabelForCurves(true, false);
    public string ProcessedCurveLabel => this.GetLabelForCurves(false, false);
    public string OverlappedOriginalCurveLabel => this.GetLabelForCurves(true, true);
    public string OverlappedProcessedCurveLabel => this.GetLabelForCurves(false, true);

    /// <summary>
    /// Outside overlap mode the label is just Original or Processed. In overlap mode the first
    /// selected row names the main curves and the second names the overlapped ones, e.g. "S2 -
    /// Processed" for the second row's processed curve. An entry that is not a worksheet item falls
    /// back to the plain prefix.
    /// </summary>
    private string GetLabelForCurves(bool isOriginal, bool isOverlappedCurve)
    {
        string curveType = isOriginal ? OriginalCurveLabelPrefix : ProcessedCurveLabelPrefix;

        if (this.IsShowingOverlappingPeaks)
        {
            if (!isOverlappedCurve && this.CurrentSelectedItems[0] is SyrelorWorksheetItem item1)
            {
                return item1.SampleName + " - " + curveType;
            }

            if (isOverlappedCurve && this.CurrentSelectedItems[1] is SyrelorWorksheetItem item2)
            {
                return item2.SampleName + " - " + curveType;
            }
        }

        return curveType;
    }

    /// <summary>
    /// Initiate chart, including x/y axis and data.
    /// </summary>
    private void InitiateChart()
    {
        // Does nothing without a worksheet or a selection that fits one of the three modes. The
        // steps run in this order: axis formats; curve data, which also sets the Y range; strip
        // lines and markers, which read the same readings; and finally the notifications.
        if (this.CurrentWorksheetLocal != null && (this.SelectedOnlyOneItem || this.SelectedMultipleItems || this.IsShowingOverlappingPeaks))
        {
            this.InitAxisLabelFormat();
            this.InitOriginalAndProcessedCurves();
            this.InitStripLines();
            this.InitInterpolationBaselinesAndScatterPointsForCustomizingPeaks();
            this.RefreshUI();
        }
    }

    private void InitAxisLabelFormat()
    {
        this.numericalAxisForXAxis.LabelFormat = DefaultNumericalAxisForXAxisLabelFormat;
        this.numericalAxisForYAxis.LabelFormat = DefaultNumericalAxisForYAxisLabelFormat;
    }

    private void InitOriginalAndProcessedCurves()
    {
        // initiate y min and max values to calculate y axis scales.
        this.YMinValue = DefaultYMaxValue;
        // The seed is not an empty range: YMinValue starts at 5 and YMaxValue at 0.002, and
        // UpdateYValueMinAndMax only widens them. Readings between 1 and 3 give 1 and 3, while
        // readings between 7 and 9 give 5 and 9.
        this.YMaxValue = DefaultYMinValue + DefaultYAxisMinRange;

        this.lineSeriesForOriginal.Tag = this.OriginalCurveSeriesName;
        this.lineSeriesForProcessed.Tag = this.ProcessedCurveSeriesName;
        this.lineSeriesOverlappedForOriginal.Tag = this.OriginalOverlappedCurveSeriesName;
        this.lineSeriesOverlappedForProcessed.Tag = this.ProcessedOverlappedCurveSeriesName;

        lineSeriesForOriginal.StrokeThickness = ReadingChartThickness;
        lineSeriesForProcessed.StrokeThickness = ReadingChartThickness;
        lineSeriesOverlappedForOriginal.StrokeThickness = ReadingChartThickness;
        lineSeriesOverlappedForProcessed.StrokeThickness = ReadingChartThickness;

        // All four collections are cleared here because _GenerateOriginalOrProcessedCurveData
        // clears only its target and, in overlap mode only, the overlapped partner. Without this,
        // overlapped curves would keep old points after leaving overlap mode.
        this._ClearAllCurves();
        // The original side is filled before the processed side. Both calls widen the same
        // YMinValue and YMaxValue, so the Y range covers both curves.
        this._GenerateOriginalOrProcessedCurveData(true);
        this._GenerateOriginalOrProcessedCurveData(false);

        this.lineSeriesForOriginal.ItemsSource = this.Line_OriginalCurve;
        // A curve with no points is hidden rather than drawn empty.
        this.lineSeriesForOriginal.IsSeriesVisible = this.Line_OriginalCurve.Count > 0;
        this.lineSeriesForOriginal.Interior = this.OriginalCurveColor;
        this.lineSeriesForOriginal.Label = this.OriginalCurveLabel;

        this.lineSeriesForProcessed.ItemsSource = this.Line_ProcessedCurve;
        this.lineSeriesForProcessed.IsSeriesVisible = this.Line_ProcessedCurve.Count > 0;
        this.lineSeriesForProcessed.Interior = this.ProcessedCurveColor;
        this.lineSeriesForProcessed.Label = this.ProcessedCurveLabel;

        // Outside overlap mode the overlapped curves are hidden and left off the legend. Their
        // ItemsSource, colour and label are reassigned only when the mode is on.
        this.lineSeriesOverlappedForOriginal.IsSeriesVisible = this.IsShowingOverlappingPeaks && this.Line_OverlappedOriginalCurve.Count > 0;
        this.lineSeriesOverlappedForOriginal.VisibilityOnLegend = this.IsShowingOverlappingPeaks ? Visibility.Visible : Visibility.Collapsed;
        this.lineSeriesOverlappedForProcessed.IsSeriesVisible = this.IsShowingOverlappingPeaks && this.Line_OverlappedProcessedCurve.Count > 0;
        this.lineSeriesOverlappedForProcessed.VisibilityOnLegend = this.IsShowingOverlappingPeaks ? Visibility.Visible : Visibility.Collapsed;
        if (this.IsShowingOverlappingPeaks)
        {
            this.lineSeriesOverlappedForOriginal.ItemsSource = this.Line_OverlappedOriginalCurve;
            this.lineSeriesOverlappedForOriginal.Interior = this.OriginalOverlappedCurveColor;
            this.lineSeriesOverlappedForOriginal.Label = this.OverlappedOriginalCurveLabel;

            this.lineSeriesOverlappedForProcessed.ItemsSource = this.Line_OverlappedProcessedCurve;
            this.lineSeriesOverlappedForProcessed.Interior = this.ProcessedOverlappedCurveColor;
            this.lineSeriesOverlappedForProcessed.Label = this.OverlappedProcessedCurveLabel;
        }

        // With no points in any curve, the seed values are restored and the method returns before
        // touching the axis limits or the *Setting inputs, so the last applied scale stays on the
        // chart.
        if (this.Line_OriginalCurve.Count < 1 && this.Line_ProcessedCurve.Count < 1 && this.Line_OverlappedOriginalCurve.Count < 1 && this.Line_OverlappedProcessedCurve.Count < 1)
        {
            this.YMinValue = DefaultYMaxValue;
            this.YMaxValue = DefaultYMinValue + DefaultYAxisMinRange;
            return;
        }

        _ = this.CalcReferenceAutoYAxisMax();
        _ = this.CalcReferenceAutoYAxisMin();
        // Copies the current limits into the manual inputs, so switching to manual scaling starts
        // from what is on screen.
        this.YAxisMaxSetting = YAxisMax;
        this.YAxisMinSetting = YAxisMin;
        OnPropertyChanged(nameof(this.YAxisMin));
        OnPropertyChanged(nameof(this.YAxisMax));
        OnPropertyChanged(nameof(this.YAxisMaxSetting));
        OnPropertyChanged(nameof(this.YAxisMinSetting));
        // Axes are updated here only in auto mode; in manual mode the user's limits stay on the
        // axis objects.
        if (this.IsAutoScaleY)
        {
            this.SetScaleForChart();
        }
    }

    private void _ClearAllCurves()
    {
        this.Line_OriginalCurve.Clear();
        this.Line_ProcessedCurve.Clear();
        this.Line_OverlappedOriginalCurve.Clear();
        this.Line_OverlappedProcessedCurve.Clear();
    }
    /// <summary>
    /// Fills one side, original or processed, for the current mode. Multi-item mode lays rows on
    /// one time line: rows of 300 and 200 points occupy 0–29.9 s and 30.0–49.9 s. Rows that are
    /// empty, or whose original and processed counts differ, are skipped, which matches the skip
    /// rule in InitStripLines so the strip lines stay aligned. Single-item mode plots from 0 s, and
    /// overlap mode plots row 1 into the main curve and row 2 into the overlapped curve, both from
    /// 0 s.
    /// </summary>
    private void _GenerateOriginalOrProcessedCurveData(bool isGeneratingOriginalCurveData)
    {
        ObservableCollection<DataPointForPeakChartView> target = isGeneratingOriginalCurveData ? this.Line_OriginalCurve : this.Line_ProcessedCurve;
        ObservableCollection<DataPointForPeakChartView> targetOverlapped = isGeneratingOriginalCurveData ? this.Line_OverlappedOriginalCurve : this.Line_OverlappedProcessedCurve;
        target.Clear();

        DataPoints dataPoints;
        DataPoints dataPointsOverlapped;
        // In multi-item mode, i is the running X index across all rows and is never reset between
        // them.
        int i = 0;

        if (this.SelectedMultipleItems && this.CurrentSelectedItems != null)
        {
            for (int j = 0; j < this.CurrentSelectedItems.Count; j++)
            {
                if (this.CurrentSelectedItems[j] is SyrelorWorksheetItem workSheetItem && workSheetItem.OriginalReadings.Count > 0 && workSheetItem.OriginalReadings.Count == workSheetItem.ProcessedReadings.Count)
                {
                    dataPoints = isGeneratingOriginalCurveData ? workSheetItem.OriginalReadings : workSheetItem.ProcessedReadings;
                    for (int k = 0; k < dataPoints.Count; k++)
                    {
                        double yValue = dataPoints[k].Y;
                        this.UpdateYValueMinAndMax(yValue);

                        target.Add(new DataPointForPeakChartView(i * XAxisStep, yValue));
                        i++;
                    }
                }
            }
        }
        else if (SelectedOnlyOneItem && CurrentSelectedItem != null)
        {
            dataPoints = isGeneratingOriginalCurveData ? CurrentSelectedItem.OriginalReadings : CurrentSelectedItem.ProcessedReadings;
            if (dataPoints != null && dataPoints.Count > 0)
            {
                for (i = 0; i < dataPoints.Count; i++)
                {
                    double yValue = dataPoints[i].Y;
                    this.UpdateYValueMinAndMax(yValue);

                    target.Add(new DataPointForPeakChartView(i * XAxisStep, yValue));
                }

                return;
            }
        }
        else if (this.IsShowingOverlappingPeaks)
        {
            if (this.CurrentSelectedItems.Count == 2)
            {
                if (CurrentSelectedItems[0] is SyrelorWorksheetItem item1 && CurrentSelectedItems[1] is SyrelorWorksheetItem item2)
                {
                    targetOverlapped.Clear();

                    dataPoints = isGeneratingOriginalCurveData ? item1.OriginalReadings : item1.ProcessedReadings;
                    dataPointsOverlapped = isGeneratingOriginalCurveData ? item2.OriginalReadings : item2.ProcessedReadings;

                    if (dataPoints != null && dataPoints.Count > 0)
                    {
                        for (i = 0; i < dataPoints.Count; i++)
                        {
                            double yValue = dataPoints[i].Y;
                            this.UpdateYValueMinAndMax(yValue);

                            target.Add(new DataPointForPeakChartView(i * XAxisStep, yValue));
                        }
                    }


                    if (dataPointsOverlapped != null && dataPointsOverlapped.Count > 0)
                    {
                        for (i = 0; i < dataPointsOverlapped.Count; i++)
                        {
                            double yValue = dataPointsOverlapped[i].Y;
                            this.UpdateYValueMinAndMax(yValue);

                            targetOverlapped.Add(new DataPointForPeakChartView(i * XAxisStep, yValue));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuild the retention area strip lines.
    /// </summary>
    private void InitStripLines()
    {
        // Remove old strip lines
        foreach (var oldStripLine in this.sfChartPeakCurves.PrimaryAxis.StripLines.Where((a) => a != null && a.Name.StartsWith(RetentionAreaStripLineNamePrefix)).ToList())
        {
            this.sfChartPeakCurves.PrimaryAxis.StripLines.Remove(oldStripLine);
        }

        // Single-item mode draws the shown row's areas from X index 0. Overlap mode draws only one
        // row's areas, taken from the row with more original points (the second row on a tie),
        // since both curves start at 0 s. Multi-item mode offsets each row by the points of the
        // rows before it, so with rows of 300 and 200 points the third row starts at index 500.
        if (this.SelectedOnlyOneItem)
        {
            this._GenerateAndAddAStripLineFromSyrelorWorksheetItem(this.CurrentSelectedItem, 0);
        }
        else if (this.IsShowingOverlappingPeaks)
        {
            if (this.CurrentSelectedItems[0] is SyrelorWorksheetItem item1 && this.CurrentSelectedItems[1] is SyrelorWorksheetItem item2)
            {
                SyrelorWorksheetItem referenceItem = item1.OriginalReadings.Count > item2.OriginalReadings.Count ? item1 : item2;
                this._GenerateAndAddAStripLineFromSyrelorWorksheetItem(referenceItem, 0);
            }
        }
        else if (this.SelectedMultipleItems)
        {
            int beginXIndex = 0;
            foreach (object o in this.CurrentSelectedItems)
            {
                SyrelorWorksheetItem item = o as SyrelorWorksheetItem;
                if (item != null && item.OriginalReadings.Count > 0 && item.OriginalReadings.Count == item.ProcessedReadings.Count)
                {
                    this._GenerateAndAddAStripLineFromSyrelorWorksheetItem(item, beginXIndex);
                    // Advances by the row length, so the next row's areas start where its curve
                    // starts in _GenerateOriginalOrProcessedCurveData.
                    beginXIndex += Math.Max(item.OriginalReadings.Count, item.ProcessedReadings.Count);
                }
            }
        }
    }

    /// <summary>
    /// Get default retention area name (Peak Area Name) from zero based index.
    /// </summary>
    /// <param name="zeroBasedRetentionAreaIndex">From 0 to 9.</param>
    /// <returns>e.g. Area 1.</returns>
    private static string _GetDefaultRetentionAreaName(int zeroBasedRetentionAreaIndex) => $"Area {zeroBasedRetentionAreaIndex + 1}";

    /// <summary>
    /// Generate label for retention area.
    /// </summary>
    /// <param name="sampleName">Sample name, can be empty.</param>
    /// <param name="labelSuffix">(Predefined) peak area name, or Area #.</param>
    /// <returns>e.g. K5Coded - Area 1.</returns>
    private static string _GenerateRetentionAreaLabel(string sampleName, string labelSuffix)
    {
        // Blank names give the suffix alone. Otherwise the trimmed name is joined to it: " S1 "
        // and "Area 1" give "S1 - Area 1".
        if (!string.IsNullOrWhiteSpace(sampleName))
        {
            return sampleName.Trim() + " - " + labelSuffix;
        }

        return labelSuffix;
    }

    /// <summary>
    /// Reads areas from whichever reading list is longer, or the original list on a tie. A null
    /// area list adds nothing. An empty list adds one strip over the whole row, labelled Area 1
    /// without the sample name. Otherwise at most MaxRetentionPeakAreas strips are added, each
    /// ending at the data's end if it would run past it: a 600-point row with an area from 550 to
    /// 700 gets a strip from 550 to 600. Strip names use only the area index, so in multi-item mode
    /// rows share names.
    /// </summary>
    private void _GenerateAndAddAStripLineFromSyrelorWorksheetItem(SyrelorWorksheetItem item, int beginXIndex)
    {
        if (item != null && beginXIndex > -1)
        {
            DataPoints dataPoints = item.ProcessedReadings.Count > item.OriginalReadings.Count ? item.ProcessedReadings : item.OriginalReadings;

            if (dataPoints.Count > 0)
            {
                List<PresetPeakAreaPosition> retentionWindows = dataPoints.RetentionPeakAreas;
                if (retentionWindows != null)
                {
                    int defaultRetentionAreaIndex = 0;
                    if (retentionWindows.Count < 1)
                    {
                        this._GenerateAndAddAStripLine(beginXIndex, beginXIndex + dataPoints.Count, GetRetentionAreaBackColor(defaultRetentionAreaIndex), defaultRetentionAreaIndex, _GetDefaultRetentionAreaName(0));
                        return;
                    }

                    int count = retentionWindows.Count < DataPoints.MaxRetentionPeakAreas ? retentionWindows.Count : DataPoints.MaxRetentionPeakAreas;
                    for (defaultRetentionAreaIndex = 0; defaultRetentionAreaIndex < count; defaultRetentionAreaIndex++)
                    {
                        PresetPeakAreaPosition retentionWindow = retentionWindows[defaultRetentionAreaIndex];
                        // A null area, or one that begins at or after the last point, ends the
                        // loop, so areas after it are not drawn.
                        if (retentionWindow == null || retentionWindow.PeakIndexBegin >= dataPoints.Count)
                        {
                            break;
                        }

                        int peakIndexEnd = retentionWindow.PeakIndexEnd < dataPoints.Count ? retentionWindow.PeakIndexEnd : dataPoints.Count;
                        string retentionAreaName = string.IsNullOrWhiteSpace(retentionWindow.PeakAreaName) ? _GetDefaultRetentionAreaName(defaultRetentionAreaIndex) : retentionWindow.PeakAreaName.Trim();
                        this._GenerateAndAddAStripLine(beginXIndex + retentionWindow.PeakIndexBegin, beginXIndex + peakIndexEnd, GetRetentionAreaBackColor(defaultRetentionAreaIndex), defaultRetentionAreaIndex, _GenerateRetentionAreaLabel(item.SampleName, retentionAreaName));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Converts point indexes to seconds on the axis: indexes 200 to 350 give Start 20.0 and Width
    /// 15.0 in axis units, since IsPixelWidth is false.
    /// </summary>
    private void _GenerateAndAddAStripLine(int beginXIndex, int endXIndex, SolidColorBrush color, int zeroBasedRetentionAreaIndex, string label)
    {
        ChartStripLine stripLine = new()
        {
            Name = GetRetentionAreaStripLineName(zeroBasedRetentionAreaIndex),
            Label = label,
            LabelVerticalAlignment = VerticalAlignment.Top,
            Background = color,
            Opacity = DefaultStripLineOpacity,
            Start = beginXIndex * XAxisStep,
            Width = (endXIndex - beginXIndex) * XAxisStep,
            IsPixelWidth = false
        };
        this.sfChartPeakCurves.PrimaryAxis.StripLines.Add(stripLine);
    }

    /// <summary>
    /// Init interpolation baselines and the peak begin/end points.
    /// </summary>
    private void InitInterpolationBaselinesAndScatterPointsForCustomizingPeaks()
    {
        // Remove old scatter lines
        foreach (ChartSeries oldSeries in this.sfChartPeakCurves.Series.Where((a) => a.Name.StartsWith(InterpolationBaselineSeriesNamePrefix) || a.Name.StartsWith(PeakBeginEndScatterSeriesNamePrefix)).ToList())
        {
            // Handlers are detached before removal, so the removed marker series no longer hold
            // references to this control's handlers.
            if (oldSeries is ScatterSeries oldSeriesConverted)
            {
                oldSeriesConverted.SegmentEnter -= this.ScatterRetentionAreaSeries_SegmentEnter;
                oldSeriesConverted.DragDelta -= this.ScatterRetentionAreaSeries_DragDelta;
                oldSeriesConverted.DragEnd -= this.ScatterRetentionAreaSeries_DragEnd;
            }

            this.sfChartPeakCurves.Series.Remove(oldSeries);
        }


        // Markers are shown while the row runs or once it has finished, but can be dragged only
        // when it has finished.
        bool allowDraggingScatterPoints = this.IsCurrentSampleRowFinished, IsCurrentSampleRowRunning = this.IsCurrentSampleRowRunning;

        // Only single-item mode gets baselines and markers, built from processed readings. A
        // missing reading list, area list or peak list, or an empty area list, adds none.
        if (this.SelectedOnlyOneItem && (IsCurrentSampleRowRunning || allowDraggingScatterPoints) && this.CurrentSelectedItem is SyrelorWorksheetItem workSheetItem && workSheetItem.ProcessedReadings is DataPoints dataPoints && dataPoints.RetentionPeakAreas is List<PresetPeakAreaPosition> retentionWindows && retentionWindows.Count > 0 && dataPoints.Peaks is List<SamplePeak> peakList)
        {
            int count = retentionWindows.Count < DataPoints.MaxRetentionPeakAreas ? retentionWindows.Count : DataPoints.MaxRetentionPeakAreas;
            for (int defaultRetentionAreaIndex = 0; defaultRetentionAreaIndex < count; defaultRetentionAreaIndex++)
            {
                // IsPeakExisted reports whether the area has a peak and gives its position in
                // Peaks. The customized begin and end positions index into the processed readings,
                // placing the baseline between the two ends and the two markers on the curve.
                if (dataPoints.IsPeakExisted(defaultRetentionAreaIndex, out int peakListIndex) && peakList[peakListIndex] is SamplePeak peak)
                {
                    int indexBegin = peak.BeginningPosCustomized,
                        indexEnd = peak.EndingPosCustomized;

                    double yBegin = dataPoints[indexBegin].Y,
                        yEnd = dataPoints[indexEnd].Y;

                    // Markers take the area colour from the palette opposite to the strip lines;
                    // see GetRetentionAreaBackColor.
                    SolidColorBrush color = GetVariableScatterPointsColor(defaultRetentionAreaIndex);

                    this._GenerateAnInterpolationBaseline(indexBegin, yBegin, indexEnd, yEnd, this.InterpolationBaselineColor, defaultRetentionAreaIndex);
                    this._GenerateRetentionAreaScatterPoint(indexBegin, yBegin, true, color, defaultRetentionAreaIndex, allowDraggingScatterPoints);
                    this._GenerateRetentionAreaScatterPoint(indexEnd, yEnd, false, color, defaultRetentionAreaIndex, allowDraggingScatterPoints);
                }
            }
        }
    }

    /// <summary>
    /// Each marker is its own one-point ScatterSeries, so each can be dragged alone. Its name
    /// encodes B or E and the area index for the drag handlers, and DragDelta reads the opposite
    /// marker's single point from its ItemsSource.
    /// </summary>
    private void _GenerateRetentionAreaScatterPoint(int xIndex, double yValue, bool isFirstPoint, SolidColorBrush color, int zeroBasedRetentionAreaIndex, bool allowDraggingScatterPoints)
    {
        ScatterSeries scatterRetentionAreaSeries = new()
        {
            Tag = GetScatterPointName(isFirstPoint, zeroBasedRetentionAreaIndex),
            Name = GetScatterPointName(isFirstPoint, zeroBasedRetentionAreaIndex),
            ItemsSource = new ObservableCollection<DataPointForPeakChartView>() { new DataPointForPeakChartView(xIndex * XAxisStep, yValue) },
            XBindingPath = this.DefaultXBindingPath,
            YBindingPath = this.DefaultYBindingPath,
            Interior = color,
            EnableSegmentDragging = allowDraggingScatterPoints,
            ListenPropertyChange = true,
            UpdateSource = true,
            ScatterWidth = DefaultRetentionAreaScatterPointWidth,
            ScatterHeight = DefaultRetentionAreaScatterPointHeight,
            IsSeriesVisible = true,
            VisibilityOnLegend = Visibility.Collapsed
        };
        scatterRetentionAreaSeries.SegmentEnter += this.ScatterRetentionAreaSeries_SegmentEnter;
        scatterRetentionAreaSeries.DragDelta += this.ScatterRetentionAreaSeries_DragDelta;
        scatterRetentionAreaSeries.DragEnd += this.ScatterRetentionAreaSeries_DragEnd;
        this.sfChartPeakCurves.Series.Add(scatterRetentionAreaSeries);
    }

    /// <summary>
    /// A two-point dashed line from the begin to the end position, hidden from the legend. Indexes
    /// 120 and 180 give a line from 12.0 s to 18.0 s.
    /// </summary>
    private void _GenerateAnInterpolationBaseline(int beginIndex, double beginY, int endIndex, double endY, SolidColorBrush color, int zeroBasedRetentionAreaIndex)
    {
        FastLineSeries interpolationBaselineSeries = new()
        {
            Tag = GetInterpolationBaselineName(zeroBasedRetentionAreaIndex),
            Name = GetInterpolationBaselineName(zeroBasedRetentionAreaIndex),
            ItemsSource = new ObservableCollection<DataPointForPeakChartView>() { new DataPointForPeakChartView(beginIndex * XAxisStep, beginY), new DataPointForPeakChartView(endIndex * XAxisStep, endY) },
            XBindingPath = this.DefaultXBindingPath,
            YBindingPath = this.DefaultYBindingPath,
            Interior = color,
            StrokeThickness = InterpolationBaseLineThickness,
            StrokeDashArray = InterpolationBaseLineStrokeDashArray,
            Visibility = Visibility.Visible,
            VisibilityOnLegend = Visibility.Collapsed
        };
        this.sfChartPeakCurves.Series.Add(interpolationBaselineSeries);
    }

    /// <summary>
    /// Moves the crosshair annotations to the pointer. The position is made relative to
    /// SeriesClipRect before PointToValue is called. Positions outside the plot area, or values
    /// that convert to NaN, leave the lines where they were.
    /// </summary>
    private void sfChartPeakCurves_MouseMove(object sender, MouseEventArgs e)
    {
        if (sender is SfChart chart)
        {
            Point point = e.GetPosition(this.sfChartPeakCurves);

            if (chart.SeriesClipRect.Contains(point))
            {
                point = new Point(point.X - chart.SeriesClipRect.Left, point.Y - chart.SeriesClipRect.Top);
                double xValue = this.sfChartPeakCurves.PointToValue(this.numericalAxisForXAxis, point);
                double yValue = this.sfChartPeakCurves.PointToValue(this.numericalAxisForYAxis, point);

                this.chartVertAnnotation.StrokeDashArray = this.CrossHairStrokeDashArray;
                this.chartHorizontAnnotation.StrokeDashArray = this.CrossHairStrokeDashArray;
                if (!double.IsNaN(xValue))
                {
                    this.chartVertAnnotation.X1 = xValue;
                }
                if (!double.IsNaN(yValue))
                {
                    this.chartHorizontAnnotation.Y1 = yValue;
                }
            }
        }
    }

    /// <summary>
    /// Attached and detached together with the other marker handlers, but it does nothing.
    /// </summary>
    private void ScatterRetentionAreaSeries_SegmentEnter(object sender, XySegmentEnterEventArgs e)
    {
    }

    /// <summary>
    /// Cancels any drag step that leaves the allowed window. The begin marker may move from the
    /// area's PeakIndexBegin up to the end marker's index minus
    /// DetectPeak.DefaultMinimumPointsForDetectingPeak; the end marker may move from the begin
    /// marker's index plus that count up to PeakIndexEnd. Writing that count as N, an end marker at
    /// 30.0 s (index 300) lets the begin marker range from PeakIndexBegin to 300 − N. Outside
    /// single-item mode, or with no peak in the area or no opposite marker, every step is
    /// cancelled.
    /// </summary>
    private void ScatterRetentionAreaSeries_DragDelta(object sender, DragDelta e)
    {
        if (sender is ScatterSeries series && series.Name.StartsWith(PeakBeginEndScatterSeriesNamePrefix) && e is XyDeltaDragEventArgs eConverted)
        {
            double newXValue = (double)eConverted.NewXValue;
            int zeroBasedRetentionAreaIndex = GetZeroBasedRetentionAreaIndexFromScatterPointName(series.Name);
            bool isBeginPoint = IsScatterPointBeginPoint(series.Name);
            bool isRunningCheck = this.IsCurrentSampleRowRunning;

            // Truncates to a point index: 12.34 s gives 123.
            int xIndex = (int)(newXValue / XAxisStep);

            bool withinNewRetentionAreas = false;
            if (this.SelectedOnlyOneItem)
            {
                SyrelorWorksheetItem item = this.CurrentSelectedItem;

                // A running row is checked against its original readings, and a finished row
                // against its processed readings.
                DataPoints dataPoints = isRunningCheck ? item.OriginalReadings : item.ProcessedReadings;
                if (dataPoints != null && dataPoints.Count > 0 && dataPoints.IsPeakExisted(zeroBasedRetentionAreaIndex, out int index))
                {
                    PresetPeakAreaPosition peakArea = dataPoints.RetentionPeakAreas[zeroBasedRetentionAreaIndex];
                    if (peakArea != null)
                    {
                        int widthBeginIndex = peakArea.PeakIndexBegin, widthEndIndex = peakArea.PeakIndexEnd;
                        ScatterSeries secondSeries = this.GetScatterSeries(!isBeginPoint, zeroBasedRetentionAreaIndex);

                        if (secondSeries != null)
                        {
                            ObservableCollection<DataPointForPeakChartView> coll = secondSeries.ItemsSource as ObservableCollection<DataPointForPeakChartView>;
                            if (coll != null && coll.Count == 1)
                            {
                                DataPointForPeakChartView point = coll.First();
                                if (point != null)
                                {
                                    if (isBeginPoint)
                                    {
                                        // The opposite marker's X is turned back into a point
                                        // index and moved inward by the minimum peak width, so the
                                        // two markers stay at least that many points apart.
                                        widthEndIndex = (int)((point.X / XAxisStep) - DetectPeak.DefaultMinimumPointsForDetectingPeak);
                                    }
                                    else
                                    {
                                        widthBeginIndex = (int)((point.X / XAxisStep) + DetectPeak.DefaultMinimumPointsForDetectingPeak);
                                    }

                                    withinNewRetentionAreas = (xIndex >= widthBeginIndex && xIndex <= widthEndIndex);
                                }
                            }
                        }
                    }
                }
            }

            e.Cancel = !withinNewRetentionAreas;
        }
    }

    /// <summary>
    /// On release, a drag is reported only for a single row that is neither running nor overlapped,
    /// and only when the truncated index falls inside the readings. No peak data changes here;
    /// subscribers to OnPeakHasBeenManuallyChanged receive the area index, which end moved and the
    /// new index.
    /// </summary>
    private void ScatterRetentionAreaSeries_DragEnd(object sender, ChartDragEndEventArgs e)
    {
        if (sender is ScatterSeries series && series.Name.StartsWith(PeakBeginEndScatterSeriesNamePrefix) && e is ChartXyDragEndEventArgs eConverted)
        {
            if (eConverted.NewXValue != null)
            {
                if (!this.IsCurrentSampleRowRunning && this.SelectedOnlyOneItem && !this.IsShowingOverlappingPeaks)
                {
                    double newXValue = (double)eConverted.NewXValue;
                    int zeroBasedRetentionAreaIndex = GetZeroBasedRetentionAreaIndexFromScatterPointName(series.Name);
                    bool isBeginPoint = IsScatterPointBeginPoint(series.Name);
                    bool isRunningCheck = this.IsCurrentSampleRowRunning;

                    int xIndex = (int)(newXValue / XAxisStep);

                    SyrelorWorksheetItem item = this.CurrentSelectedItem;
                    DataPoints dataPoints = isRunningCheck ? item.OriginalReadings : item.ProcessedReadings;
                    if (xIndex > -1 && xIndex < dataPoints.Count)
                    {
                        this.RaiseOnPeakHasBeenManuallyChanged(new PeakHasBeenManuallyChangedEventArgs
                        {
                            IsOriginalReadingPeak = isRunningCheck,
                            ZeroBasedRetentionWindowIndex = zeroBasedRetentionAreaIndex,
                            IsUpdatedTheFirstPoint = isBeginPoint,
                            Updated_X_Index = xIndex
                        });
                    }
                }
            }
        }
    }
    #endregion

    #region check changes per second
    private DispatcherTimer _dispatcherTimer { get; init; }
    /// <summary>
    /// Start and stop go through SafeInvoke and do nothing when the timer is null.
    /// </summary>
    public void StartRealTimeCheck() => this.SafeInvoke(() => this._dispatcherTimer?.Start());
    public void StopRealTimeCheck() => this.SafeInvoke(() => this._dispatcherTimer?.Stop());
    /// <summary>
    /// True only while the timer exists and is enabled.
    /// </summary>
    public bool IsTimerRunning => this._dispatcherTimer?.IsEnabled ?? false;
    /// <summary>
    /// Set while the timer sees the row running, so the finished branch runs once per run: the
    /// first tick that finds the row finished rebuilds the chart, raises the event and clears this
    /// flag.
    /// </summary>
    private bool _CurrentSampleRowWasRunning { get; set; } = default;
    /// <summary>
    /// With a factor of 1 the counter must exceed 1, so OnRunningPeakWasChanged fires on every
    /// second running tick, about every 2 s at the 1 s interval.
    /// </summary>
    private static int _slowDownFactorOfPeakWasChanged => 1;
    private int peakWasChangedEventFiringSlowDownCounter { get; set; } = default;
    /// <summary>
    /// While the row runs, each tick recalculates peaks for the worksheet's running item in
    /// single-item and overlap modes, raises the changed event at the slower rate and rebuilds the
    /// whole chart. The finished event is raised after the final rebuild, so its handlers see a
    /// chart built from the completed data.
    /// </summary>
    private void _dispatcherTimer_Tick(object sender, EventArgs e)
    {
        if (this.IsCurrentSampleRowRunning)
        {
            this._CurrentSampleRowWasRunning = true;

            if (this.SelectedOnlyOneItem || this.IsShowingOverlappingPeaks)
            {
                this.CurrentWorksheetLocal?.CalculateRunningItemWithDefaultPeakDetectingMethod(this.CurrentSelectedRunningItem);

                this.peakWasChangedEventFiringSlowDownCounter ++;
                if (this.peakWasChangedEventFiringSlowDownCounter > _slowDownFactorOfPeakWasChanged)
                {
                    this.peakWasChangedEventFiringSlowDownCounter = 0;
                    this.RaiseOnRunningPeakWasChanged();
                }
            }

            this.InitiateChart();
        }
        else if (this.IsCurrentSampleRowFinished && this._CurrentSampleRowWasRunning)
        {
            this._CurrentSampleRowWasRunning = false;
            this.InitiateChart();
            this.RaiseOnRunningPeakWasFinished();
        }
        else
        {
            this._CurrentSampleRowWasRunning = false;
        }
    }
    #endregion

    /// <summary>
    /// Builds one table row per retention area for each row being described: the print row in
    /// multi-row printing, otherwise every selected worksheet item. It is empty unless
    /// CurrentWorksheet has peak and baseline parameters. With more than one area, the area at
    /// PeakIndexOfPrimarySpecie is starred, so three unnamed areas with primary index 1 give "S1 -
    /// Peak 1", "S1 - [*]Peak 2" and "S1 - Peak 3". The last constructor argument is the negation
    /// of UniqueBaselinePerPeak.
    /// </summary>
    private List<PeakDetailsForSampleRowDetail> CurrentPeaksDetails
    {
        get
        {
            List<PeakDetailsForSampleRowDetail> rtn = new();

            if (this.CurrentWorksheet != null && this.CurrentWorksheet.ParametersDetectPeak != null && this.CurrentWorksheet.ParametersDetectPeak.ParametersStandardBaseline != null)
            {
                List<SyrelorWorksheetItem> items = new();
                if (this.CurrentSelectedItems != null)
                {
                    if (this.IsForPrintingMultipleSampleRows && this.CurrentItemForMultipleSampleRowsPrinting != null)
                    {
                        items.Add(this.CurrentItemForMultipleSampleRowsPrinting);
                    }
                    else
                    {
                        for (int selectItemIndex = 0; selectItemIndex < this.CurrentSelectedItems.Count; selectItemIndex++)
                        {
                            if (this.CurrentSelectedItems[selectItemIndex] is SyrelorWorksheetItem item)
                            {
                                items.Add(item);
                            }
                        }
                    }
                }

                for (int sampleRowIndex = 0; sampleRowIndex < items.Count; sampleRowIndex++)
                {
                    DataPoints reading = items[sampleRowIndex].ProcessedReadings;
                    if (reading != null && reading.RetentionPeakAreas != null)
                    {
                        for (int retIndex = 0; retIndex < reading.RetentionPeakAreas.Count; retIndex++)
                        {
                            string star = reading.RetentionPeakAreas.Count > 1 && retIndex == this.CurrentWorksheet.PeakIndexOfPrimarySpecie ? "[*]" : string.Empty;

                            string retentionAreaName = reading.RetentionPeakAreas[retIndex].PeakAreaName;
                            if (string.IsNullOrWhiteSpace(retentionAreaName))
                            {
                                retentionAreaName = $"Peak {retIndex + 1}";
                            }
                            PeakDetailsForSampleRowDetail detail = new(reading.GetSamplePeakClone(retIndex), $"{items[sampleRowIndex].SampleName} - {star}{retentionAreaName}", retIndex, !this.CurrentWorksheet.ParametersDetectPeak.ParametersStandardBaseline.UniqueBaselinePerPeak);
                            rtn.Add(detail);
                        }
                    }
                }
            }

            return rtn;
        }
    }

    /// <summary>
    /// Forwards to the view model; callers must check CurrentBaseViewModel for null first, as
    /// buttonAdvPrint_Click does.
    /// </summary>
    private LicenseStatusInformation CheckLicenseStatus(bool isForConnectedInstrument, string featureInformation, bool allowOutOfGracePeriod, string featureLimitationsInformationWhenOutOfGracePeriod, bool allowWithinGracePeriod, out bool needsToDisableFeature)
        => this.CurrentBaseViewModel.CheckLicenseStatus(isForConnectedInstrument, featureInformation, allowOutOfGracePeriod, featureLimitationsInformationWhenOutOfGracePeriod, allowWithinGracePeriod, out needsToDisableFeature);

    #region printer
    /// <summary>
    /// Printing is refused while the row runs and is skipped without a view model. The chart image
    /// stream and the document are disposed after the print call, whether or not it succeeded.
    /// </summary>
    private void buttonAdvPrint_Click(object sender, RoutedEventArgs e)
    {
        if (this.IsCurrentSampleRowRunning)
        {
            _ = MessageBox.Show("The sample row is running, please wait until it is finished.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        if (this.CurrentBaseViewModel == null)
        {
            return;
        }

        string featureInformation = lang.Constant_Print;
        _ = this.CheckLicenseStatus(false, featureInformation, false, string.Empty, true, out bool needsToDisableFeature);
        // When the license check says to disable the feature, the method returns without printing.
        if (needsToDisableFeature)
        {
            return;
        }

        FlowDocument doc = this.GenerateFlowDocument(out MemoryStream bmpMemoryStream);
        // A null document, which GenerateFlowDocument returns when the image stream is missing or
        // the layout throws, skips printing without an error message.
        if (doc != null && !PrintTools.PrintFlowDocument(doc, out XpsDocument xpsDocument, out FixedDocument fixedDocument, out string errorMessage, 8.5d, 11, 25, string.Empty, false))
        {
            _ = MessageBox.Show($"Failed to print peak chart.\n\n{errorMessage}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        doc?.DisposeIfDisposable();
        bmpMemoryStream?.DisposeIfDisposable();
    }

    /// <summary>
    /// Builds one document for all selected rows. For each row the chart is rebuilt for that row,
    /// its page is generated and its blocks are appended, with a page break between rows.
    /// Cancellation stops the loop but still returns success with the pages built so far. The run
    /// is refused, with the cancel message, when not in print mode, when nothing is selected, or
    /// when any selected row is running.
    /// </summary>
    internal UIOpsPreparePagesForPrintReturnValue PrintMultipleSampleRows(CancellationToken cancellationToken)
    {
        FlowDocument rtn = new();
        List<MemoryStream> disposableMemoryStreams = new();

        if (this.IsForPrintingMultipleSampleRows && this.CurrentSelectedItems != null && this.CurrentSelectedItems.Count > 0 && !this.IsAnySampleRowRunningInSelectedItems)
        {
            List<object> currentSelectedItems = this.CurrentSelectedItems.ToList();
            int itemIndex = 0;
            foreach (object o in currentSelectedItems)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                // Every entry is counted, whether or not it is a worksheet item, so the last-page
                // test compares against the full selection count.
                itemIndex++;

                if (o is SyrelorWorksheetItem item)
                {
                    this.SetCurrentItemForMultipleSampleRowsPrinting(item);
                    this.InitiateChart();

                    FlowDocument froms = this.GenerateFlowDocument(out MemoryStream froms_bmpMemoryStream);
                    disposableMemoryStreams.Add(froms_bmpMemoryStream);
                    if (froms != null)
                    {
                        foreach (Block block in froms.Blocks.ToList())
                        {
                            rtn.Blocks.Add(block);
                        }

                        // Add page break for everything except for the last page
                        if (itemIndex < currentSelectedItems.Count)
                        {
                            // An empty Section with BreakPageBefore starts the next row on a new
                            // page; no break follows the last entry.
                            rtn.Blocks.Add(new Section() { BreakPageBefore = true, Margin = new Thickness(0) });
                        }
                    }
                }
            }

            // Cleanup.
            foreach (MemoryStream ms in disposableMemoryStreams)
            {
                // Streams are disposed only after every page is built. Each image was loaded with
                // BitmapCacheOption.OnLoad, which reads the whole stream during EndInit, so the
                // pictures stay valid.
                ms?.DisposeIfDisposable();
            }

            return new UIOpsPreparePagesForPrintReturnValue(true, string.Empty, rtn);
        }
        else
        {
            return new UIOpsPreparePagesForPrintReturnValue(false, "Process has been canceled.", rtn);
        }
    }

    /// <summary>
    /// Generate peak chart from chart.
    /// </summary>
    /// <param name="bmpMemoryStream">You should dispose it after usage.</param>
    /// <returns><see cref="FlowDocument"/>.</returns>
    private FlowDocument GenerateFlowDocument(out MemoryStream bmpMemoryStream)
    {
        int width = DefaultChartImageWidth;
        int height = DefaultChartImageHeight;
        // The export receives the chart, the legend template and every series name and prefix this
        // control uses, and its stream becomes the image in the document.
        bmpMemoryStream = PrintTools.ExportPeakChartToImage(sfChartPeakCurves, width, height, this.Resources["itemTemplateChartLegend"] as DataTemplate, this.OriginalCurveSeriesName, this.ProcessedCurveSeriesName, this.OriginalOverlappedCurveSeriesName, this.ProcessedOverlappedCurveSeriesName, RetentionAreaStripLineNamePrefix, InterpolationBaselineSeriesNamePrefix, PeakBeginEndScatterSeriesNamePrefix, null);
        // Scan results are included only when a view model exists and allows them.
        bool includeScanResults = this.CurrentBaseViewModel != null && this.CurrentBaseViewModel.AllowPrintScanResultsWhenPrintPeakChart;

        return this._generateFlowDocumentWithChart(bmpMemoryStream, includeScanResults);
    }


    /// <summary>
    /// Lays out the chart image; then, for a single row, its baseline and standard text; then the
    /// eight-column peak table from CurrentPeaksDetails; then, when allowed, one paragraph per scan
    /// result. A null stream or any exception gives null.
    /// </summary>
    private FlowDocument _generateFlowDocumentWithChart(MemoryStream chartBmpStream, bool allowPrintScanResultsWhenPrintPeakChart)
    {
        double fontSize_Normal = 12;
        FontFamily fontFamily_Segoe_UI = new("Segoe UI");
        Brush borderBrush = Brushes.Gray;
        Thickness borderThickness = new(1);
        Thickness margin = new(5);

        try
        {
            if (chartBmpStream != null)
            {
                FlowDocument doc = new FlowDocument();

                Table table_Chart = new Table
                {
                    Margin = margin
                };
                TableRowGroup tableRowGroup_Chart = new();

                // Reading starts from position 0, wherever the export left the stream.
                chartBmpStream.Position = 0;
                BitmapImage bmp = new();
                bmp.BeginInit(); // BeginInit starts an initialization batch for BitmapImage.
                bmp.StreamSource = chartBmpStream;
                // OnLoad decodes the whole image during EndInit, so the stream can be disposed
                // later, and Freeze makes the bitmap immutable.
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.EndInit(); // To complete the image's initialization.
                bmp.Freeze();
                if (bmp != null)
                {
                    /* Add an image to FlowDoument begins. */
                    Image imageFromBitmap = new()
                    {
                        Source = bmp
                    };

                    TableRow row_LineChart_Title = new();
                    TableCell cell_LineChart_Title = new(new BlockUIContainer(imageFromBitmap));
                    row_LineChart_Title.Cells.Add(cell_LineChart_Title);
                    tableRowGroup_Chart.Rows.Add(row_LineChart_Title);
                    /* Add an image to FlowDoument ends. */
                }
                table_Chart.RowGroups.Add(tableRowGroup_Chart);
                doc.Blocks.Add(table_Chart);

                // The row's baseline text appears under the chart only when a single row is shown.
                if (this.SelectedOnlyOneItem && this.CurrentSelectedItem != null)
                {
                    Paragraph p_BaseLineData = new(new Run(this.CurrentSelectedItem.BaselineAndSTDStringOutput))
                    {
                        FontFamily = fontFamily_Segoe_UI,
                        FontSize = fontSize_Normal,
                        Margin = margin
                    };
                    doc.Blocks.Add(p_BaseLineData);
                }

                // The table and every cell use half the thickness for their top and bottom
                // borders, so where two rows meet the two halves add up to one full line.
                Table table_Peaks = new Table
                {
                    BorderBrush = borderBrush,
                    BorderThickness = new(borderThickness.Left, borderThickness.Top / 2, borderThickness.Right, borderThickness.Bottom / 2),
                    CellSpacing = 0,
                    Margin = margin
                };
                TableRowGroup tableRowGroup_Peaks = new();
                table_Peaks.Columns.Add(new TableColumn());
                table_Peaks.Columns.Add(new TableColumn());
                table_Peaks.Columns.Add(new TableColumn());
                table_Peaks.Columns.Add(new TableColumn());
                table_Peaks.Columns.Add(new TableColumn());
                table_Peaks.Columns.Add(new TableColumn());
                table_Peaks.Columns.Add(new TableColumn());
                table_Peaks.Columns.Add(new TableColumn());

                TableRow tableRow = new TableRow();
                // Every column except the last draws a right border; the last uses tbkRight
                // without one, so the table's own right border is not doubled.
                Thickness tbkLeft = new(0, borderThickness.Top / 2, borderThickness.Right, borderThickness.Bottom / 2);
                Thickness tbkRight = new(0, borderThickness.Top / 2, 0, borderThickness.Bottom / 2);
                tableRow.Cells.Add(PrintTools.GenerateItemsTableHeaderCell("Peak Name", fontSize_Normal, fontFamily_Segoe_UI, borderBrush, tbkLeft));
                tableRow.Cells.Add(PrintTools.GenerateItemsTableHeaderCell("Start Position", fontSize_Normal, fontFamily_Segoe_UI, borderBrush, tbkLeft));
                tableRow.Cells.Add(PrintTools.GenerateItemsTableHeaderCell("End Position", fontSize_Normal, fontFamily_Segoe_UI, borderBrush, tbkLeft));
                tableRow.Cells.Add(PrintTools.GenerateItemsTableHeaderCell("Peak Position", fontSize_Normal, fontFamily_Segoe_UI, borderBrush, tbkLeft));
                tableRow.Cells.Add(PrintTools.GenerateItemsTableHeaderCell("Peak Height (mv)", fontSize_Normal, fontFamily_Segoe_UI, borderBrush, tbkLeft));
                tableRow.Cells.Add(PrintTools.GenerateItemsTableHeaderCell("Peak Width", fontSize_Normal, fontFamily_Segoe_UI, borderBrush, tbkLeft));
                tableRow.Cells.Add(PrintTools.GenerateItemsTableHeaderCell("Peak Area", fontSize_Normal, fontFamily_Segoe_UI, borderBrush, tbkLeft));
                tableRow.Cells.Add(PrintTools.GenerateItemsTableHeaderCell("Flags", fontSize_Normal, fontFamily_Segoe_UI, borderBrush, tbkRight));
                tableRowGroup_Peaks.Rows.Add(tableRow);
                foreach (PeakDetailsForSampleRowDetail peak in this.CurrentPeaksDetails)
                {
                    tableRow = new TableRow();
                    tableRow.Cells.Add(PrintTools.GenerateItemsTableContentCell(peak.PeakName, fontSize_Normal, fontFamily_Segoe_UI, borderBrush, tbkLeft, TextAlignment.Center));
                    tableRow.Cells.Add(PrintTools.GenerateItemsTableContentCell(peak.StartPos, fontSize_Normal, fontFamily_Segoe_UI, borderBrush, tbkLeft, TextAlignment.Center));
                    tableRow.Cells.Add(PrintTools.GenerateItemsTableContentCell(peak.EndPos, fontSize_Normal, fontFamily_Segoe_UI, borderBrush, tbkLeft, TextAlignment.Center));
                    tableRow.Cells.Add(PrintTools.GenerateItemsTableContentCell(peak.PeakMaxPos, fontSize_Normal, fontFamily_Segoe_UI, borderBrush, tbkLeft, TextAlignment.Center));
                    tableRow.Cells.Add(PrintTools.GenerateItemsTableContentCell(peak.PeakHeight, fontSize_Normal, fontFamily_Segoe_UI, borderBrush, tbkLeft, TextAlignment.Center));
                    tableRow.Cells.Add(PrintTools.GenerateItemsTableContentCell(peak.PeakWidth, fontSize_Normal, fontFamily_Segoe_UI, borderBrush, tbkLeft, TextAlignment.Center));
                    tableRow.Cells.Add(PrintTools.GenerateItemsTableContentCell(peak.PeakArea, fontSize_Normal, fontFamily_Segoe_UI, borderBrush, tbkLeft, TextAlignment.Center));
                    tableRow.Cells.Add(PrintTools.GenerateItemsTableContentCell(peak.Flag, fontSize_Normal, fontFamily_Segoe_UI, borderBrush, tbkRight, TextAlignment.Center));
                    tableRowGroup_Peaks.Rows.Add(tableRow);
                }

                table_Peaks.RowGroups.Add(tableRowGroup_Peaks);
                doc.Blocks.Add(table_Peaks);

                // Scan-result paragraphs need the permission flag, a single row and at least one
                // result for that row.
                if (allowPrintScanResultsWhenPrintPeakChart && this.SelectedOnlyOneItem && this.CurrentSelectedItem != null && this.CurrentSelectedItem.AD12ScanResults.Count > 0)
                {
                    foreach (AD12ScanResultForWorkSheet s in this.CurrentSelectedItem.AD12ScanResults)
                    {
                        AD12DetailsForSampleRowDetail detail = new(s);
                        Paragraph p_ScanResult = new(new Run(detail.ToStringForEvteRia_AD12View()))
                        {
                            FontFamily = fontFamily_Segoe_UI,
                            FontSize = fontSize_Normal,
                            Margin = margin
                        };
                        doc.Blocks.Add(p_ScanResult);
                    }
                }

                return doc;
            }
        }
        catch (Exception) { }

        return null;
    }
    #endregion
    #region Colors.
    /// <summary>
    /// Static theme flag from BaseViewModel. Every colour getter reads it at call time, so brushes
    /// follow the current theme the next time they are read.
    /// </summary>
    private static bool IsLightTheme => BaseViewModel.IsStaticCurrentThemeLight;
    public SolidColorBrush OriginalCurveColor => GetCurveColor(DefaultOriginalCurveColorIndex);
    public SolidColorBrush ProcessedCurveColor => GetCurveColor(DefaultProcessedCurveColorIndex);
    public SolidColorBrush OriginalOverlappedCurveColor => GetCurveColor(DefaultOverlappedOriginalCurveColorIndex);
    public SolidColorBrush ProcessedOverlappedCurveColor => GetCurveColor(DefaultOverlappedProcessedCurveColorIndex);
    public SolidColorBrush InterpolationBaselineColor => GetCurveColor(DefaultInterpolationBaselineColorIndex);
    public SolidColorBrush FixedScatterPointsColor => GetCurveColor(DefaultScatterColorIndex);
    /// <summary>
    /// Markers use the palette opposite to the strip behind them: on a light theme, strip index 2
    /// is GetDarkColorBrush(2) and its markers are GetLightColorBrush(2).
    /// </summary>
    public static SolidColorBrush GetVariableScatterPointsColor(int index) => GetRetentionAreaBackColor(index, true);
    /// <summary>
    /// A light theme uses the light palette and a dark theme the dark palette, at the same index.
    /// </summary>
    private static SolidColorBrush GetCurveColor(int index)
    {
        if (IsLightTheme)
        {
            return UIColorTools.GetLightColorBrush(index);
        }
        else
        {
            return UIColorTools.GetDarkColorBrush(index);
        }
    }

    /// <summary>
    /// Get retention area back color under light or dark theme.
    /// </summary>
    /// <param name="index">0 - 9 (total 10 colors).</param>
    /// <param name="reverseLightDarkTheme">True means to reverse dark/light theme. Required for scatter points.</param>
    private static SolidColorBrush GetRetentionAreaBackColor(int index, bool reverseLightDarkTheme = false)
    {
        // On a light theme, strips get dark-palette brushes and on a dark theme light-palette
        // ones; reverseLightDarkTheme flips that choice.
        if (reverseLightDarkTheme ? !IsLightTheme : IsLightTheme)
        {
            return UIColorTools.GetDarkColorBrush(index);
        }
        else
        {
            return UIColorTools.GetLightColorBrush(index);
        }
    }
    /// <summary>
    /// Notifies bindings of the worksheet and selection, then of the colours and chart values. It
    /// changes no chart elements itself.
    /// </summary>
    private void RefreshUI()
    {
        OnPropertyChanged(nameof(this.CurrentWorksheet));
        OnPropertyChanged(nameof(this.CurrentWorksheetLocal));
        OnPropertyChanged(nameof(this.CurrentSelectedItemIndex));
        OnPropertyChanged(nameof(this.CurrentSelectedItems));
        this.RefreshColors();
        this.RefreshChart();
    }
    private void RefreshColors()
    {
        OnPropertyChanged(nameof(IsLightTheme));
        OnPropertyChanged(nameof(this.OriginalCurveColor));
        OnPropertyChanged(nameof(this.ProcessedCurveColor));
        OnPropertyChanged(nameof(this.InterpolationBaselineColor));
        OnPropertyChanged(nameof(this.FixedScatterPointsColor));
    }

    /// <summary>
    /// Re-raising YAxisMin and YAxisMax makes bindings read them again, and in auto mode each read
    /// recomputes them from YMinValue and YMaxValue.
    /// </summary>
    private void RefreshChart()
    {
        OnPropertyChanged(nameof(this.OriginalCurveLabel));
        OnPropertyChanged(nameof(this.ProcessedCurveLabel));
        OnPropertyChanged(nameof(this.OverlappedOriginalCurveLabel));
        OnPropertyChanged(nameof(this.OverlappedProcessedCurveLabel));
        OnPropertyChanged(nameof(this.Line_OriginalCurve));
        OnPropertyChanged(nameof(this.Line_ProcessedCurve));
        OnPropertyChanged(nameof(this.Line_OverlappedOriginalCurve));
        OnPropertyChanged(nameof(this.Line_OverlappedProcessedCurve));
        OnPropertyChanged(nameof(this.Visibility_OverlappedLines));
        OnPropertyChanged(nameof(this.YAxisMin));
        OnPropertyChanged(nameof(this.YAxisMax));
        OnPropertyChanged(nameof(this.XAxisEnd));
    }
    #endregion

    #region events
    public event EventHandler<PeakHasBeenManuallyChangedEventArgs> OnPeakHasBeenManuallyChanged;
    /// <summary>
    /// Raised from DragEnd with the moved marker's area index, which end moved and the new point
    /// index.
    /// </summary>
    private void RaiseOnPeakHasBeenManuallyChanged(PeakHasBeenManuallyChangedEventArgs e) => this.OnPeakHasBeenManuallyChanged?.Invoke(this, e);
    
    /// <summary>
    /// Raised once per run, after the timer's final rebuild of a row it saw running.
    /// </summary>
    public event EventHandler<EventArgs> OnRunningPeakHasWasFinished;
    private void RaiseOnRunningPeakWasFinished() => this.OnRunningPeakHasWasFinished?.Invoke(this, new EventArgs());

    public event EventHandler<EventArgs> OnRunningPeakWasChanged;
    /// <summary>
    /// Raised on every second running tick; see _slowDownFactorOfPeakWasChanged.
    /// </summary>
    private void RaiseOnRunningPeakWasChanged() => this.OnRunningPeakWasChanged?.Invoke(this, new EventArgs());

    /// <summary>
    /// Main entry point for redrawing: it sets both mode flags and rebuilds the chart inside
    /// SafeInvoke.
    /// </summary>
    public void SafeUpdatePeakChart(bool isShowingOverlappingPeaks, bool isForPrintingMultiplePeaks) => this.SafeInvoke(() => this.UpdatePeakChart(isShowingOverlappingPeaks, isForPrintingMultiplePeaks));
    public void SafeRefreshUI() => this.SafeInvoke(() => this.RefreshUI());
    public void SafeRefreshColors() => this.SafeInvoke(() => this.RefreshColors());
    public void SafeNotifyThemeSwitched() => this.SafeInvoke(() => this.NotifyThemeSwitched());
    public void SafeSwitchFeaturesWithLicenseStatus(bool isVisible) => this.SafeInvoke(() => this.SwitchFeaturesWithLicenseStatus(isVisible));
    public Visibility LicenseVisibility { get; set; } = Visibility.Collapsed;
    /// <summary>
    /// False maps to Hidden rather than Collapsed, so the crosshair lines and the bound elements
    /// keep their layout space while invisible.
    /// </summary>
    private void SwitchFeaturesWithLicenseStatus(bool isVisible)
    {
        Visibility switched = isVisible ? Visibility.Visible : Visibility.Hidden;
        this.chartVertAnnotation.Visibility = switched;
        this.chartHorizontAnnotation.Visibility = switched;
        this.LicenseVisibility = switched;
        OnPropertyChanged(nameof(LicenseVisibility));
    }

    /// <summary>
    /// The flags are written without notifications, and the rebuild that follows reads them
    /// directly.
    /// </summary>
    private void UpdatePeakChart(bool isShowingOverlappingPeaks, bool isForPrintingMultipleSampleRows)
    {
        this._IsShowingOverlappingPeaks = isShowingOverlappingPeaks;
        this._IsForPrintingMultipleSampleRows = isForPrintingMultipleSampleRows;
        this.InitiateChart();
    }

    /// <summary>
    /// Recolours the existing strip lines, baselines and markers in place for the new theme,
    /// without rebuilding the curves; each element's area index is read back from its name.
    /// Baselines get a new Foreground, strips a new Background and markers a new Interior.
    /// </summary>
    private void NotifyThemeSwitched()
    {
        this.sfChartPeakCurves.PrimaryAxis.StripLines.Where((a) => a.Name.StartsWith(RetentionAreaStripLineNamePrefix)).ToList().ForEach((stripLine) =>
        {
            if (stripLine != null)
            {
                ChartStripLine stripLineConverted = stripLine as ChartStripLine;
                int zeroBasedRetentionAreaIndex = GetZeroBasedRetentionAreaIndexFromStripLineName(stripLineConverted.Name);
                // Strip lines whose name does not parse to an index keep their colour.
                if (zeroBasedRetentionAreaIndex > -1)
                {
                    stripLineConverted.Background = GetRetentionAreaBackColor(zeroBasedRetentionAreaIndex);
                }
            }
        });

        this.sfChartPeakCurves.Series.Where((a) => a.Name.StartsWith(InterpolationBaselineSeriesNamePrefix)).ToList().ForEach((series) =>
        {
            if (series != null)
            {
                ChartSeries seriesConverted = series as ChartSeries;
                seriesConverted.Foreground = this.InterpolationBaselineColor;
            }
        });

        this.sfChartPeakCurves.Series.Where((a) => a.Name.StartsWith(PeakBeginEndScatterSeriesNamePrefix)).ToList().ForEach((series) =>
        {
            if (series != null)
            {
                ChartSeries seriesConverted = series as ChartSeries;
                int zeroBasedRetentionAreaIndex = GetZeroBasedRetentionAreaIndexFromScatterPointName(seriesConverted.Name);
                seriesConverted.Interior = GetVariableScatterPointsColor(zeroBasedRetentionAreaIndex);
            }
        });

        // RefreshColors then re-notifies the bound curve and baseline colours.
        this.RefreshColors();
    }
    #endregion
}
