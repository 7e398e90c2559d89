/*
 * Polls a connected instrument on a timer and turns each status reply into chart series and a
 * padded text readout for the Legacy2600, 2600H or 2700 family. TimerTick runs Polling on a pool
 * thread, which skips overlapping ticks, reads the device and passes an AD12 reply to
 * ProcessReceivedChartData. That method clones the reply into a capped history list under a second
 * lock, then blocks on the dispatcher while _GenerateShowingChartData appends one point per
 * series, trims the oldest, rebuilds the text and, with autoscaling on, stores a new Y range.
 * Settings are re-read from AppTools storage on each access, and the Notify methods raise change
 * events by property name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Media;

using WelmeTia.Devices;
using WelmeTia.Devices.DataFrame;
using WelmeTia.Devices.DataFrame.StatusReturnResults;
using static WelmeTia.Devices.Types;
using WelmeTia.WPFUI;

using EvteRia.Model;
using EvteRia.Utilities;
using DispatcherPriority = System.Windows.Threading.DispatcherPriority;

namespace EvteRia.ViewModel
{
    /// <summary>
    /// View model for the status panel. A timer polls the connected instrument, stores each reply
    /// and rebuilds the chart series and text readouts for the Legacy2600, 2600H or 2700 family,
    /// depending on what the device returned.
    /// </summary>
    public class UC_StatusPanelViewModel : BaseViewModel
    {
        #region Timer
        /// <summary>
        /// Fires on a thread-pool thread, so every change to bound collections goes through the
        /// application dispatcher.
        /// </summary>
        private System.Timers.Timer SequenceTimer { get; init; }

        #region Locker

        /// <summary>
        /// Guards Polling so that a tick arriving while the previous one still runs is skipped, not
        /// queued.
        /// </summary>
        private object TimerTickerLockObject { get; } = new object();

        #endregion

        #endregion

        #region Internal Properties
        /// <summary>
        /// Running maximum of the visible series inside the current time window. It is reset to 0
        /// at the start of each chart rebuild, and the autoscaled Y-axis top is derived from it.
        /// </summary>
        private double AutoScaling_YAxisRangeHigh { get; set; } = DefaultYScaleRange_High_ForSystemStatusPanel;

        //Legacy2600 Series
        public List<StatusPanelPollingChartData> StoredChartDataOfStatusReturnList { get; } = new List<StatusPanelPollingChartData>();
        /// <summary>
        /// Every Legacy2600 series gets exactly one point per Legacy2600 pass, stamped with that
        /// poll's time. All five lose their oldest point together once they hold more points than
        /// the stored history list, so index n refers to the same poll in each of them. They are
        /// cleared with the other families when a device reconnects.
        /// </summary>
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_Legacy2600_MFC { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        /// <summary>
        /// Filled from Lamp_Temperature_Celsius of the AD12 reply. Its property name is also
        /// written as a string in Notify_Legacy2600_ChartDataChanged, and it has a Clear in
        /// ClearUpExistingChartDataList and a RemoveAt in the Legacy2600 trim, so a rename has to
        /// reach all three places.
        /// </summary>
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_Legacy2600_LampTemperature { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_Legacy2600_LampIntensity { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_Legacy2600_LampDriveVoltage { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        /// <summary>
        /// Unlike the other four Legacy2600 series, its Y values are not fields of the AD12 reply.
        /// They are the AD24 value that Polling passed in and stored with the entry. That value is
        /// 0 unless an original 2600 reports that it is polling, so a flat line at 0 can mean that
        /// there was no reading rather than a measured 0.
        /// </summary>
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_Legacy2600_TheLastAD24ReadingVoltage { get; } = new ObservableCollection<DateTimeBasedDataPoint>();

        /// <summary>
        /// Rebuilt from scratch on every Legacy2600 chart pass. Bound to a monospaced font so the
        /// padded columns line up.
        /// </summary>
        public string TextInformation_Legacy2600 { get; private set; } = string.Empty;
        /// <summary>
        /// Column width in characters for each "name: value" cell. Longer cells are not cut; they
        /// push the next column along.
        /// </summary>
        public int TextInformation_Legacy2600_PadLength { get; } = 35;

        //2600Hal
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2600H_MFC { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        /// <summary>
        /// The ten 2600H collections are filled only when CurrentDevice identifies as
        /// Instrument2600HMI. A 2600-type reply from any other device goes to the Legacy2600
        /// collections, so while one of those two families is drawn, the other family's collections
        /// keep whatever they held before.
        /// </summary>
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2600H_SpargeFlow { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2600H_PurgeFlow { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2600H_SpareFlow { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2600H_PMTHighVoltage { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        /// <summary>
        /// The lamp group here is the same four readings as in Legacy2600 (temperature, intensity
        /// and drive voltage), plus lamp current, which only the 2600H pass plots. Both families
        /// read them from the same StatusReturn2600_20_AD12 fields.
        /// </summary>
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2600H_LampTemperature { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2600H_LampIntensity { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2600H_LampDriveVoltage { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2600H_LampCurrent { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        /// <summary>
        /// This is the tenth and last 2600H series. A new series added after it also needs a block
        /// in _GenerateShowingChartData_2600H, a RemoveAt in its trim, a Clear in
        /// ClearUpExistingChartDataList and a name in Notify_2600H_ChartDataChanged.
        /// </summary>
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2600H_BaselineVoltage { get; } = new ObservableCollection<DateTimeBasedDataPoint>();

        /// <summary>
        /// Replaced on every 2600H pass by one line of ten measured-value cells and, when the
        /// status item is shown, a second line of six status cells. Assigning it raises nothing;
        /// the view reads it only after NotifyTextInformationChanged, which the caller runs once
        /// the chart pass ends.
        /// </summary>
        public string TextInformation_2600H { get; private set; } = string.Empty;
        /// <summary>
        /// At 35 characters per cell, the ten measured values take at least 350 characters on their
        /// line. PadRight never shortens text, so a cell longer than 35 characters is kept whole
        /// and pushes every later cell to the right.
        /// </summary>
        public int TextInformation_2600H_PadLength { get; } = 35;

        //2700 and later
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2700_PMTSignal { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        /// <summary>
        /// The sixteen 2700 collections are filled from
        /// StatusReturn2700_20_AD12ReturnAllProcessValue replies and share one Y axis and one
        /// autoscale peak. With autoscaling on, the largest visible value among them sets the axis
        /// top for all of them, whatever its kind. Temperatures, pressures, voltages and the flap
        /// angle are therefore drawn against the same scale.
        /// </summary>
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2700_TrapHeater { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2700_GCOven { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2700_Pyrolyzer { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2700_HeatedPlate { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2700_FlapAngle { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2700_LampDriveVoltage { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2700_LampCurrent { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        /// <summary>
        /// The three lamp readings come next in the 2700 pass and are trimmed with the rest. Their
        /// legend and Visible property names are shortened (LampDriveLegend, LampDrive) while the
        /// flag is Visible_2700_LampDriveVoltage, so match them by flag rather than by name.
        /// </summary>
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2700_LampBlockTemperature { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2700_PG1_TenaxPressure { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2700_PG2_GCPressure { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2700_PG3_InletPressure { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2700_WaterDetectVoltage { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2700_ACVoltage { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2700_ColdJunctionTemperature { get; } = new ObservableCollection<DateTimeBasedDataPoint>();
        /// <summary>
        /// This is the last of the sixteen 2700 series. Like the others, it must also appear in
        /// ClearUpExistingChartDataList, in the trim block of _GenerateShowingChartData_2700 and in
        /// Notify_2700_ChartDataChanged, or its length drifts apart from the rest.
        /// </summary>
        public ObservableCollection<DateTimeBasedDataPoint> ChartData_2700_WaterDetectChangeValue { get; } = new ObservableCollection<DateTimeBasedDataPoint>();

        /// <summary>
        /// On each 2700 poll this is first replaced by the valve and current-status text, then the
        /// process-value text is appended to it.
        /// </summary>
        public string TextInformation_2700 { get; private set; } = string.Empty;
        /// <summary>
        /// Cell width for the 2700 process values. It is also handed to ToStringForStatusPanel, so
        /// the current-status text and the process-value cells use the same 40-character width and
        /// line up in the monospaced font.
        /// </summary>
        public int TextInformation_2700_PadLength { get; } = 40;
        /// <summary>
        /// Passed to ValveOutputString as the per-valve cell width.
        /// </summary>
        public int TextInformation_Valve_2700_PadLength { get; } = 10;
        /// <summary>
        /// A fixed-pitch font is needed so the PadRight-based columns in the text readouts stay
        /// aligned.
        /// </summary>
        public FontFamily TextInformationFontFamily { get; private set; } = new FontFamily("Consolas");
        #endregion

        #region Constructor
        /// <summary>
        /// Registers the instance, fixes the history cap, then creates and starts the timer, in
        /// that order. A tick may store data, and storing compares the list with
        /// MaxNumberOfChartDataPoints, so the cap has to be set first. Example: a 60-minute maximum
        /// range and a 2-second minimum interval give 60 * (60 / 2) = 1800 entries. The division is
        /// integer, so a 7-second minimum gives 60 * 8 = 480, not 514.
        /// </summary>
        public UC_StatusPanelViewModel()
        {
            // Keeps a static reference to this instance so other code can reach the live panel,
            // for example to call the Safe* notify methods.
            SetCurrentStatusPanelViewModel(this);//维护对于本类的静态引用。

            //Limit how many DateTimePollingStepChartData can be saved in memory.
            this.MaxNumberOfChartDataPoints = MaxShowingDataRangeMinutesForSystemStatusPanel * (60 / MinPollingIntervalSecondsForSystemStatusPanel);

            // The initial interval comes from the persisted polling setting, clamped to its
            // allowed range by the getter.
            SequenceTimer = new System.Timers.Timer(this.PollingIntervalMilliseconds);
            // The handler is attached before Enabled is set, so the first elapsed event cannot be
            // missed. AutoReset keeps its default of true, so Elapsed fires every interval on pool
            // threads until the timer is disabled, whether or not the previous handler has
            // returned.
            SequenceTimer.Elapsed += TimerTick;
            // Starts polling immediately. The first tick comes one interval after construction,
            // not at once.
            SequenceTimer.Enabled = true;
        }
        #endregion

        #region Properties working with the global storage
        #region Property ForObservableObject ShowingDataRangeMinutes
        /// <summary>
        /// Fixed at construction. Changing the range or the interval later does not resize the
        /// stored history.
        /// </summary>
        private int MaxNumberOfChartDataPoints { get; init; }

        /// <summary>
        /// Stroke width used for a series that is switched on.
        /// </summary>
        public static double StrokeThicknessVisible { get { return 1.0; } }

        /// <summary>
        /// Stroke width used for a series that is switched off.
        /// </summary>
        public static double StrokeThicknessHidden { get { return 1.0; } }

        #region Strings For UI
        /// <summary>
        /// Fixed English captions for the view's menu and sliders. None of the Notify methods in
        /// this class raises them, because their values never change.
        /// </summary>
        public string ValvesMenuHeader { get { return "Valves"; } }

        public string ShowingRangeRangeSliderLabel { get { return "Chart Range (minutes)"; } }

        public string PollingIntervalRangeSliderLabel { get { return "Polling Interval (seconds)"; } }

        public string YAxisScaleRangeSliderLabel { get { return "Y Axis Scale Range"; } }

        public string YAxisScaleAutoScalingLabel { get { return "Auto Scale"; } }
        #endregion

        /// <summary>
        /// 绘图(chart)显示的数据，单位为minute，表示一个时间长度，从现在时刻往前延续数据。
        /// </summary>
        protected static int _ShowingDataRangeMinutes
        {
            // Values stored outside [Min, Max] are not clamped; the default replaces them.
            get
            {
                // Read from storage on every access, with no backing field. A value saved
                // elsewhere is seen at the next read, but bindings learn of it only when a change
                // event is raised. Example: with allowed minutes of 1 to 60, a stored 0 or 90
                // reads as the default, not as 1 or 60.
                int savedItemValue = AppTools.GetStatusPanelShowingDataRangeMinutes();
                if (savedItemValue < MinShowingDataRangeMinutesForSystemStatusPanel || savedItemValue > MaxShowingDataRangeMinutesForSystemStatusPanel)
                {
                    return DefaultShowingDataRangeMinutesForSystemStatusPanel;
                }
                return savedItemValue;
            }
            // Clamps to the allowed range before persisting, so storage never holds an
            // out-of-range value written through this path.
            set
            {
                // Unlike the getter, which falls back to the default, a write clamps to the
                // nearest bound. With bounds of 1 and 60, saving 90 stores 60 and saving 0 stores
                // 1, so a later read returns the bound and not the default.
                int valueToSave = value;

                if (valueToSave < MinShowingDataRangeMinutesForSystemStatusPanel)
                {
                    valueToSave = MinShowingDataRangeMinutesForSystemStatusPanel;
                }
                else if (valueToSave > MaxShowingDataRangeMinutesForSystemStatusPanel)
                {
                    valueToSave = MaxShowingDataRangeMinutesForSystemStatusPanel;
                }

                AppTools.SaveStatusPanelShowingDataRangeMinutes(valueToSave);
            }
        }

        /// <summary>
        /// 绘图(chart)显示的数据，单位为minute，表示一个时间长度，从现在时刻往前延续数据。
        /// </summary>
        public int ShowingDataRangeMinutes
        {
            // Goes through the static getter, so the bound range is whatever storage holds at the
            // moment of the read, checked against the bounds each time.
            get { return _ShowingDataRangeMinutes; }
            // Clamps here as well as in the static setter, then notifies Min/Max too, because the
            // window start depends on the length.
            set
            {
                // Clamps before calling the static setter, which clamps again; the second check
                // then never changes the value. Example: with bounds of 1 and 60, setting 0 stores
                // 1 and setting 90 stores 60. In either case the same three change events follow.
                if (value < MinShowingDataRangeMinutesForSystemStatusPanel)
                {
                    _ShowingDataRangeMinutes = MinShowingDataRangeMinutesForSystemStatusPanel;
                }
                else if (value > MaxShowingDataRangeMinutesForSystemStatusPanel)
                {
                    _ShowingDataRangeMinutes = MaxShowingDataRangeMinutesForSystemStatusPanel;
                }
                else
                {
                    _ShowingDataRangeMinutes = value;
                }

                // Raises the minutes together with both window ends, so the X axis rescales at
                // once instead of at the next poll. The stored history and
                // MaxNumberOfChartDataPoints stay as they are, so a longer range can only show
                // points that the cap still holds.
                this.NotifyShowingDataRangeMinutesChanged();
            }
        }

        #region Property aboutChart Range 有效数据绘图范围
        private DateTime _ShowingDataRangeMin
        {
            // Window start = now minus the range length. For example, with a 10 minute range at
            // 12:30 this gives 12:20. It is recomputed on every read, so it slides with the clock.
            get { return this.ShowingDataRangeMax.AddMinutes((0 - this.ShowingDataRangeMinutes)); }
        }
        /// <summary>
        /// Min and Max each call DateTime.Now on their own, so two reads by the same binding pass
        /// can be a few ticks apart. The chart passes read ShowingDataRangeMin.Ticks once per pass,
        /// so every series in one pass uses the same cut-off.
        /// </summary>
        public DateTime ShowingDataRangeMin
        {
            get { return _ShowingDataRangeMin; }
        }

        private DateTime _ShowingDataRangeMax
        {
            // The window always ends at the moment of reading, so the chart's right edge tracks
            // wall-clock time.
            get { return DateTime.Now; }
        }
        /// <summary>
        /// Raised together with Min by NotifyShowingDataRangeMinutesChanged, which every chart pass
        /// calls. The right edge is therefore refreshed once per poll, not continuously.
        /// </summary>
        public DateTime ShowingDataRangeMax
        {
            get { return _ShowingDataRangeMax; }
        }
        #endregion

        /// <summary>
        /// Every read goes back to the registry and every write saves to it, so no copy is cached
        /// in this class.
        /// </summary>
        private static StatusPanelItemsHideShowSettings _CurrentStatusPanelItemsHideShowSettings
        {
            get
            {
                // Each read is a storage access on the calling thread. The chart passes run on the
                // UI thread and read HideShowSettings once per series, plus once per valve in the
                // 2700 valve text, so several of these reads happen there on every poll.
                return AppTools.GetStatusPanelItemsHideShowSettingsFromRegistry();
            }
            set
            {
                // Saves the whole settings object. The setter raises no change event itself;
                // bindings re-read the visibility flags when the Notify methods for the showing
                // options run.
                AppTools.SaveStatusPanelItemsHideShowSettingsToRegistry(value);
            }
        }

        /// <summary>
        /// Each access to HideShowSettings re-reads the stored settings. The chart passes read it
        /// once per series per tick.
        /// </summary>
        public StatusPanelItemsHideShowSettings HideShowSettings
        {
            get { return _CurrentStatusPanelItemsHideShowSettings; }
            set
            {
                // Forwards to the static setter. Because the getter loads from storage again, a
                // read right after this set returns what storage now holds, not necessarily the
                // same instance that was passed in.
                _CurrentStatusPanelItemsHideShowSettings = value;
            }
        }

        #region AutoScaling

        /// <summary>
        /// 当自动缩放时候，取初始的Y轴范围的下限值，一般来说为0
        /// </summary>
        private double AutoScaling_YAxisRangeLow { get { return 0.0; } }
        /// <summary>
        /// 当自动缩放时候，取初始的Y轴范围的上限值的比例，因为这个值为当前数据列表的最大值，会略小，用此值调整一下，会看到更方便
        /// </summary>
        private double AutoScaling_YAxisRangeHighShowingRatio { get { return 1.3; } }

        /// <summary>
        /// A stored value outside the allowed low range falls back to the default, not to the
        /// nearest bound.
        /// </summary>
        public double YScaleRangeLow
        {
            get
            {
                // The setter stores any value unchanged, so bounds apply only when reading. Each
                // autoscale pass writes AutoScaling_YAxisRangeLow (0.0) through the setter, and
                // this getter returns it only if 0 lies inside the allowed low range.
                double settingValues = AppTools.GetStatusPanelChart_YAxisMin();
                if (settingValues < MinYScaleRange_Low_ForSystemStatusPanel || settingValues > MaxYScaleRange_Low_ForSystemStatusPanel)
                {
                    settingValues = DefaultYScaleRange_Low_ForSystemStatusPanel;
                }
                return settingValues;
            }
            set
            {
                // Like the other scale setters, this raises no change event.
                // NotifyChartScaleSettingsChanged or ChangeChartYScalingSettings must follow for
                // the axis to rebind.
                AppTools.SaveStatusPanelChart_YAxisMin(value);
            }
        }

        /// <summary>
        /// The upper cap applies only when auto-scaling is off. That lets the autoscaled top, which
        /// is max * 1.3, exceed the manual maximum. Values below the minimum always fall back to
        /// the default.
        /// </summary>
        public double YScaleRangeHigh
        {
            get
            {
                // Example: with autoscaling on and a visible peak of 80, the pass stores 104, and
                // this getter returns 104 even when it is above the manual maximum. Once
                // autoscaling is off, the same stored 104 is capped at the manual maximum on read.
                // If MintYScaleRange_High_ForSystemStatusPanel is above 0, a stored top below it,
                // such as the 0 written when no series is visible, reads as the default.
                double settingsValueOfYScaleRangeHigh = AppTools.GetStatusPanelChart_YAxisMax();
                if (settingsValueOfYScaleRangeHigh < MintYScaleRange_High_ForSystemStatusPanel)
                {
                    settingsValueOfYScaleRangeHigh = DefaultYScaleRange_High_ForSystemStatusPanel;
                }
                else if (!this.YScaleAutoScaling && settingsValueOfYScaleRangeHigh > MaxYScaleRange_High_ForSystemStatusPanel)
                {
                    settingsValueOfYScaleRangeHigh = MaxYScaleRange_High_ForSystemStatusPanel;
                }
                return settingsValueOfYScaleRangeHigh;
            }
            set
            {
                // Stores the raw value without bounds. Autoscale passes write here on every poll,
                // so while autoscaling is on the stored top follows the data and replaces any
                // value the user set by hand.
                AppTools.SaveStatusPanelChart_YAxisMax(value);
            }
        }

        /// <summary>
        /// Any non-empty error from reading the setting makes the default win over the returned
        /// value.
        /// </summary>
        public bool YScaleAutoScaling
        {
            get
            {
                // Read once per visible series in each pass, once more in
                // _GenerateShowingChartData and again inside the YScaleRangeHigh getter. A single
                // poll therefore reads this setting from storage several times.
                var result = AppTools.GetStatusChart_AutoScaleSetting(out string error);
                if (!string.IsNullOrWhiteSpace(error))
                {
                    result = DefaultStatusPanelYScaleAutoScaling;
                }
                return result;
            }
            set
            {
                // The out message is ignored, so a failed save leaves the previous stored value in
                // effect.
                AppTools.SaveStatusChart_AutoScaleSetting(value, out string outMessage);
            }
        }
        #endregion

        #region PollingIntervalSeconds 数据轮询过程，每次轮询的时间间隔

        /// <summary>
        /// Same pattern as the range setting: out-of-range stored values read as the default, and
        /// writes are clamped.
        /// </summary>
        protected static int _PollingIntervalSeconds
        {
            get
            {
                // Example: with an allowed interval of 1 to 60 seconds and a stored 0, reads give
                // the default. The timer built in the constructor then starts at the default
                // interval, not at 1 second.
                int savedItemValue = AppTools.GetStatusPanelPollingIntervalSeconds();
                if (savedItemValue < MinPollingIntervalSecondsForSystemStatusPanel || savedItemValue > MaxPollingIntervalSecondsForSystemStatusPanel)
                {
                    return DefaultPollingIntervalSecondsForSystemStatusPanel;
                }
                return savedItemValue;
            }
            set
            {
                // A write clamps to the nearest bound, so after a write through this path the
                // getter's fallback to the default no longer applies.
                int valueToSave = value;

                if (valueToSave < MinPollingIntervalSecondsForSystemStatusPanel)
                {
                    valueToSave = MinPollingIntervalSecondsForSystemStatusPanel;
                }
                else if (valueToSave > MaxPollingIntervalSecondsForSystemStatusPanel)
                {
                    valueToSave = MaxPollingIntervalSecondsForSystemStatusPanel;
                }

                AppTools.SaveStatusPanelPollingIntervalSeconds(valueToSave);
            }
        }

        /// <summary>
        /// Clamps, persists, then retimes the running timer so a new interval applies from the next
        /// tick.
        /// </summary>
        public int PollingIntervalSeconds
        {
            get { return _PollingIntervalSeconds; }
            set
            {
                // Clamps, saves through the static setter, then retimes.
                // PollingIntervalMilliseconds reads the interval back from storage, so the timer
                // gets exactly what was saved. Example: with a 1-second minimum, setting 0 saves 1
                // and the timer interval becomes 1000 ms.
                if (value < MinPollingIntervalSecondsForSystemStatusPanel)
                {
                    _PollingIntervalSeconds = MinPollingIntervalSecondsForSystemStatusPanel;
                }
                else if (value > MaxPollingIntervalSecondsForSystemStatusPanel)
                {
                    _PollingIntervalSeconds = MaxPollingIntervalSecondsForSystemStatusPanel;
                }
                else
                {
                    _PollingIntervalSeconds = value;
                }
                // The timer is still null while the constructor evaluates
                // PollingIntervalMilliseconds, before SequenceTimer is assigned.
                if (SequenceTimer != null)
                {
                    // Changing Interval on an enabled System.Timers.Timer restarts its countdown.
                    // The next tick comes one full new interval after the change, not on the old
                    // schedule.
                    SequenceTimer.Interval = this.PollingIntervalMilliseconds;
                }
                this.NotifyPollingIntervalSecondsChanged();
            }
        }

        /// <summary>
        /// Seconds to milliseconds, for example 5 s → 5000.0 ms for Timer.Interval.
        /// </summary>
        public double PollingIntervalMilliseconds
        {
            get { return this.PollingIntervalSeconds * 1000; }
        }
        #endregion
        #endregion
        #endregion

        #region Chart's Labels

        /// <summary>
        /// Each chart label is the matching hide/show name, so a legend entry and the setting that
        /// toggles it show the same text.
        /// </summary>
        public static string ChartLabel_Legacy2600_MFC { get { return StatusPanelItemsHideShowSettings.HideShowName_Legacy2600_MFC; } }
        public static string ChartLabel_Legacy2600_PumpSpeed { get { return StatusPanelItemsHideShowSettings.HideShowName_Legacy2600_PumpSpeed; } }
        public static string ChartLabel_Legacy2600_PumpCurrent { get { return StatusPanelItemsHideShowSettings.HideShowName_Legacy2600_PumpCurrent; } }
        public static string ChartLabel_Legacy2600_LampTemperature { get { return StatusPanelItemsHideShowSettings.HideShowName_Legacy2600_LampTemperature; } }
        public static string ChartLabel_Legacy2600_LampIntensity { get { return StatusPanelItemsHideShowSettings.HideShowName_Legacy2600_LampIntensity; } }
        public static string ChartLabel_Legacy2600_LampDriveVoltage { get { return StatusPanelItemsHideShowSettings.HideShowName_Legacy2600_LampDriveVoltage; } }
        public static string ChartLabel_Legacy2600_TheLastAD24ReadingVoltage { get { return StatusPanelItemsHideShowSettings.HideShowName_Legacy2600_TheLastAD24ReadingVoltage; } }
        public static string ChartLabel_2700_PMTSignal { get { return StatusPanelItemsHideShowSettings.HideShowName2700_PMTSignal; } }
        public static string ChartLabel_2700_TrapHeater { get { return StatusPanelItemsHideShowSettings.HideShowName2700_TrapHeater; } }
        public static string ChartLabel_2700_GCOven { get { return StatusPanelItemsHideShowSettings.HideShowName2700_GCOven; } }
        public static string ChartLabel_2700_Pyrolyzer { get { return StatusPanelItemsHideShowSettings.HideShowName2700_Pyrolyzer; } }
        public static string ChartLabel_2700_HeatedPlate { get { return StatusPanelItemsHideShowSettings.HideShowName2700_HeatedPlate; } }
        public static string ChartLabel_2700_FlapAngle { get { return StatusPanelItemsHideShowSettings.HideShowName2700_FlapAngle; } }
        public static string ChartLabel_2700_LampDriveVoltage { get { return StatusPanelItemsHideShowSettings.HideShowName2700_LampDriveVoltage; } }
        public static string ChartLabel_2700_LampCurrent { get { return StatusPanelItemsHideShowSettings.HideShowName2700_LampCurrent; } }
        public static string ChartLabel_2700_LampBlockTemperature { get { return StatusPanelItemsHideShowSettings.HideShowName2700_LampBlockTemperature; } }
        public static string ChartLabel_2700_PG1_TenaxPressure { get { return StatusPanelItemsHideShowSettings.HideShowName2700_PG1_TenaxPressure; } }
        public static string ChartLabel_2700_PG2_GCPressure { get { return StatusPanelItemsHideShowSettings.HideShowName2700_PG2_GCPressure; } }
        public static string ChartLabel_2700_PG3_InletPressure { get { return StatusPanelItemsHideShowSettings.HideShowName2700_PG3_InletPressure; } }
        public static string ChartLabel_2700_WaterDetectVoltage { get { return StatusPanelItemsHideShowSettings.HideShowName2700_WaterDetectVoltage; } }
        public static string ChartLabel_2700_ACVoltage { get { return StatusPanelItemsHideShowSettings.HideShowName2700_ACVoltage; } }
        public static string ChartLabel_2700_ColdJunctionTemperature { get { return StatusPanelItemsHideShowSettings.HideShowName2700_ColdJunctionTemperature; } }
        public static string ChartLabel_2700_WaterDetectChangeValue { get { return StatusPanelItemsHideShowSettings.HideShowName2700_WaterDetectChangeValue; } }

        /// <summary>
        /// The 2600H labels follow the same rule: each returns its HideShowName_2600H constant, so
        /// renaming a hide/show name renames the legend entry too.
        /// </summary>
        public static string ChartLabel_2600H_MFC { get { return StatusPanelItemsHideShowSettings.HideShowName_2600H_MFC; } }
        public static string ChartLabel_2600H_SpargeFlow { get { return StatusPanelItemsHideShowSettings.HideShowName_2600H_SpargeFlow; } }
        public static string ChartLabel_2600H_PurgeFlow { get { return StatusPanelItemsHideShowSettings.HideShowName_2600H_PurgeFlow; } }
        public static string ChartLabel_2600H_SpareFlow { get { return StatusPanelItemsHideShowSettings.HideShowName_2600H_SpareFlow; } }
        public static string ChartLabel_2600H_PMTHighVoltage { get { return StatusPanelItemsHideShowSettings.HideShowName_2600H_PMTHighVoltage; } }
        public static string ChartLabel_2600H_LampTemperature { get { return StatusPanelItemsHideShowSettings.HideShowName_2600H_LampTemperature; } }
        public static string ChartLabel_2600H_LampIntensity { get { return StatusPanelItemsHideShowSettings.HideShowName_2600H_LampIntensity; } }
        public static string ChartLabel_2600H_LampDriveVoltage { get { return StatusPanelItemsHideShowSettings.HideShowName_2600H_LampDriveVoltage; } }
        public static string ChartLabel_2600H_LampCurrent { get { return StatusPanelItemsHideShowSettings.HideShowName_2600H_LampCurrent; } }
        public static string ChartLabel_2600H_BaselineVoltage { get { return StatusPanelItemsHideShowSettings.HideShowName_2600H_BaselineVoltage; } }
        #endregion

        #region Legacy2600 Series
        /// <summary>
        /// Tells the bindings that the Legacy2600 collections changed. It also re-raises the window
        /// properties so the X axis moves with the new data.
        /// </summary>
        private void Notify_Legacy2600_ChartDataChanged()
        {
            // Names are passed as plain strings and the compiler does not check them. Renaming a
            // collection without changing its string here silently stops that change event.
            this.OnPropertyChanged("ChartData_Legacy2600_MFC");
            this.OnPropertyChanged("ChartData_Legacy2600_LampTemperature");
            this.OnPropertyChanged("ChartData_Legacy2600_LampIntensity");
            this.OnPropertyChanged("ChartData_Legacy2600_LampDriveVoltage");
            this.OnPropertyChanged("ChartData_Legacy2600_TheLastAD24ReadingVoltage");
            this.NotifyShowingDataRangeMinutesChanged();
        }

        #region Chart Colors for Curves

        /// <summary>
        /// IsCurrentThemeLight is read each time a brush is fetched. A theme switch shows only
        /// after NotifyChartColorChanged makes the bindings fetch again.
        /// </summary>
        public Brush BorderBrushColor_ChartData_Legacy2600_MFC { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(0) : UIConstants.GetDarkColorBrush(0); } }
        public Brush BorderBrushColor_ChartData_Legacy2600_LampTemperature { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(3) : UIConstants.GetDarkColorBrush(3); } }
        public Brush BorderBrushColor_ChartData_Legacy2600_LampIntensity { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(4) : UIConstants.GetDarkColorBrush(4); } }
        public Brush BorderBrushColor_ChartData_Legacy2600_LampDriveVoltage { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(5) : UIConstants.GetDarkColorBrush(5); } }
        public Brush BorderBrushColor_ChartData_Legacy2600_TheLastAD24ReadingVoltage { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(6) : UIConstants.GetDarkColorBrush(6); } }
        #endregion

        #region Visible
        /// <summary>
        /// These flags load the settings from storage on every get. NotifyShowingOptionsChanged
        /// raises them, the chart passes do not, so a visibility change saved elsewhere appears
        /// only after that notify runs.
        /// </summary>
        public bool Visible_ChartData_Legacy2600_MFC { get { return HideShowSettings.Visible_Legacy2600_MFC; } }
        public bool Visible_ChartData_Legacy2600_LampTemperature { get { return HideShowSettings.Visible_Legacy2600_LampTemperature; } }
        public bool Visible_ChartData_Legacy2600_LampIntensity { get { return HideShowSettings.Visible_Legacy2600_LampIntensity; } }
        public bool Visible_ChartData_Legacy2600_LampDriveVoltage { get { return HideShowSettings.Visible_Legacy2600_LampDriveVoltage; } }
        public bool Visible_ChartData_Legacy2600_TheLastAD24ReadingVoltage { get { return HideShowSettings.Visible_Legacy2600_TheLastAD24ReadingVoltage; } }
        #endregion

        #endregion

        #region 2700 and later Series
        /// <summary>
        /// Returns the visibility names as strings, Collapsed when hidden, so the legend entry
        /// takes no space.
        /// </summary>
        public string Visibility_ChartData_2700_PMTSignalLegend
        {
            get
            {
                if (HideShowSettings.Visible_2700_PMTSignal == false)
                {
                    return UIConstants.VisibilityCollapsed;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public string Visibility_ChartData_2700_TrapHeaterLegend
        {
            get
            {
                if (HideShowSettings.Visible_2700_TrapHeater == false)
                {
                    return UIConstants.VisibilityCollapsed;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public string Visibility_ChartData_2700_GCOvenLegend
        {
            get
            {
                if (HideShowSettings.Visible_2700_GCOven == false)
                {
                    return UIConstants.VisibilityCollapsed;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public string Visibility_ChartData_2700_PyrolyzerLegend
        {
            get
            {
                if (HideShowSettings.Visible_2700_Pyrolyzer == false)
                {
                    return UIConstants.VisibilityCollapsed;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public string Visibility_ChartData_2700_HeatedPlateLegend
        {
            get
            {
                if (HideShowSettings.Visible_2700_HeatedPlate == false)
                {
                    return UIConstants.VisibilityCollapsed;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public string Visibility_ChartData_2700_FlapAngleLegend
        {
            get
            {
                if (HideShowSettings.Visible_2700_FlapAngle == false)
                {
                    return UIConstants.VisibilityCollapsed;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        /// <summary>
        /// The name ends in LampDriveLegend while the flag is Visible_2700_LampDriveVoltage.
        /// NotifyShowingOptionsChanged raises it under this shorter name, so both have to change
        /// together.
        /// </summary>
        public string Visibility_ChartData_2700_LampDriveLegend
        {
            get
            {
                if (HideShowSettings.Visible_2700_LampDriveVoltage == false)
                {
                    return UIConstants.VisibilityCollapsed;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public string Visibility_ChartData_2700_LampCurrentLegend
        {
            get
            {
                if (HideShowSettings.Visible_2700_LampCurrent == false)
                {
                    return UIConstants.VisibilityCollapsed;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public string Visibility_ChartData_2700_LampBlockTemperatureLegend
        {
            get
            {
                if (HideShowSettings.Visible_2700_LampBlockTemperature == false)
                {
                    return UIConstants.VisibilityCollapsed;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public string Visibility_ChartData_2700_PG1_TenaxPressureLegend
        {
            get
            {
                if (HideShowSettings.Visible_2700_PG1_TenaxPressure == false)
                {
                    return UIConstants.VisibilityCollapsed;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public string Visibility_ChartData_2700_PG2_GCPressureLegend
        {
            get
            {
                if (HideShowSettings.Visible_2700_PG2_GCPressure == false)
                {
                    return UIConstants.VisibilityCollapsed;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public string Visibility_ChartData_2700_PG3_InletPressureLegend
        {
            get
            {
                if (HideShowSettings.Visible_2700_PG3_InletPressure == false)
                {
                    return UIConstants.VisibilityCollapsed;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public string Visibility_ChartData_2700_WaterDetectVoltageLegend
        {
            get
            {
                if (HideShowSettings.Visible_2700_WaterDetectVoltage == false)
                {
                    return UIConstants.VisibilityCollapsed;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public string Visibility_ChartData_2700_ACVoltageLegend
        {
            get
            {
                if (HideShowSettings.Visible_2700_ACVoltage == false)
                {
                    return UIConstants.VisibilityCollapsed;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public string Visibility_ChartData_2700_ColdJunctionTemperatureLegend
        {
            get
            {
                if (HideShowSettings.Visible_2700_ColdJunctionTemperature == false)
                {
                    return UIConstants.VisibilityCollapsed;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public string Visibility_ChartData_2700_WaterDetectChangeValueLegend
        {
            get
            {
                if (HideShowSettings.Visible_2700_WaterDetectChangeValue == false)
                {
                    return UIConstants.VisibilityCollapsed;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }

        #region Chart Colors for Curves

        /// <summary>
        /// Like every brush here, the colour is picked by palette index from the light or dark set.
        /// Two series in different families can share an index, because only one family is drawn
        /// from a given reply.
        /// </summary>
        public Brush BorderBrushColor_ChartData_2700_PMTSignal { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(7) : UIConstants.GetDarkColorBrush(7); } }
        public Brush BorderBrushColor_ChartData_2700_TrapHeater { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(0) : UIConstants.GetDarkColorBrush(0); } }
        public Brush BorderBrushColor_ChartData_2700_GCOven { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(1) : UIConstants.GetDarkColorBrush(1); } }
        public Brush BorderBrushColor_ChartData_2700_Pyrolyzer { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(2) : UIConstants.GetDarkColorBrush(2); } }
        public Brush BorderBrushColor_ChartData_2700_HeatedPlate { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(3) : UIConstants.GetDarkColorBrush(3); } }
        public Brush BorderBrushColor_ChartData_2700_FlapAngle { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(6) : UIConstants.GetDarkColorBrush(6); } }
        public Brush BorderBrushColor_ChartData_2700_LampDriveVoltage { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(8) : UIConstants.GetDarkColorBrush(8); } }
        public Brush BorderBrushColor_ChartData_2700_LampCurrent { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(9) : UIConstants.GetDarkColorBrush(9); } }
        public Brush BorderBrushColor_ChartData_2700_LampBlockTemperature { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(10) : UIConstants.GetDarkColorBrush(10); } }
        public Brush BorderBrushColor_ChartData_2700_PG1_TenaxPressure { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(11) : UIConstants.GetDarkColorBrush(11); } }
        public Brush BorderBrushColor_ChartData_2700_PG2_GCPressure { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(12) : UIConstants.GetDarkColorBrush(12); } }
        public Brush BorderBrushColor_ChartData_2700_PG3_InletPressure { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(13) : UIConstants.GetDarkColorBrush(13); } }
        public Brush BorderBrushColor_ChartData_2700_WaterDetectVoltage { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(14) : UIConstants.GetDarkColorBrush(14); } }
        public Brush BorderBrushColor_ChartData_2700_ACVoltage { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(15) : UIConstants.GetDarkColorBrush(15); } }
        public Brush BorderBrushColor_ChartData_2700_ColdJunctionTemperature { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(16) : UIConstants.GetDarkColorBrush(16); } }
        public Brush BorderBrushColor_ChartData_2700_WaterDetectChangeValue { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(17) : UIConstants.GetDarkColorBrush(17); } }
        #endregion

        #region Visible
        /// <summary>
        /// Storage-backed flags for the 2700 curves. The chart pass reads the same flags again to
        /// decide which series feed the autoscale peak and which get a text cell.
        /// </summary>
        public bool Visible_ChartData_2700_PMTSignal { get { return HideShowSettings.Visible_2700_PMTSignal; } }
        public bool Visible_ChartData_2700_TrapHeater { get { return HideShowSettings.Visible_2700_TrapHeater; } }
        public bool Visible_ChartData_2700_GCOven { get { return HideShowSettings.Visible_2700_GCOven; } }
        public bool Visible_ChartData_2700_Pyrolyzer { get { return HideShowSettings.Visible_2700_Pyrolyzer; } }
        public bool Visible_ChartData_2700_HeatedPlate { get { return HideShowSettings.Visible_2700_HeatedPlate; } }
        public bool Visible_ChartData_2700_FlapAngle { get { return HideShowSettings.Visible_2700_FlapAngle; } }
        /// <summary>
        /// Named LampDrive but reads Visible_2700_LampDriveVoltage. NotifyShowingOptionsChanged
        /// raises it under this name, so a rename must update both.
        /// </summary>
        public bool Visible_ChartData_2700_LampDrive { get { return HideShowSettings.Visible_2700_LampDriveVoltage; } }
        public bool Visible_ChartData_2700_LampCurrent { get { return HideShowSettings.Visible_2700_LampCurrent; } }
        public bool Visible_ChartData_2700_LampBlockTemperature { get { return HideShowSettings.Visible_2700_LampBlockTemperature; } }
        public bool Visible_ChartData_2700_PG1_TenaxPressure { get { return HideShowSettings.Visible_2700_PG1_TenaxPressure; } }
        public bool Visible_ChartData_2700_PG2_GCPressure { get { return HideShowSettings.Visible_2700_PG2_GCPressure; } }
        public bool Visible_ChartData_2700_PG3_InletPressure { get { return HideShowSettings.Visible_2700_PG3_InletPressure; } }
        public bool Visible_ChartData_2700_WaterDetectVoltage { get { return HideShowSettings.Visible_2700_WaterDetectVoltage; } }
        public bool Visible_ChartData_2700_ACVoltage { get { return HideShowSettings.Visible_2700_ACVoltage; } }
        public bool Visible_ChartData_2700_ColdJunctionTemperature { get { return HideShowSettings.Visible_2700_ColdJunctionTemperature; } }
        public bool Visible_ChartData_2700_WaterDetectChangeValue { get { return HideShowSettings.Visible_2700_WaterDetectChangeValue; } }
        #endregion

        #region notification
        /// <summary>
        /// Includes the window properties so the time axis follows DateTime.Now after each point is
        /// added.
        /// </summary>
        private void Notify_2700_ChartDataChanged()
        {
            // ObservableCollection already reports each Add and RemoveAt as it happens. These
            // property events come on top of that, after the pass has added and trimmed, and make
            // bindings that read a collection as a whole fetch it again. The order of the names
            // does not matter.
            this.OnPropertyChanged("ChartData_2700_TrapHeater");
            this.OnPropertyChanged("ChartData_2700_GCOven");
            this.OnPropertyChanged("ChartData_2700_Pyrolyzer");
            this.OnPropertyChanged("ChartData_2700_HeatedPlate");
            this.OnPropertyChanged("ChartData_2700_FlapAngle");
            this.OnPropertyChanged("ChartData_2700_PMTSignal");
            this.OnPropertyChanged("ChartData_2700_LampDriveVoltage");
            this.OnPropertyChanged("ChartData_2700_LampCurrent");
            this.OnPropertyChanged("ChartData_2700_LampBlockTemperature");
            this.OnPropertyChanged("ChartData_2700_PG1_TenaxPressure");
            this.OnPropertyChanged("ChartData_2700_PG2_GCPressure");
            this.OnPropertyChanged("ChartData_2700_PG3_InletPressure");
            this.OnPropertyChanged("ChartData_2700_WaterDetectVoltage");
            this.OnPropertyChanged("ChartData_2700_ACVoltage");
            this.OnPropertyChanged("ChartData_2700_ColdJunctionTemperature");
            this.OnPropertyChanged("ChartData_2700_WaterDetectChangeValue");
            this.NotifyShowingDataRangeMinutesChanged();
        }
        #endregion

        #endregion

        #region 2600Hal Series
        /// <summary>
        /// Called at the end of each 2600H pass and by RefreshView. It raises the ten 2600H
        /// collection names, then the range properties, so the 2600H chart's X window moves forward
        /// with each poll like the other families.
        /// </summary>
        private void Notify_2600H_ChartDataChanged()
        {
            this.OnPropertyChanged("ChartData_2600H_MFC");
            this.OnPropertyChanged("ChartData_2600H_SpargeFlow");
            this.OnPropertyChanged("ChartData_2600H_PurgeFlow");
            this.OnPropertyChanged("ChartData_2600H_SpareFlow");
            this.OnPropertyChanged("ChartData_2600H_PMTHighVoltage");
            this.OnPropertyChanged("ChartData_2600H_LampTemperature");
            this.OnPropertyChanged("ChartData_2600H_LampIntensity");
            this.OnPropertyChanged("ChartData_2600H_LampDriveVoltage");
            this.OnPropertyChanged("ChartData_2600H_LampCurrent");
            this.OnPropertyChanged("ChartData_2600H_BaselineVoltage");

            this.NotifyShowingDataRangeMinutesChanged();
        }

        #region Brush
        /// <summary>
        /// The ten 2600H series use palette entries 0 to 9 in declaration order. Legacy2600 and
        /// 2700 reuse some of the same entries.
        /// </summary>
        public Brush BorderBrushColor_ChartData_2600H_MFC { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(0) : UIConstants.GetDarkColorBrush(0); } }
        public Brush BorderBrushColor_ChartData_2600H_SpargeFlow { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(1) : UIConstants.GetDarkColorBrush(1); } }
        public Brush BorderBrushColor_ChartData_2600H_PurgeFlow { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(2) : UIConstants.GetDarkColorBrush(2); } }
        public Brush BorderBrushColor_ChartData_2600H_SpareFlow { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(3) : UIConstants.GetDarkColorBrush(3); } }
        public Brush BorderBrushColor_ChartData_2600H_PMTHighVoltage { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(4) : UIConstants.GetDarkColorBrush(4); } }
        public Brush BorderBrushColor_ChartData_2600H_LampTemperature { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(5) : UIConstants.GetDarkColorBrush(5); } }
        public Brush BorderBrushColor_ChartData_2600H_LampIntensity { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(6) : UIConstants.GetDarkColorBrush(6); } }
        public Brush BorderBrushColor_ChartData_2600H_LampDriveVoltage { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(7) : UIConstants.GetDarkColorBrush(7); } }
        public Brush BorderBrushColor_ChartData_2600H_LampCurrent { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(8) : UIConstants.GetDarkColorBrush(8); } }
        public Brush BorderBrushColor_ChartData_2600H_BaselineVoltage { get { return IsCurrentThemeLight ? UIConstants.GetLightColorBrush(9) : UIConstants.GetDarkColorBrush(9); } }
        #endregion

        #region Visible
        #region 2600H
        /// <summary>
        /// Storage-backed flags for the 2600H curves. In the 2600H pass they only decide whether a
        /// series feeds the autoscale peak, because its text always lists every value.
        /// </summary>
        public bool Visible_ChartData_2600H_MFC { get { return HideShowSettings.Visible_2600H_MFC; } }
        public bool Visible_ChartData_2600H_SpargeFlow { get { return HideShowSettings.Visible_2600H_SpargeFlow; } }
        public bool Visible_ChartData_2600H_PurgeFlow { get { return HideShowSettings.Visible_2600H_PurgeFlow; } }
        public bool Visible_ChartData_2600H_SpareFlow { get { return HideShowSettings.Visible_2600H_SpareFlow; } }
        public bool Visible_ChartData_2600H_PMTHighVoltage { get { return HideShowSettings.Visible_2600H_PMTHighVoltage; } }
        public bool Visible_ChartData_2600H_LampTemperature { get { return HideShowSettings.Visible_2600H_LampTemperature; } }
        public bool Visible_ChartData_2600H_LampIntensity { get { return HideShowSettings.Visible_2600H_LampIntensity; } }
        public bool Visible_ChartData_2600H_LampDriveVoltage { get { return HideShowSettings.Visible_2600H_LampDriveVoltage; } }
        public bool Visible_ChartData_2600H_LampCurrent { get { return HideShowSettings.Visible_2600H_LampCurrent; } }
        public bool Visible_ChartData_2600H_BaselineVoltage { get { return HideShowSettings.Visible_2600H_BaselineVoltage; } }
        /// <summary>
        /// StatusOf2600H has no curve behind it. It only decides whether the second line of six
        /// status cells is appended to TextInformation_2600H.
        /// </summary>
        public bool Visible_ChartData_2600H_StatusOf2600H { get { return HideShowSettings.Visible_2600H_StatusOf2600H; } }
        #endregion
        #endregion
        #endregion

        #region Strokes Of Chart
        //Legacy2600
        public double StorkThickness_ChartData_Legacy2600_MFC { get { return HideShowSettings.Visible_Legacy2600_MFC ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_Legacy2600_LampTemperature { get { return HideShowSettings.Visible_Legacy2600_LampTemperature ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_Legacy2600_LampIntensity { get { return HideShowSettings.Visible_Legacy2600_LampIntensity ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_Legacy2600_LampDriveVoltage { get { return HideShowSettings.Visible_Legacy2600_LampDriveVoltage ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_Legacy2600_TheLastAD24ReadingVoltage { get { return HideShowSettings.Visible_Legacy2600_TheLastAD24ReadingVoltage ? StrokeThicknessVisible : StrokeThicknessHidden; } }

        //n2600H
        public double StorkThickness_ChartData_2600H_MFC { get { return HideShowSettings.Visible_2600H_MFC ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2600H_SpargeFlow { get { return HideShowSettings.Visible_2600H_SpargeFlow ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2600H_PurgeFlow { get { return HideShowSettings.Visible_2600H_PurgeFlow ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2600H_SpareFlow { get { return HideShowSettings.Visible_2600H_SpareFlow ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2600H_PMTHighVoltage { get { return HideShowSettings.Visible_2600H_PMTHighVoltage ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2600H_LampTemperature { get { return HideShowSettings.Visible_2600H_LampTemperature ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2600H_LampIntensity { get { return HideShowSettings.Visible_2600H_LampIntensity ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2600H_LampDriveVoltage { get { return HideShowSettings.Visible_2600H_LampDriveVoltage ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2600H_LampCurrent { get { return HideShowSettings.Visible_2600H_LampCurrent ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2600H_BaselineVoltage { get { return HideShowSettings.Visible_2600H_BaselineVoltage ? StrokeThicknessVisible : StrokeThicknessHidden; } }

        //2700 and later
        public double StorkThickness_ChartData_2700_PMTSignal { get { return HideShowSettings.Visible_2700_PMTSignal ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2700_TrapHeater { get { return HideShowSettings.Visible_2700_TrapHeater ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2700_GCOven { get { return HideShowSettings.Visible_2700_GCOven ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2700_Pyrolyzer { get { return HideShowSettings.Visible_2700_Pyrolyzer ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2700_HeatedPlate { get { return HideShowSettings.Visible_2700_HeatedPlate ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2700_FlapAngle { get { return HideShowSettings.Visible_2700_FlapAngle ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2700_LampDriveVoltage { get { return HideShowSettings.Visible_2700_LampDriveVoltage ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2700_LampCurrent { get { return HideShowSettings.Visible_2700_LampCurrent ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2700_LampBlockTemperature { get { return HideShowSettings.Visible_2700_LampBlockTemperature ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2700_PG1_TenaxPressure { get { return HideShowSettings.Visible_2700_PG1_TenaxPressure ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2700_PG2_GCPressure { get { return HideShowSettings.Visible_2700_PG2_GCPressure ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2700_PG3_InletPressure { get { return HideShowSettings.Visible_2700_PG3_InletPressure ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2700_WaterDetectVoltage { get { return HideShowSettings.Visible_2700_WaterDetectVoltage ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2700_ACVoltage { get { return HideShowSettings.Visible_2700_ACVoltage ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2700_ColdJunctionTemperature { get { return HideShowSettings.Visible_2700_ColdJunctionTemperature ? StrokeThicknessVisible : StrokeThicknessHidden; } }
        public double StorkThickness_ChartData_2700_WaterDetectChangeValue { get { return HideShowSettings.Visible_2700_WaterDetectChangeValue ? StrokeThicknessVisible : StrokeThicknessHidden; } }

        /// <summary>
        /// Shows a unit only when all curves for the current instrument type share one. Otherwise,
        /// or with no instrument type matched, it stays empty.
        /// </summary>
        public string YAxisUnitHeader
        {
            get
            {
                string unit = string.Empty;

                // The family flags are tested in the order Legacy2600, 2600HMI, 2700. If more than
                // one were true, the first would decide which set of curves is checked for a
                // common unit.
                if (this.IsCurrentInstrumentLegacy2600)
                {
                    // The return value is ignored; only the out unit matters. An empty unit means
                    // the curves disagree.
                    HideShowSettings.IsAllCurvesShareSameUnit(DeviceTypeIdentity.Instrument2600Legacy, out unit);
                }
                else if (this.IsCurrentInstrument2600HMI)
                {
                    HideShowSettings.IsAllCurvesShareSameUnit(DeviceTypeIdentity.Instrument2600HMI, out unit);
                }
                else if (this.IsCurrentInstrument2700)
                {
                    HideShowSettings.IsAllCurvesShareSameUnit(DeviceTypeIdentity.Instrument2700Legacy, out unit);
                }

                return unit;
            }
        }

        /// <summary>
        /// F2 is the standard fixed-point format with two decimals in the current culture. A tick
        /// at 12.345 shows as 12.35, and one at 0.5 shows as 0.50.
        /// </summary>
        public string YAxisLabelFormat
        {
            get
            {
                // Fixed two-decimal format for Y-axis tick labels.
                return "F2";
            }
        }
        #endregion

        #region notification
        /// <summary>
        /// Raises all three, because the same handler serves every instrument type.
        /// </summary>
        private void NotifyTextInformationChanged()
        {
            // Assigning a TextInformation property raises nothing by itself. Without this call the
            // readouts keep showing the previous poll's text until some other refresh.
            this.OnPropertyChanged("TextInformation_Legacy2600");
            this.OnPropertyChanged("TextInformation_2600H");
            this.OnPropertyChanged("TextInformation_2700");
        }

        /// <summary>
        /// Callable from any thread. Invoke blocks the caller until the UI thread has raised the
        /// notifications. Without an Application (for example after shutdown) nothing happens.
        /// </summary>
        public void SafeNotifyShowingOptionsChanged()
        {
            // When the caller is already on the UI thread, Dispatcher.Invoke runs the delegate
            // directly. This method can therefore also be called from UI code without blocking on
            // itself.
            Application.Current?.Dispatcher.Invoke(() =>
            {
                this.NotifyShowingOptionsChanged();
            });
        }
        /// <summary>
        /// Must run on the UI thread. Raises every visibility, stroke and legend property, because
        /// a settings change can affect any series of any family.
        /// </summary>
        private void NotifyShowingOptionsChanged()
        {
            // Raises in groups: the settings object, the axis unit header, then for each family
            // its Visible and stroke names. Only the 2700 group also raises legend Visibility
            // strings. Every getter reads storage again, so all of them reflect the settings saved
            // before this call.
            this.OnPropertyChanged("HideShowSettings");

            this.OnPropertyChanged("YAxisUnitHeader");

            #region Legacy2600
            // The five Legacy2600 flags, then their strokes. The names must match the property
            // names exactly, or that binding keeps its old value.
            this.OnPropertyChanged("Visible_ChartData_Legacy2600_MFC");
            this.OnPropertyChanged("Visible_ChartData_Legacy2600_LampTemperature");
            this.OnPropertyChanged("Visible_ChartData_Legacy2600_LampIntensity");
            this.OnPropertyChanged("Visible_ChartData_Legacy2600_LampDriveVoltage");
            this.OnPropertyChanged("Visible_ChartData_Legacy2600_TheLastAD24ReadingVoltage");

            this.OnPropertyChanged("StorkThickness_ChartData_Legacy2600_MFC");
            this.OnPropertyChanged("StorkThickness_ChartData_Legacy2600_LampTemperature");
            this.OnPropertyChanged("StorkThickness_ChartData_Legacy2600_LampIntensity");
            this.OnPropertyChanged("StorkThickness_ChartData_Legacy2600_LampDriveVoltage");
            this.OnPropertyChanged("StorkThickness_ChartData_Legacy2600_TheLastAD24ReadingVoltage");
            #endregion

            #region 2600Hal
            // The 2600H group has eleven Visible names, one more than its curves, because the
            // status-row flag StatusOf2600H is raised here too.
            this.OnPropertyChanged("Visible_ChartData_2600H_MFC");
            this.OnPropertyChanged("Visible_ChartData_2600H_SpargeFlow");
            this.OnPropertyChanged("Visible_ChartData_2600H_PurgeFlow");
            this.OnPropertyChanged("Visible_ChartData_2600H_SpareFlow");
            this.OnPropertyChanged("Visible_ChartData_2600H_PMTHighVoltage");
            this.OnPropertyChanged("Visible_ChartData_2600H_LampTemperature");
            this.OnPropertyChanged("Visible_ChartData_2600H_LampIntensity");
            this.OnPropertyChanged("Visible_ChartData_2600H_LampDriveVoltage");
            this.OnPropertyChanged("Visible_ChartData_2600H_LampCurrent");
            this.OnPropertyChanged("Visible_ChartData_2600H_BaselineVoltage");
            this.OnPropertyChanged("Visible_ChartData_2600H_StatusOf2600H");

            this.OnPropertyChanged("StorkThickness_ChartData_2600H_MFC");
            this.OnPropertyChanged("StorkThickness_ChartData_2600H_SpargeFlow");
            this.OnPropertyChanged("StorkThickness_ChartData_2600H_PurgeFlow");
            this.OnPropertyChanged("StorkThickness_ChartData_2600H_SpareFlow");
            this.OnPropertyChanged("StorkThickness_ChartData_2600H_PMTHighVoltage");
            this.OnPropertyChanged("StorkThickness_ChartData_2600H_LampTemperature");
            this.OnPropertyChanged("StorkThickness_ChartData_2600H_LampIntensity");
            this.OnPropertyChanged("StorkThickness_ChartData_2600H_LampDriveVoltage");
            this.OnPropertyChanged("StorkThickness_ChartData_2600H_LampCurrent");
            this.OnPropertyChanged("StorkThickness_ChartData_2600H_BaselineVoltage");
            #endregion

            #region 2700 and later
            // Only the 2700 family has legend Visibility strings, so only this group raises them
            // next to its Visible flags.
            this.OnPropertyChanged("Visibility_ChartData_2700_PMTSignalLegend");
            this.OnPropertyChanged("Visibility_ChartData_2700_TrapHeaterLegend");
            this.OnPropertyChanged("Visibility_ChartData_2700_GCOvenLegend");
            this.OnPropertyChanged("Visibility_ChartData_2700_PyrolyzerLegend");
            this.OnPropertyChanged("Visibility_ChartData_2700_HeatedPlateLegend");
            this.OnPropertyChanged("Visibility_ChartData_2700_FlapAngleLegend");
            this.OnPropertyChanged("Visibility_ChartData_2700_LampDriveLegend");
            this.OnPropertyChanged("Visibility_ChartData_2700_LampCurrentLegend");
            this.OnPropertyChanged("Visibility_ChartData_2700_LampBlockTemperatureLegend");
            this.OnPropertyChanged("Visibility_ChartData_2700_PG1_TenaxPressureLegend");
            this.OnPropertyChanged("Visibility_ChartData_2700_PG2_GCPressureLegend");
            this.OnPropertyChanged("Visibility_ChartData_2700_PG3_InletPressureLegend");
            this.OnPropertyChanged("Visibility_ChartData_2700_WaterDetectVoltageLegend");
            this.OnPropertyChanged("Visibility_ChartData_2700_ACVoltageLegend");
            this.OnPropertyChanged("Visibility_ChartData_2700_ColdJunctionTemperatureLegend");
            this.OnPropertyChanged("Visibility_ChartData_2700_WaterDetectChangeValueLegend");

            this.OnPropertyChanged("Visible_ChartData_2700_PMTSignal");
            this.OnPropertyChanged("Visible_ChartData_2700_TrapHeater");
            this.OnPropertyChanged("Visible_ChartData_2700_GCOven");
            this.OnPropertyChanged("Visible_ChartData_2700_Pyrolyzer");
            this.OnPropertyChanged("Visible_ChartData_2700_HeatedPlate");
            this.OnPropertyChanged("Visible_ChartData_2700_FlapAngle");
            this.OnPropertyChanged("Visible_ChartData_2700_LampDrive");
            this.OnPropertyChanged("Visible_ChartData_2700_LampCurrent");
            this.OnPropertyChanged("Visible_ChartData_2700_LampBlockTemperature");
            this.OnPropertyChanged("Visible_ChartData_2700_PG1_TenaxPressure");
            this.OnPropertyChanged("Visible_ChartData_2700_PG2_GCPressure");
            this.OnPropertyChanged("Visible_ChartData_2700_PG3_InletPressure");
            this.OnPropertyChanged("Visible_ChartData_2700_WaterDetectVoltage");
            this.OnPropertyChanged("Visible_ChartData_2700_ACVoltage");
            this.OnPropertyChanged("Visible_ChartData_2700_ColdJunctionTemperature");
            this.OnPropertyChanged("Visible_ChartData_2700_WaterDetectChangeValue");

            this.OnPropertyChanged("StorkThickness_ChartData_2700_TrapHeater");
            this.OnPropertyChanged("StorkThickness_ChartData_2700_GCOven");
            this.OnPropertyChanged("StorkThickness_ChartData_2700_Pyrolyzer");
            this.OnPropertyChanged("StorkThickness_ChartData_2700_HeatedPlate");
            this.OnPropertyChanged("StorkThickness_ChartData_2700_FlapAngle");
            this.OnPropertyChanged("StorkThickness_ChartData_2700_PMTSignal");
            this.OnPropertyChanged("StorkThickness_ChartData_2700_LampDriveVoltage");
            this.OnPropertyChanged("StorkThickness_ChartData_2700_LampCurrent");
            this.OnPropertyChanged("StorkThickness_ChartData_2700_LampBlockTemperature");
            this.OnPropertyChanged("StorkThickness_ChartData_2700_PG1_TenaxPressure");
            this.OnPropertyChanged("StorkThickness_ChartData_2700_PG2_GCPressure");
            this.OnPropertyChanged("StorkThickness_ChartData_2700_PG3_InletPressure");
            this.OnPropertyChanged("StorkThickness_ChartData_2700_WaterDetectVoltage");
            this.OnPropertyChanged("StorkThickness_ChartData_2700_ACVoltage");
            this.OnPropertyChanged("StorkThickness_ChartData_2700_ColdJunctionTemperature");
            this.OnPropertyChanged("StorkThickness_ChartData_2700_WaterDetectChangeValue");
            #endregion
        }

        /// <summary>
        /// Called by every chart pass as well as by the range setter. Min and Max move with the
        /// clock even when the minutes stay the same, so the X axis only slides when these events
        /// are raised.
        /// </summary>
        private void NotifyShowingDataRangeMinutesChanged()
        {
            this.OnPropertyChanged("ShowingDataRangeMinutes");
            this.OnPropertyChanged("ShowingDataRangeMin");
            this.OnPropertyChanged("ShowingDataRangeMax");
        }

        /// <summary>
        /// Raised by the interval setter and by RefreshView. The timer itself is retimed in the
        /// setter, not here.
        /// </summary>
        private void NotifyPollingIntervalSecondsChanged()
        {
            this.OnPropertyChanged("PollingIntervalSeconds");
        }

        /// <summary>
        /// Thread-safe wrapper for a theme change. The brush getters re-read IsCurrentThemeLight
        /// when bindings refresh.
        /// </summary>
        public void SafeNotifyChartColorChanged()
        {
            // Application.Current is null when there is no application object; the ?. then skips
            // the whole call instead of throwing.
            Application.Current?.Dispatcher.Invoke(() =>
            {
                this.NotifyChartColorChanged();
            });
        }
        /// <summary>
        /// Raised after a theme switch so every series brush is re-evaluated against the light or
        /// dark palette.
        /// </summary>
        private void NotifyChartColorChanged()
        {
            #region Legacy2600
            // Every brush property above is listed here: five Legacy2600 brushes, then ten 2600H
            // and sixteen 2700 ones. A new series brush must be added here to follow theme
            // changes.
            this.OnPropertyChanged("BorderBrushColor_ChartData_Legacy2600_MFC");
            this.OnPropertyChanged("BorderBrushColor_ChartData_Legacy2600_LampTemperature");
            this.OnPropertyChanged("BorderBrushColor_ChartData_Legacy2600_LampIntensity");
            this.OnPropertyChanged("BorderBrushColor_ChartData_Legacy2600_LampDriveVoltage");
            this.OnPropertyChanged("BorderBrushColor_ChartData_Legacy2600_TheLastAD24ReadingVoltage");
            #endregion

            #region 2600Hal
            this.OnPropertyChanged("BorderBrushColor_ChartData_2600H_MFC");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2600H_SpargeFlow");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2600H_PurgeFlow");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2600H_SpareFlow");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2600H_PMTHighVoltage");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2600H_LampTemperature");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2600H_LampIntensity");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2600H_LampDriveVoltage");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2600H_LampCurrent");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2600H_BaselineVoltage");
            #endregion

            #region 2700 and later
            // The sixteen 2700 brush names, in the same order as the 2700 chart notify. The order
            // has no effect; each event is raised on its own.
            this.OnPropertyChanged("BorderBrushColor_ChartData_2700_TrapHeater");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2700_GCOven");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2700_Pyrolyzer");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2700_HeatedPlate");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2700_FlapAngle");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2700_PMTSignal");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2700_LampDriveVoltage");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2700_LampCurrent");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2700_LampBlockTemperature");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2700_PG1_TenaxPressure");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2700_PG2_GCPressure");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2700_PG3_InletPressure");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2700_WaterDetectVoltage");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2700_ACVoltage");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2700_ColdJunctionTemperature");
            this.OnPropertyChanged("BorderBrushColor_ChartData_2700_WaterDetectChangeValue");
            #endregion
        }

        /// <summary>
        /// Raised by every autoscale pass and by ChangeChartYScalingSettings. With autoscaling on
        /// this happens once per poll, so the axis range bound to YScaleRangeHigh and
        /// YScaleRangeLow follows the data tick by tick.
        /// </summary>
        private void NotifyChartScaleSettingsChanged()
        {
            this.OnPropertyChanged("YScaleAutoScaling");
            this.OnPropertyChanged("YScaleRangeHigh");
            this.OnPropertyChanged("YScaleRangeLow");
        }
        /// <summary>
        /// Entry point for the view after the user changes scale settings, so the axis rebinds to
        /// the newly stored values.
        /// </summary>
        public void ChangeChartYScalingSettings()
        {
            this.NotifyChartScaleSettingsChanged();
        }
        #endregion

        #region Operand

        #region Operand about polling and scheduled samples
        /// <summary>
        /// Runs on a thread-pool thread. All device I/O happens here, off the UI thread.
        /// </summary>
        private void TimerTick(Object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer does not wait for a handler to return before raising the next
            // Elapsed, so two calls here can overlap; Polling sorts that out with its lock. The
            // sender and event arguments are not used.
            this.Polling();
        }
        #region Reacting to device connection change
        /// <summary>
        /// Set while no device is connected, so the first poll after reconnecting starts the charts
        /// from empty rather than joining old and new data.
        /// </summary>
        private bool needsToClearUpExistingData { get; set; }
        #endregion

        /// <summary>
        /// One poll cycle. It reads the device, then hands the results to the UI thread for
        /// charting. A cycle is dropped if the previous one has not finished.
        /// </summary>
        private void Polling()
        {
            // IsCurrentDeviceConnected and CurrentDevice come from the base view model and are
            // read without any lock, so they show the state at the start of the tick. This path
            // only marks the data stale; it never clears it.
            if (!this.IsCurrentDeviceConnected)
            {
                // Marks the old data as stale. It is cleared only once a device is connected again
                // and a tick gets the lock.
                needsToClearUpExistingData = true;
                return;
            }

            // When the device is flagged connected but no device object exists, this returns
            // without setting needsToClearUpExistingData, so existing data is kept in that case.
            if (this.CurrentDevice == null)
            {
                return;
            }

            // TryEnter, not Enter: a slow device call would otherwise pile up timer threads
            // waiting on the lock.
            if (Monitor.TryEnter(this.TimerTickerLockObject))
            {
                try
                {
                    if (this.needsToClearUpExistingData)
                    {
                        // The collections are bound to the chart, so they are cleared on the UI
                        // thread. Invoke waits, so the clear finishes before new data is added.
                        Application.Current?.Dispatcher.Invoke(new Action(() =>
                        {
                            this.ClearUpExistingChartDataList();
                        }));
                    }
                    // Reset once the clear has been attempted, so later ticks do not clear again.
                    // Only a tick that finds no device connected sets the flag again.
                    needsToClearUpExistingData = false;

                    // One timestamp per poll, shared by every series from this poll, so all curves
                    // get the same X values.
                    var receivedDataAddDateTimeOffset = DateTimeOffset.Now;
                    // The poll stamp is taken before any device call, so each point's X value
                    // marks the start of its poll, not the moment the reply arrived. The 2600
                    // branch makes one device call per tick and the 2700 branch three. If neither
                    // family flag is set, the tick reads and adds nothing, but the lock and the
                    // clear above still run.
                    if (this.IsCurrentInstrumentLegacy2600Or2600HMI)
                    {
                        // The final false argument is passed the same way in every status call
                        // here. A null result means no chart entry for this tick.
                        this.CurrentDevice.CheckAD12StatusFor2600_20(this.CurrentDevice.CurrentDevId, out StatusReturn2600_20_AD12? check2600ADResult, false);

                        var theLastAD24ReadingValue = default(double);

                        // An AD24 reading is used only for the original 2600 while the device is
                        // polling; in every other case the value stays 0.
                        if (this.CurrentDevice.IsDevice2600OriginalVersion)
                        {
                            if (this.CurrentDevice.IsPolling == true)
                            {
                                // TheLastAD24Reading is a property of the device object, read here
                                // without a device call of its own. The plotted AD24 value is
                                // therefore whatever the device last held at this moment.
                                theLastAD24ReadingValue = this.CurrentDevice.TheLastAD24Reading;
                            }
                        }
                        else
                        {
                            theLastAD24ReadingValue = default(double);
                        }

                        // A null reply is passed through. ProcessReceivedChartData then stores and
                        // draws nothing, so a failed read leaves a gap in time on the chart rather
                        // than a point at 0.
                        ProcessReceivedChartData(check2600ADResult, receivedDataAddDateTimeOffset, theLastAD24ReadingValue);
                    }
                    else if (this.IsCurrentInstrument2700)
                    {
                        // The status, AD12 and valve replies are read one after another on this
                        // pool thread. Each can come back null on its own, and the rest of the
                        // branch handles any of them being missing.
                        this.CurrentDevice.CheckCurrentStatusFor2700_24(this.CurrentDevice.CurrentDevId, out StatusReturn2700_24_CurrentStatus? currentStatusResult, false);
                        this.CurrentDevice.CheckAD12StatusFor2700_20(this.CurrentDevice.CurrentDevId, out StatusReturn2700_20_AD12ReturnAllProcessValue? check2700ADResult, false);
                        this.CurrentDevice.CheckValveStateFor2700_26(this.CurrentDevice.CurrentDevId, out StatusReturn2700_26_ValveState? valveState, false);
                        // The text block needs both replies. If either is missing, the previous
                        // valve and status text stays unchanged for this tick.
                        if (currentStatusResult != null && valveState != null)
                        {
                            Application.Current?.Dispatcher.Invoke(new Action(() =>
                            {
                                // Clones are taken on the UI thread, so the formatter works on
                                // copies, not on objects the device layer may reuse.
                                StatusReturn2700_24_CurrentStatus statusItem = (StatusReturn2700_24_CurrentStatus)currentStatusResult.Clone();
                                StatusReturn2700_26_ValveState valveItem = (StatusReturn2700_26_ValveState)valveState.Clone();
                                // Invoke blocks, so the valve and status text is already in
                                // TextInformation_2700 before the AD12 reply below is stored. The
                                // chart pass then appends its process values to that text.
                                Generate_CurrentState_ValvesData(statusItem, valveItem);
                            }));
                        }

                        // For the 2700, the PMT signal from the AD12 reply fills the AD24 slot, or
                        // 0 when the reply is missing.
                        var theLastAD24ReadingValue = check2700ADResult?.PMTSignal ?? default(double);
                        // With a null reply the call stores nothing, so the 0 fallback is never
                        // plotted. The 2700 chart pass plots PMTSignal from the stored reply
                        // itself and does not read the stored TheLastAD24Reading.
                        ProcessReceivedChartData(check2700ADResult, receivedDataAddDateTimeOffset, theLastAD24ReadingValue);
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Always released, even after an exception, so later ticks can run.
                    Monitor.Exit(this.TimerTickerLockObject);
                }
            }
        }

        #endregion

        #region process received data

        #region 功能：绘图 chart ： 清除已有的绘图集合
        /// <summary>
        /// 如果没有设备连接状态，则默认已有的所有绘图数据都无效，应该忽略。
        /// 当需要开始继续调用绘图动作，需要从头开始，清除干净已有的绘图数据，再进行下一步。
        /// </summary>
        private void ClearUpExistingChartDataList()
        {
            // Shares the lock with ProcessReceivedChartData. If a store is in progress, this clear
            // is skipped rather than waited for.
            if (Monitor.TryEnter(this.processReceivedChartDataLockObj))
            {
                // Runs on the UI thread through the dispatcher, so each Clear raises its
                // collection reset on the thread that owns the bound chart.
                try
                {
                    //Legacy2600 Series
                    this.StoredChartDataOfStatusReturnList.Clear();
                    // Clearing the stored history along with the series keeps their lengths in
                    // step. The next chart pass compares each series count with the list count,
                    // and both start again from 0 here.
                    this.ChartData_Legacy2600_MFC.Clear();
                    this.ChartData_Legacy2600_LampTemperature.Clear();
                    this.ChartData_Legacy2600_LampIntensity.Clear();
                    this.ChartData_Legacy2600_LampDriveVoltage.Clear();
                    this.ChartData_Legacy2600_TheLastAD24ReadingVoltage.Clear();

                    this.ChartData_2600H_MFC.Clear();
                    this.ChartData_2600H_SpargeFlow.Clear();
                    this.ChartData_2600H_PurgeFlow.Clear();
                    this.ChartData_2600H_SpareFlow.Clear();
                    this.ChartData_2600H_PMTHighVoltage.Clear();
                    this.ChartData_2600H_LampTemperature.Clear();
                    this.ChartData_2600H_LampIntensity.Clear();
                    this.ChartData_2600H_LampDriveVoltage.Clear();
                    this.ChartData_2600H_LampCurrent.Clear();
                    this.ChartData_2600H_BaselineVoltage.Clear();

                    // All sixteen 2700 series are cleared, including those that were hidden.
                    // Hidden series still gather points, so leaving one out would let it keep data
                    // from before the reconnection.
                    this.ChartData_2700_TrapHeater.Clear();
                    this.ChartData_2700_GCOven.Clear();
                    this.ChartData_2700_Pyrolyzer.Clear();
                    this.ChartData_2700_HeatedPlate.Clear();
                    this.ChartData_2700_FlapAngle.Clear();
                    this.ChartData_2700_PMTSignal.Clear();
                    this.ChartData_2700_LampDriveVoltage.Clear();
                    this.ChartData_2700_LampCurrent.Clear();
                    this.ChartData_2700_LampBlockTemperature.Clear();
                    this.ChartData_2700_PG1_TenaxPressure.Clear();
                    this.ChartData_2700_PG2_GCPressure.Clear();
                    this.ChartData_2700_PG3_InletPressure.Clear();
                    this.ChartData_2700_WaterDetectVoltage.Clear();
                    this.ChartData_2700_ACVoltage.Clear();
                    this.ChartData_2700_ColdJunctionTemperature.Clear();
                    this.ChartData_2700_WaterDetectChangeValue.Clear();
                }
                catch (Exception)
                {
                }
                finally
                {
                    Monitor.Exit(this.processReceivedChartDataLockObj);
                }
            }
        }
        #endregion

        /// <summary>
        /// Serializes the stored list and the chart collections between the polling thread and the
        /// clear on the UI thread.
        /// </summary>
        private object processReceivedChartDataLockObj { get; } = new object();

        #region 功能：绘图 chart ： 将剔除的结果记录到内存，应用到绘图 chart 的数据缓存中

        /// <summary>
        /// Stores one poll result and rebuilds the displayed series. Only AD12 replies of the 2600
        /// or 2700 type are kept; any other status, or null, changes nothing.
        /// </summary>
        private void ProcessReceivedChartData(StatusReturn? status,
                            DateTimeOffset addDT,
                            double theLastAD24Reading)
        {
            // A poll that finds this lock held, as can happen while a clear runs on the UI thread,
            // is dropped rather than queued, and its reading is not stored.
            if (Monitor.TryEnter(this.processReceivedChartDataLockObj))
            {
                try
                {
                    // Clones the reply so the stored history cannot change if the device object is
                    // reused for the next poll. At most one of these two is non-null.
                    StatusReturn2600_20_AD12? status2600Result = status as StatusReturn2600_20_AD12 != null ? (StatusReturn2600_20_AD12)((StatusReturn2600_20_AD12)status).Clone() : null;
                    StatusReturn2700_20_AD12ReturnAllProcessValue? status2700Result = status as StatusReturn2700_20_AD12ReturnAllProcessValue != null ? (StatusReturn2700_20_AD12ReturnAllProcessValue)((StatusReturn2700_20_AD12ReturnAllProcessValue)status).Clone() : null;
                    var has2600Container = status2600Result != null;
                    var has2700Container = status2700Result != null;
                    if (has2600Container || has2700Container)
                    {
                        // Entries from every family go into one shared list. After a family change
                        // without a disconnect, the list can still hold entries of the previous
                        // family until the cap pushes them out.
                        if (has2600Container)
                        {
                            // Exactly one of AD12_2600 and AD12_2700 is set per entry.
                            // _GenerateShowingChartData relies on this to pick the instrument
                            // family.
                            this.StoredChartDataOfStatusReturnList.Add(new StatusPanelPollingChartData()
                            {
                                AD12_2600 = status2600Result,
                                AD12_2700 = null,
                                PollingDateTime = addDT,
                                TheLastAD24Reading = theLastAD24Reading,
                            });
                        }
                        else
                        {
                            this.StoredChartDataOfStatusReturnList.Add(new StatusPanelPollingChartData()
                            {
                                AD12_2600 = null,
                                AD12_2700 = status2700Result,
                                PollingDateTime = addDT,
                                TheLastAD24Reading = theLastAD24Reading,
                            });
                        }

                        // At most one entry is added per call, so removing a single oldest entry
                        // keeps the list at MaxNumberOfChartDataPoints.
                        if (this.StoredChartDataOfStatusReturnList.Count > this.MaxNumberOfChartDataPoints)
                        {
                            // Example: with a cap of 1800, adding the 1801st entry makes Count
                            // 1801, which is more than 1800. The entry at index 0, the oldest
                            // poll, is removed and 1800 remain.
                            this.StoredChartDataOfStatusReturnList.RemoveAt(0);
                        }

                        // Runs synchronously on the UI thread while this thread still holds the
                        // lock, so the list cannot change during the rebuild.
                        Application.Current?.Dispatcher.Invoke(() =>
                        {
                            // This pool thread keeps holding processReceivedChartDataLockObj while
                            // it waits for the UI thread. A UI-thread Enter on that lock during
                            // the wait would never return; ClearUpExistingChartDataList takes the
                            // lock with TryEnter and skips instead.
                            this._GenerateShowingChartData();
                        });
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    Monitor.Exit(this.processReceivedChartDataLockObj);
                }
            }
        }
        #endregion

        #region 功能：绘图 chart ： 绘图集合提供给 gui 控件，进行数据发布
        /// <summary>
        /// Must run on the UI thread. It adds the newest stored poll to the matching series,
        /// recomputes the autoscale top and refreshes the readouts.
        /// </summary>
        private void _GenerateShowingChartData()
        {
            //从dateTimePollingStepChartDataList选择能够符合绘图的数据，分别添加到VM提供的绘图数据集合中。
            List<StatusPanelPollingChartData>? storedChartDataList = this.StoredChartDataOfStatusReturnList;
            // An empty list, as right after a clear, leaves the series, the text and the axis
            // range as they were.
            if (storedChartDataList != null && storedChartDataList.Count > 0)
            {
                // Only the newest entry decides which family is drawn. Earlier entries were added
                // on earlier ticks.
                StatusPanelPollingChartData? latestChartData = storedChartDataList[storedChartDataList.Count - 1];
                if (latestChartData != null)
                {
                    if (latestChartData.AD12_2600 != null)//认定为是2600 series的反馈数据
                    {
                        // A 2600-type reply is drawn as 2600H only when the device identifies as
                        // hal2600. Otherwise it goes to the Legacy2600 series.
                        if (this.CurrentDevice != null && this.CurrentDevice.CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600HMI)
                        {
                            // Only the 2600H pass reads the stored entry's AD12 fields under the
                            // _2600H names. The same reply type from any other device identity
                            // falls to the Legacy2600 branch below.
                            this._GenerateShowingChartData_2600H(storedChartDataList);
                        }
                        else
                        {
                            this._GenerateShowingChartData_Legacy2600(storedChartDataList);
                        }
                    }
                    else if (latestChartData.AD12_2700 != null)//认定为是2700 series的反馈数据
                    {
                        this._GenerateShowingChartData_2700(storedChartDataList);
                    }

                    // The autoscale pass stores the new range through the setters, so it is
                    // persisted like a user choice.
                    if (this.YScaleAutoScaling)
                    {
                        // Top = largest visible value in the window × 1.3. For example, a peak of
                        // 10.0 gives a top of 13.0. With no visible series the peak stays 0, so
                        // the top is 0.
                        this.YScaleRangeHigh = this.AutoScaling_YAxisRangeHigh * this.AutoScaling_YAxisRangeHighShowingRatio;
                        // Low is set to 0.0 on each autoscale pass, so the autoscaled axis always
                        // starts at 0, whatever the smallest value shown.
                        this.YScaleRangeLow = this.AutoScaling_YAxisRangeLow;
                        this.NotifyChartScaleSettingsChanged();
                    }

                    // Raised for all three readouts whichever family was drawn, because the text
                    // properties share one notify method.
                    this.NotifyTextInformationChanged();
                }
            }
        }

        /// <summary>
        /// Appends one point to each 2600H series and rebuilds the 2600H text from the newest
        /// stored reply.
        /// </summary>
        private void _GenerateShowingChartData_2600H(List<StatusPanelPollingChartData> list)
        {
            // The family was chosen from CurrentDevice in the caller. If the device object has
            // gone since then, the pass returns before touching any series or text.
            if (this.CurrentDevice == null) return;

            #region 绘图前的准备工作，检查必要条件
            if (list != null && list.Count > 0)
            {
                StringBuilder textInformationString = new StringBuilder();

                // Reset so the peak comes only from series that are visible now and points inside
                // the window.
                this.AutoScaling_YAxisRangeHigh = 0.0;

                // Taken once, so every series in this pass is filtered against the same window
                // start.
                long rangeMin_Ticks = this.ShowingDataRangeMin.Ticks;

                // The stored list is already capped. A series longer than it after this pass has
                // grown past the cap and must lose its oldest point.
                int countBefore = list.Count;

                #region 选择出最新的一笔绘图数据
                StatusPanelPollingChartData? latestChartData = list[list.Count - 1];
                if (latestChartData != null)
                {
                    #region 根据传入的AD12的结果，将传入的值应用到对应的绘图队列上

                    #region 数据依赖于新连接控制设备的结果
                    // Only the AD12_2600 reply is read here. The TheLastAD24Reading stored with
                    // the entry belongs to the Legacy2600 pass and is ignored.
                    StatusReturn2600_20_AD12? currentValue = latestChartData.AD12_2600;
                    if (currentValue != null)
                    {
                        #region MFC_Speed_Flow
                        {
                            // The chart plots the numeric MFC_Speed_Flow, while the text uses
                            // MFC_Speed_FlowString, so the readout shows the reply's own
                            // formatting rather than the raw number.
                            ChartData_2600H_MFC.Add(new DateTimeBasedDataPoint()//AD12中的位置1，MFC Speed Flow
                            {
                                YValue = currentValue.MFC_Speed_Flow,
                                XValue_DateTimeOffset = latestChartData.PollingDateTime
                            });
                            // Example: with points of 4.0 stamped before the window start and 2.5
                            // and 3.1 after it, the filter keeps 2.5 and 3.1 and Max gives 3.1.
                            // Math.Max then keeps the larger of 3.1 and the peak carried over from
                            // earlier series in this pass. A hidden series, or autoscaling off,
                            // skips the scan entirely.
                            if (this.HideShowSettings.Visible_2600H_MFC && this.YScaleAutoScaling)
                            {
                                // Points are filtered to those newer than the window start. The
                                // point just added carries the poll time, which is later than now
                                // minus the range, so Max always has at least one value.
                                this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2600H_MFC.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                            }

                            // Each cell is padded to a fixed width so the readout forms columns in
                            // the monospaced font.
                            textInformationString.Append(($"{AD12DetailsForSampleRowDetail.MFC_ParameterName_2600H}: {currentValue.MFC_Speed_FlowString}").PadRight(TextInformation_2600H_PadLength));
                        }
                        #endregion

                        #region SpargeFlow_mlPerMin
                        {
                            // The nine blocks from here to BaselineVoltage repeat the MFC pattern.
                            // A new 2600H series needs a collection, a block like these, a
                            // RemoveAt in the trim below, a Clear in ClearUpExistingChartDataList
                            // and a name in Notify_2600H_ChartDataChanged; if one is missing, the
                            // series lengths drift apart.
                            ChartData_2600H_SpargeFlow.Add(new DateTimeBasedDataPoint()
                            {
                                YValue = currentValue.SpargeFlow_mlPerMin,
                                XValue_DateTimeOffset = latestChartData.PollingDateTime
                            });
                            if (this.HideShowSettings.Visible_2600H_SpargeFlow && this.YScaleAutoScaling)
                            {
                                // DateTimeOffset.Ticks counts the local clock time of
                                // DateTimeOffset.Now. That is the same scale as the DateTime.Now
                                // ticks behind rangeMin_Ticks, so the comparison needs no
                                // conversion.
                                this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2600H_SpargeFlow.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                            }

                            textInformationString.Append(($"{AD12DetailsForSampleRowDetail.SpargeFlow_ParameterName_2600H}: {currentValue.SpargeFlowString}").PadRight(TextInformation_2600H_PadLength));
                        }
                        #endregion

                        #region PurgeFlow_mlPerMin
                        {
                            ChartData_2600H_PurgeFlow.Add(new DateTimeBasedDataPoint()
                            {
                                YValue = currentValue.PurgeFlow_mlPerMin,
                                XValue_DateTimeOffset = latestChartData.PollingDateTime
                            });
                            if (this.HideShowSettings.Visible_2600H_PurgeFlow && this.YScaleAutoScaling)
                            {
                                // The peak covers the whole window, not just the newest point. A
                                // purge spike of 50 three minutes ago keeps the axis top at 65
                                // until that point falls behind the window start.
                                this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2600H_PurgeFlow.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                            }

                            textInformationString.Append(($"{AD12DetailsForSampleRowDetail.PurgeFlow_ParameterName_2600H}: {currentValue.PurgeFlowString}").PadRight(TextInformation_2600H_PadLength));
                        }
                        #endregion

                        #region SpareFlow_mlPerMin
                        {
                            ChartData_2600H_SpareFlow.Add(new DateTimeBasedDataPoint()
                            {
                                YValue = currentValue.SpareFlow_mlPerMin,
                                XValue_DateTimeOffset = latestChartData.PollingDateTime
                            });
                            if (this.HideShowSettings.Visible_2600H_SpareFlow && this.YScaleAutoScaling)
                            {
                                this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2600H_SpareFlow.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                            }

                            textInformationString.Append(($"{AD12DetailsForSampleRowDetail.SpareFlow_ParameterName_2600H}: {currentValue.SpareFlowString}").PadRight(TextInformation_2600H_PadLength));
                        }
                        #endregion

                        #region PMTHighVoltage
                        {
                            // The high voltage shares one Y axis with the flows and lamp values.
                            // When it is visible and autoscaling is on, it can set the axis top
                            // for every 2600H curve.
                            ChartData_2600H_PMTHighVoltage.Add(new DateTimeBasedDataPoint()
                            {
                                YValue = currentValue.PMTHighVoltage_Volts,
                                XValue_DateTimeOffset = latestChartData.PollingDateTime
                            });
                            if (this.HideShowSettings.Visible_2600H_PMTHighVoltage && this.YScaleAutoScaling)
                            {
                                this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2600H_PMTHighVoltage.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                            }

                            textInformationString.Append(($"{AD12DetailsForSampleRowDetail.PMTHighVoltage_ParameterName_2600H}: {currentValue.PMTHighVoltageString}").PadRight(TextInformation_2600H_PadLength));
                        }
                        #endregion

                        #region LampTemperature
                        {
                            ChartData_2600H_LampTemperature.Add(new DateTimeBasedDataPoint()
                            {
                                YValue = currentValue.Lamp_Temperature_Celsius,
                                XValue_DateTimeOffset = latestChartData.PollingDateTime
                            });
                            if (this.HideShowSettings.Visible_2600H_LampTemperature && this.YScaleAutoScaling)
                            {
                                this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2600H_LampTemperature.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                            }

                            textInformationString.Append(($"{AD12DetailsForSampleRowDetail.LampTemperature_ParameterName_2600H}: {currentValue.Lamp_Temperature_CelsiusString}").PadRight(TextInformation_2600H_PadLength));
                        }
                        #endregion

                        #region LampIntensity
                        {
                            // Lamp intensity comes from Lamp_Intensity_Volts. The Legacy2600 pass
                            // reads the same field, so both families plot the same number under
                            // their own labels.
                            ChartData_2600H_LampIntensity.Add(new DateTimeBasedDataPoint()
                            {
                                YValue = currentValue.Lamp_Intensity_Volts,
                                XValue_DateTimeOffset = latestChartData.PollingDateTime
                            });
                            if (this.HideShowSettings.Visible_2600H_LampIntensity && this.YScaleAutoScaling)
                            {
                                this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2600H_LampIntensity.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                            }

                            textInformationString.Append(($"{AD12DetailsForSampleRowDetail.LampIntensity_ParameterName_2600H}: {currentValue.Lamp_Intensity_VoltsString}").PadRight(TextInformation_2600H_PadLength));
                        }
                        #endregion

                        #region LampDriveVoltage
                        {
                            ChartData_2600H_LampDriveVoltage.Add(new DateTimeBasedDataPoint()
                            {
                                YValue = currentValue.Lamp_DriveVoltage_Volts,
                                XValue_DateTimeOffset = latestChartData.PollingDateTime
                            });
                            if (this.HideShowSettings.Visible_2600H_LampDriveVoltage && this.YScaleAutoScaling)
                            {
                                this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2600H_LampDriveVoltage.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                            }

                            textInformationString.Append(($"{AD12DetailsForSampleRowDetail.LampDriveVoltage_ParameterName_2600H}: {currentValue.Lamp_DriveVoltage_VoltsString}").PadRight(TextInformation_2600H_PadLength));
                        }
                        #endregion

                        #region LampCurrent
                        {
                            ChartData_2600H_LampCurrent.Add(new DateTimeBasedDataPoint()
                            {
                                YValue = currentValue.LampCurrent_mA,
                                XValue_DateTimeOffset = latestChartData.PollingDateTime
                            });
                            if (this.HideShowSettings.Visible_2600H_LampCurrent && this.YScaleAutoScaling)
                            {
                                this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2600H_LampCurrent.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                            }

                            textInformationString.Append(($"{AD12DetailsForSampleRowDetail.LampCurrent_ParameterName_2600H}: {currentValue.LampCurrentString}").PadRight(TextInformation_2600H_PadLength));
                        }
                        #endregion

                        #region BaselineVoltage
                        {
                            // Baseline voltage is the tenth and last measured cell on the first
                            // text line. The status row, if any, starts after it on a new line.
                            ChartData_2600H_BaselineVoltage.Add(new DateTimeBasedDataPoint()
                            {
                                YValue = currentValue.BaselineVoltage_Volts,
                                XValue_DateTimeOffset = latestChartData.PollingDateTime
                            });
                            if (this.HideShowSettings.Visible_2600H_BaselineVoltage && this.YScaleAutoScaling)
                            {
                                this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2600H_BaselineVoltage.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                            }

                            textInformationString.Append(($"{AD12DetailsForSampleRowDetail.BaselineVoltage_ParameterName_2600H}: {currentValue.BaselineVoltageString}").PadRight(TextInformation_2600H_PadLength));
                        }
                        #endregion

                        #region Status Of 2600H
                        // The status bits go on their own line, after the measured values.
                        if (this.HideShowSettings.Visible_2600H_StatusOf2600H)
                        {
                            textInformationString.AppendLine();

                            // Six cells built from the reply's ready-made status strings. They are
                            // text only and have no series or autoscale step.
                            textInformationString.Append(($"{AD12DetailsForSampleRowDetail.StatusNamesOf2600_Bit0_OutputEventTimer_2600H}: {currentValue.Status_OutputEventTimerActiveString}").PadRight(TextInformation_2600H_PadLength));
                            textInformationString.Append(($"{AD12DetailsForSampleRowDetail.StatusNamesOf2600_Bit3_WaterDetection_2600H}: {currentValue.Status_WaterDetectedString}").PadRight(TextInformation_2600H_PadLength));

                            textInformationString.Append(($"{AD12DetailsForSampleRowDetail.StatusNamesOf2600_Bit4_LampMode_2600H}: {currentValue.Status_LampModeString}").PadRight(TextInformation_2600H_PadLength));

                            textInformationString.Append(($"{AD12DetailsForSampleRowDetail.StatusNamesOf2600_Bit5_UDMBoard_2600H}: {currentValue.Status_UDMBoardDisconnectedString}").PadRight(TextInformation_2600H_PadLength));
                            textInformationString.Append(($"{AD12DetailsForSampleRowDetail.StatusNamesOf2600_Bit6_UVLamp_2600H}: {currentValue.Status_UVLampDisconnectedString}").PadRight(TextInformation_2600H_PadLength));

                            textInformationString.Append(($"{AD12DetailsForSampleRowDetail.StatusNamesOf2600_Bit7_UVLampPower_2600H}: {currentValue.Status_UVLampOFFString}").PadRight(TextInformation_2600H_PadLength));
                        }
                        #endregion
                    }
                    #endregion
                    #endregion
                }
                #endregion

                #region 删除过多数据
                // Every 2600H series gets one point per pass, so MFC's length stands for all ten.
                // They are trimmed together to keep their indices aligned.
                if (ChartData_2600H_MFC.Count > countBefore)
                {
                    // Example: with 1800 stored entries, an MFC series that reached 1801 in this
                    // pass loses index 0 in all ten series, leaving 1800 each. A series no longer
                    // than the list is left as it is.
                    this.ChartData_2600H_MFC.RemoveAt(0);

                    this.ChartData_2600H_SpargeFlow.RemoveAt(0);
                    this.ChartData_2600H_PurgeFlow.RemoveAt(0);
                    this.ChartData_2600H_SpareFlow.RemoveAt(0);

                    this.ChartData_2600H_PMTHighVoltage.RemoveAt(0);

                    this.ChartData_2600H_LampTemperature.RemoveAt(0);
                    this.ChartData_2600H_LampIntensity.RemoveAt(0);
                    this.ChartData_2600H_LampDriveVoltage.RemoveAt(0);
                    this.ChartData_2600H_LampCurrent.RemoveAt(0);

                    this.ChartData_2600H_BaselineVoltage.RemoveAt(0);
                }
                #endregion

                // Replaced, not appended: the readout always shows only the latest poll.
                this.TextInformation_2600H = textInformationString.ToString();

                // Raised after the text is set and the series are trimmed. The text reaches the
                // view through NotifyTextInformationChanged in the caller.
                this.Notify_2600H_ChartDataChanged();
            }
            #endregion
        }

        /// <summary>
        /// Same flow as the 2600H pass for the five Legacy2600 series, plus the AD24 reading.
        /// </summary>
        private void _GenerateShowingChartData_Legacy2600(List<StatusPanelPollingChartData> list)
        {
            // Same early return as the 2600H pass. The device is needed here as well, because the
            // AD24 text below reads IsDevice2600OriginalVersion and IsPolling from it.
            if (this.CurrentDevice == null) return;

            #region 绘图前的准备工作，检查必要条件
            if (list != null && list.Count > 0)
            {
                StringBuilder textInformationString = new StringBuilder();

                this.AutoScaling_YAxisRangeHigh = 0.0;

                long rangeMin_Ticks = this.ShowingDataRangeMin.Ticks;

                int countBefore = list.Count;

                #region 选择出最新的一笔绘图数据
                StatusPanelPollingChartData? latestChartData = list[list.Count - 1];
                {
                    // latestChartData is read before its null check below. The list holds only
                    // non-null entries added by ProcessReceivedChartData.
                    double theLastAD24ReadingValue = latestChartData.TheLastAD24Reading;
                    // F2 formats with two decimals in the current culture, so 1.234 becomes 1.23.
                    // The next step may replace this text while the number is still plotted.
                    var textInformation_AD24VoltageValueStr = theLastAD24ReadingValue.ToString("F2");

                    // The plotted value is still 0, but the readout says the device is not
                    // polling, so the 0 is not taken as a real reading.
                    if (this.CurrentDevice.IsDevice2600OriginalVersion && this.CurrentDevice.IsPolling == false)
                    {
                        textInformation_AD24VoltageValueStr = $"Not Polling";
                    }
                    #region 绘图data集合能够增加一笔数据，依赖于期间的结果判断，外面由 poling环节触发调用

                    #region 根据传入的AD12的结果，将传入的值应用到对应的绘图队列上
                    if (latestChartData != null)
                    {
                        StatusReturn2600_20_AD12? currentValue = latestChartData.AD12_2600;
                        if (currentValue != null)
                        {
                            #region MFC_Speed_Flow
                            {
                                // Legacy2600 reads the same StatusReturn2600_20_AD12 fields as the
                                // 2600H pass but labels them with the _2600Legacy parameter names.
                                // It plots only four of those fields plus the AD24 value.
                                ChartData_Legacy2600_MFC.Add(new DateTimeBasedDataPoint()
                                {
                                    YValue = currentValue.MFC_Speed_Flow,
                                    XValue_DateTimeOffset = latestChartData.PollingDateTime
                                });
                                // Same gate as in the 2600H pass: the series counts toward the
                                // peak only when it is visible and autoscaling is on.
                                if (this.HideShowSettings.Visible_Legacy2600_MFC && this.YScaleAutoScaling)
                                {
                                    this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_Legacy2600_MFC.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                                }

                                textInformationString.Append(($"{AD12DetailsForSampleRowDetail.MFC_ParameterName_2600Legacy}: {currentValue.MFC_Speed_FlowString}").PadRight(TextInformation_Legacy2600_PadLength));
                            }
                            #endregion

                            #region LampTemperature
                            {
                                ChartData_Legacy2600_LampTemperature.Add(new DateTimeBasedDataPoint()
                                {
                                    YValue = currentValue.Lamp_Temperature_Celsius,
                                    XValue_DateTimeOffset = latestChartData.PollingDateTime
                                });
                                if (this.HideShowSettings.Visible_Legacy2600_LampTemperature && this.YScaleAutoScaling)
                                {
                                    this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_Legacy2600_LampTemperature.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                                }

                                textInformationString.Append(($"{AD12DetailsForSampleRowDetail.LampTemperature_ParameterName_2600Legacy}: {currentValue.Lamp_Temperature_CelsiusString}").PadRight(TextInformation_Legacy2600_PadLength));
                            }
                            #endregion

                            #region LampIntensity
                            {
                                // As in every Legacy2600 block, the point is added whatever the
                                // visibility, so all five series keep one point per pass and can
                                // be trimmed together.
                                ChartData_Legacy2600_LampIntensity.Add(new DateTimeBasedDataPoint()
                                {
                                    YValue = currentValue.Lamp_Intensity_Volts,
                                    XValue_DateTimeOffset = latestChartData.PollingDateTime
                                });
                                if (this.HideShowSettings.Visible_Legacy2600_LampIntensity && this.YScaleAutoScaling)
                                {
                                    this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_Legacy2600_LampIntensity.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                                }

                                textInformationString.Append(($"{AD12DetailsForSampleRowDetail.LampIntensity_ParameterName_2600Legacy}: {currentValue.Lamp_Intensity_VoltsString}").PadRight(TextInformation_Legacy2600_PadLength));
                            }
                            #endregion

                            #region LampDriveVoltage
                            {
                                ChartData_Legacy2600_LampDriveVoltage.Add(new DateTimeBasedDataPoint()
                                {
                                    YValue = currentValue.Lamp_DriveVoltage_Volts,
                                    XValue_DateTimeOffset = latestChartData.PollingDateTime
                                });
                                if (this.HideShowSettings.Visible_Legacy2600_LampDriveVoltage && this.YScaleAutoScaling)
                                {
                                    this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_Legacy2600_LampDriveVoltage.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                                }

                                textInformationString.Append(($"{AD12DetailsForSampleRowDetail.LampDriveVoltage_ParameterName_2600Legacy}: {currentValue.Lamp_DriveVoltage_VoltsString}").PadRight(TextInformation_Legacy2600_PadLength));
                            }
                            #endregion

                            #region TheLastAD24ReadingVoltage
                            {
                                // The AD24 series plots the value passed in by Polling, not a
                                // field of the AD12 reply.
                                ChartData_Legacy2600_TheLastAD24ReadingVoltage.Add(new DateTimeBasedDataPoint()
                                {
                                    YValue = theLastAD24ReadingValue,
                                    XValue_DateTimeOffset = latestChartData.PollingDateTime
                                });
                                if (this.HideShowSettings.Visible_Legacy2600_TheLastAD24ReadingVoltage && this.YScaleAutoScaling)
                                {
                                    this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_Legacy2600_TheLastAD24ReadingVoltage.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                                }

                                // The label comes from the hide/show name, not from
                                // AD12DetailsForSampleRowDetail. The value is the string built
                                // above, which reads Not Polling for an original 2600 that is not
                                // polling.
                                textInformationString.Append(($"{StatusPanelItemsHideShowSettings.HideShowName_Legacy2600_TheLastAD24ReadingVoltage}: {textInformation_AD24VoltageValueStr}").PadRight(TextInformation_Legacy2600_PadLength));
                            }
                            #endregion
                        }
                    }
                    #endregion

                    #endregion
                }
                #endregion

                #region 删除过多数据
                // All five Legacy2600 series grow together, so trimming them by MFC's count keeps
                // them the same length.
                if (ChartData_Legacy2600_MFC.Count > countBefore)
                {
                    // Same rule as the 2600H trim, applied to five series. The MFC count stands
                    // for all of them because each got one point in this pass.
                    this.ChartData_Legacy2600_MFC.RemoveAt(0);

                    this.ChartData_Legacy2600_LampTemperature.RemoveAt(0);
                    this.ChartData_Legacy2600_LampIntensity.RemoveAt(0);
                    this.ChartData_Legacy2600_LampDriveVoltage.RemoveAt(0);

                    this.ChartData_Legacy2600_TheLastAD24ReadingVoltage.RemoveAt(0);
                }
                #endregion

                // Replaced, not appended. When the newest entry has no AD12 reply, the builder
                // stays empty and so does the text.
                this.TextInformation_Legacy2600 = textInformationString.ToString();

                this.Notify_Legacy2600_ChartDataChanged();
            }
            #endregion
        }

        /// <summary>
        /// Builds the 2700 series. Here the text lists only visible items, unlike the 2600 passes
        /// where the text always includes every value.
        /// </summary>
        private void _GenerateShowingChartData_2700(List<StatusPanelPollingChartData> list)
        {
            #region 绘图前的准备工作，检查必要条件
            // This pass reads nothing from CurrentDevice, so it works from the stored reply alone,
            // even if the device object has gone since the poll.
            if (list != null && list.Count > 0)
            {
                this.AutoScaling_YAxisRangeHigh = 0.0;

                long rangeMin_Ticks = this.ShowingDataRangeMin.Ticks;

                StringBuilder textInformationString = new StringBuilder();

                int countBefore = list.Count;

                #region 选择出最新的一笔绘图数据
                StatusPanelPollingChartData? latestChartData = list[list.Count - 1];
                {
                    #region 绘图data集合能够增加一笔数据，依赖于期间的结果判断，外面由 poling环节触发调用

                    #region 根据传入的AD12的结果，将传入的值应用到对应的绘图队列上
                    if (latestChartData != null)
                    {
                        StatusReturn2700_20_AD12ReturnAllProcessValue? currentValue = latestChartData.AD12_2700;
                        if (currentValue != null)
                        {
                            #region PMTSignal
                            {
                                // Each 2700 block adds its point first and checks visibility
                                // second. A hidden series keeps growing; only its autoscale
                                // contribution and its text cell depend on the flag. Showing it
                                // later therefore reveals history gathered while it was hidden.
                                this.ChartData_2700_PMTSignal.Add(new DateTimeBasedDataPoint()
                                {
                                    YValue = currentValue.PMTSignal,
                                    XValue_DateTimeOffset = latestChartData.PollingDateTime
                                });
                                if (this.HideShowSettings.Visible_2700_PMTSignal)
                                {
                                    if (this.YScaleAutoScaling)
                                    {
                                        this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2700_PMTSignal.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                                    }

                                    // Text cells are added only for visible items, so hiding a
                                    // series also shortens the readout. Cells follow the fixed
                                    // block order, not the order of the settings.
                                    textInformationString.Append(($"{AD12DetailsForSampleRowDetail.PMTSignal_ParameterName_2700}: {currentValue.PMTSignalString}").PadRight(TextInformation_2700_PadLength));
                                }
                            }
                            #endregion

                            #region TrapHeaterTemperature
                            {
                                // TrapHeater is also the length reference for the trim below.
                                // Removing this series means choosing another reference that grows
                                // on every pass.
                                this.ChartData_2700_TrapHeater.Add(new DateTimeBasedDataPoint()
                                {
                                    YValue = currentValue.TrapHeaterTemperature,
                                    XValue_DateTimeOffset = latestChartData.PollingDateTime
                                });
                                if (this.HideShowSettings.Visible_2700_TrapHeater)
                                {
                                    if (this.YScaleAutoScaling)
                                    {
                                        this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2700_TrapHeater.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                                    }

                                    textInformationString.Append(($"{AD12DetailsForSampleRowDetail.TrapHeater_ParameterName_2700}: {currentValue.TrapHeaterTemperatureString}").PadRight(TextInformation_2700_PadLength));
                                }
                            }
                            #endregion

                            #region GCOvenHeaterTemperaturee
                            {
                                // The GC oven value comes from GCOvenHeaterTemperature. Its cell
                                // uses the GCOvenHeater label and the reply's own string form, so
                                // the text and the plotted number come from different members.
                                this.ChartData_2700_GCOven.Add(new DateTimeBasedDataPoint()
                                {
                                    YValue = currentValue.GCOvenHeaterTemperature,
                                    XValue_DateTimeOffset = latestChartData.PollingDateTime
                                });
                                if (this.HideShowSettings.Visible_2700_GCOven)
                                {
                                    if (this.YScaleAutoScaling)
                                    {
                                        this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2700_GCOven.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                                    }

                                    textInformationString.Append(($"{AD12DetailsForSampleRowDetail.GCOvenHeater_ParameterName_2700}: {currentValue.GCOvenHeaterTemperatureString}").PadRight(TextInformation_2700_PadLength));
                                }
                            }
                            #endregion

                            #region PyroHeaterTemperature
                            {
                                // The pyrolyzer series is named Pyrolyzer but filled from
                                // PyroHeaterTemperature. Its brush, legend and flag all use the
                                // Pyrolyzer name.
                                this.ChartData_2700_Pyrolyzer.Add(new DateTimeBasedDataPoint()
                                {
                                    YValue = currentValue.PyroHeaterTemperature,
                                    XValue_DateTimeOffset = latestChartData.PollingDateTime
                                });
                                if (this.HideShowSettings.Visible_2700_Pyrolyzer)
                                {
                                    if (this.YScaleAutoScaling)
                                    {
                                        this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2700_Pyrolyzer.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                                    }

                                    textInformationString.Append(($"{AD12DetailsForSampleRowDetail.PyroHeater_ParameterName_2700}: {currentValue.PyroHeaterTemperatureString}").PadRight(TextInformation_2700_PadLength));
                                }
                            }
                            #endregion

                            #region HotPlateTemperature
                            {
                                // The heated-plate series is filled from HotPlateTemperature. Its
                                // collection, flag and legend use HeatedPlate, so search by both
                                // names when changing it.
                                this.ChartData_2700_HeatedPlate.Add(new DateTimeBasedDataPoint()
                                {
                                    YValue = currentValue.HotPlateTemperature,
                                    XValue_DateTimeOffset = latestChartData.PollingDateTime
                                });
                                if (this.HideShowSettings.Visible_2700_HeatedPlate)
                                {
                                    if (this.YScaleAutoScaling)
                                    {
                                        this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2700_HeatedPlate.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                                    }

                                    textInformationString.Append(($"{AD12DetailsForSampleRowDetail.HeatedPlate_ParameterName_2700}: {currentValue.HotPlateTemperatureString}").PadRight(TextInformation_2700_PadLength));
                                }
                            }
                            #endregion

                            #region FlapAngle
                            {
                                this.ChartData_2700_FlapAngle.Add(new DateTimeBasedDataPoint()
                                {
                                    YValue = currentValue.FlapAngle,
                                    XValue_DateTimeOffset = latestChartData.PollingDateTime
                                });
                                if (this.HideShowSettings.Visible_2700_FlapAngle)
                                {
                                    if (this.YScaleAutoScaling)
                                    {
                                        this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2700_FlapAngle.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                                    }

                                    textInformationString.Append(($"{AD12DetailsForSampleRowDetail.FlapAngle_ParameterName_2700}: {currentValue.FlapAngleString}").PadRight(TextInformation_2700_PadLength));
                                }
                            }
                            #endregion

                            #region LampDriveVoltage
                            {
                                this.ChartData_2700_LampDriveVoltage.Add(new DateTimeBasedDataPoint()
                                {
                                    YValue = currentValue.LampDriveVoltage,
                                    XValue_DateTimeOffset = latestChartData.PollingDateTime
                                });
                                if (this.HideShowSettings.Visible_2700_LampDriveVoltage)
                                {
                                    if (this.YScaleAutoScaling)
                                    {
                                        this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2700_LampDriveVoltage.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                                    }

                                    textInformationString.Append(($"{AD12DetailsForSampleRowDetail.LampDriveVoltage_ParameterName_2700}: {currentValue.LampDriveVoltageString}").PadRight(TextInformation_2700_PadLength));
                                }
                            }
                            #endregion

                            #region LampCurrent
                            {
                                this.ChartData_2700_LampCurrent.Add(new DateTimeBasedDataPoint()
                                {
                                    YValue = currentValue.LampCurrent,
                                    XValue_DateTimeOffset = latestChartData.PollingDateTime
                                });
                                if (this.HideShowSettings.Visible_2700_LampCurrent)
                                {
                                    if (this.YScaleAutoScaling)
                                    {
                                        // Each scan walks the whole series. For example, sixteen
                                        // visible series of 1800 points each mean about 28,800
                                        // points scanned per pass on the UI thread.
                                        this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2700_LampCurrent.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                                    }

                                    textInformationString.Append(($"{AD12DetailsForSampleRowDetail.LampCurrent_ParameterName_2700}: {currentValue.LampCurrentString}").PadRight(TextInformation_2700_PadLength));
                                }
                            }
                            #endregion

                            #region LampBlockTemperature
                            {
                                this.ChartData_2700_LampBlockTemperature.Add(new DateTimeBasedDataPoint()
                                {
                                    YValue = currentValue.LampBlockTemperature,
                                    XValue_DateTimeOffset = latestChartData.PollingDateTime
                                });
                                if (this.HideShowSettings.Visible_2700_LampBlockTemperature)
                                {
                                    if (this.YScaleAutoScaling)
                                    {
                                        this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2700_LampBlockTemperature.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                                    }

                                    textInformationString.Append(($"{AD12DetailsForSampleRowDetail.LampBlockTemperature_ParameterName_2700}: {currentValue.LampBlockTemperatureString}").PadRight(TextInformation_2700_PadLength));
                                }
                            }
                            #endregion

                            #region PG1Pressure
                            {
                                // This block does not test YScaleAutoScaling before updating the
                                // peak.
                                this.ChartData_2700_PG1_TenaxPressure.Add(new DateTimeBasedDataPoint()
                                {
                                    YValue = currentValue.PG1Pressure,
                                    XValue_DateTimeOffset = latestChartData.PollingDateTime
                                });
                                if (this.HideShowSettings.Visible_2700_PG1_TenaxPressure)
                                {
                                    this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2700_PG1_TenaxPressure.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));

                                    textInformationString.Append(($"{AD12DetailsForSampleRowDetail.PG1_TenaxPressure_ParameterName_2700}: {currentValue.PG1PressureString}").PadRight(TextInformation_2700_PadLength));
                                }
                            }
                            #endregion

                            #region PG2Pressure
                            {
                                this.ChartData_2700_PG2_GCPressure.Add(new DateTimeBasedDataPoint()
                                {
                                    YValue = currentValue.PG2Pressure,
                                    XValue_DateTimeOffset = latestChartData.PollingDateTime
                                });
                                if (this.HideShowSettings.Visible_2700_PG2_GCPressure)
                                {
                                    if (this.YScaleAutoScaling)
                                    {
                                        this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2700_PG2_GCPressure.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                                    }

                                    textInformationString.Append(($"{AD12DetailsForSampleRowDetail.PG2_GCPressure_ParameterName_2700}: {currentValue.PG2PressureString}").PadRight(TextInformation_2700_PadLength));
                                }
                            }
                            #endregion

                            #region PG3Presure
                            {
                                // PG3 uses the same add-then-gate steps as PG2. Its visibility
                                // flag alone decides whether its pressure enters the text and,
                                // with autoscaling on, the shared peak.
                                this.ChartData_2700_PG3_InletPressure.Add(new DateTimeBasedDataPoint()
                                {
                                    YValue = currentValue.PG3Pressure,
                                    XValue_DateTimeOffset = latestChartData.PollingDateTime
                                });
                                if (this.HideShowSettings.Visible_2700_PG3_InletPressure)
                                {
                                    if (this.YScaleAutoScaling)
                                    {
                                        this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2700_PG3_InletPressure.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                                    }

                                    textInformationString.Append(($"{AD12DetailsForSampleRowDetail.PG3_InletPressure_ParameterName_2700}: {currentValue.PG3PressureString}").PadRight(TextInformation_2700_PadLength));
                                }
                            }
                            #endregion

                            #region WaterDetectVoltage
                            {
                                // Water detect voltage here and WaterDetectChangeValue further
                                // down are separate series with separate flags. The change value's
                                // cell is the last padded cell before the detector state.
                                this.ChartData_2700_WaterDetectVoltage.Add(new DateTimeBasedDataPoint()
                                {
                                    YValue = currentValue.WaterDetectVoltage,
                                    XValue_DateTimeOffset = latestChartData.PollingDateTime
                                });
                                if (this.HideShowSettings.Visible_2700_WaterDetectVoltage)
                                {
                                    if (this.YScaleAutoScaling)
                                    {
                                        this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2700_WaterDetectVoltage.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                                    }

                                    textInformationString.Append(($"{AD12DetailsForSampleRowDetail.WaterDetectVoltage_ParameterName_2700}: {currentValue.WaterDetectVoltageString}").PadRight(TextInformation_2700_PadLength));
                                }
                            }
                            #endregion

                            #region ACVoltage
                            {
                                this.ChartData_2700_ACVoltage.Add(new DateTimeBasedDataPoint()
                                {
                                    YValue = currentValue.ACVoltage,
                                    XValue_DateTimeOffset = latestChartData.PollingDateTime
                                });
                                if (this.HideShowSettings.Visible_2700_ACVoltage)
                                {
                                    if (this.YScaleAutoScaling)
                                    {
                                        this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2700_ACVoltage.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                                    }

                                    textInformationString.Append(($"{AD12DetailsForSampleRowDetail.ACVoltage_ParameterName_2700}: {currentValue.ACVoltageString}").PadRight(TextInformation_2700_PadLength));
                                }
                            }
                            #endregion

                            #region ColdJunctionTemperature
                            {
                                // Cold junction temperature is plotted like the heater
                                // temperatures and shares their axis and peak. With autoscaling
                                // on, a visible value larger than every heater reading sets the
                                // top.
                                this.ChartData_2700_ColdJunctionTemperature.Add(new DateTimeBasedDataPoint()
                                {
                                    YValue = currentValue.ColdJunctionTemperature,
                                    XValue_DateTimeOffset = latestChartData.PollingDateTime
                                });
                                if (this.HideShowSettings.Visible_2700_ColdJunctionTemperature)
                                {
                                    if (this.YScaleAutoScaling)
                                    {
                                        this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2700_ColdJunctionTemperature.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                                    }

                                    textInformationString.Append(($"{AD12DetailsForSampleRowDetail.ColdJunctionTemperature_ParameterName_2700}: {currentValue.ColdJunctionTemperatureString}").PadRight(TextInformation_2700_PadLength));
                                }
                            }
                            #endregion

                            #region WaterDetectChangeValue
                            {
                                this.ChartData_2700_WaterDetectChangeValue.Add(new DateTimeBasedDataPoint()
                                {
                                    YValue = currentValue.WaterDetectChangeValue,
                                    XValue_DateTimeOffset = latestChartData.PollingDateTime
                                });
                                if (this.HideShowSettings.Visible_2700_WaterDetectChangeValue)
                                {
                                    if (this.YScaleAutoScaling)
                                    {
                                        this.AutoScaling_YAxisRangeHigh = Math.Max(this.AutoScaling_YAxisRangeHigh, this.ChartData_2700_WaterDetectChangeValue.Where(a => a.XValue_DateTimeOffset.Ticks > rangeMin_Ticks).Max(a => a.YValue));
                                    }

                                    textInformationString.Append(($"{AD12DetailsForSampleRowDetail.WaterDetectChangeValue_ParameterName_2700}: {currentValue.WaterDetectChangeValueString}").PadRight(TextInformation_2700_PadLength));
                                }
                            }
                            #endregion

                            #region DetectorState
                            // Left unpadded because it is the last cell of the line.
                            if (this.HideShowSettings.Visible_2700_DetectorState)
                            {
                                // DetectorLampStatus is interpolated with its own ToString,
                                // because no String counterpart is used. The item has a visibility
                                // flag but no chart series.
                                string detectorState = $"{StatusPanelItemsHideShowSettings.HideShowName2700_DetectorState}: {currentValue.DetectorLampStatus}";
                                textInformationString.Append(detectorState);
                            }
                            #endregion
                        }
                    }
                    #endregion

                    #endregion
                }
                #endregion

                #region 删除过多数据
                // Every 2700 series gets a point in each pass, so TrapHeater's length stands for
                // all sixteen.
                if (ChartData_2700_TrapHeater.Count > countBefore)
                {
                    // The sixteen RemoveAt calls must stay in step with the sixteen Add calls
                    // above. TrapHeater's count stands for all of them because every block adds
                    // without condition.
                    this.ChartData_2700_TrapHeater.RemoveAt(0);
                    this.ChartData_2700_GCOven.RemoveAt(0);
                    this.ChartData_2700_Pyrolyzer.RemoveAt(0);
                    this.ChartData_2700_HeatedPlate.RemoveAt(0);
                    this.ChartData_2700_FlapAngle.RemoveAt(0);

                    this.ChartData_2700_PMTSignal.RemoveAt(0);
                    this.ChartData_2700_LampDriveVoltage.RemoveAt(0);
                    this.ChartData_2700_LampCurrent.RemoveAt(0);
                    this.ChartData_2700_LampBlockTemperature.RemoveAt(0);

                    this.ChartData_2700_PG1_TenaxPressure.RemoveAt(0);
                    this.ChartData_2700_PG2_GCPressure.RemoveAt(0);
                    this.ChartData_2700_PG3_InletPressure.RemoveAt(0);

                    this.ChartData_2700_WaterDetectVoltage.RemoveAt(0);
                    this.ChartData_2700_ACVoltage.RemoveAt(0);
                    this.ChartData_2700_ColdJunctionTemperature.RemoveAt(0);
                    this.ChartData_2700_WaterDetectChangeValue.RemoveAt(0);
                }
                #endregion

                // Joins onto the valve and status text that Generate_CurrentState_ValvesData wrote
                // earlier in this same poll, on a new line after it.
                if (textInformationString.Length > 0)
                {
                    StringBuilder joinedText = new StringBuilder();
                    // Example: with valve text already set and process text of three cells, the
                    // result is the valve text, a line break and then the three cells. With empty
                    // valve text it is just the three cells. With no visible process items, the
                    // valve text is left as it is.
                    if (this.TextInformation_2700.Length > 0)
                    {
                        joinedText.AppendLine(this.TextInformation_2700);
                    }
                    joinedText.Append(textInformationString);
                    this.TextInformation_2700 = joinedText.ToString();
                }
                // Raised even when no text was added, so the chart's X window still slides forward
                // with each poll.
                this.Notify_2700_ChartDataChanged();
            }
            #endregion
        }

        #region Show The Status Of Valve
        /// <summary>
        /// Builds the first part of the 2700 readout: the visible valves, then the current status
        /// if shown. It replaces TextInformation_2700 each poll, and the chart pass then appends to
        /// it.
        /// </summary>
        private void Generate_CurrentState_ValvesData(StatusReturn2700_24_CurrentStatus? currentStatus,
                                                    StatusReturn2700_26_ValveState? valveState)
        {
            #region 绘图前的准备工作，检查必要条件
            // Both arguments may be null. A null valve reply gives no valve cells, a null status
            // reply gives no status line, and with both missing the text becomes empty. Polling
            // calls this only when both replies are present.
            StringBuilder valvesStateString = new StringBuilder();

            #region 增加valve的状态
            if (valveState != null)
            {
                // NumberOfValves is a static count on the reply type, so the loop covers the same
                // valve numbers on every poll, whatever the reply reports.
                int valveCount = StatusReturn2700_26_ValveState.NumberOfValves;
                // Valve numbers are 1-based, from 1 to NumberOfValves inclusive.
                for (int i = 1; i <= valveCount; i++)
                {
                    // Each iteration reads HideShowSettings, so the settings are loaded from
                    // storage once per valve per poll. A visible valve adds one cell; a hidden one
                    // adds nothing.
                    bool isValveVisible = this.HideShowSettings.GetVisible_2700_Valve(i);
                    if (isValveVisible)
                    {
                        // Each valve cell is 10 characters wide, and the number is left out of the
                        // text.
                        valvesStateString.Append(($"{valveState.ValveOutputString(i, usingShortValveName: false, this.TextInformation_Valve_2700_PadLength)}"));
                    }
                }              
            }
            #endregion     

            #region 增加current status的状态
            // The status line needs both a reply and Visible_2700_CurrentStatus. Otherwise the
            // text holds valve cells only.
            if (currentStatus != null && this.HideShowSettings.Visible_2700_CurrentStatus)
            {
                // Puts the status on its own line only when valve text comes first, so there is no
                // leading blank line.
                if (valvesStateString.Length > 0)
                {
                    valvesStateString.AppendLine();
                }
                // Formatted by the reply type at the 40-character process-value width, so the
                // status cells line up with the process cells that the chart pass appends on the
                // following line.
                valvesStateString.Append(currentStatus.ToStringForStatusPanel(this.TextInformation_2700_PadLength));
            }
            #endregion

            this.TextInformation_2700 = valvesStateString.ToString();
            #endregion
        }
        #endregion

        #endregion
        #endregion
        #endregion

        /// <summary>
        /// Raises every bound property, for example after the view is reattached, so all bindings
        /// re-read their current values.
        /// </summary>
        private void RefreshView()
        {
            // Must run on the UI thread, because it calls the Notify methods directly, without the
            // dispatcher. It raises the options first, then each family's data, the colours, the
            // window, the interval, the scale and the text. None of these reads the device, so a
            // refresh does not poll.
            this.NotifyShowingOptionsChanged();

            this.Notify_Legacy2600_ChartDataChanged();
            this.Notify_2600H_ChartDataChanged();
            this.Notify_2700_ChartDataChanged();

            this.NotifyChartColorChanged();
            this.NotifyShowingDataRangeMinutesChanged();
            this.NotifyPollingIntervalSecondsChanged();
            this.NotifyChartScaleSettingsChanged();
            this.NotifyTextInformationChanged();
        }
    }
}
