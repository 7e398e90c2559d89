/*
 * A modal WPF window for a 2600H-class device. It polls PMT baseline gain, offset and high
 * voltage, lamp Dout and lamp block temperature on a dispatcher timer, shows them as text, and
 * plots lamp Dout on a rolling chart. ShowAndSetupDetectorAndLamp stores the device and a lock
 * shared with the caller, resets the first-reading flags and the chart, and starts polling. It
 * then blocks in ShowDialog and stops polling once the dialog returns. PullReadings and
 * WriteParameters both try the shared lock without waiting and skip their work if it is held. The
 * first successful reading seeds the editable controls, and a confirmed button click sends the
 * edited values back to the device.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using EvteRia.ViewModel;
using System.Windows.Media;
using Syncfusion.UI.Xaml.Charts;
using System.ComponentModel;
using WelmeTia.Devices;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using EvteRia.Model;
using System.Windows.Controls.Primitives;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using System.Windows.Controls;

namespace EvteRia.Views
{
    public partial class LampAndDetectorSetup2600HmiView : BaseView
    {

        #region fields

        /// <summary>
        /// Replaced by the caller's lock object in ShowAndSetupDetectorAndLamp, so polling and
        /// writing here serialize with other code holding the same object; the default instance
        /// only matters before that call.
        /// </summary>
        object InstrumentAccessLockForProcessFunctions { get; set; } = new object();

        /// <summary>
        /// Used both as the timer period and as the X spacing of chart points; it is read into the
        /// timer only when the timer is first created.
        /// </summary>
        private double PullingInterval { get; set; } = BaseViewModel.PollingIntervalSecondsForLampAndDetector;

        public Brush BorderBrushColor { get; } = Brushes.Gray;

        public Thickness BorderBrushThickness { get; } = new Thickness(0.5);

        public FontFamily TextInformationFontFamily { get; private set; } = new FontFamily("Consolas");

        #endregion fields




        #region Instrument Parameters

        #region PMT Baseline Gain and Offset, and HV

        /// <summary>
        /// Stays NaN until the first successful reading after each ShowAndSetupDetectorAndLamp
        /// call, and is set only on that first reading, not on later polls.
        /// </summary>
        private double CurrentPMTBaselineGain { get; set; } = double.NaN;

        private double CurrentPMTBaselineOffset { get; set; } = double.NaN;

        private double CurrentPMTHighVoltage { get; set; } = double.NaN;

        /// <summary>
        /// Display text copied from the device's return object on every successful poll and
        /// published through RefreshView.
        /// </summary>
        public string PMTBaselineGainString { get; private set; } = string.Empty;

        public string PMTBaselineOffsetString { get; private set; } = string.Empty;

        public string PMTHighVoltageString { get; private set; } = string.Empty;

        #endregion PMT Baseline Gain and Offset, and HV


        #region Lamp Dout, and Lamp Block Temperature

        private double CurrentLampDout { get; set; } = double.NaN;

        private double CurrentLampBlockTemperature { get; set; } = double.NaN;

        public string LampDoutString { get; private set; } = string.Empty;

        public string LampBlockTemperatureString { get; private set; } = string.Empty;

        #endregion Lamp Dout, and Lamp Block Temperature


        /// <summary>
        /// Formatted text from the AD12 scan, refreshed on every successful poll.
        /// </summary>
        public string AD12ScanString { get; private set; } = string.Empty;

        #endregion Instrument Parameters



        private bool _AllowChangePMTHVAndLampBlockTempSettings = false;
        /// <summary>
        /// Gates whether WriteParameters takes high voltage and block temperature from the
        /// controls. The warning box appears every time true is assigned, even if it is already
        /// true, and before the new value is stored.
        /// </summary>
        public bool AllowChangePMTHVAndLampBlockTempSettings
        {
            get { return _AllowChangePMTHVAndLampBlockTempSettings; }
            set
            {
                if (value == true)
                {
                    MessageBox.Show("Warning: Changing PMT High Voltage/Lamp Block Temperature settings may cause damage to the detector. \n\nPlease consult with the manufacturer or a qualified technician before proceeding.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                _AllowChangePMTHVAndLampBlockTempSettings = value;
                this.OnPropertyChanged(nameof(AllowChangePMTHVAndLampBlockTempSettings));
            }
        }


        public static string NAString { get { return "N/A"; } }
        public string CurrentTitle
        {
            get
            {
                return "Detector and Lamp Setup";
            }
        }



        #region Actual Parameters of the Instrument

        /// <summary>
        /// Raw integer settings from the most recent successful poll. WriteParameters resends the
        /// HV and block-temperature ones when editing is not allowed; they hold 0 until a reading
        /// has been stored.
        /// </summary>
        private int PMTBaselineGain_Actual { get; set; }
        private int PMTBaselineOffset_Actual { get; set; }
        private int PMTHighVoltage_Actual { get; set; }

        private int LampDout_Actual { get; set; }
        private int LampBlockTemperature_Actual { get; set; }
        #endregion

        public LampAndDetectorSetup2600HmiView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The device instance the Pull/Write methods talk to.
        /// Assigned from ShowAndSetupDetectorAndLamp's `currentDevice` parameter.
        /// </summary>
        private WelmeTia.Devices.Device26002700? CurrentDevice { get; set; }

        private DispatcherTimer? PullingTimer { get; set; }

        /// <summary>
        /// The theme is applied here only if the window is already loaded; otherwise OnLoaded
        /// applies it on first load.
        /// </summary>
        public void ShowAndSetupDetectorAndLamp(string currentTheme, WelmeTia.Devices.Device26002700 currentDevice, object deviceAccessLockObject)
        {
            var themeChanged = CurrentTheme.Equals(currentTheme) == false;
            CurrentTheme = currentTheme;

            this.InstrumentAccessLockForProcessFunctions = deviceAccessLockObject;
            this.CurrentDevice = currentDevice;


            if (this.IsLoaded && themeChanged)
            {
                SwitchTheme(CurrentTheme);
            }

            // Resetting these makes the next successful poll reseed the up-down controls from the
            // device, discarding edits left from an earlier showing.
            IsTheFirstReading_11 = true;
            IsTheFirstReading_12 = true;

            // Emptying the chart also makes AddChartData restart its time ticker at zero.
            ClearChartDate();
            
            // The timer is a DispatcherTimer, so its ticks run on the UI thread while ShowDialog
            // keeps that dispatcher pumping.
            StartPullingTimer();
            RefreshView();

            this.ShowDialog();

            // Reached only after ShowDialog returns; polling then stops until the next call
            // restarts the same timer.
            StopPullingTimer();
        }

        private void RefreshView()
        {
            // Invoke runs the notifications synchronously on the application dispatcher, so
            // bindings see them whichever thread calls this method.
            Application.Current.Dispatcher.Invoke(() =>
            {
                OnPropertyChanged(nameof(CurrentPMTBaselineGain));
                OnPropertyChanged(nameof(CurrentPMTBaselineOffset));
                OnPropertyChanged(nameof(CurrentPMTHighVoltage));

                OnPropertyChanged(nameof(CurrentLampDout));
                OnPropertyChanged(nameof(CurrentLampBlockTemperature));

                OnPropertyChanged(nameof(PMTBaselineGainString));
                OnPropertyChanged(nameof(PMTBaselineOffsetString));
                OnPropertyChanged(nameof(PMTHighVoltageString));

                OnPropertyChanged(nameof(LampDoutString));
                OnPropertyChanged(nameof(LampBlockTemperatureString));

                OnPropertyChanged(nameof(AD12ScanString));
                OnPropertyChanged(nameof(AllowChangePMTHVAndLampBlockTempSettings));
            });
        }



        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SwitchTheme(CurrentTheme);
            RefreshView();


            // The chart series is bound once on load to the same collection that AddChartData
            // edits in place.
            fastRTLine.ItemsSource = this.ChartData;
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

        private void InitPullingTimer()
        {
            // The timer and its Tick handler are created only once. Later shows reuse them, so the
            // handler is never attached twice, and a changed PullingInterval is not picked up.
            if (this.PullingTimer == null)
            {
                PullingTimer = new DispatcherTimer();
                PullingTimer.Tick += PullingTimer_Tick;
                PullingTimer.Interval = TimeSpan.FromSeconds(PullingInterval);
            }
        }

        private void PullingTimer_Tick(object? sender, EventArgs e)
        {
            PullReadings();
        }



        /// <summary>
        /// Builds two fresh parameter frames from empty byte arrays, fills them from the controls
        /// and sends both. If the shared lock is busy or the device is absent or disconnected,
        /// nothing is sent and the user is not told. A control whose value is null or NaN leaves
        /// that field as the frame constructor set it.
        /// </summary>
        private void WriteParameters()
        {
            if (Monitor.TryEnter(this.InstrumentAccessLockForProcessFunctions))
            {
                try
                {
                    if ((this.CurrentDevice != null) && this.CurrentDevice.IsInstrumentConnected())
                    {
                        WelmeTia.Devices.DataFrame.StatusReturnResults.StatusReturn2600H_11_PMTBaselineAndHV statusReturn2600H_11_PMTBaselineAndHV = new WelmeTia.Devices.DataFrame.StatusReturnResults.StatusReturn2600H_11_PMTBaselineAndHV(Array.Empty<byte>(), WelmeTia.Devices.Types.DeviceTypeIdentity.Instrument2600HMI);
                        WelmeTia.Devices.DataFrame.StatusReturnResults.StatusReturn2600H_12_LampDoutAndBlockTemp statusReturn2600H_12_LampDoutAndBlockTemp = new WelmeTia.Devices.DataFrame.StatusReturnResults.StatusReturn2600H_12_LampDoutAndBlockTemp(Array.Empty<byte>(), WelmeTia.Devices.Types.DeviceTypeIdentity.Instrument2600HMI);



                        // With editing allowed, high voltage and block temperature come from their
                        // up-down controls. Otherwise the last polled integer settings are copied
                        // in, so the write keeps the device's present values for those two.
                        if (this.AllowChangePMTHVAndLampBlockTempSettings)
                        {
                            // allow to change actual value
                            {
                                double? value = this.upDownPMTHighVoltage.Value;
                                if ((value != null))
                                {
                                    if (!double.IsNaN(value.GetValueOrDefault()))
                                    {
                                        statusReturn2600H_11_PMTBaselineAndHV.PMTHighVoltage = value.GetValueOrDefault();
                                    }
                                }
                            }
                            {
                                double? value = this.upDownLampBlockTemperature.Value;
                                if ((value != null))
                                {
                                    if (!double.IsNaN(value.GetValueOrDefault()))
                                    {
                                        statusReturn2600H_12_LampDoutAndBlockTemp.LampBlockTemperature = value.GetValueOrDefault();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // set it back to the actual value
                            statusReturn2600H_11_PMTBaselineAndHV.SetPMTHighVoltage_Actual(this.PMTHighVoltage_Actual);
                            statusReturn2600H_12_LampDoutAndBlockTemp.SetLampBlockTemperature_Actual(this.LampBlockTemperature_Actual);
                        }


                        {
                            // Baseline gain, offset and lamp Dout are always taken from the
                            // controls, regardless of the permission flag.
                            double? value = this.upDownPMTBaselineGain.Value;
                            if ((value != null))
                            {
                                if (!double.IsNaN(value.GetValueOrDefault()))
                                {
                                    statusReturn2600H_11_PMTBaselineAndHV.PMTBaselineGain = value.GetValueOrDefault();
                                }
                            }
                        }
                        {
                            double? value = this.upDownPMTBaselineOffset.Value;
                            if ((value != null))
                            {
                                if (!double.IsNaN(value.GetValueOrDefault()))
                                {
                                    statusReturn2600H_11_PMTBaselineAndHV.PMTBaselineOffset = value.GetValueOrDefault();
                                }
                            }
                        }
                        {
                            double? value = this.upDownLampDout.Value;
                            if ((value != null))
                            {
                                if (!double.IsNaN(value.GetValueOrDefault()))
                                {
                                    statusReturn2600H_12_LampDoutAndBlockTemp.LampDout = value.GetValueOrDefault();
                                }
                            }
                        }



                        // Both frames are sent to the device's current id, the PMT frame first and
                        // the lamp frame second.
                        CurrentDevice.SetParameter2600H_11_PMTBaselineAndHV(this.CurrentDevice.CurrentDevId, statusReturn2600H_11_PMTBaselineAndHV);
                        CurrentDevice.SetParameter2600H_12_LampDoutAndBlockTemp(this.CurrentDevice.CurrentDevId, statusReturn2600H_12_LampDoutAndBlockTemp);
                    }
                }
                finally
                {
                    Monitor.Exit(this.InstrumentAccessLockForProcessFunctions);
                }
            }
        }
        /// <summary>
        /// Runs on each timer tick. If the shared lock is held, for example during a write, the
        /// tick is skipped rather than queued. The three reads are independent: one failing leaves
        /// its earlier values in place while the others still update.
        /// </summary>
        private void PullReadings()
        {
            if (Monitor.TryEnter(this.InstrumentAccessLockForProcessFunctions))
            {
                try
                {
                    if ((this.CurrentDevice != null) && this.CurrentDevice.IsInstrumentConnected())
                    {
                        if (CurrentDevice.GetAD12Scan_2600(out WelmeTia.Devices.DataFrame.StatusReturn2600_20_AD12? statusReturn2600_20_AD12, false))
                        {
                            if (statusReturn2600_20_AD12 != null)
                            {
                                AD12ScanString = statusReturn2600_20_AD12.ToStringForEvteRia_2600H_LampAndDetectorView();
                            }
                        }


                        // On success, both the integer settings used by WriteParameters and the
                        // display strings are refreshed every poll.
                        if (CurrentDevice.GetStatusReturn2600H_11_SetPointPMT(this.CurrentDevice.CurrentDevId, out WelmeTia.Devices.DataFrame.StatusReturnResults.StatusReturn2600H_11_PMTBaselineAndHV? _11, false))
                        {
                            if (_11 != null)
                            {
                                this.PMTBaselineGain_Actual = _11.GetPMTBaselineGain_Actual();
                                this.PMTBaselineOffset_Actual = _11.GetPMTBaselineOffset_Actual();
                                this.PMTHighVoltage_Actual = _11.GetPMTHighVoltage_Actual();


                                this.PMTBaselineGainString = _11.PMTBaselineGainString;
                                this.PMTBaselineOffsetString = _11.PMTBaselineOffsetString;
                                this.PMTHighVoltageString = _11.PMTHighVoltageString;

                                // Only the first reading after a show writes into the up-down
                                // controls, so later polls never overwrite what the user is
                                // typing.
                                if (this.IsTheFirstReading_11)
                                {
                                    this.IsTheFirstReading_11 = false;
                                    this.upDownPMTBaselineGain.Value = _11.PMTBaselineGain;
                                    this.upDownPMTBaselineOffset.Value = _11.PMTBaselineOffset;
                                    this.upDownPMTHighVoltage.Value = _11.PMTHighVoltage;

                                    this.CurrentPMTBaselineGain = _11.PMTBaselineGain;
                                    this.CurrentPMTBaselineOffset = _11.PMTBaselineOffset;
                                    this.CurrentPMTHighVoltage = _11.PMTHighVoltage;
                                }
                            }
                        }



                        if (CurrentDevice.GetStatusReturn2600H_12_SetPointLamp(this.CurrentDevice.CurrentDevId, out WelmeTia.Devices.DataFrame.StatusReturnResults.StatusReturn2600H_12_LampDoutAndBlockTemp? _12, false))
                        {
                            if (_12 != null)
                            {
                                this.LampDout_Actual = _12.GetLampDout_Actual();
                                this.LampBlockTemperature_Actual = _12.GetLampBlockTemperature_Actual();


                                this.LampDoutString = _12.LampDoutString;
                                this.LampBlockTemperatureString = _12.LampBlockTemperatureString;

                                // Same first-reading rule for the lamp controls, with its own
                                // flag, since the PMT and lamp reads can succeed on different
                                // ticks.
                                if (this.IsTheFirstReading_12)
                                {
                                    this.IsTheFirstReading_12 = false;
                                    this.upDownLampDout.Value = _12.LampDout;
                                    this.upDownLampBlockTemperature.Value = _12.LampBlockTemperature;

                                    this.CurrentLampDout = _12.LampDout;
                                    this.CurrentLampBlockTemperature = _12.LampBlockTemperature;
                                }


                                // Every successful lamp read adds a chart point, not only the
                                // first one.
                                AddChartData(_12.LampDout);
                            }
                        }


                        // Notifies the UI whenever the device is connected, even if every read on
                        // this tick failed.
                        RefreshView();
                    }
                }
                finally
                {
                    Monitor.Exit(this.InstrumentAccessLockForProcessFunctions);
                }
            }
        }

        /// <summary>
        /// Cleared by the first successful reading of each kind and set again by
        /// ShowAndSetupDetectorAndLamp.
        /// </summary>
        private bool IsTheFirstReading_11 = true;
        private bool IsTheFirstReading_12 = true;

        /// <summary>
        /// Unless the application is exiting, closing is cancelled and the window is hidden, so the
        /// same instance can be shown again later.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (!this.IsExitAppClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }



        #region Chart

        public ObservableCollection<DateTimeBasedDataPoint> ChartData { get; } = new ObservableCollection<DateTimeBasedDataPoint>();

        /// <summary>
        /// Fixed origin for the X axis: a point's X is this plus ticker × PullingInterval seconds,
        /// so the chart shows elapsed poll time rather than wall-clock time. With a 2-second
        /// interval, ticker 5 gives 10 seconds past the origin.
        /// </summary>
        private readonly DateTimeOffset StartDT = new DateTimeOffset(new DateTime(2023, 1, 1, 00, 00, 00));

        private int ChartTimeTicker { get; set; } = 0;

        /// <summary>
        /// Cap on the rolling chart window; once it is reached, each added point drops the oldest.
        /// </summary>
        private int ChartMaxPoints = 20;
        private void ClearChartDate()
        {
            this.ChartData.Clear();
        }

        private void AddChartData(double lampDoutIntensity)
        {
            // An empty collection (after ClearChartDate) restarts the X time at the origin.
            if (!ChartData.Any())
            {
                ChartTimeTicker = 0;
            }

            // The oldest point is removed before adding, so Count never exceeds ChartMaxPoints.
            // The ticker keeps counting, so X keeps advancing: the 21st point uses ticker 20, that
            // is 20 × PullingInterval seconds.
            if (ChartData.Count >= ChartMaxPoints)
            {
                ChartData.RemoveAt(0);
            }

            ChartData.Add(new()
            {
                XValue_DateTimeOffset = this.StartDT.AddSeconds(this.ChartTimeTicker * PullingInterval),
                YValue = lampDoutIntensity
            });

            ChartTimeTicker++;
        }

        #endregion chart


        private void buttonAdvSetParameters_Click(object sender, RoutedEventArgs e)
        {
            // The prompt defaults to No; only an explicit Yes attempts the write.
            if (MessageBox.Show("Are you sure all the parameters are correct?", "Confirm to Set Parameters", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                WriteParameters();
            }
        }
    }
}
