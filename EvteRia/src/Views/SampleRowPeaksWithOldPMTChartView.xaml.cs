/*
 * Shows the peak charts for worksheet sample rows in a window: processed readings go on pmtChart1,
 * original readings on pmtChart2, and a peak-details list sits beside them. ShowPeaks stores the
 * worksheet and the selection and binds the pager to every worksheet item, one item per page. It
 * then starts a one-second timer that appends new original readings while the selected row is
 * running, and shows the window with ShowDialog, stopping the timer once that returns. RefreshView
 * is the common redraw path, triggered by pager navigation, peak commands, first load and the end
 * of a run. The Y scale state (YMin, YMax, YMinRange, IsAutoScaleY) is shared by both charts, and
 * in auto mode the charts write their limits back into it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Input;
using Syncfusion.UI.Xaml.Grid;
using WelmeTia.ChartsDefinitions;
using WelmeTia.Data.DataProcess;
using WelmeTia.Data.DataProcess.Peak;
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.MSChart;
using EvteRia;
using EvteRia.Model;
using WinFormsStringAlignment = System.Drawing.StringAlignment;
using WinFormsTextOrientation = System.Windows.Forms.DataVisualization.Charting.TextOrientation;

namespace EvteRia.Views;

public partial class SampleRowPeaksWithOldPMTChartView : BaseView
{
	/// <summary>
	/// Holds 0 for the processed-peak tab and 1 for the original-peak tab; the host Loaded handlers
	/// read it to decide whether to refresh.
	/// </summary>
	private int selectedTabPageIndex;

	public int DoubleDigits { get; } = 8;

	/// <summary>
	/// Starts true, so both charts autoscale until the user switches to manual scaling.
	/// </summary>
	private bool _IsAutoScaleY { get; set; } = true;

	/// <summary>
	/// Default minimum Y span, also used when a negative range is assigned to YMinRange.
	/// </summary>
	private double _YMinRange { get; set; } = 0.002;

	/// <summary>
	/// Starts true so that pager events before the first ShowPeaks do not refresh; ShowPeaks clears
	/// it once the pager source is set.
	/// </summary>
	private bool DoNotRefreshWindow { get; set; } = true;

	/// <summary>
	/// One-shot flag: only the first Loaded of the original-peak chart host triggers a refresh.
	/// </summary>
	private bool IsTheFirstTimeToRun_ForOriginalPeak { get; set; } = true;

	private bool IsTheFirstTimeToRun_ForProcessedPeak { get; set; } = true;

	/// <summary>
	/// Lower bound for the page size of the live original-readings chart, computed once per
	/// instance; ProcessRunningPeakChart never shrinks the page below it.
	/// </summary>
	private int defaultOriginalPeakRunningChartPageIndex { get; } = ForInstrumentsTester.GetTheBestFitPageSizeIndex(530);

	/// <summary>
	/// Serializes appends of live readings onto pmtChart2.
	/// </summary>
	private object showingRunningChartLock { get; } = new object();

	/// <summary>
	/// Gets a value indicating whether [manual scale y].
	/// </summary>
	/// <value>
	/// <c>true</c> if [manual scale y]; otherwise, <c>false</c>.
	/// </value>
	public bool IsManualScaleY => !IsAutoScaleY;

	/// <summary>
	/// Gets or sets a value indicating whether [automatic scale y].
	/// </summary>
	/// <value>
	/// <c>true</c> if [automatic scale y]; otherwise, <c>false</c>.
	/// </value>
	public bool IsAutoScaleY
	{
		get
		{
			return _IsAutoScaleY;
		}
		set
		{
			_IsAutoScaleY = value;
			// IsManualScaleY is derived from this value, so both notifications are needed for
			// bindings to stay consistent.
			OnPropertyChanged("IsAutoScaleY");
			OnPropertyChanged("IsManualScaleY");
			// Applies the new mode to both charts right away instead of waiting for a button
			// click.
			SetYScaleForAllCharts();
		}
	}

	private double _YMin { get; set; }

	public double YMin
	{
		get
		{
			return _YMin;
		}
		set
		{
			_YMin = value;
			OnPropertyChanged("YMin");
		}
	}

	private double _YMax { get; set; }

	public double YMax
	{
		get
		{
			return _YMax;
		}
		set
		{
			_YMax = value;
			OnPropertyChanged("YMax");
		}
	}

	public double YMinRange
	{
		get
		{
			return _YMinRange;
		}
		set
		{
			// A negative range falls back to the default 0.002 in storage.
			if (value < 0.0)
			{
				_YMinRange = 0.002;
			}
			else
			{
				_YMinRange = value;
			}
			// YMax is re-anchored to YMin plus the assigned value, e.g. YMin 1.0 and value 0.5
			// give YMax 1.5.
			YMax = YMin + value;
			OnPropertyChanged("YMinRange");
			OnPropertyChanged("YMax");
		}
	}

	private ReadOnlyCollection<SyrelorWorksheetItem>? WorksheetItems { get; set; }

	private ObservableCollection<object>? CurrentSelectedItems { get; set; }

	/// <summary>
	/// Gets or sets the current worksheet.
	/// </summary>
	/// <value>
	/// The current worksheet.
	/// </value>
	public SyrelorWorksheet? CurrentWorksheet { get; set; }

	/// <summary>
	/// The pager shows one worksheet item per page, so the page index doubles as the item index;
	/// the getter returns 0 before the pager exists.
	/// </summary>
	public int SelectedIndex
	{
		get
		{
			if (dataPager != null)
			{
				return dataPager.PageIndex;
			}
			return 0;
		}
		set
		{
			// Out-of-range indexes are ignored and the pager keeps its page.
			if (WorksheetItems != null && value > -1 && value < WorksheetItems.Count)
			{
				dataPager.PageIndex = value;
			}
		}
	}

	public SyrelorWorksheetItem? CurrentSelectedWorksheetItem
	{
		get
		{
			// Null when there are no items or the pager index is outside the item list.
			if (WorksheetItems != null && SelectedIndex > -1 && SelectedIndex < WorksheetItems.Count)
			{
				return WorksheetItems[SelectedIndex];
			}
			return null;
		}
	}

	/// <summary>
	/// True when nothing is selected or several rows are selected; single-row-only behaviour
	/// (running chart, baseline text) keys off it.
	/// </summary>
	public bool IsNotOneSampleRowChart => CurrentSelectedItems == null || CurrentSelectedItems.Count != 1;

	public string? CurrentTitle
	{
		get
		{
			if (CurrentSelectedItems == null)
			{
				return "Peak Chart";
			}
			if (CurrentSelectedItems.Count == 1)
			{
				// Page index is shown 1-based, e.g. index 2 and sample "S1" give "Peak Chart - 3 -
				// S1".
				return "Peak Chart - " + $"{SelectedIndex + 1} - {CurrentSelectedWorksheetItem?.SampleName}";
			}
			return "Peak Chart for Multiple Sample Rows";
		}
	}

	public List<EvteRia.Model.PeakDetailsForSampleRowDetail> CurrentPeaksDetails
	{
		// Builds a new list on every read, one entry per retention peak area of each selected row;
		// it stays empty unless the worksheet has standard-baseline detection parameters.
		get
		{
			List<EvteRia.Model.PeakDetailsForSampleRowDetail> result = new List<EvteRia.Model.PeakDetailsForSampleRowDetail>();
			if (CurrentWorksheet != null && CurrentWorksheet.ParametersDetectPeak != null && CurrentWorksheet.ParametersDetectPeak.ParametersStandardBaseline != null)
			{
				List<SyrelorWorksheetItem> syrelorWorksheetItems = new List<SyrelorWorksheetItem>();
				// The explicit selection wins; the pager's current item is used only when there is
				// no selection collection.
				if (CurrentSelectedItems != null)
				{
					for (int i = 0; i < CurrentSelectedItems.Count; i++)
					{
						if (CurrentSelectedItems[i] is SyrelorWorksheetItem syrelorWorksheetItem)
						{
							syrelorWorksheetItems.Add(syrelorWorksheetItem);
						}
					}
				}
				else if (CurrentSelectedWorksheetItem != null)
				{
					syrelorWorksheetItems.Add(CurrentSelectedWorksheetItem);
				}
				for (int itemIndex = 0; itemIndex < syrelorWorksheetItems.Count; itemIndex++)
				{
					DataPoints? processedReadings = syrelorWorksheetItems[itemIndex].ProcessedReadings;
					if (processedReadings == null || processedReadings.RetentionPeakAreas == null)
					{
						// Rows without processed readings or peak areas contribute nothing.
						continue;
					}
					for (int j = 0; j < processedReadings.RetentionPeakAreas.Count; j++)
					{
						// The primary-species marker is added only when a row has more than one
						// peak area, e.g. "S1 - [*]Peak 2" when index 1 is the primary species.
						string primarySpeciesMarker = ((processedReadings.RetentionPeakAreas.Count > 1 && j == CurrentWorksheet.PeakIndexOfPrimarySpecie) ? "[*]" : string.Empty);
						string peakName = processedReadings.RetentionPeakAreas[j].PeakAreaName;
						if (string.IsNullOrWhiteSpace(peakName))
						{
							// Unnamed areas get a 1-based fallback name, so area index 0 becomes
							// "Peak 1".
							peakName = $"Peak {j + 1}";
						}
						// Each entry gets a clone of the sample peak; the last argument is true
						// when baselines are shared rather than unique per peak.
						EvteRia.Model.PeakDetailsForSampleRowDetail peakDetailsForSampleRowDetail = new EvteRia.Model.PeakDetailsForSampleRowDetail(processedReadings.GetSamplePeakClone(j), syrelorWorksheetItems[itemIndex].SampleName + " - " + primarySpeciesMarker + peakName, j, !CurrentWorksheet.ParametersDetectPeak.ParametersStandardBaseline.UniqueBaselinePerPeak);
						result.Add(peakDetailsForSampleRowDetail);
					}
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Set from the size of the selection passed to ShowPeaks and cleared when the user pages to a
	/// single row.
	/// </summary>
	private bool SelectedMultipleSampleRows { get; set; }

	public string? BaselineAndSTD
	{
		get
		{
			// Baseline text is shown only for a single-row view.
			if (CurrentSelectedWorksheetItem != null && !SelectedMultipleSampleRows)
			{
				return CurrentSelectedWorksheetItem.BaselineAndSTDStringOutput;
			}
			return "Baseline: N/A";
		}
	}

	public SampleRowPeaksWithOldPMTChartView()
	{
		InitializeComponent();
		// Edits made to peaks on the processed chart are copied back into the selected item's
		// processed readings.
		pmtChart1.CustomizedPeakChanged += PmtChart1_CustomizedPeakChanged;
	}

	public void ShowPeaks(string currentTheme, SyrelorWorksheet? syrelorWorksheet, int selectedItemIndex, ObservableCollection<object>? selectedItems)
	{
		// A theme change is applied now only if the window is already loaded; otherwise OnLoaded
		// applies CurrentTheme.
		bool themeChanged = !CurrentTheme.Equals(currentTheme);
		CurrentTheme = currentTheme;
		if (base.IsLoaded && themeChanged)
		{
			SwitchTheme(CurrentTheme);
		}
		// Nothing is shown unless there is a worksheet with items and at least one selected row.
		if (syrelorWorksheet != null && selectedItems != null && selectedItems.Count > 0 && syrelorWorksheet.Items != null && syrelorWorksheet.Items.Count > 0)
		{
			CurrentWorksheet = syrelorWorksheet;
			WorksheetItems = CurrentWorksheet.Items;
			// Replacing the pager source raises a page-change event; the flag keeps that event
			// from refreshing with a half-updated selection.
			DoNotRefreshWindow = true;
			dataPager.Source = WorksheetItems;
			DoNotRefreshWindow = false;
			SelectedMultipleSampleRows = selectedItems.Count > 1;
			CurrentSelectedItems = selectedItems;
			if (!SelectedMultipleSampleRows)
			{
				// With multiple rows selected the pager index is left as is, because the charts
				// overlay all selected rows.
				SelectedIndex = selectedItemIndex;
			}
			// Started before the refresh so the tab is already switched to the original-peak chart
			// when the row is running.
			StartRunningChartTimer();
			// While the row is running, the timer fills the original chart incrementally instead
			// of a full redraw.
			if (!IsShowingRunningChart)
			{
				RefreshView();
			}
			OnPropertyChanged("YMinRange");
			OnPropertyChanged("IsNotOneSampleRowChart");
			OnPropertyChanged("BaselineAndSTD");
			ShowDialog();
			// Reached after ShowDialog returns, so no live updates run while the window is not
			// shown.
			StopRunningChartTimer();
		}
	}

	/// <summary>
	/// Bindings are notified first, then chart data is replaced, and only then are chart options
	/// and Y scaling applied to the loaded data.
	/// </summary>
	private void RefreshView()
	{
		OnPropertyChanged("IsNotOneSampleRowChart");
		OnPropertyChanged("CurrentTitle");
		OnPropertyChanged("CurrentPeaksDetails");
		OnPropertyChanged("BaselineAndSTD");
		RefreshChart();
		SetChart();
	}

	/// <summary>
	/// Clears previous markers, registers baseline interpolations and strip names, then adds one
	/// x-axis strip per preset peak area, placed in seconds from the curve start.
	/// </summary>
	private void AddMarkers(PMTChart chart, IList<SamplePeak> samplePeaks, List<PresetPeakAreaPosition>? presetPeakAreas)
	{
		ClearMarkers(chart);
		MarkedArea markedArea = new MarkedArea();
		List<string> stripNames = new List<string>();
		if (presetPeakAreas != null)
		{
			chart.AddBaselineInterpolations(presetPeakAreas);
			for (int i = 0; i < presetPeakAreas.Count; i++)
			{
				string stripName = (string.IsNullOrWhiteSpace(presetPeakAreas[i].PeakAreaName) ? $"Peak {i + 1}" : presetPeakAreas[i].PeakAreaName);
				stripNames.Add(stripName);
			}
		}
		chart.CustomizedStripNames(stripNames);
		if (samplePeaks != null && presetPeakAreas != null)
		{
			for (int j = 0; j < presetPeakAreas.Count; j++)
			{
				// Point indexes become seconds, e.g. at 10 points per second, a begin index of 200
				// and a width of 50 points give an offset of 20 s and a strip width of 5 s.
				double stripOffset = presetPeakAreas[j].PeakIndexBegin / ForInstrumentsTester.NumberOfPointsPerSecondFor26002700;
				double stripWidth = presetPeakAreas[j].PeakWidth() / ForInstrumentsTester.NumberOfPointsPerSecondFor26002700;
				StripLineOfCurve stripLineOfCurve = new StripLineOfCurve
				{
					BeginPosAsDataPointIndex = presetPeakAreas[j].PeakIndexBegin,
					EndPosAsDataPointIndex = presetPeakAreas[j].PeakIndexEnd,
					Interval = 1.0,
					IntervalOffset = stripOffset,
					IntervalOffsetType = System.Windows.Forms.DataVisualization.Charting.DateTimeIntervalType.Seconds,
					StripWidth = stripWidth,
					StripWidthType = System.Windows.Forms.DataVisualization.Charting.DateTimeIntervalType.Seconds,
					BorderWidth = StripLineOfCurveStyle.DefaultBorderWidth,
					BorderDashStyle = StripLineOfCurveStyle.DefaultBorderDashStyle,
					Text = pmtChart1.GetStripName(j),
					TextAlignment = WinFormsStringAlignment.Center,
					TextOrientation = WinFormsTextOrientation.Horizontal
				};
				// Peak areas are coloured only when there are several; a single area keeps the
				// default strip look.
				if (presetPeakAreas.Count > 1)
				{
					stripLineOfCurve.BackColor = pmtChart1.GetStripColor(j);
					stripLineOfCurve.BorderColor = StripLineOfCurveStyle.DefaultBorderColor;
				}
				markedArea.StripLinesOfCurve_ToAxisX.Add(stripLineOfCurve);
			}
		}
		chart.AddMarkedArea(markedArea);
		// Peak end markers are added after the marked area has been attached.
		chart.SafeAddPeakEndMarkers();
	}

	private void ClearMarkers(PMTChart chart)
	{
		chart?.ClearMarkedArea();
	}

	private void RefreshChart()
	{
		// With no selection collection, the charts are left unchanged.
		if (CurrentSelectedItems != null)
		{
			if (CurrentSelectedItems.Count == 1 && CurrentSelectedItems[0] is SyrelorWorksheetItem worksheetItem)
			{
				DataPoints processedReadings = worksheetItem.ProcessedReadings;
				if (processedReadings != null)
				{
					DataPoints originalReadings = worksheetItem.OriginalReadings;
					if (originalReadings != null)
					{
						// A single row is drawn only when both processed and original readings are
						// present.
						AddSinglePeakToChart(processedReadings, pmtChart1);
						AddSinglePeakToChart(originalReadings, pmtChart2);
					}
				}
			}
			else
			{
				AddMultiplePeaksToChart(pmtChart1, CurrentSelectedItems, isProcessedPeak: true);
				AddMultiplePeaksToChart(pmtChart2, CurrentSelectedItems, isProcessedPeak: false);
			}
		}
	}

	/// <summary>
	/// Draws one row's readings on a chart: the chart gets a clone, so edits on the chart do not
	/// change the item. The Y range comes from the maximum and minimum over all points, and the
	/// page size from the point count, before peak markers are added.
	/// </summary>
	protected void AddSinglePeakToChart(DataPoints dataPoints, PMTChart chart)
	{
		if (dataPoints != null && chart != null)
		{
			chart.ReplaceReadingCurvePoints((DataPoints)dataPoints.Clone());
			UtilitiesForDataPoints.GetMaxAndMin(dataPoints, 0, dataPoints.Points.Count, out var maxValue, out var minValue, out var maxIndex, out var minIndex);
			chart.AutoSetChartYScale(maxValue, minValue);
			chart.ChangeChartPageSize(ForInstrumentsTester.GetTheBestFitPageSizeIndex(dataPoints.Count), autoScrollWithNewReadings: false);
			AddMarkers(chart, dataPoints.Peaks, dataPoints.RetentionPeakAreas);
		}
	}

	/// <summary>
	/// Overlays several rows on one chart using three lists kept in step by row index: cloned
	/// readings, the peak areas of each row labelled with the sample name, and the strip styles of
	/// each row.
	/// </summary>
	protected void AddMultiplePeaksToChart(PMTChart chart, ObservableCollection<object>? selectedItems, bool isProcessedPeak)
	{
		List<DataPoints> readingsList = new List<DataPoints>();
		List<string> sampleNames = new List<string>();
		for (int i = 0; i < selectedItems.Count; i++)
		{
			if (selectedItems[i] is SyrelorWorksheetItem syrelorWorksheetItem)
			{
				sampleNames.Add(syrelorWorksheetItem.SampleName);
				if (isProcessedPeak)
				{
					readingsList.Add((DataPoints)syrelorWorksheetItem.ProcessedReadings.Clone());
				}
				else
				{
					readingsList.Add((DataPoints)syrelorWorksheetItem.OriginalReadings.Clone());
				}
			}
		}
		List<List<PresetPeakAreaPosition>> presetPeakAreaPositions = new List<List<PresetPeakAreaPosition>>();
		List<List<StripLineOfCurveStyle>> stripLineStyles = new List<List<StripLineOfCurveStyle>>();
		for (int j = 0; j < readingsList.Count; j++)
		{
			DataPoints dataPoints = readingsList[j];
			if (dataPoints != null && sampleNames.Count == readingsList.Count)
			{
				List<StripLineOfCurveStyle> stripStylesOfRow = new List<StripLineOfCurveStyle>();
				List<PresetPeakAreaPosition> labelledPeakAreas = new List<PresetPeakAreaPosition>();
				for (int k = 0; k < dataPoints.RetentionPeakAreas.Count; k++)
				{
					PresetPeakAreaPosition presetPeakAreaPosition = dataPoints.RetentionPeakAreas[k];
					if (presetPeakAreaPosition != null)
					{
						PresetPeakAreaPosition labelledPeakArea = (PresetPeakAreaPosition)presetPeakAreaPosition.Clone();
						if (string.IsNullOrWhiteSpace(labelledPeakArea.PeakAreaName))
						{
							// Labels put the sample name on its own line, e.g. "S1\nPeak 2" for an
							// unnamed area at index 1.
							labelledPeakArea.PeakAreaName = $"{sampleNames[j]}\nPeak {k + 1}";
						}
						else
						{
							labelledPeakArea.PeakAreaName = sampleNames[j] + "\n" + presetPeakAreaPosition.PeakAreaName;
						}
						// Clamps the area end to the last point, e.g. Count 500 and end 520 give
						// 499.
						if (labelledPeakArea.PeakIndexEnd >= dataPoints.Count)
						{
							labelledPeakArea.PeakIndexEnd = dataPoints.Count - 1;
						}
						labelledPeakAreas.Add(labelledPeakArea);
					}
					// A style is added for every area slot, even null ones, so style index k
					// matches RetentionPeakAreas index k.
					StripLineOfCurveStyle stripLineOfCurveStyle = new StripLineOfCurveStyle();
					if (dataPoints.RetentionPeakAreas.Count > 1)
					{
						stripLineOfCurveStyle.BackColor = pmtChart1.GetStripColor(k);
						stripLineOfCurveStyle.BorderColor = pmtChart1.StripBorderColor;
					}
					stripStylesOfRow.Add(stripLineOfCurveStyle);
				}
				presetPeakAreaPositions.Add(labelledPeakAreas);
				stripLineStyles.Add(stripStylesOfRow);
			}
			else
			{
				// Null placeholders keep this row's position aligned with readingsList.
				presetPeakAreaPositions.Add(null);
				stripLineStyles.Add(null);
			}
		}
		chart.AddMultiHistoricalDataFromDataPoints(readingsList, presetPeakAreaPositions, stripLineStyles, true, false, true);
	}

	private void SetChart()
	{
		// With multiple rows, hover tooltips, peak markers and legends are turned off; the
		// original chart never shows hover peak markers.
		pmtChart1.UsingFastLine = false;
		pmtChart1.ShowHitTestHintToolTip = !SelectedMultipleSampleRows;
		pmtChart1.DefaultChartDateTimeFormat = "HH:mm:ss.f";
		pmtChart1.ShowPeakMarkerWhenHover = !SelectedMultipleSampleRows;
		pmtChart1.EnableLegends(!SelectedMultipleSampleRows);
		pmtChart1.DoNotUseMiniature = true;
		pmtChart2.UsingFastLine = false;
		pmtChart2.ShowHitTestHintToolTip = !SelectedMultipleSampleRows;
		pmtChart2.DefaultChartDateTimeFormat = "HH:mm:ss.f";
		pmtChart2.ShowPeakMarkerWhenHover = false;
		pmtChart2.EnableLegends(!SelectedMultipleSampleRows);
		pmtChart2.DoNotUseMiniature = true;
		// The Y scale is set last so it applies to the data loaded by RefreshChart.
		SetYScaleForAllCharts();
	}

	private void HideChartToolTips()
	{
		// Runs through the application dispatcher so the charts are touched on the UI thread.
		System.Windows.Application.Current.Dispatcher.Invoke(delegate
		{
			pmtChart1.HideChartToolTip();
		});
		System.Windows.Application.Current.Dispatcher.Invoke(delegate
		{
			pmtChart2.HideChartToolTip();
		});
	}

	private void SetYScaleForAllCharts()
	{
		SetYScaleForOneChart(pmtChart1, YMinRange);
		SetYScaleForOneChart(pmtChart2, YMinRange);
	}

	private void SetYScaleForOneChart(PMTChart chart, double minYRange)
	{
		// Widens a too-narrow span first, e.g. YMin 0.1, YMax 0.101 and range 0.002 give YMax
		// 0.102 and a manual grid interval of 0.0002.
		if (YMax - YMin < YMinRange)
		{
			YMax = YMin + YMinRange;
		}
		chart.SetIsUsingMinimumURange(true);
		chart.SetMinimumYRange(minYRange);
		double customizedYInterval = (YMax - YMin) / 10.0;
		chart.SwitchAutoSetChartYScale(IsAutoScaleY);
		// In auto mode the chart picks its limits and they are copied back into YMin and YMax, so
		// switching to manual starts from the current view.
		if (IsAutoScaleY)
		{
			chart.AutoSetChartYScale();
			YMax = chart.ChartYMaximum;
			YMin = chart.ChartYMinimum;
		}
		else
		{
			chart.ChartYMaximum = YMax;
			chart.ChartYMinimum = YMin;
			chart.SetChartYScale(YMin, YMax, customizedYInterval);
		}
	}

	/// <summary>
	/// Exposed as a generated command; it acts only when exactly one row is selected, then redraws
	/// everything.
	/// </summary>
	[RelayCommand]
	private async Task ResetPeak(int zeroBasedPeakIndex)
	{
		if (CurrentSelectedItems != null && CurrentSelectedItems.Count == 1 && CurrentSelectedItems[0] is SyrelorWorksheetItem worksheetItem)
		{
			worksheetItem.ProcessedReadings.ResetCustomizedPeak(zeroBasedPeakIndex);
			RefreshView();
		}
	}

	[RelayCommand]
	private async Task AddPeak(int zeroBasedPeakIndex)
	{
		if (CurrentSelectedItems != null && CurrentSelectedItems.Count == 1 && CurrentSelectedItems[0] is SyrelorWorksheetItem worksheetItem)
		{
			// Adds a customized peak at the given index with fixed arguments 10 and 10, then
			// redraws.
			worksheetItem.ProcessedReadings.AddACustomizedPeak(zeroBasedPeakIndex, 10, 10);
			RefreshView();
		}
	}

	private void OnLoaded(object sender, RoutedEventArgs e)
	{
		// Applies any theme that ShowPeaks stored before the window was loaded.
		SwitchTheme(CurrentTheme);
		RefreshView();
	}

	private void OnClosing(object sender, CancelEventArgs e)
	{
		HideChartToolTips();
		// Unless the application is exiting, closing only hides the window, so the same instance
		// is reused by later ShowPeaks calls.
		if (!IsExitAppClosing)
		{
			e.Cancel = true;
			Hide();
		}
	}

	private void SelectedItemChanged(int index)
	{
		if (DoNotRefreshWindow)
		{
			return;
		}
		// Paging replaces any multi-row selection with the single item on the new page; an
		// out-of-range index still refreshes with the old selection.
		if (WorksheetItems != null && index > -1 && index < WorksheetItems.Count)
		{
			SelectedMultipleSampleRows = false;
			CurrentSelectedItems = new ObservableCollection<object> { WorksheetItems[index] };
		}
		RefreshView();
	}

	private void dataPager_PageIndexChanged(object sender, Syncfusion.UI.Xaml.Controls.DataPager.PageIndexChangedEventArgs e)
	{
		SelectedItemChanged(e.NewPageIndex);
		if (IsShowingRunningChart)
		{
			// Re-evaluates the running state for the newly shown row and switches to the
			// original-peak tab if it is running.
			StartRunningChartTimer();
		}
	}

	private void sfDataGridPeakDetails_ItemsSourceChanged(object sender, GridItemsSourceChangedEventArgs e)
	{
	}

	private void OnStateChanged(object sender, EventArgs e)
	{
		// The window cannot stay minimized; it is restored to normal at once.
		if (base.WindowState == WindowState.Minimized)
		{
			base.WindowState = WindowState.Normal;
		}
	}

	private void PmtChart1_CustomizedPeakChanged(object sender, CustomizedPeakChangedEventArgs e)
	{
		// Uses the pager's current item, copies the chart's edited peaks into its processed
		// readings, and refreshes the details list.
		if (CurrentSelectedWorksheetItem is SyrelorWorksheetItem syrelorWorksheetItem)
		{
			DataPoints processedReadings = syrelorWorksheetItem.ProcessedReadings;
			if (processedReadings != null)
			{
				processedReadings.SetSamplePeaks(pmtChart1.ReadingCurvePoints.Peaks);
				OnPropertyChanged("CurrentPeaksDetails");
			}
		}
	}

	/// <summary>
	/// Re-applies the Y scale using the values already bound to YMin, YMax and YMinRange.
	/// </summary>
	private void buttonAdvSetScaleY_Click(object sender, RoutedEventArgs e)
	{
		SetYScaleForAllCharts();
	}

	private void buttonAdvSetMinRangeY_Click(object sender, RoutedEventArgs e)
	{
		SetYScaleForAllCharts();
	}

	private void pmtChart2_WindowsFormsHost_Loaded(object sender, RoutedEventArgs e)
	{
		// The first load of the original chart host refreshes once, but only if that tab is the
		// visible one.
		if (IsTheFirstTimeToRun_ForOriginalPeak && selectedTabPageIndex == 1)
		{
			IsTheFirstTimeToRun_ForOriginalPeak = false;
			RefreshView();
		}
	}

	private void pmtChart1_WindowsFormsHost_Loaded(object sender, RoutedEventArgs e)
	{
		// Same one-time refresh for the processed chart host when the first tab is visible.
		if (IsTheFirstTimeToRun_ForProcessedPeak && selectedTabPageIndex == 0)
		{
			IsTheFirstTimeToRun_ForProcessedPeak = false;
			RefreshView();
		}
	}

	private void tabControlForPeaks_SelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		// Only integer indexes 0 and 1 are recorded; any other value leaves selectedTabPageIndex
		// unchanged.
		object newValue = e.NewValue;
		if (newValue is int)
		{
			int newTabIndex = (int)newValue;
			if (newTabIndex == 1)
			{
				selectedTabPageIndex = 1;
				return;
			}
		}
		newValue = e.NewValue;
		if (!(newValue is int))
		{
			return;
		}
		int recheckedTabIndex = (int)newValue;
		if (recheckedTabIndex == 0)
		{
			selectedTabPageIndex = 0;
		}
	}

	private int currentOriginalPeakRunningChartPageIndex { get; set; }

	/// <summary>
	/// Created lazily by InitRunningChartTimer and reused across ShowPeaks calls.
	/// </summary>
	private DispatcherTimer runningChartTimer { get; set; }

	private bool IsShowingRunningChart
	{
		// True only for a single-row view whose row is currently running.
		get
		{
			if (!IsNotOneSampleRowChart && CurrentSelectedWorksheetItem != null)
			{
				return CurrentSelectedWorksheetItem.IsRunning;
			}
			return false;
		}
	}

	private bool IsCurrentSampleRowNotStarted
	{
		get
		{
			if (!IsNotOneSampleRowChart && CurrentSelectedWorksheetItem != null)
			{
				return CurrentSelectedWorksheetItem.IsNotStarted;
			}
			return false;
		}
	}

	private bool IsCurrentSampleRowFinished
	{
		get
		{
			if (!IsNotOneSampleRowChart && CurrentSelectedWorksheetItem != null)
			{
				return CurrentSelectedWorksheetItem.IsFinished;
			}
			return false;
		}
	}

	/// <summary>
	/// Creates the timer once with a one-second interval; later calls keep the existing instance.
	/// </summary>
	private void InitRunningChartTimer()
	{
		if (runningChartTimer == null)
		{
			runningChartTimer = new DispatcherTimer();
			runningChartTimer.Tick += RunningChartTimer_Tick;
			runningChartTimer.Interval = TimeSpan.FromSeconds(1.0);
		}
	}

	/// <summary>
	/// Remembers that the row was running or waiting, so the finish is handled exactly once by the
	/// next ticks.
	/// </summary>
	private bool wasShowingRunningChart { get; set; }

	private void RunningChartTimer_Tick(object? sender, EventArgs? e)
	{
		// While running, new readings are appended; the flag stays set through running and
		// not-started states.
		if (IsShowingRunningChart)
		{
			System.Windows.Application.Current.Dispatcher.Invoke(ProcessRunningPeakChart);
			wasShowingRunningChart = IsShowingRunningChart || IsCurrentSampleRowNotStarted;
		}
		else if (IsCurrentSampleRowFinished && wasShowingRunningChart)
		{
			// On the first tick after a watched row finishes, the view returns to the processed
			// tab and redraws fully.
			wasShowingRunningChart = false;
			tabControlForPeaks.SelectedItem = tabProcessedPeak;
			RefreshView();
		}
	}

	private void ProcessRunningPeakChart()
	{
		try
		{
			// Appends only readings beyond what pmtChart2 already holds, e.g. 120 points charted
			// and 125 available appends indexes 120 to 124.
			lock (showingRunningChartLock)
			{
				int count = pmtChart2.ReadingCurvePoints.Count;
				SyrelorWorksheetItem? currentSelectedWorksheetItem = CurrentSelectedWorksheetItem;
				if (currentSelectedWorksheetItem != null && currentSelectedWorksheetItem.OriginalReadings.Count > 0 && currentSelectedWorksheetItem.OriginalReadings.Count > count)
				{
					double animationCurrentoffsetY = 0.0;
					double animationCurrentoffsetX = 0.0;
					// X values are OLE Automation dates, and each appended point is positioned
					// relative to the row's first reading.
					System.DateTime baselineDateTime = System.DateTime.FromOADate(currentSelectedWorksheetItem.OriginalReadings[0].X_DateTime);
					for (int i = count; i < currentSelectedWorksheetItem.OriginalReadings.Count; i++)
					{
						SetYScaleForOneChart(pmtChart2, YMinRange);
						pmtChart2.AddReadingsXY(baselineDateTime, currentSelectedWorksheetItem.OriginalReadings[i].X_DateTime, currentSelectedWorksheetItem.OriginalReadings[i].Y_Value, 5, ref animationCurrentoffsetY, ref animationCurrentoffsetX);
					}
					int theBestFitPageSizeIndex = ForInstrumentsTester.GetTheBestFitPageSizeIndex(currentSelectedWorksheetItem.OriginalReadings.Count);
					// Uses the larger of the default and best-fit page size indexes, so the page
					// grows with the data but never drops below the default.
					int pageWidthUnitIndex = ((defaultOriginalPeakRunningChartPageIndex > theBestFitPageSizeIndex) ? defaultOriginalPeakRunningChartPageIndex : theBestFitPageSizeIndex);
					pmtChart2.ChangeChartPageSize(pageWidthUnitIndex, autoScrollWithNewReadings: false);
				}
			}
		}
		catch (Exception ex)
		{
		}
	}

	private void StartRunningChartTimer()
	{
		// Seeds the finish-detection flag for the current row; the timer starts even for rows that
		// are not running, and its ticks then do nothing until the row runs or finishes.
		wasShowingRunningChart = IsShowingRunningChart || IsCurrentSampleRowNotStarted;
		if (IsShowingRunningChart)
		{
			tabControlForPeaks.SelectedItem = tabOriginalPeak;
		}
		InitRunningChartTimer();
		runningChartTimer?.Start();
	}

	private void StopRunningChartTimer()
	{
		// Null-conditional because the timer exists only after the first StartRunningChartTimer.
		runningChartTimer?.Stop();
	}
}
