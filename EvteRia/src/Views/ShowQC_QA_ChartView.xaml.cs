/*
 * Builds a sigma-limits control chart for one QC sample name across the worksheets of a chosen
 * method within a date range, and prints the chart with a table of the samples.
 * ShowAndProcessQCChart fills the method list, refreshes bindings and opens the window modally.
 * The process button checks the inputs, lists the worksheets and awaits the data context. It then
 * computes the mean and standard deviation of the final results, fills the grid items and rebuilds
 * the chart series through InitChart. Every chart series carries a string Tag prefix, and
 * recoloring, clearing and print export all find series by that prefix. Closing only hides the
 * window, so one instance and its state are reused.
 */
using Syncfusion.Licensing;
using Syncfusion.Windows.Tools.Controls;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WelmeTia.Devices;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Utilities;
using EvteRia.Model;
using EvteRia.Utilities;
using EvteRia.ViewModel;
using Syncfusion.UI.Xaml.Charts;
using System.Collections.Generic;
using WelmeTia.Devices.EvteRia.Repository;
using System.Xml.Linq;
using System.Collections.ObjectModel;

namespace EvteRia.Views
{
	/// <summary>
	/// Interaction logic for ShowQC_QA_ChartView.xaml
	/// </summary>
	[SuppressMessage("ReSharper", "StringLiteralTypo")]
	public partial class ShowQC_QA_ChartView : BaseView
	{
		#region Fields

		/// <summary>
		/// Warning number of worksheets count.
		/// </summary>
		private const int WarningNumberOfWorksheets = 30;
		/// <summary>
		/// Estimated time in second needed for loading one worksheet.
		/// </summary>
		private const int EstimatedTimeForLoadingOneWorksheet = 3;
		/// <summary>
		/// Default retention area interaction scatter width <see cref="ScatterSeries.ScatterWidth"/>.
		/// </summary>
		private const double DefaultRetentionAreaScatterPointWidth = 10;
		/// <summary>
		/// Default retention area interaction scatter height <see cref="ScatterSeries.ScatterHeight"/>.
		/// </summary>
		private const double DefaultRetentionAreaScatterPointHeight = 10;
		/// <summary>
		/// Chart show scale to max and min value factor in y axis.
		/// </summary>
		private const double YChartShowScaleToMaxMinValueFactor = 1.1;
		/// <summary>
		/// Chart show scale to max and min value overflow factor in y axis.
		/// </summary>
		private const double YChartShowScaleToMaxMinValueOverflowFactor = 0.1;
		/// <summary>
		/// Chart show scale to max and min value factor in x axis.
		/// </summary>
		private const double XChartShowScaleToMaxMinValueFactor = 0.1;
		/// <summary>
		/// The index of color in the array that is used for the reading curve lines and base scatters.
		/// </summary>
		private const int ScatterColorIndex = 0;
		/// <summary>
		/// The minimum number of samples needed to show a control chart.
		/// </summary>
		private const int MinimumNumberOfSamples = 3;
		/// <summary>
		/// The highest sigma band drawn. InitAddScattersAndSigmaControlLines draws levels 0 through
		/// 3, giving one mean line plus three upper and three lower lines. The Y range and the
		/// title also use this value.
		/// </summary>
		private const int MaximumSigmaLevel = 3;
		/// <summary>
		/// Tag prefix for the two invisible anchor points. It does not start with ScatterPrefix, so
		/// RefreshColorsForSeries leaves these points transparent, while
		/// ClearScattersAndSigmaControlLines still removes them.
		/// </summary>
		private const string ScatterPlaceHolder = "ScatterPlaceHolder_";
		/// <summary>
		/// Tag prefix for the sample points, followed by their running index. Recoloring, clearing
		/// and print export find these series by this prefix.
		/// </summary>
		private const string ScatterPrefix = "Scatter_";
		/// <summary>
		/// Tag prefix for the sigma lines, followed by the sigma level. RefreshColorsForSeries
		/// parses the level back out of the tag to pick the line color.
		/// </summary>
		private const string SigmaControlLinePrefix = "SigmaControlLine_";
		/// <summary>
		/// Title shown before any successful run. It is set again at the start of each run, so a
		/// failed or too-small run still shows this text.
		/// </summary>
		private const string DefaultCurrentQCResultTitle = "No Result";
		/// <summary>
		/// Chart Y values are the final results multiplied by this factor. The factor is raised
		/// when the standard deviation is small; see the process handler.
		/// </summary>
		private const double DefaultFinalResultMultiplyFactorForDisplayingYLabels = 1000;
		/// <summary>
		/// The minimum value of standard deviation for displaying y label.
		/// </summary>
		private const double MinimumStandardDeviationForDisplayYLabel = 10;

		#endregion Fields

		#region Constructor

		/// <summary>
		/// The grid columns and the printed table share one order: sample name, finish date,
		/// worksheet, final result, recovery, peak area and control area. The date range starts as
		/// the last month up to today.
		/// </summary>
		public ShowQC_QA_ChartView(MainWindowViewModel viewModel)
		{
			// The main window view model supplies the data context, the method list and the
			// worksheet lookup used by the process handler.
			CurrentMainWindowViewModel = viewModel;

			// These size properties are get-only, so they can only be set here in the constructor.
			DefaultWindowWidth = 1100;
			DefaultWindowHeight = 800;
			MinWindowWidth = 800;
			MinWindowHeight = 600;
			BorderBrushColor = Brushes.Gray;
			BorderBrushThickness = new Thickness(1);
			// The result title is drawn four points larger than the general UI font.
			CurrentQCResultTitleSize = BaseViewModel.GeneralFontSize + 4;
			_currentQCResultTitle = DefaultCurrentQCResultTitle;

			// Column 4 has no stored name, because its header depends on whether the method is
			// aqueous (see ColumnName4).
			ColumnName1 = "Sample Name";
			ColumnName2 = "Finished Date";
			ColumnName3 = "Worksheet";
			ColumnName5 = "Recovery (%)";
			ColumnName6 = "Peak Area";
			ColumnName7 = "Control Area";
			// Mapping names are property names of the grid item type, so renaming a property on
			// that type must keep these in step with the XAML bindings.
			ColumnMappingName1 = nameof(QCSigmaLimitsControlItemForDataGrid.SampleName);
			ColumnMappingName2 = nameof(QCSigmaLimitsControlItemForDataGrid.FinishDateTimeString);
			ColumnMappingName3 = nameof(QCSigmaLimitsControlItemForDataGrid.WorksheetName);
			ColumnMappingName4 = nameof(QCSigmaLimitsControlItemForDataGrid.FinalResultString);
			ColumnMappingName5 = nameof(QCSigmaLimitsControlItemForDataGrid.RecoveryString);
			ColumnMappingName6 = nameof(QCSigmaLimitsControlItemForDataGrid.PeakAreaString);
			ColumnMappingName7 = nameof(QCSigmaLimitsControlItemForDataGrid.ControlAreaString);

			// Used when padding the X axis. A sample span shorter than one day gets half a day
			// added on each side.
			MinimumXSpan = TimeSpan.FromDays(1);
			// Dash pattern of 4 units on and 2 off, used for the non-mean sigma lines and passed
			// to the print export.
			InterpolationBaseLineStrokeDashArray = new DoubleCollection([4, 2]);
			// The default range runs from one month before today up to today. AddMonths clamps to
			// the last day of a shorter month.
			EndDateTime = DateTime.Today;
			StartDateTime = EndDateTime.AddMonths(-1);

			// Runs after all properties are set, so the XAML bindings read initialized values.
			InitializeComponent();
		}

		#endregion Constructor

		#region Properties

		#region Common Properties

		/// <summary>
		/// Set once, at construction time.
		/// </summary>
		private MainWindowViewModel CurrentMainWindowViewModel { get; init; }

		/// <summary>
		/// Can be null. The process handler returns without doing anything when it is.
		/// </summary>
		private IDataContextEvteRia? DataContextEvteRia => CurrentMainWindowViewModel.CurrentEvteRiaDataContext;

		public int DefaultWindowWidth { get; }
		public int DefaultWindowHeight { get; }
		public int MinWindowWidth { get; }
		public int MinWindowHeight { get; }
		/// <summary>
		/// The title text is built from MaximumSigmaLevel.
		/// </summary>
		public string CurrentTitle => $"{MaximumSigmaLevel} Simga Limits Control Chart";
		public string ChartHeader => CurrentTitle;

		private string CurrentMethodUniqueName { get; set; }
		private string CurrentMethodFriendlyName { get; set; }
		private bool _isCurrentMethodAqueous;
		/// <summary>
		/// The setter notifies only this property. Dependent texts such as ColumnName4 and
		/// HideFinalResultLabel update when RefreshView raises them.
		/// </summary>
		public bool IsCurrentMethodAqueous
		{
			get => _isCurrentMethodAqueous;
			private set
			{
				_isCurrentMethodAqueous = value;
				OnPropertyChanged(nameof(IsCurrentMethodAqueous));
			}
		}

		/// <summary>
		/// Falls back to a new empty collection when there is no data context.
		/// </summary>
		public ObservableCollection<AutoCompleteEntry> AutoCompleteEntries =>
			DataContextEvteRia?.AutocompleteEntries ??
			[];

		/// <summary>
		/// Set to false when a run starts and to true only after a run with enough samples.
		/// RefreshView raises its change notification.
		/// </summary>
		public bool IsAbleToBePrinted { get; private set; }
		public Brush BorderBrushColor { get; }
		public Thickness BorderBrushThickness { get; }
		private string _currentQCResultTitle;
		public string CurrentQCResultTitle
		{
			get => _currentQCResultTitle;
			set
			{
				_currentQCResultTitle = value;
				OnPropertyChanged(nameof(CurrentQCResultTitle));
			}
		}
		public double CurrentQCResultTitleSize { get; }
		/// <summary>
		/// Aqueous methods report a final result, while other methods report a gross concentration,
		/// so the label wording follows the method type.
		/// </summary>
		public string HideFinalResultLabel => IsCurrentMethodAqueous ? "Hide Final Result" : "Hide Gross Concentration";
		public string HideRecoveryLabel => "Hide Recovery";
		public string HidePeakAreaLabel => "Hide Peak Area";
		public string ColumnName1 { get; }
		public string ColumnName2 { get; }
		public string ColumnName3 { get; }
		/// <summary>
		/// The header includes the default reporting unit of the matching result type. The printed
		/// table uses this same header.
		/// </summary>
		public string ColumnName4 => IsCurrentMethodAqueous ?
			$"Final Result ({Types.GetFriendlyName(Types.FinalResultAqueousReportingUnit.Default)})" :
			$"Gross Concentration ({Types.GetFriendlyName(Types.GrossConcentrationGaseousReportingUnit.Default)})";

		public string ColumnName5 { get; }
		public string ColumnName6 { get; }
		public string ColumnName7 { get; }
		public string ColumnMappingName1 { get; }
		public string ColumnMappingName2 { get; }
		public string ColumnMappingName3 { get; }
		public string ColumnMappingName4 { get; }
		public string ColumnMappingName5 { get; }
		public string ColumnMappingName6 { get; }
		public string ColumnMappingName7 { get; }
		private bool _isHiddenFinalResult;
		/// <summary>
		/// The three hide flags only affect the printed table, in GenerateFlowDocument, in code
		/// shown here.
		/// </summary>
		public bool IsHiddenFinalResult
		{
			get => _isHiddenFinalResult;
			set
			{
				_isHiddenFinalResult = value;
				OnPropertyChanged(nameof(IsHiddenFinalResult));
			}
		}
		private bool _isHiddenRecovery;
		public bool IsHiddenRecovery
		{
			get => _isHiddenRecovery;
			set
			{
				_isHiddenRecovery = value;
				OnPropertyChanged(nameof(IsHiddenRecovery));
			}
		}
		private bool _isHiddenPeakArea;
		public bool IsHiddenPeakArea
		{
			get => _isHiddenPeakArea;
			set
			{
				_isHiddenPeakArea = value;
				OnPropertyChanged(nameof(IsHiddenPeakArea));
			}
		}

		/// <summary>
		/// The theme is read at each access, so RefreshColorsForSeries can repaint existing points
		/// after a theme change.
		/// </summary>
		public Brush ScatterColor => BaseViewModel.CheckIfThemeIsLight(CurrentTheme) ?
			UIColorTools.GetLightColorBrush(ScatterColorIndex) :
			UIColorTools.GetDarkColorBrush(ScatterColorIndex);

		#endregion Common Properties

		#region Parameters Panel Properties

		/// <summary>
		/// Required; the process handler rejects empty or whitespace input.
		/// </summary>
		public string? TargetedSampleName { get; set; }
		public DateTime StartDateTime { get; set; }
		public DateTime EndDateTime { get; set; }

		/// <summary>
		/// The date range becomes whole days: the start at 00:00:00 and the end at 23:59:59. Both
		/// use the current local UTC offset, so a range of one day covers that whole day.
		/// </summary>
		private DateTimeOffset ProcessStartDateTime => new(StartDateTime.Year, StartDateTime.Month, StartDateTime.Day, 0, 0, 0, DateTimeOffset.Now.Offset);
		private DateTimeOffset ProcessEndDateTime => new(EndDateTime.Year, EndDateTime.Month, EndDateTime.Day, 23, 59, 59, DateTimeOffset.Now.Offset);

		#endregion Parameters Panel Properties

		#region Chart Properties

		/// <summary>
		/// The setter raises a change notification, but existing series keep the values they were
		/// built with until InitChart runs again.
		/// </summary>
		private double _finalResultMultiplyFactorForDisplayingYLabels;
		
		public double FinalResultMultiplyFactorForDisplayingYLabels
		{
			get => _finalResultMultiplyFactorForDisplayingYLabels;
			private set
			{
				_finalResultMultiplyFactorForDisplayingYLabels = value;
				OnPropertyChanged(nameof(FinalResultMultiplyFactorForDisplayingYLabels));
			}
		}
		private DateTime _chartXMin;
		public DateTime ChartXMin
		{
			get => _chartXMin;
			private set
			{
				_chartXMin = value;
				OnPropertyChanged(nameof(ChartXMin));
			}
		}
		private DateTime _chartXMax;
		public DateTime ChartXMax
		{
			get => _chartXMax;
			private set
			{
				_chartXMax = value;
				OnPropertyChanged(nameof(ChartXMax));
			}
		}
		public TimeSpan MinimumXSpan { get; }
		/// <summary>
		/// Plain auto-properties with no notification. RefreshView raises their changes and also
		/// copies them straight to the Y axis.
		/// </summary>
		public double ChartYMin { get; private set; }
		public double ChartYMax { get; private set; }

		/// <summary>
		/// Derived from IsLoading, which does not notify. RefreshView raises this property
		/// explicitly.
		/// </summary>
		public Visibility BusyIndicatorVisibility => IsLoading ? Visibility.Visible : Visibility.Collapsed;

		public bool IsLoading { get; private set; }

		public bool IsNotLoading => !IsLoading;

		/// <summary>
		/// Each item carries the shared average and standard deviation.
		/// InitAddScattersAndSigmaControlLines reads them from the first item.
		/// </summary>
		private ObservableCollection<QCSigmaLimitsControlItemForDataGrid>? _qcSigmaLimitsControlItems;
		public ObservableCollection<QCSigmaLimitsControlItemForDataGrid>? QCSigmaLimitsControlItems
		{
			get => _qcSigmaLimitsControlItems;
			private set
			{
				_qcSigmaLimitsControlItems = value;
				OnPropertyChanged(nameof(QCSigmaLimitsControlItems));
			}
		}

		private DoubleCollection CrossHairStrokeDashArray { get; }
		private DoubleCollection InterpolationBaseLineStrokeDashArray { get; }
		private static double ReadingChartThickness => 2;
		private ObservableCollection<QCChartControlLineLabelPoint> _sigmaControlLine_ForQCChart;
		/// <summary>
		/// Holds one label/value pair per sigma line. RefreshView sets it as the Y axis
		/// LabelsSource, so axis labels appear at the sigma values.
		/// </summary>
		public ObservableCollection<QCChartControlLineLabelPoint> SigmaControlLine_ForQCChart
		{
			get => _sigmaControlLine_ForQCChart;
			private set
			{
				_sigmaControlLine_ForQCChart = value;
				OnPropertyChanged(nameof(SigmaControlLine_ForQCChart));
			}
		}

		#endregion Chart Properties

		#endregion Properties

		#region Method: Main Window APIs

		/// <summary>
		/// Called from the main window. A theme change is applied here only if the window is
		/// already loaded; otherwise OnLoaded applies it. ShowDialog blocks until OnClosing hides
		/// the window.
		/// </summary>
		public void ShowAndProcessQCChart(string currentTheme)
		{
			var themeChanged = !CurrentTheme.Equals(currentTheme);
			CurrentTheme = currentTheme;
			if (IsLoaded & themeChanged)
				SwitchTheme(CurrentTheme);

			// The method list is rebuilt on every show, and the selection returns to the first
			// method.
			InitComboBox();
			RefreshView();
			ShowDialog();
		}


		#endregion Method: Main Window APIs

		/// <summary>
		/// Each entry shows "[friendly-and-unique name] - friendly name" and keeps the unique name
		/// in Tag. The process handler reads both values back from the selected item.
		/// </summary>
		private void InitComboBox()
		{
			comboxBoxMethodList.Items.Clear();
			var methods = CurrentMainWindowViewModel.GetAllMethodList();
			if (methods != null)
			{
				foreach (var method in methods)
				{
					var comboBoxItem = new ComboBoxItemAdv()
					{
						Content = "[" + method.FriendlyAndUniqueName + "] - " + method.FriendlyName,
						Tag = method.UniqueName
					};
					comboxBoxMethodList.Items.Add(comboBoxItem);
				}
			}
			comboxBoxMethodList.SelectedIndex = 0;
		}

		#region WPF Events

		/// <summary>
		/// Applies the theme stored by ShowAndProcessQCChart when the window first loads.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			SwitchTheme(CurrentTheme);
		}

		/// <summary>
		/// Unless the application is exiting, the close is cancelled and the window is hidden. The
		/// instance and its chart then survive until the next ShowAndProcessQCChart call.
		/// </summary>
		private void OnClosing(object sender, CancelEventArgs e)
		{
			if (IsExitAppClosing) return;
			e.Cancel = true;
			Hide();
		}


		/// <summary>
		/// The checkbox Tag holds a chart LegendItem. Checking it shows that item's series again.
		/// </summary>
		private void CheckBox_Checked(object sender, RoutedEventArgs e)
		{
			if (sender is CheckBox checkBox)
			{
				if (checkBox.Tag is LegendItem legendItem)
					legendItem.Series.Visibility = Visibility.Visible;
			}
		}

		

		/// <summary>
		/// Uses Hidden, not Collapsed, for the legend item's series.
		/// </summary>
		private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
		{
			if (sender is CheckBox checkBox)
			{
				if (checkBox.Tag is LegendItem legendItem)
					legendItem.Series.Visibility = Visibility.Hidden;
			}
		}

		#endregion WPF Events

		#region Hashed Events

		/// <summary>
		/// Many properties are plain auto-properties or derived values, so their change
		/// notifications are raised here in one place. It runs before awaiting the data, to show
		/// the busy state, and again after.
		/// </summary>
		private void RefreshView()
		{
			OnPropertyChanged(nameof(TargetedSampleName));
			OnPropertyChanged(nameof(IsAbleToBePrinted));
			OnPropertyChanged(nameof(IsLoading));
			OnPropertyChanged(nameof(IsNotLoading));
			OnPropertyChanged(nameof(BusyIndicatorVisibility));

			OnPropertyChanged(nameof(ChartXMin));
			OnPropertyChanged(nameof(ChartXMax));

			OnPropertyChanged(nameof(ChartYMin));
			OnPropertyChanged(nameof(ChartYMax));

			OnPropertyChanged(nameof(ColumnName1));
			OnPropertyChanged(nameof(ColumnName2));
			OnPropertyChanged(nameof(ColumnName3));
			OnPropertyChanged(nameof(ColumnName4));
			OnPropertyChanged(nameof(ColumnName5));
			OnPropertyChanged(nameof(ColumnName6));
			OnPropertyChanged(nameof(ColumnName7));
			OnPropertyChanged(nameof(HideFinalResultLabel));
			OnPropertyChanged(nameof(HideRecoveryLabel));
			OnPropertyChanged(nameof(HidePeakAreaLabel));

			OnPropertyChanged(nameof(SigmaControlLine_ForQCChart));
			OnPropertyChanged(nameof(QCSigmaLimitsControlItems));

			// The axis range is set directly, not only through a binding, using the already scaled
			// ChartYMin and ChartYMax.
			numericalAxisForYAxis.Maximum = ChartYMax;
			numericalAxisForYAxis.Minimum = ChartYMin;
			numericalAxisForYAxis.LabelsSource = SigmaControlLine_ForQCChart;

			RefreshColorsForSeries();
			RefreshChart();
		}

		/// <summary>
		/// Repaints existing series after a theme change. For example, a tag of
		/// "SigmaControlLine_2" parses to 2, which gives orange. Anchor points are skipped because
		/// their tags do not match either prefix.
		/// </summary>
		private void RefreshColorsForSeries()
		{
			foreach (var scatterSeries in sfChartQCChart.Series.Where(a => a.Tag is string s && s.StartsWith(ScatterPrefix)))
			{
				scatterSeries.Interior = ScatterColor;
			}
			foreach (var sigmaControlLineSeries in sfChartQCChart.Series.Where(a => a.Tag is string s && s.StartsWith(SigmaControlLinePrefix)))
			{
				var tag = sigmaControlLineSeries.Tag.ToString();
				if (tag != null && int.TryParse(tag.Replace(SigmaControlLinePrefix, string.Empty), out int index))
				{
					sigmaControlLineSeries.Interior = GetCurveColor(index);
				}
			}
		}
		private void RefreshChart()
		{
		}

		#region Process QC Chart

		/// <summary>
		/// Checks the sample name and date range, reads the selected method and lists its
		/// worksheets. It warns if the list is large, then awaits the QC controls. With at least
		/// three samples it computes the statistics, fills the items and redraws the chart.
		/// </summary>
		private async void buttonProcessQCChart_Click(object sender, RoutedEventArgs e)
		{
			if (DataContextEvteRia == null)
				return;

			if (string.IsNullOrWhiteSpace(TargetedSampleName))
			{
				MessageBox.Show("Please input a sample name to process the Control Chart.",
					"Empty Sample Name", MessageBoxButton.OK, MessageBoxImage.Warning);
				textBoxTargetedSampleName.Focus();
				return;
			}
			// Start and end are compared after widening to whole days, so equal dates pass.
			if (ProcessStartDateTime > ProcessEndDateTime)
			{
				MessageBox.Show("The start date should be earlier than the end date.",
					"Invalid Date Time Range", MessageBoxButton.OK, MessageBoxImage.Warning);
				dateTimeStart.Focus();
				return;
			}
			// Without a matching selected item, the method names from the previous run are kept.
			// The friendly name stored here is the full combo box text.
			if (comboxBoxMethodList.SelectedItem is ComboBoxItemAdv { Tag: string uniqueName, Content: string friendlyName })
			{
				CurrentMethodUniqueName = uniqueName;
				CurrentMethodFriendlyName = friendlyName;
			}
			var worksheets = CurrentMainWindowViewModel.GetWorksheetList(CurrentMethodUniqueName, ProcessStartDateTime, ProcessEndDateTime);
			// Three seconds per worksheet. For example, 40 worksheets give 120 s, which shows as
			// "2 minutes 0 seconds" and triggers the warning, because 40 is more than 30.
			var estimatedOperationTime = new TimeSpan(0, 0, worksheets.Count * EstimatedTimeForLoadingOneWorksheet);
			var estimatedOperationTimeString = estimatedOperationTime.Hours > 0
				? $"{estimatedOperationTime.Hours} hours {estimatedOperationTime.Minutes} minutes {estimatedOperationTime.Seconds} seconds"
				: $"{estimatedOperationTime.Minutes} minutes {estimatedOperationTime.Seconds} seconds";
			if (worksheets.Count > WarningNumberOfWorksheets)
			{
				if (MessageBox.Show($"There are '{worksheets.Count}' worksheets found for the chosen method and date range. " +
					    $"It may take up to '{estimatedOperationTimeString}' to process all the worksheets. Do you want to continue?",
					    "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning)
				    == MessageBoxResult.No)
				{
					return;
				}
			}
			// The title is reset before loading, so any run that does not succeed ends showing the
			// default title.
			CurrentQCResultTitle = DefaultCurrentQCResultTitle;

			//add more 1 hour
			int timeOutMilliseconds = (int)estimatedOperationTime.TotalMilliseconds + 3600000;
			Task<DbOpsReturnValueGetQCSigmaLimitsControl> task =
				DataContextEvteRia.GetQCSigmaLimitsControlListAsync(TargetedSampleName, worksheets,
					ProcessStartDateTime, ProcessEndDateTime, timeOutMilliseconds);
			try
			{
				// The busy state is published before the await so the indicator shows while the
				// data loads.
				IsLoading = true;
				IsAbleToBePrinted = false;
				RefreshView();
				DbOpsReturnValueGetQCSigmaLimitsControl result = await task;

				// With fewer than three controls, only a message is shown. The previous grid items
				// and chart series stay in place, and printing stays disabled.
				if (result.Controls.Count >= MinimumNumberOfSamples)
				{
					// Set before the items and chart are built, because ColumnName4 and the point
					// tooltips depend on it.
					IsCurrentMethodAqueous = result.IsAqueousMethod;

					//Calculate average
					double average = result.Controls.Average(a => a.FinalResult);
					//Calculate standard deviation
					double standardDeviation =
						Math.Sqrt(result.Controls.Average(a => Math.Pow(a.FinalResult - average, 2)));

					// A zero deviation (all results equal) would collapse every sigma line onto
					// the mean and divide by zero below. It is replaced by 10, which gives a
					// factor of 1000.
					if (standardDeviation < 0 || NumericTools.DblEqual(standardDeviation,0,1E-12))
						standardDeviation = MinimumStandardDeviationForDisplayYLabel;

					// The existing collection is refilled in place rather than replaced, so bound
					// views keep the same instance.
					QCSigmaLimitsControlItems.Clear();
					result.Controls.ForEach(a =>
					{
						QCSigmaLimitsControlItems.Add(new QCSigmaLimitsControlItemForDataGrid(average, standardDeviation, MaximumSigmaLevel,
							a.WorksheetName, a.FinishDateTimeOffset, a.SampleName, a.Recovery, a.FinalResult, a.PeakArea));
					});

					// A small deviation raises the Y scale so the sigma labels spread apart. For
					// example, a deviation of 0.5 gives 10 / 0.5 × 1000 = 20000.
					if (standardDeviation < MinimumStandardDeviationForDisplayYLabel)
						FinalResultMultiplyFactorForDisplayingYLabels = MinimumStandardDeviationForDisplayYLabel / standardDeviation * DefaultFinalResultMultiplyFactorForDisplayingYLabels;
					else
						FinalResultMultiplyFactorForDisplayingYLabels = DefaultFinalResultMultiplyFactorForDisplayingYLabels;

					// Must run after the items and the factor are set, because the chart reads
					// both.
					InitChart();

					IsAbleToBePrinted = true;
					// The method part of the title uses the full combo box text stored earlier.
					CurrentQCResultTitle =
						$"Control Chart for " +
						$"'{TargetedSampleName}' " +
						$"from {SystemTools.LogDate_DT(ProcessStartDateTime.DateTime)} " +
						$"to {SystemTools.LogDate_DT(ProcessEndDateTime.DateTime)} " +
						$"in method {CurrentMethodFriendlyName}";
				}
				else
				{
					// Raised when fewer than the minimum number of samples is found.
					MessageBox.Show($"There are not enough samples (minimum {MinimumNumberOfSamples}) of '{TargetedSampleName}' that have been found in the chosen worksheets.",
						"No Data Found", MessageBoxButton.OK, MessageBoxImage.Information);
				}
			}
			catch (Exception err)
			{
				MessageBox.Show("An exception occurred while processing the worksheet: " + err.Message,
					"Exception", MessageBoxButton.OK, MessageBoxImage.Error);
			}

			// Reached after success, the short-data message or a caught exception, so the busy
			// state always clears.
			IsLoading = false;
			RefreshView();
		}

		#endregion Process QC Chart

		#region Print QC Chart
		/// <summary>
		/// Exports the chart at a fixed 880×480 size using the legend template from resources,
		/// builds the print document and prints it. If the document cannot be built, it returns
		/// silently with no message. Both the document and the stream are disposed afterwards.
		/// </summary>
		private void buttonPrintQCChart_Click(object sender, RoutedEventArgs e)
		{
			int width = 880, height = 480;

			//Generate chart bitmap stream
			MemoryStream? chartBmpStream = PrintTools.ExportQCControlChartToImage(sfChartQCChart, width, height, ScatterPrefix, SigmaControlLinePrefix, InterpolationBaseLineStrokeDashArray, Resources["itemTemplateChartLegend"] as DataTemplate);
			//Generate print document
			FlowDocument? flowDocument = GenerateFlowDocument(chartBmpStream);

			if (flowDocument != null && !PrintTools.PrintFlowDocument(flowDocument, out _, out _, out string? errorMessage))
			{
				MessageBox.Show("Failed to print control chart.\n\n" + errorMessage, "Error",
					MessageBoxButton.OK, MessageBoxImage.Error);
			}
			flowDocument?.DisposeIfDisposable();
			chartBmpStream?.DisposeIfDisposable();
		}
		#endregion Print QC Chart
		#endregion Hashed Events

		#region Static Methods

		private static bool IsLightTheme => BaseViewModel.IsStaticCurrentThemeLight;

		/// <summary>
		/// Colors for sigma levels 0 to 3, from the mean line to 3σ. Any other index gives
		/// transparent.
		/// </summary>
		public static SolidColorBrush GetCurveColor(int index)
		{
			return index switch
			{
				0 => Brushes.LightGray,
				1 => Brushes.Gray,
				2 => Brushes.Orange,
				3 => Brushes.Red,
				_ => Brushes.Transparent
			};
		}

		/// <summary>
		/// Line widths grow with the sigma level. Any index outside 0 to 3 gives 0.
		/// </summary>
		private static double GetCurveThickness(int index)
		{
			return index switch
			{
				0 => 0.5,
				1 => 1.5,
				2 => 3,
				3 => 4,
				_ => 0
			};
		}

		#endregion Static Methods

		#region Generate Chart Methods

		/// <summary>
		/// Rebuilds all the series, then refreshes the bindings and the axis range.
		/// </summary>
		private void InitChart()
		{
			InitAddScattersAndSigmaControlLines();
			RefreshView();
		}

		/// <summary>
		/// Removes the old series and returns if there are fewer than three items. Otherwise it
		/// sets the padded X and Y ranges and adds one point per sample, two anchor points and the
		/// sigma lines.
		/// </summary>
		private void InitAddScattersAndSigmaControlLines()
		{
			ClearScattersAndSigmaControlLines();
			if (QCSigmaLimitsControlItems == null || QCSigmaLimitsControlItems.Count < MinimumNumberOfSamples)
				return;
			var firstItem = QCSigmaLimitsControlItems[0];
			double averageLine = firstItem.Average;
			double standardDeviation = firstItem.StandardDeviation;

			ChartXMin = QCSigmaLimitsControlItems.Min(a => a.FinishedDateTime);
			ChartXMax = QCSigmaLimitsControlItems.Max(a => a.FinishedDateTime);
			// For example, samples spread over 10 days are padded by 1 day on each side. Samples
			// within 6 hours of each other are padded by 12 hours on each side.
			TimeSpan xOverflow = ChartXMax - ChartXMin < MinimumXSpan ? MinimumXSpan / 2 : (ChartXMax - ChartXMin) * XChartShowScaleToMaxMinValueFactor;
			ChartXMin -= xOverflow;
			ChartXMax += xOverflow;

			double maxValue = QCSigmaLimitsControlItems.Max(a => a.FinalResult);
			double minValue = QCSigmaLimitsControlItems.Min(a => a.FinalResult);
			// The range takes whichever is wider: the data widened by 10% of its spread, or the
			// mean ± 3σ × 1.1. For example, average 2, deviation 0.816, max 3 and min 1 give a
			// range of about -0.69 to 4.69.
			double dataStep = maxValue - minValue;
			double maxValueOverflow = maxValue + dataStep * YChartShowScaleToMaxMinValueOverflowFactor;
			double minValueOverflow = minValue - dataStep * YChartShowScaleToMaxMinValueOverflowFactor;
			double maxValueFromStd = averageLine + standardDeviation * MaximumSigmaLevel * YChartShowScaleToMaxMinValueFactor;
			double minValueFromStd = averageLine - standardDeviation * MaximumSigmaLevel * YChartShowScaleToMaxMinValueFactor;
			ChartYMax = maxValueFromStd < maxValueOverflow ? maxValueOverflow : maxValueFromStd;
			ChartYMin = minValueFromStd > minValueOverflow ? minValueOverflow : minValueFromStd;

			// Scaled last, so the axis uses the same units as the plotted points and lines.
			ChartYMax *= FinalResultMultiplyFactorForDisplayingYLabels;
			ChartYMin *= FinalResultMultiplyFactorForDisplayingYLabels;

			int scatterIndex = 0;
			foreach (var item in QCSigmaLimitsControlItems)
			{
				AddNormalScatterPoints(item, scatterIndex++);
			}
			// Adds two invisible points on the mean at the padded X ends. Their tags use the
			// placeholder prefix.
			AddBeginAndEndScatterPoints(averageLine);

			// The labels are rebuilt in the same loop that adds the lines, so each axis label
			// matches a drawn line.
			SigmaControlLine_ForQCChart.Clear();
			for (int sigmaLevel = 0; sigmaLevel <= MaximumSigmaLevel; sigmaLevel++)
			{
				AddSigmaControlLine(averageLine, standardDeviation, sigmaLevel, ChartXMin, ChartXMax);
			}
		}

		private void AddBeginAndEndScatterPoints(double averageLine)
		{
			for (int i = 0; i < 2; i++)
			{
				var scatterSeries = new ScatterSeries()
				{
					Tag = $"{ScatterPlaceHolder}{i}",
					ItemsSource = new ObservableCollection<DataPointForQCChartView>()
					{
						new DataPointForQCChartView(i == 0 ? ChartXMin : ChartXMax, averageLine * FinalResultMultiplyFactorForDisplayingYLabels)
					},
					XBindingPath = "X",
					YBindingPath = "Y",
					Interior = Brushes.Transparent,
					EnableSegmentDragging = false,
					ListenPropertyChange = false,
					UpdateSource = false,
					ScatterWidth = DefaultRetentionAreaScatterPointWidth,
					ScatterHeight = DefaultRetentionAreaScatterPointHeight,
					IsSeriesVisible = true,
					VisibilityOnLegend = Visibility.Collapsed
				};
				sfChartQCChart.Series.Add(scatterSeries);
			}
		}

		/// <summary>
		/// One series per sample, so each point can have its own tooltip. The Y value is scaled by
		/// the current factor.
		/// </summary>
		private void AddNormalScatterPoints(QCSigmaLimitsControlItem item, int scatterIndex)
		{
			if (item == null)
				return;

			// The tooltip shows the final result for aqueous methods, and the gross concentration
			// otherwise.
			string finalResultString = IsCurrentMethodAqueous ? $"Final Result: {item.FinalResultString} ({Types.GetFriendlyName(Types.FinalResultAqueousReportingUnit.Default)})  " :
				$"Gross Concentration: {item.GrossConcentrationString} ({Types.GetFriendlyName(Types.GrossConcentrationGaseousReportingUnit.Default)})  ";

			string scatterTooltipString = $"Sample Name: {item.SampleName} - Worksheet: {item.WorksheetName}\n" +
				$"Finished Date: {SystemTools.LogDateTimeDTS(item.FinishedDateTime, true)}\n" +
				$"{finalResultString}Recovery: {item.RecoveryString}  " +
				$"Peak Area: {item.PeakAreaString}";

			var scatterSeries = new ScatterSeries()
			{
				Tag = $"{ScatterPrefix}{scatterIndex}",
				ItemsSource = new ObservableCollection<DataPointForQCChartView>
				{
					new DataPointForQCChartView(item.FinishedDateTime, item.FinalResult * FinalResultMultiplyFactorForDisplayingYLabels)
				},
				XBindingPath = "X",
				YBindingPath = "Y",
				Interior = ScatterColor,
				EnableSegmentDragging = false,
				ListenPropertyChange = false,
				UpdateSource = false,
				ScatterWidth = DefaultRetentionAreaScatterPointWidth,
				ScatterHeight = DefaultRetentionAreaScatterPointHeight,
				IsSeriesVisible = true,
				VisibilityOnLegend = Visibility.Collapsed,
				ToolTip = scatterTooltipString
			};
			sfChartQCChart.Series.Add(scatterSeries);
		}

		/// <summary>
		/// A horizontal line across the padded X range. Level 0 adds one undashed, unlabeled mean
		/// line that is hidden from the legend. Levels 1 to 3 each add an upper and a lower dashed
		/// line labeled "nσ" and "-nσ", so there are seven lines in total.
		/// </summary>
		private void AddSigmaControlLine(double average, double standardDeviation, int sigmaLevel, DateTime beginDateTime, DateTime endDateTime)
		{
			//base line do not use DashArray
			var baseLineDashArray = sigmaLevel == 0 ? null : InterpolationBaseLineStrokeDashArray;
			for (int i = 0; i < 2; i++)
			{
				if (sigmaLevel == 0 && i == 1)
					break;
				// Both points of the line share this value, so the line is flat.
				double correctedSigmaValue = i == 0 ? average + standardDeviation * sigmaLevel : average - standardDeviation * sigmaLevel;
				double correctedSigmaValue2 = correctedSigmaValue;
				var negative = i == 0 ? string.Empty : "-";
				var label = sigmaLevel == 0 ? string.Empty : $"{negative}{sigmaLevel}σ";


				FastLineSeries fastLineSeries = new()
				{
					Tag = $"{SigmaControlLinePrefix}{sigmaLevel}",
					Label = label,
					ItemsSource = new ObservableCollection<DataPointForQCChartView>
					{
						new DataPointForQCChartView(beginDateTime, correctedSigmaValue * FinalResultMultiplyFactorForDisplayingYLabels),
						new DataPointForQCChartView(endDateTime, correctedSigmaValue2 * FinalResultMultiplyFactorForDisplayingYLabels)
					},
					XBindingPath = "X",
					YBindingPath = "Y",
					Interior = GetCurveColor(sigmaLevel),
					StrokeThickness = GetCurveThickness(sigmaLevel),
					StrokeDashArray = baseLineDashArray,
					Visibility = Visibility.Visible,
					VisibilityOnLegend = sigmaLevel == 0 ? Visibility.Collapsed : Visibility.Visible
				};
				// The label value is scaled with the same factor as the line, so the axis label
				// sits on its line.
				SigmaControlLine_ForQCChart.Add(new QCChartControlLineLabelPoint(label, correctedSigmaValue * FinalResultMultiplyFactorForDisplayingYLabels));
				sfChartQCChart.Series.Add(fastLineSeries);
			}
		}

		/// <summary>
		/// The matches are copied with ToList before removing, because removing while enumerating
		/// the live collection would throw.
		/// </summary>
		private void ClearScattersAndSigmaControlLines()
		{
			foreach (var ser in
					 sfChartQCChart.Series.
						 Where(a => a.Tag is string s && (s.StartsWith(ScatterPrefix) || s.StartsWith(SigmaControlLinePrefix) || s.StartsWith(ScatterPlaceHolder))).ToList())
			{
				sfChartQCChart.Series.Remove(ser);
			}
		}

		#endregion Generate Chart Methods

		#region Print Document Generation

		/// <summary>
		/// This method generates the items table.
		/// </summary>
		/// <param name="chartBmpStream">The chart bitmap stream.</param>
		/// <returns>
		/// The <see cref="FlowDocument"/>.
		/// </returns>
		[SuppressMessage("ReSharper", "EmptyGeneralCatchClause")]
		private FlowDocument? GenerateFlowDocument(MemoryStream? chartBmpStream)
		{
			// Returns null when there is no image stream or no items, or when anything throws. The
			// print handler then prints nothing.
			double fontSize = 12;
			FontFamily fontFamily = new FontFamily("Segoe UI");
			Brush tableBorderBrush = Brushes.Gray;
			Thickness tableBorderThickness = new Thickness(1);
			Thickness cellMargin = new Thickness(5);
			try
			{
				if (chartBmpStream != null && QCSigmaLimitsControlItems != null)
				{
					FlowDocument flowDocument = new FlowDocument();
					Paragraph header = new Paragraph(new Run(CurrentQCResultTitle))
					{
						TextAlignment = TextAlignment.Center,
						FontFamily = fontFamily,
						FontSize = fontSize,
						Margin = cellMargin
					};
					flowDocument.Blocks.Add(header);

					Table chartTable = new Table{Margin = cellMargin };
					TableRowGroup chartTableRowGroup = new TableRowGroup();
					// The export leaves the stream position at its end. Rewinding here lets
					// BitmapImage read the stream from the start.
					chartBmpStream.Position = 0;
					BitmapImage chartBmp = new BitmapImage();
					chartBmp.BeginInit();
					chartBmp.StreamSource = chartBmpStream;
					// With OnLoad, the image is decoded right away, so the stream can be disposed
					// after printing. Freeze makes the bitmap read-only.
					chartBmp.CacheOption = BitmapCacheOption.OnLoad;
					chartBmp.EndInit();
					chartBmp.Freeze();
					Image chartImage = new Image { Source = chartBmp };
					TableRow chartTableRow = new TableRow();
					TableCell tableCell = new TableCell(new BlockUIContainer(chartImage));
					chartTableRow.Cells.Add(tableCell);
					chartTableRowGroup.Rows.Add(chartTableRow);
					chartTable.RowGroups.Add(chartTableRowGroup);
					flowDocument.Blocks.Add(chartTable);
					// The table's top and bottom borders are half width, and each cell adds the
					// other half. Cells have a right border except the last one, so the shared
					// edges add up to one full line.
					Table itemsTable = new Table
					{
						BorderBrush = tableBorderBrush,
						BorderThickness = new Thickness(tableBorderThickness.Left, tableBorderThickness.Top / 2, tableBorderThickness.Right, tableBorderThickness.Bottom / 2),
						CellSpacing = 0,
						Margin = cellMargin
					};
					TableRowGroup itemsTableRowGroup = new TableRowGroup();

					//Create columns
					itemsTable.Columns.Add(new TableColumn());
					// The hide checks must stay in the same order for columns, headers and cells.
					// For example, hiding recovery gives six columns and six cells per row.
					itemsTable.Columns.Add(new TableColumn());
					itemsTable.Columns.Add(new TableColumn());
					if (!IsHiddenFinalResult)
						itemsTable.Columns.Add(new TableColumn());
					if (!IsHiddenRecovery)
						itemsTable.Columns.Add(new TableColumn());
					if (!IsHiddenPeakArea)
						itemsTable.Columns.Add(new TableColumn());
					itemsTable.Columns.Add(new TableColumn());

					//Create table header row
					TableRow headerRow = new TableRow();
					// Every cell except the last gets a right border. The last cell has none,
					// because the table border closes the row.
					Thickness headerMiddleThickness = new Thickness(0, tableBorderThickness.Top / 2, tableBorderThickness.Right, tableBorderThickness.Bottom / 2);
					Thickness headerLastThickness = new Thickness(0, tableBorderThickness.Top / 2, 0, tableBorderThickness.Bottom / 2);
					headerRow.Cells.Add(PrintTools.GenerateItemsTableHeaderCell(ColumnName1, fontSize, fontFamily, tableBorderBrush, headerMiddleThickness));
					headerRow.Cells.Add(PrintTools.GenerateItemsTableHeaderCell(ColumnName2, fontSize, fontFamily, tableBorderBrush, headerMiddleThickness));
					headerRow.Cells.Add(PrintTools.GenerateItemsTableHeaderCell(ColumnName3, fontSize, fontFamily, tableBorderBrush, headerMiddleThickness));
					if (!IsHiddenFinalResult)
						headerRow.Cells.Add(PrintTools.GenerateItemsTableHeaderCell(ColumnName4, fontSize, fontFamily, tableBorderBrush, headerMiddleThickness));
					if (!IsHiddenRecovery)
						headerRow.Cells.Add(PrintTools.GenerateItemsTableHeaderCell(ColumnName5, fontSize, fontFamily, tableBorderBrush, headerMiddleThickness));
					if (!IsHiddenPeakArea)
						headerRow.Cells.Add(PrintTools.GenerateItemsTableHeaderCell(ColumnName6, fontSize, fontFamily, tableBorderBrush, headerMiddleThickness));
					headerRow.Cells.Add(PrintTools.GenerateItemsTableHeaderCell(ColumnName7, fontSize, fontFamily, tableBorderBrush, headerLastThickness));
					itemsTableRowGroup.Rows.Add(headerRow);

					//Create data rows
					foreach (var item in QCSigmaLimitsControlItems)
					{
						TableRow row = new TableRow();
						row.Cells.Add(PrintTools.GenerateItemsTableContentCell(item.SampleName, fontSize, fontFamily, tableBorderBrush, headerMiddleThickness));
						row.Cells.Add(PrintTools.GenerateItemsTableContentCell(item.FinishDateTimeString, fontSize, fontFamily, tableBorderBrush, headerMiddleThickness));
						row.Cells.Add(PrintTools.GenerateItemsTableContentCell(item.WorksheetName, fontSize, fontFamily, tableBorderBrush, headerMiddleThickness));
						if (!IsHiddenFinalResult)
							row.Cells.Add(PrintTools.GenerateItemsTableContentCell(item.FinalResultString, fontSize, fontFamily, tableBorderBrush, headerMiddleThickness));
						if (!IsHiddenRecovery)
							row.Cells.Add(PrintTools.GenerateItemsTableContentCell(item.RecoveryString, fontSize, fontFamily, tableBorderBrush, headerMiddleThickness));
						if (!IsHiddenPeakArea)
							row.Cells.Add(PrintTools.GenerateItemsTableContentCell(item.PeakAreaString, fontSize, fontFamily, tableBorderBrush, headerMiddleThickness));
						row.Cells.Add(PrintTools.GenerateItemsTableContentCell(item.ControlAreaString, fontSize, fontFamily, tableBorderBrush, headerLastThickness));

						itemsTableRowGroup.Rows.Add(row);
					}
					itemsTable.RowGroups.Add(itemsTableRowGroup);
					flowDocument.Blocks.Add(itemsTable);

					return flowDocument;
				}
			}
			catch (Exception)
			{
			}
			return null;
		}
		#endregion Print Document Generation
	}
}
