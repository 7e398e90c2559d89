/*
 * Shows a modal lamp wizard for a 2600-series device. It has three tabs, and each tab pages
 * through step images and RTF instructions loaded from resources. While the dialog is open, a
 * dispatcher timer polls the instrument once a second for lamp, pump and baseline readings.
 * ShowAndRunLampWizard is the entry point: it stores the device and the shared access lock that
 * PullReadings needs, resets the pagers, starts the timer and stops it after ShowDialog returns.
 * Closing the window only hides it unless the application is exiting, so the same instance can be
 * shown again.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Documents;
using System.Windows.Media;
using Syncfusion.Windows.Tools.Controls;
using Syncfusion.UI.Xaml.Controls.DataPager;
using System.Linq;

using WelmeTia.Devices;
using EvteRia.Utilities;
using WelmeTia.Devices.DataFrame;


using static EvteRia.Utilities.ResourceTools;
using static EvteRia.Utilities.PrintTools;

namespace EvteRia.Views
{
	/// <summary>
	/// LampWizard2600View.xaml 的交互逻辑
	/// </summary> 
	public partial class LampWizard2600View : BaseView
	{
		/// <summary>
		/// 用来锁定对回收仪的指令时序和检测输出的数据时序
		/// </summary> 
		private object InstrumentAccessLockForProcessFunctions { get; set; } = new();
		public Brush BorderBrushColor { get; } = Brushes.Gray;
		public Thickness BorderBrushThickness { get; } = new(0.5);
		/// <summary>
		/// Holds the mean of the last waveform line with a unit suffix, and stays empty until the
		/// first successful read.
		/// </summary>
		public string BaseLineString { get; set; } = string.Empty;
		/// <summary>
		/// These strings keep the last values from the AD12 scan, and a failed read leaves them
		/// unchanged.
		/// </summary>
		public string LampDriveString { get; set; } = string.Empty;
		public string LampIntensityString { get; set; } = string.Empty;
		public string LampTempString { get; set; } = string.Empty;
		public string MFCFlowString { get; set; } = string.Empty;
		public string PumpSpeedString { get; set; } = string.Empty;
		public string PumpCurrentString { get; set; } = string.Empty;

		public LampWizard2600View() : base()
		{
			InitializeComponent();
		}
		public string PicHeight => "6*";
		public string ManualHeight => "4*";
		public string HeaderLampVoltageAdjustment => "Lamp Voltage Adjustment";
		public string HeaderLampAdjustment => "Lamp Adjustment";
		public string HeaderPhysicalLampPositionOptimization => "Physical Lamp Position Optimization";

		public string ImageLampVoltageAdjustment
		{
			get
			{
				// The header with its spaces removed is the resource folder name, so "Lamp Voltage
				// Adjustment" maps to /images/Lamp2600Wizard/LampVoltageAdjustment/.
				string headerString = HeaderLampVoltageAdjustment.Replace(" ", ""); // 去除空格
				// Page index 0 to 3 picks 0001.jpg to 0004.jpg, which matches the four pages set
				// in ShowAndRunLampWizard, and any other index gives an empty path.
				return pagerLampVoltageAdjustment.PageIndex switch
				{
					0 => $"/images/Lamp2600Wizard/{headerString}/0001.jpg",
					1 => $"/images/Lamp2600Wizard/{headerString}/0002.jpg",
					2 => $"/images/Lamp2600Wizard/{headerString}/0003.jpg",
					3 => $"/images/Lamp2600Wizard/{headerString}/0004.jpg",
					_ => string.Empty,
				};
			}
		}
		public string ImageLampAdjustment
		{
			get
			{
				string headerString = HeaderLampAdjustment.Replace(" ", ""); // 去除空格
				// Three arms, matching the three pages given to this pager in
				// ShowAndRunLampWizard.
				return pagerLampAdjustment.PageIndex switch
				{
					0 => $"/images/Lamp2600Wizard/{headerString}/0001.jpg",
					1 => $"/images/Lamp2600Wizard/{headerString}/0002.jpg",
					2 => $"/images/Lamp2600Wizard/{headerString}/0003.jpg",
					_ => string.Empty,
				};
			}
		}
		public string ImagePhysicalLampPositionOptimization
		{
			get
			{
				string headerString = HeaderPhysicalLampPositionOptimization.Replace(" ", ""); // 去除空格
				// Six arms, matching the six pages given to this pager in ShowAndRunLampWizard.
				return pagerPhysicalLampPositionOptimization.PageIndex switch
				{
					0 => $"/images/Lamp2600Wizard/{headerString}/0001.jpg",
					1 => $"/images/Lamp2600Wizard/{headerString}/0002.jpg",
					2 => $"/images/Lamp2600Wizard/{headerString}/0003.jpg",
					3 => $"/images/Lamp2600Wizard/{headerString}/0004.jpg",
					4 => $"/images/Lamp2600Wizard/{headerString}/0005.jpg",
					5 => $"/images/Lamp2600Wizard/{headerString}/0006.jpg",
					_ => string.Empty,
				};
			}
		}

		private static string BaseLineFormat => "F6";

		public string CurrentTitle => "Lamp Wizard";

		/// <summary>
		/// Joins five readings with wide spacing into one line, and pump speed and pump current are
		/// left out of it.
		/// </summary>
		public string RealTimeInfo
        {
			get
            {
				StringBuilder stringBuilder = new();
				stringBuilder.Append($"        Baseline: {BaseLineString}");
				stringBuilder.Append($"        Lamp Drive: {LampDriveString}");
				stringBuilder.Append($"        Lamp Intensity: {LampIntensityString}");
				stringBuilder.Append($"        Lamp Temperature: {LampTempString}");
				stringBuilder.Append($"        MFC Flow: {MFCFlowString}");
				return stringBuilder.ToString();
			}
        }
		private Device26002700 CurrentDevice { get; set; }

		private DispatcherTimer PullingTimer { get; set; }

		public void ShowAndRunLampWizard(string currentTheme, Device26002700 currentDevice, object deviceAccessLockObject)
		{
			// The theme is compared before it is overwritten so that it is reapplied only when it
			// differs; if the window is not loaded yet, OnLoaded applies it instead.
			bool themeChanged = !CurrentTheme.Equals(currentTheme);
			CurrentTheme = currentTheme;
			// Replaces the default lock with the caller's object, so that polling and other
			// instrument commands exclude each other.
			InstrumentAccessLockForProcessFunctions = deviceAccessLockObject;
			CurrentDevice = currentDevice;
			if (IsLoaded && themeChanged)
			{
				SwitchTheme(CurrentTheme);
			}

			// These page counts must agree with the switch arms of the image getters, or the pager
			// reaches pages that have no picture.
			InitPager(pagerLampVoltageAdjustment, 4);
			RefreshRichTextLampVoltageAdjustment();

			InitPager(pagerLampAdjustment, 3);
			RefreshRichTextLampAdjustment();

			InitPager(pagerPhysicalLampPositionOptimization, 6);
			RefreshRichTextPhysicalLampPositionOptimization();

			StartPullingTimer();
			RefreshView();

			// ShowDialog blocks, so the timer is stopped only after it returns and polling runs
			// only while the dialog is up.
			ShowDialog();
			StopPullingTimer();
		}
		private static void InitPager(SfDataPager sfDataPager, int numberOfItems)
        {
			if (sfDataPager != null && numberOfItems > 0)
			{
				// Source is assigned only when it is null, so on later calls the existing source
				// stays and the button count comes from it, not from numberOfItems; a first call
				// with 4 gives Range 0..3 and four buttons.
				sfDataPager.Source ??= Enumerable.Range(0, numberOfItems);
				// Every showing starts again from the first page.
				sfDataPager.PageIndex = 0;
				sfDataPager.NumericButtonCount = sfDataPager.Source.Cast<object>().Count();
			}
		}
		/// <summary>
		/// The reading properties are plain auto-properties with no notification, so this raises a
		/// change event for each of them and for the composed RealTimeInfo.
		/// </summary>
		private void RefreshView()
        {
			OnPropertyChanged(nameof(BaseLineString));
			OnPropertyChanged(nameof(LampDriveString));
			OnPropertyChanged(nameof(LampIntensityString));
			OnPropertyChanged(nameof(LampTempString));
			OnPropertyChanged(nameof(MFCFlowString));
			OnPropertyChanged(nameof(PumpSpeedString));
			OnPropertyChanged(nameof(PumpCurrentString));
			OnPropertyChanged(nameof(RealTimeInfo));
		}
		private void PullReadings()
		{
			// TryEnter does not wait: if another operation holds the lock, this tick is skipped
			// and the next one retries a second later, so the UI thread never blocks on the
			// instrument.
			if (Monitor.TryEnter(InstrumentAccessLockForProcessFunctions)) // 给回收仪上锁
			{
				try
				{
					if (CurrentDevice != null)
					{
						// Readings are copied only when the call reports success and returns data.
						if (CurrentDevice.GetAD12Scan_2600(out StatusReturn2600_20_AD12 data, recommendedToBeRecorded: false) 
							&& data != null)
                        {
							LampDriveString = data.Lamp_DriveVoltage_VoltsString;
							LampIntensityString = data.Lamp_Intensity_VoltsString;
							LampTempString = data.Lamp_Temperature_CelsiusString;
							MFCFlowString = data.MFC_Speed_FlowString;
							PumpSpeedString = data.Pump_Speed_RpmString;
							PumpCurrentString = data.Pump_Current_AmpsString;
                        }
						if (CurrentDevice.GetOneLineOfAD24_2600Legacy(out List<double> waveformData, recommendedToBeRecorded: false) 
							&& waveformData != null && waveformData.Count > 0)
						{
							// The baseline is the mean of all samples in the line with six
							// decimals, e.g. samples 0.1 and 0.2 give "0.150000 v.".
							BaseLineString = waveformData.Average().ToString(BaseLineFormat) + " v.";
						}
						// The refresh runs even when both reads failed, and it then re-notifies
						// the unchanged values.
						Application.Current.Dispatcher.Invoke(() =>
                        {
                            RefreshView();
                        });
					}
				}
				finally
				{
					// Releasing in finally keeps an exception from a device call from leaving the
					// lock held.
					Monitor.Exit(InstrumentAccessLockForProcessFunctions); // 给回收仪解锁
				}
			}
		}
		private void InitPullingTimer()
		{
			// The timer is created once, and the null guard keeps Tick from being subscribed twice
			// across repeated runs.
			if (PullingTimer == null)
			{
				PullingTimer = new DispatcherTimer();
				PullingTimer.Tick += PullingTimer_Tick;
				PullingTimer.Interval = TimeSpan.FromSeconds(1);
			}
		}
		private void StartPullingTimer()
		{
			InitPullingTimer();
			PullingTimer?.Start();
		}
		private void StopPullingTimer()
		{
			PullingTimer?.Stop();
		}
		private void RefreshRichTextLampVoltageAdjustment()
		{
			// Page index 0 loads 0001.rtf from the same folder the image getter uses, so text and
			// picture stay paired.
			string path = $"/images/Lamp2600Wizard/{HeaderLampVoltageAdjustment.Replace(" ", "")}/000{pagerLampVoltageAdjustment.PageIndex + 1}.rtf"; // 去除空格
			using Stream stm = GetResourceStream(path);
			richTextLampVoltageAdjustment.Document ??= new FlowDocument();
			FlowDocument document = richTextLampVoltageAdjustment.Document;
			// If the resource is missing, the previous page's text stays on screen.
			if (stm != null && document != null)
			{
				// Clearing before Load replaces the whole content instead of appending to it.
				document.Blocks.Clear();
				new TextRange(document.ContentStart, document.ContentEnd).Load(stm, DataFormats.Rtf);
			}
		}
		private void RefreshRichTextLampAdjustment()
		{
			string path = $"/images/Lamp2600Wizard/{HeaderLampAdjustment.Replace(" ", "")}/000{pagerLampAdjustment.PageIndex + 1}.rtf"; // 去除空格
			using Stream stm = GetResourceStream(path);
			richTextLampAdjustment.Document ??= new FlowDocument();
			FlowDocument document = richTextLampAdjustment.Document;
			if (stm != null && document != null)
			{
				document.Blocks.Clear();
				new TextRange(document.ContentStart, document.ContentEnd).Load(stm, DataFormats.Rtf);
			}
		}
		private void RefreshRichTextPhysicalLampPositionOptimization()
		{
			string path = $"/images/Lamp2600Wizard/{HeaderPhysicalLampPositionOptimization.Replace(" ", "")}/000{pagerPhysicalLampPositionOptimization.PageIndex + 1}.rtf"; // 去除空格
			using Stream stm = GetResourceStream(path);
			richTextPhysicalLampPositionOptimization.Document ??= new FlowDocument();
			FlowDocument document = richTextPhysicalLampPositionOptimization.Document;
			if (stm != null && document != null)
			{
				document.Blocks.Clear();
				new TextRange(document.ContentStart, document.ContentEnd).Load(stm, DataFormats.Rtf);
			}
		}
		private void PullingTimer_Tick(object sender, EventArgs e)
        {
        	PullReadings();
        }
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Applies the theme on first load, which covers the case ShowAndRunLampWizard skips
			// while the window is not loaded.
			SwitchTheme(CurrentTheme);
			RefreshView();
		}
		private void OnClosing(object sender, CancelEventArgs e)
		{
			// Cancelling and hiding keeps this instance and its state for the next
			// ShowAndRunLampWizard call, and only an application exit really closes it.
			if (!IsExitAppClosing)
			{
				e.Cancel = true;
				Hide(); // 仅关闭窗口，不关闭应用程序
				return;
			}
		}
        private void OnPrintClick(object sender, RoutedEventArgs e)
        {
			if (tabControl.SelectedItem is not TabItemExt selectedItem)
			{
				return;
			}
			// The tab header text with spaces removed names the resource folder, e.g. "Lamp
			// Adjustment" gives /images/Lamp2600Wizard/LampAdjustment/Print.xps, and a header that
			// is not a string is ignored.
			string header = selectedItem.Header as string;
			if (header != null && !string.IsNullOrWhiteSpace(header))
			{
				StringBuilder stringBuilder = new("/images/Lamp2600Wizard/");
				stringBuilder.Append(header.Replace(" ", "")); // 去除空格
				stringBuilder.Append("/Print.xps");
				Stream stm = GetResourceStream(stringBuilder.ToString());
				if (stm != null)
				{
					// Nothing is printed when the resource is not found.
					PrintXpsDocument(stm, out _, out _, $"manual of {header}");
				}
			}
        }
        private void pagerLampVoltageAdjustment_PageIndexChanged(object sender, Syncfusion.UI.Xaml.Controls.DataPager.PageIndexChangedEventArgs e)
        {
			// Notifies the image property so that the binding reads it again for the new page
			// index, then reloads the matching text.
			OnPropertyChanged(nameof(ImageLampVoltageAdjustment));
			RefreshRichTextLampVoltageAdjustment();
		}
		private void pagerLampAdjustment_PageIndexChanged(object sender, Syncfusion.UI.Xaml.Controls.DataPager.PageIndexChangedEventArgs e)
		{
			OnPropertyChanged(nameof(ImageLampAdjustment));
			RefreshRichTextLampAdjustment();
		}
		private void pagerPhysicalLampPositionOptimization_PageIndexChanged(object sender, Syncfusion.UI.Xaml.Controls.DataPager.PageIndexChangedEventArgs e)
		{
			OnPropertyChanged(nameof(ImagePhysicalLampPositionOptimization));
			RefreshRichTextPhysicalLampPositionOptimization();
		}
    }
}
