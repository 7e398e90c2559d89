/*
 * Runs repeated flush runs of the instrument in a modal window and decides afterwards whether the
 * interrupted sample sequence may resume. ShowAndStartFlushProcess resets the counters, stores the
 * control page and cancellation token, and starts the first run through _StartFlushSequence; the
 * window is shown only if that start succeeds. For every run end, SequenceEndedEventHandler
 * smooths, balances and peak-detects the collected data. Another run starts while the primary peak
 * area stays at or above the stop threshold and, when enabled, under the cycle limit. Otherwise
 * StopFlushProcess closes the window, and the return value combines the resume request with the
 * error flag.
 */
using LiteDB;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using EvteRia.Model;
using EvteRia.Utilities;
using WelmeTia.Data.DataProcess;
using WelmeTia.Data.DataProcess.Filters;
using WelmeTia.Data.DataProcess.Peak;
using WelmeTia.Devices;
using WelmeTia.Devices.AS;
using WelmeTia.Devices.Sequence;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Logging;
using static WelmeTia.Devices.Types;

namespace EvteRia.Views
{
    /// <summary>
    /// FlushProcessView.xaml 的交互逻辑
    /// </summary>
    public partial class FlushProcessView : BaseView
    {
        public FlushProcessView(WelmeTiaLogger logger) : base(logger)
        {
            InitializeLogger(logger);

            InitializeComponent();
        }

        public string CurrentFlushCounter { get; private set; } = string.Empty;
        public string EndConditionDescription { get; private set; } = string.Empty;
        private string ErrorMessage { get;  set; } = string.Empty;
        private bool IsClosedByWindowCloseButton { get; set; } = true;

        public string RelatedSampleName { get; private set; } = string.Empty;
        public string RelatedPeakAreaString { get; private set; } = string.Empty;






        [BsonIgnore]
        public static bool UsingGroupSeparatorForDoubleToString => false;

        [BsonIgnore]
        public static string DoubleToStringFormatChar => UsingGroupSeparatorForDoubleToString ? "N" : "F";
        /// <summary>
        /// With UsingGroupSeparatorForDoubleToString fixed to false, the format is "F" plus
        /// AppTools.DoubleDigitsForUI; if that were 2, an area of 1234.5 would show as "1234.50".
        /// </summary>
        public string PreviousPeakAreaString => _PreviousPeakArea.ToString($"{DoubleToStringFormatChar}{AppTools.DoubleDigitsForUI}");


        /// <summary>
        /// Holds the primary peak area of the last finished run, scaled by 1000; it is zeroed per
        /// call and before each detection.
        /// </summary>
        private double _PreviousPeakArea {  get; set; }

        /// <summary>
        /// For example, after two finished runs this reads "2 time(s).".
        /// </summary>
        public string FinishedFlushProcessString => $"{_FinishedFlushProcess} time(s).";
        private int _FinishedFlushProcess { get; set; }

        private bool IsResumingSampleSequence { get; set; }
        /// <summary>
        /// This is set only when a flush script fails to load, and is overwritten by
        /// StopFlushProcess. ShowAndStartFlushProcess does not reset it.
        /// </summary>
        private bool ErrorOccurred { get; set; }
        private double CurrentPeakArea { get; set; }

        private CancellationToken FlushCancellationToken { get; set; }
        private RunningWorksheetControlPage? ControlPage { get; set; }
        public string RelatedSampleInfo => $"Name: {RelatedSampleName}   Peak Area: {RelatedPeakAreaString}";
        private MethodType CurrentMethodTypeOfSequence { get; set; }
        public bool ShowAndStartFlushProcess(string currentTheme, 
                RunningWorksheetControlPage? controlPage, bool isResumingSequenceAfterFlush, 
                string relatedSampleName, string relatedPeakAreaString, 
                MethodType methodTypeOfSequence,
                out string message, CancellationToken cancellationToken)
        {
            // The counters are reset per call because the same window instance is reused for every
            // flush.
            _PreviousPeakArea = 0;
            _FinishedFlushProcess = 0;
            RelatedSampleName = relatedSampleName;
            RelatedPeakAreaString = relatedPeakAreaString;
            CurrentMethodTypeOfSequence = methodTypeOfSequence;

            // While this stays true, OnClosing cancels any close without hiding, so the title-bar
            // button cannot end the flush; only StopFlushProcess clears it.
            this.IsClosedByWindowCloseButton = true;

            bool themeChanged = !this.CurrentTheme.Equals(currentTheme);
            this.CurrentTheme = currentTheme;

            this.FlushCancellationToken = cancellationToken;

            //Load Content
            if (this.IsLoaded)
            {
                if (themeChanged)
                {
                    this.SwitchTheme(this.CurrentTheme);
                }
            }
            // Both fields must be set before _StartFlushSequence, which reads ControlPage.
            IsResumingSampleSequence = isResumingSequenceAfterFlush;
            ControlPage = controlPage;
            // The first run starts before the window appears. On failure, Close passes through
            // OnClosing with the close-button flag still true, so the close is cancelled unless
            // the app is exiting, and the window is simply never shown.
            if (this._StartFlushSequence())
            {
                // Topmost keeps the flush window above the worksheet only while the dialog is
                // open.
                this.Topmost = true;
                this.ShowDialog();
                this.Topmost = false;
            }
            else
            {
                Close();
            }
            message = this.ErrorMessage;
            // The sequence resumes only if the caller asked for it, the interrupt-and-stop button
            // was not used, and no script-load error was recorded.
            return this.IsResumingSampleSequence && !this.ErrorOccurred ;
        }

        /// <summary>
        /// Builds the end-condition text from FlushSettingsForFlush. With the cycle limit on,
        /// FlushTimes 5 and threshold 100, it reads "...maximum cycles '5' or peak area is lower
        /// than the stop threshold '100'." It then raises change notifications for every displayed
        /// string.
        /// </summary>
        private void InitializeUI()
        {
            // These are cleared first so that stale text never remains when ControlPage or its
            // settings are null.
            CurrentFlushCounter = string.Empty;
            EndConditionDescription = string.Empty;

            if (ControlPage != null)
            {
                OldQC_SystemFlushSettings? flushSetting = ControlPage.FlushSettingsForFlush;
                if (flushSetting != null)
                {
                    EndConditionDescription = flushSetting!.StopWhenReachesMaximumCycles ?
                            $"Flush process will stop when reaches maximum cycles '{flushSetting.FlushTimes}' " +
                                 $"or peak area is lower than the stop threshold '{flushSetting.StopThresholdOfPeakArea}'."
                            :
                            $"Flush process will stop when peak area is lower than the stop threshold '{flushSetting.StopThresholdOfPeakArea}'.";

                }
            }

            OnPropertyChanged(nameof(CurrentFlushCounter));
            OnPropertyChanged(nameof(EndConditionDescription));
            OnPropertyChanged(nameof(PreviousPeakAreaString));
            OnPropertyChanged(nameof(FinishedFlushProcessString));
            OnPropertyChanged(nameof(RelatedSampleInfo));

        }
        /// <summary>
        /// Returns true only when all prerequisites exist, the flush script loads, the autosampler
        /// accepts its current mat, and StartSequence succeeds. Only a script-load failure sets
        /// ErrorOccurred; the other false paths leave it unchanged.
        /// </summary>
        private bool _StartFlushSequence()
        {
            //flush sequence
            if (ControlPage != null &&
                 ControlPage.RunningSequence != null && !string.IsNullOrWhiteSpace(ControlPage.FlushETF_ETFX_Text)
                 && ControlPage.PeakDetectParametersForFlush != null
            )
            {
                RunSequence? runningSequence = ControlPage.RunningSequence;
                if (runningSequence != null)
                {
                    // The running sequence is replaced by the flush script, placed at the wash
                    // station position.
                    if (ControlPage.RunningSequence.ClearAndLoadSequence(ControlPage.FlushETF_ETFX_Text, SamplePosition.CreateWashStationPosition()))
                    {
                        // The data buffer is emptied before each run, so peak detection at the
                        // run's end sees only that run's readings, with retention areas taken from
                        // the preset positions.
                        ControlPage.FlushComingAD24Data.Clear();

                        ControlPage.FlushComingAD24Data.SetRetentionPeakAreas(ControlPage.PeakDetectParametersForFlush.PresetPeakAreaPositions);

                        // This is called on every run start, so the seconds counter text is
                        // cleared between runs.
                        InitializeUI();

                        Device26002700? device26002700 = runningSequence.Current26002700Device;
                        if (device26002700 != null)
                        {
                            AutoSampler? autoSamplerDevice = device26002700.AutoSamplerDevice;
                            if (autoSamplerDevice != null)
                            {
                                // The autosampler's current mat is reapplied; the run starts only
                                // if this call returns true.
                                if (autoSamplerDevice.SetMat(autoSamplerDevice.CurrentMat))
                                {
                                    // The run is started as a flush sequence, using the
                                    // worksheet's method type, the stored token and the MFC type
                                    // read from the device.
                                    return ControlPage.RunningSequence.StartSequence(out _, true, ControlPage.IgnoreAutoSamplerForCurrentRun, CurrentMethodTypeOfSequence, FlushCancellationToken,
                                                                                    isFlushSequence: true,
                                                                                    MFCValueOf2600: device26002700.CurrentMFCType);
                                }
                            }
                        }
                    }
                    else
                    {
                        ErrorOccurred = true;
                    }
                }
            }
            return false;
        }


        public void Counting(SequenceCountingEventArgs e)
        {
            // For example, CounterOfTimeInteger 12 and DoneStartTimeInteger 60 give "12/60
            // seconds".
            CurrentFlushCounter = $"{e.CounterOfTimeInteger}/{e.DoneStartTimeInteger} seconds";
            OnPropertyChanged(nameof(CurrentFlushCounter));
        }

        public void SequenceEndedEventHandler(SequenceEndedEventArgs e)
        {
            // The run is counted before any check, so cancelled runs and runs without a peak still
            // count toward FlushTimes.
            _FinishedFlushProcess++;

            bool flushProcessContinue = false;
            bool nextRunFailedToStart = false;
            // When cancellation is requested, the whole analysis is skipped; flushProcessContinue
            // stays false, so the window closes below.
            if (!this.FlushCancellationToken.IsCancellationRequested)
            {

                if (ControlPage != null)
                {
                    DataPoints? flushComingAD24Data = ControlPage.FlushComingAD24Data;
                    if (flushComingAD24Data != null)
                    {
                        OldQC_SystemFlushSettings? flushSettings = ControlPage.FlushSettingsForFlush;
                        if (flushSettings != null)
                        {
                            EPA_Method? method = ControlPage.MethodOfRunningWorksheet;
                            if (method != null)
                            {
                                //detect peak
                                ParametersForDetectPeak? peakDetectParamsForFlush = ControlPage.PeakDetectParametersForFlush;
                                if (peakDetectParamsForFlush != null)
                                {
                                    CalibrationSettings? flushCalibrationSettingsForFlush = ControlPage.FlushCalibrationSettingsForFlush;
                                    if (flushCalibrationSettingsForFlush != null)
                                    {
                                        //parameters for balance
                                        ParametersForBalancing? parametersBalancing = peakDetectParamsForFlush.ParametersBalancing;

                                        if (parametersBalancing != null)
                                        {
                                            ParametersForSmoothing? parametersSmoothing = peakDetectParamsForFlush.ParametersSmoothing;
                                            if (parametersSmoothing != null)
                                            {

                                                // If SmoothingMethod is neither exponential nor
                                                // simple moving average, this stays null, no peak is
                                                // detected, and the area remains 0.
                                                DataPoints? processDataSmoothed = null;
                                                if (parametersSmoothing.SmoothingMethod == SmoothingMethod.Exponential_Moving_Average)
                                                {
                                                    MovingAverageFilter.CalcExponentialMovingAverage(flushComingAD24Data, out processDataSmoothed, parametersSmoothing.FactorOfEMA);
                                                }
                                                else if (parametersSmoothing.SmoothingMethod == SmoothingMethod.Simple_Moving_Average)
                                                {
                                                    MovingAverageFilter.CalcSimpleMovingAverage(flushComingAD24Data, out processDataSmoothed, parametersSmoothing.NumberOfPointsForMA);
                                                }

                                                DataPoints? processChartDatasAfterBalance = null;
                                                DataPoints? peakDataPoints = null;
                                                // Peak detection runs only when smoothing produced
                                                // data and balancing reports success.
                                                if (processDataSmoothed != null && BalanceReadingsFilter.CalcBalanceReadings(processDataSmoothed, out processChartDatasAfterBalance, parametersBalancing.BalancingCalcPoints, WelmeTia.ChartsDefinitions.ForInstrumentsTester.ChartCurveType.Balanced))
                                                {

                                                    // 2600 methods use delta detection and all others
                                                    // use extremum detection, with the same preset
                                                    // positions and parameters.
                                                    if (Types.Is2600Method(method.MethodType))
                                                    {
                                                        peakDataPoints = DetectPeak.Delta(processChartDatasAfterBalance,
                                                                                peakDetectParamsForFlush.PresetPeakAreaPositions,
                                                                                peakDetectParamsForFlush,
                                                                                out _, out _);
                                                    }
                                                    else
                                                    {
                                                        peakDataPoints = DetectPeak.ExtremumNew(processChartDatasAfterBalance,
                                                                                peakDetectParamsForFlush.PresetPeakAreaPositions,
                                                                                peakDetectParamsForFlush,
                                                                                out _, out _);
                                                    }
                                                }

                                                // The area is zeroed before the lookup so that a
                                                // failed detection can never reuse the previous
                                                // run's area.
                                                _PreviousPeakArea = 0;
                                                if (peakDataPoints != null)
                                                {
                                                    SamplePeak? sp = peakDataPoints.GetSamplePeakClone(flushCalibrationSettingsForFlush.PeakIndexOfPrimarySpecie);
                                                    if (sp != null)
                                                    {
                                                        // The area is scaled by 1000 before it is compared,
                                                        // so the threshold is in those units; for example, a
                                                        // raw area of 0.25 becomes 250.
                                                        _PreviousPeakArea = sp.PeakAreaOfBaselineInterpolation * 1000;
                                                    }
                                                }



                                                if (flushSettings.StopWhenReachesMaximumCycles)
                                                {
                                                    // With FlushTimes 3, runs 1 and 2 may continue (1<3,
                                                    // 2<3), but after run 3 the check fails, so at most
                                                    // FlushTimes runs happen.
                                                    if (_FinishedFlushProcess < flushSettings.FlushTimes)
                                                    {
                                                        // When no peak is found, the area is 0, which stops
                                                        // the flush.
                                                        if (_PreviousPeakArea >= flushSettings.StopThresholdOfPeakArea)
                                                        {
                                                            // If the next run fails to start,
                                                            // flushProcessContinue is false and the window closes.
                                                            flushProcessContinue = this._StartFlushSequence();//start sequence for next flush
                                                            nextRunFailedToStart = !flushProcessContinue;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Without the cycle limit there is no cap; runs
                                                    // repeat for as long as the area stays at or above
                                                    // the threshold.
                                                    if (_PreviousPeakArea >= flushSettings.StopThresholdOfPeakArea)
                                                    {
                                                        flushProcessContinue = this._StartFlushSequence();// start sequence for next flush
                                                        nextRunFailedToStart = !flushProcessContinue;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            // The display is refreshed after every run, including the last one before closing.
            OnPropertyChanged(nameof(PreviousPeakAreaString));
            OnPropertyChanged(nameof(FinishedFlushProcessString));

            // Cancellation is checked again because it may be requested while the next run is
            // being started.
            // A script that failed to load for the next run keeps the error that
            // _StartFlushSequence set, as when the first run fails to start.
            if (!flushProcessContinue  || this.FlushCancellationToken.IsCancellationRequested)
            {
                // A stop caused by the threshold, the cycle limit or cancellation passes false,
                // which clears ErrorOccurred.
                StopFlushProcess(string.Empty, nextRunFailedToStart && this.ErrorOccurred);
            }
        }

        /// <summary>
        /// Clearing IsClosedByWindowCloseButton makes OnClosing hide the window, which ends
        /// ShowDialog and returns control to ShowAndStartFlushProcess.
        /// </summary>
        public void StopFlushProcess(string extraInfo,  bool stopByError)
        {
            ErrorMessage = extraInfo;
            this.ErrorOccurred = stopByError;
            this.IsClosedByWindowCloseButton = false;
            this.Close();
        }
        private void buttonInterruptFlush_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(this, "Interrupting Flush process is strongly not recommended, are you sure you want to continue?", "Interrupt Flush", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // Only the current run is stopped; IsResumingSampleSequence is kept, so the
                // sequence can still resume.
                ControlPage?.StopImmediately();
            }
        }
        private void buttonInterruptFlushAndSequence_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(this, "Interrupting Flush process is strongly not recommended, are you sure you want to continue?", "Interrupt Flush and Stop Running Worksheet", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // The resume flag is cleared before stopping so that ShowAndStartFlushProcess
                // returns false.
                IsResumingSampleSequence = false;
                ControlPage?.StopImmediately();
            }
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.SwitchTheme(this.CurrentTheme);
        }
        /// <summary>
        /// Both branches cancel the close unless the app is exiting. Only after StopFlushProcess is
        /// the window hidden, which ends the dialog and keeps the instance for reuse.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (IsClosedByWindowCloseButton)
            {
                if (!this.IsExitAppClosing)
                {
                    e.Cancel = true; 
                }
            }
            else
            {
                if (!this.IsExitAppClosing)
                {
                    e.Cancel = true;
                    this.Hide();
                }
            }
        }
    }
}
