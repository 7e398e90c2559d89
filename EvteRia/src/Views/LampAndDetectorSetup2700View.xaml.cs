/*
 * Runs a modal dialog for watching and adjusting a 2700 board's lamp and PMT detector settings.
 * ShowAndSetupDetectorAndLamp takes the device and a shared lock from the caller, clears the
 * chart, starts a DispatcherTimer, and then blocks in ShowDialog; the timer is stopped once the
 * dialog returns. Each tick tries the lock without waiting, reads a frame, stores a clone of it,
 * appends its lamp Dout value to a rolling chart and raises change notifications so the bound text
 * refreshes. Each Set button checks its input box and sends a write frame built with the last read
 * frame's board ADC type. Closing the window hides it unless IsExitAppClosing is set, so the same
 * instance can be shown again.
 */
namespace EvteRia.Views
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;
    using EvteRia.Model;
    using WelmeTia.Devices;
    using WelmeTia.Devices.DataFrame;
    using static EvteRia.ViewModel.BaseViewModel;
    using Brush = System.Windows.Media.Brush;
    using Brushes = System.Windows.Media.Brushes;
    using FontFamily = System.Windows.Media.FontFamily;

    /// <summary>
    /// Interaction logic for LampAndDetectorSetup2700View.xaml
    /// </summary>
    public partial class LampAndDetectorSetup2700View : BaseView
    {
        #region UI relating constants
        // Please do not change below borders' unified rendering settings (color & thickness), as they are designed to remain the same appearance across Syrelor instruments' Main Views.
        public Brush BorderBrushColor { get;  } = Brushes.Gray;
        public Thickness BorderBrushThickness { get; }= new Thickness(0.5);
        #endregion
        /// <summary>
        /// This lock object will be passed by main process onto child view and its view model, in order to maintain concurrency safe data access across instrument's read/write activity
        /// </summary>
        private object InstrumentAccessLockForProcessFunctions { get; set; } = new();
        /// <summary>
        /// Used both as the timer interval and as the spacing between chart X values.
        /// </summary>
        private double PullingInterval { get; set; } = PollingIntervalSecondsForLampAndDetector;
        public ObservableCollection<DateTimeBasedDataPoint> ChartData { get; } = new();
        /// <summary>
        /// Fixed origin for chart X values: each point sits at a whole number of polling intervals
        /// after it, so only the spacing matters.
        /// </summary>
        private readonly DateTimeOffset StartDT = new DateTimeOffset(new DateTime(2023, 1, 1));
        /// <summary>
        /// The chart keeps at most this many points; AddChartData drops the oldest before adding a
        /// new one.
        /// </summary>
        private int ChartMaxPoints = 20;

        public LampAndDetectorSetup2700View()
        {
            InitializeComponent();
        }

        #region UI Relating Properties
        public static string NAString
        {
            get
            {
                return "N/A";
            }
        }

        public string CurrentTitle
        {
            get
            {
                return "Detector and Lamp Setup";
            }
        }

        public string pathOfImageForSwitch1
        {
            get
            {
                return "/images/DetectorLampSetup2700/Lamp_Detector_Setup_Locate_2700.jpg";
            }
        }

        public string SwitchS1Tips
        {
            get
            {
                return "1. Locate the detector, find the Lamp Driver board, and locate switch S1.\n\n" +
                    "2. Slide S1 to the Right to put lamp drive into Fixed mode during setup.\n\n" +
                    "3. Slide back into Auto mode to return to normal operation.";
            }
        }

        public string LampInformationPart1
        {
            get
            {
                // Before the first successful read these labels are blank, whereas the setting
                // strings below show N/A.
                if (CurrentReadFrame != null)
                {
                    // Here we try to simulate the display similar to : Lamp DV 2.20V - Fixed
                    return $"{CurrentReadFrame.LampBoardStatusDriveMode}        " +
                        $"Driver Voltage: {CurrentReadFrame.LampDriveVoltageDoubleString} v.";
                }
                return string.Empty;
            }
        }

        public string LampInformationPart2
        {
            get
            {
                if (CurrentReadFrame != null)
                {
                    // Here we try to simulate the display similar to : LAMP      Intensity: 2.20 V      -7.5 mA      85.0 °C
                    return $"Lamp Dout (Intensity): {CurrentReadFrame.LampDoutDoubleString} v.        " +
                        $"Lamp Current: {CurrentReadFrame.LampCurrentDoubleString} mA        " +
                        $"Lamp Temperature: {CurrentReadFrame.LampTempActualDoubleString} °C";
                }
                return string.Empty;
            }
        }
        #endregion

        #region UI Relating Properties for User Input
        private bool _tempAllowChangePMTHVSettings = false;
        public bool AllowChangePMTHVSettings
        {
            get
            {
                return _tempAllowChangePMTHVSettings;
            }
            set
            {
                // The warning appears each time the value becomes true, including when it comes
                // through a binding. Setting it to false, as ShowAndSetupDetectorAndLamp does on
                // each open, shows nothing.
                if (value == true)
                {
                    MessageBox.Show("Warning: Changing PMT High Voltage settings may cause damage to the detector. \n\n" +
                        "Please consult with the manufacturer or a qualified technician before proceeding.",
                        "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                _tempAllowChangePMTHVSettings = value;
                OnPropertyChanged("AllowChangePMTHVSettings");
            }
        }
        #endregion

        #region UI Relating Properties for Setting Values
        public string LampDoutSetString
        {
            get
            {
                // Shows N/A until a frame has been read.
                if (CurrentReadFrame == null)
                {
                    return NAString;
                }
                return CurrentReadFrame.LampDoutSetDoubleString;
            }
        }

        public string LampDoutActualString
        {
            get
            {
                if (CurrentReadFrame == null)
                {
                    return NAString;
                }
                return CurrentReadFrame.LampDoutDoubleString;
            }
        }

        public string PMTHvSetString
        {
            get
            {
                if (CurrentReadFrame == null)
                {
                    return NAString;
                }
                return CurrentReadFrame.PmtHvSetDoubleString;
            }
        }

        public string PMTHvActualString
        {
            get
            {
                if (CurrentReadFrame == null)
                {
                    return NAString;
                }
                return CurrentReadFrame.PmtHvActualDoubleString;
            }
        }

        public string PMTGainString
        {
            get
            {
                if (CurrentReadFrame == null)
                {
                    return NAString;
                }
                return CurrentReadFrame.PmtGainIntString;
            }
        }

        public string PMTOffsetString
        {
            get
            {
                if (CurrentReadFrame == null)
                {
                    return NAString;
                }
                return CurrentReadFrame.PmtOffsetIntString;
            }
        }
        #endregion

        #region Internal dependent device and pulling timer
        private Device26002700 CurrentDevice { get; set; }
        private DispatcherTimer PullingTimer { get; set; }
        #endregion

        #region DataFrame for UI Display
        private ReadFrameOf2700Board CurrentReadFrame { get; set; }
        #endregion

        #region Public Functions for Main View to call
        public void ShowAndSetupDetectorAndLamp(string currentTheme, Device26002700 currentDevice, object deviceAccessLockObject)
        {
            // The comparison is made before CurrentTheme is overwritten, so themeChanged reflects
            // the previous theme.
            bool themeChanged = !CurrentTheme.Equals(currentTheme);
            CurrentTheme = currentTheme;
            InstrumentAccessLockForProcessFunctions = deviceAccessLockObject;
            CurrentDevice = currentDevice;
            AllowChangePMTHVSettings = false;
            // If the window has not loaded yet, OnLoaded applies the theme instead.
            if (IsLoaded && themeChanged)
            {
                SwitchTheme(CurrentTheme);
            }
            
            // An empty chart makes the next AddChartData reset the time ticker and copy the
            // device's set values into the input boxes.
            ClearChartDate();

            // The timer must start before ShowDialog, because ShowDialog does not return until the
            // window is closed or hidden.
            StartPullingTimer();
            // CurrentReadFrame is not reset between openings, so values from the previous session
            // show until the first tick replaces them.
            RefreshView();
            
            ShowDialog();
            
            // Runs only after ShowDialog returns, which stops polling while the dialog is hidden.
            StopPullingTimer();
        }
        #endregion

        #region Event Handling
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SwitchTheme(CurrentTheme);
            RefreshView();
            // ChartData is a get-only collection that is never replaced, so clearing it or adding
            // to it updates the chart through this binding.
            fastRTLine.ItemsSource = ChartData;
        }

        private void StartPullingTimer()
        {
            // InitPullingTimer creates the timer only once. This attaches the Tick handler a
            // single time across reopenings and fixes the interval at creation, so later changes
            // to PullingInterval are not picked up.
            InitPullingTimer();
            PullingTimer?.Start();
        }
        private void StopPullingTimer()
        {
            PullingTimer?.Stop();
        }
        private void InitPullingTimer()
        {
            if (PullingTimer == null)
            {
                PullingTimer = new DispatcherTimer();
                PullingTimer.Tick += PullingTimer_Tick;
                PullingTimer.Interval = TimeSpan.FromSeconds(PullingInterval);
            }
        }
        /// <summary>
        /// Raises notifications for the lamp labels, the PMT HV checkbox and the actual-value
        /// strings. LampDoutSetString and PMTHvSetString are not raised here; the set values reach
        /// the input boxes through AddChartData.
        /// </summary>
        private void RefreshView()
        {
            OnPropertyChanged("LampInformationPart1");
            OnPropertyChanged("LampInformationPart2");
            OnPropertyChanged("AllowChangePMTHVSettings");

            OnPropertyChanged("LampDoutActualString");
            OnPropertyChanged("PMTHvActualString");
            OnPropertyChanged("PMTGainString");
            OnPropertyChanged("PMTOffsetString");
        }

        private void PullReadings()
        {
            // DispatcherTimer ticks on the UI thread. TryEnter without a timeout means that when
            // the caller holds the lock, this tick is skipped rather than blocking the UI thread,
            // and the next tick tries again.
            if (Monitor.TryEnter(InstrumentAccessLockForProcessFunctions))
            {
                try
                {
                    if (CurrentDevice != null)
                    {
                        if (CurrentDevice.Read2700FrameVia2700Instrument(out ReadFrameOf2700Board readFrame, false) && readFrame != null)
                        {
                            // Stores a clone of the frame instead of keeping the instance returned
                            // by the read.
                            CurrentReadFrame = (ReadFrameOf2700Board)readFrame.Clone();
                            AddChartData();
                        }

                        // RefreshView runs even when the read fails, so the display still
                        // refreshes from the last stored frame.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            RefreshView(); // Make sure all the bound properties' notification are executed on UI thread
                        });
                    }
                }
                finally
                {
                    Monitor.Exit(InstrumentAccessLockForProcessFunctions);
                }
            }
        }

        /// <summary>
        /// Counts the points added since the chart was last emptied. For example, with a 0.5 s
        /// interval and a ticker of 3, the point is placed 1.5 s after StartDT.
        /// </summary>
        private int ChartTimeTicker { get; set; } = 0;
        private void ClearChartDate()
        {
            ChartData.Clear();
        }
        private void AddChartData()
        {
            // On the first point after the chart is cleared, the ticker restarts at zero and the
            // input boxes are filled with the device's current set values, so the user starts
            // editing from what the board holds.
            if (!ChartData.Any())
            {
                ChartTimeTicker = 0;
                if (CurrentReadFrame != null)
                {
                    dblTextBoxLampDoutSet.Text = CurrentReadFrame.LampDoutSetDoubleString;

                    intTextBoxPMTGain.Text = CurrentReadFrame.PmtGainIntString;
                    intTextBoxPMTOffset.Text = CurrentReadFrame.PmtOffsetIntString;
                    dblTextBoxPMTHvSet.Text = CurrentReadFrame.PmtHvSetDoubleString;
                }
            }

            // With 20 points already in the chart, the oldest is removed before the new one is
            // added, so the count stays at 20.
            if (ChartData.Count >= ChartMaxPoints)
            {
                ChartData.RemoveAt(0);
            }

            if (CurrentReadFrame != null)
            {
                ChartData.Add(new DateTimeBasedDataPoint() { XValue_DateTimeOffset = StartDT.AddSeconds(ChartTimeTicker * PullingInterval), YValue = CurrentReadFrame.LampDoutDouble });
            }
            // Advances even when no point was added, so X positions keep pace with the number of
            // calls.
            ChartTimeTicker++;
        }


        private void PullingTimer_Tick(object sender, EventArgs e)
        {
            PullReadings();
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Cancelling the close and hiding the window keeps the instance alive, so
            // ShowAndSetupDetectorAndLamp can show it again; hiding also ends the modal ShowDialog
            // call.
            if (!IsExitAppClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
        #endregion

        #region Button clicks
        private void buttonAdvClose_Click(object sender, RoutedEventArgs e)
        {
            // Goes through OnClosing, which normally turns this into a hide.
            Close();
        }

        private void buttonAdvSetLampDout_Click(object sender, RoutedEventArgs e)
        {
            // Value is nullable. A comparison with null is false, so an empty box passes this
            // check and is then skipped by the HasValue test below.
            var lampDoutSet = dblTextBoxLampDoutSet.Value;
            // Accepts values from 0.0 to 5.0 inclusive.
            if (lampDoutSet < 0.0 || lampDoutSet > 5.0)
            {
                MessageBox.Show(CurrentMainWindow, "Lamp Dout must be a positive decimal number lower than 5.0", "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Error);
                dblTextBoxLampDoutSet.Focus();
                return;
            }

            if (CurrentReadFrame != null && lampDoutSet.HasValue)
            {
                // The write frame needs the board ADC type from a read frame, so nothing is sent
                // until at least one read has succeeded. Only the lamp Dout field is set in this
                // frame.
                var writeFrame = new WriteFrameOf2700Board(CurrentReadFrame.BoardADCType)
                {
                    SetLampDoutDouble = lampDoutSet.Value,
                };
                CurrentDevice?.Set2700FrameVia2700Instrument(writeFrame);
            }
        }


        private void buttonAdvSetPMTGain_Click(object sender, RoutedEventArgs e)
        {
            var pmtGainInt = intTextBoxPMTGain.Value;
            // The inclusive range 0 to 1023 also keeps the later cast to ushort in range.
            if (pmtGainInt < 0 || pmtGainInt > 1023)
            {
                MessageBox.Show(CurrentMainWindow, "PMT Gain must be an integer number between 0 to 1023.", "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Error);
                intTextBoxPMTGain.Focus();
                return;
            }

            if (CurrentReadFrame != null && pmtGainInt.HasValue)
            {
                var writeFrame = new WriteFrameOf2700Board(CurrentReadFrame.BoardADCType)
                {
                    SetPmtGainInt = (ushort)pmtGainInt.Value,
                };
                CurrentDevice?.Set2700FrameVia2700Instrument(writeFrame);
            }
        }

        private void buttonAdvSetPMTOffset_Click(object sender, RoutedEventArgs e)
        {
            var pmtOffsetInt = intTextBoxPMTOffset.Value;
            // Uses the same inclusive 0 to 1023 range as the gain, and the range check again keeps
            // the ushort cast in range.
            if (pmtOffsetInt < 0 || pmtOffsetInt > 1023)
            {
                MessageBox.Show(CurrentMainWindow, "PMT Offset must be an integer number between 0 to 1023.", "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Error);
                intTextBoxPMTOffset.Focus();
                return;
            }

            if (CurrentReadFrame != null && pmtOffsetInt.HasValue)
            {
                var writeFrame = new WriteFrameOf2700Board(CurrentReadFrame.BoardADCType)
                {
                    SetPmtOffsetInt = (ushort)pmtOffsetInt.Value,
                };
                CurrentDevice?.Set2700FrameVia2700Instrument(writeFrame);
            }
        }

        private void buttonAdvSetPMTHv_Click(object sender, RoutedEventArgs e)
        {
            var pmtHvSet = dblTextBoxPMTHvSet.Value;
            // Only a lower bound is checked for the high voltage; unlike the other settings, no
            // upper limit is applied here.
            if (pmtHvSet < 0.0)
            {
                MessageBox.Show(CurrentMainWindow, "MT High Voltage must be a decimal number equals to or higher than 0.0", "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Error);
                dblTextBoxPMTHvSet.Focus();
                return;
            }

            if (CurrentReadFrame != null && pmtHvSet.HasValue)
            {
                // As with the other settings, this frame carries only the one value being changed,
                // built on the last read frame's board ADC type.
                var writeFrame = new WriteFrameOf2700Board(CurrentReadFrame.BoardADCType) 
                {
                    SetPmtHVDouble = pmtHvSet.Value,
                };
                CurrentDevice?.Set2700FrameVia2700Instrument(writeFrame);
            }
        }


        #endregion
    }
}
