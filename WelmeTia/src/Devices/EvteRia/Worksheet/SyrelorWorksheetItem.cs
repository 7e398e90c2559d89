/*
 * Holds one worksheet row: the sample's name, method, aqueous and gaseous parameters, calibration,
 * QC state, and its raw and processed detector readings. From these it derives results and display
 * strings. Readings come in through AddReadingData or the replace methods. Peaks found in the
 * processed readings give peak areas, and the calibration turns those areas into raw, gross and
 * final results. SampleType and the labeled value are parsed from the sample name on every access.
 * Run state moves from not started to running to finished through the status setters, and once an
 * item is finished its positions can no longer be edited. Members that must not be stored through
 * LiteDB carry BsonIgnore.
 */
using LiteDB;

using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

using WelmeTia.Data.DataProcess.Peak;
using WelmeTia.Devices.AS;
using WelmeTia.Devices.EvteRia.QC;
using WelmeTia.Properties;
using WelmeTia.Utilities;

namespace WelmeTia.Devices.EvteRia.Worksheet
{
    /// <summary>
    /// Instances come from the static Create method, which calls the private full constructor, or
    /// from the private parameterless constructor, which leaves every member at its initializer
    /// value.
    /// </summary>
    public class SyrelorWorksheetItem : ICloneable, IDisposable
    {
        //Note public properties that we don't want them to be serialized to database or plotted to WPF DataGrid, needs to be tagged with [BsonIgnore], other wise program crash. 
        //Calibration can only be interited, it is not allowed to be changed unless a new calibration is applied.
        public static readonly DateTime BeginningDateTime = new DateTime(2000, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified);
        /// <summary>
        /// One hundred milliseconds in OLE Automation date units (days), about 1.157e-6.
        /// AddReadingData multiplies it by the current point count, so generated readings are
        /// spaced 100 ms apart. For example, the point added when 10 points already exist gets X =
        /// XValue_Base + 10 × step, one second after the base.
        /// </summary>
        public static readonly double XValue_Step_For100Milliseconds = new DateTime(2000, 1, 1, 0, 0, 0, 100, DateTimeKind.Unspecified).ToOADate() - new DateTime(2000, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified).ToOADate();
        /// <summary>
        /// Shared X origin for generated readings: the OLE Automation value of BeginningDateTime,
        /// to which AddReadingData adds multiples of the 100 ms step.
        /// </summary>
        public static readonly double XValue_Base = BeginningDateTime.ToOADate();

        [BsonIgnore]
        public const string BlankSampleName = " ";
        [BsonIgnore]
        public const string DefaultSampleName = " ";
        [BsonIgnore]
        public const int DoubleToStringPrecisionDigits = 5;
        [BsonIgnore]
        public const int DoubleToStringLowPrecisionDigits = 2;
        [BsonIgnore]
        public const int DoubleToPercentPrecisionDigits = 2;
        [BsonIgnore]
        public const string PrimaryPeakNamePrefix = "[*]";

        #region Data context
        /// <summary>
        /// Stays null until SetDataContext is called. Only two places read it: the ETF/ETFX
        /// filename lookup and the calibration-settings fallback in the constructor. Both fall back
        /// to defaults while it is null.
        /// </summary>
        [BsonIgnore]
        protected WelmeTia.Devices.EvteRia.Repository.IDataContextEvteRia? DataContext { get; private set; }
        public void SetDataContext(WelmeTia.Devices.EvteRia.Repository.IDataContextEvteRia? dataContext)
        {
            this.DataContext = dataContext;
        }

        #endregion

        #region Exported members for publics
        [BsonIgnore]
        public static bool UsingGroupSeparatorForDoubleToString => false;
        /// <summary>
        /// With the group separator switched off this yields "F", so DoubleToStringFormat is "F5"
        /// and the low-precision format is "F2". Switching it on would give "N5" and "N2", which
        /// insert culture group separators.
        /// </summary>
        [BsonIgnore]
        public static string DoubleToStringFormatChar => UsingGroupSeparatorForDoubleToString ? "N" : "F";
        [BsonIgnore]
        public static string DoubleToStringFormat => $"{DoubleToStringFormatChar}{DoubleToStringPrecisionDigits}";
        [BsonIgnore]
        public static string DoubleToStringLowPrecisionFormat => $"{DoubleToStringFormatChar}{DoubleToStringLowPrecisionDigits}";
        /// <summary>
        /// Percent format "P2", used for RSD and RPD. A ratio of 0.0123 prints as 1.23 with the
        /// current culture's percent sign.
        /// </summary>
        [BsonIgnore]
        public static string DoubleToPercentFormat => $"P{DoubleToPercentPrecisionDigits}";
        [BsonIgnore]
        public static string NotStartedString => "Not Started";
        [BsonIgnore]
        public static string NotFinishedString => "Not Finished";
        [BsonIgnore]
        public static string RunningString => "Running";
        [BsonIgnore]
        public static string FinishedString => "Finished";
        [BsonIgnore]
        public static string VisibleString => "Visible";
        [BsonIgnore]
        public static string HiddenString => "Hidden";
        [BsonIgnore]
        public static string InvalidPrefix => "[Invalid]";
        [BsonIgnore]
        public static string NoValueString => "-";
        /// <summary>
        /// Unix epoch used as the cutoff for the run date strings. Any start or end time at or
        /// before it, including the DateTimeOffset.MinValue defaults, is shown as not started or
        /// not finished.
        /// </summary>
        [BsonIgnore]
        private DateTime EarliestDateTime { get; } = DateTime.UnixEpoch;
        [BsonIgnore]
        private string InvalidatedRowTextDecorations { get; } = "Strikethrough";
        /// <summary>
        /// Prepends the prefix each time it is called, so two calls give two prefixes. The
        /// SampleName setter keeps the result because it is never blank. SampleType, LabeledValue
        /// and the prefix helpers then see the prefixed text.
        /// </summary>
        public void AddInvalidPrefixToSampleName()
        {
            this.SampleName = InvalidPrefix + this.SampleName;
        }
        [BsonIgnore]
        private string ValidatedRowTextDecorations => string.Empty;
        public bool AddingZeroZeroPoint { get; set; } = true;
        [BsonIgnore] //In aqueous, maybe the blank will be added in future.
        public static string DefaultFirstRowSampleNameOfWorksheet => "Clean";
        [BsonIgnore]
        public string BaselineAndSTDStringOutput
        {
            get
            {
                return "Baseline: " + this.BaselineStringWithUnit + "          Baseline Deviation: " + this.BaselineSTDString;
            }
        }

        //Baseline is calculated from raw data, and baseline is the mean value.
        [BsonIgnore]
        private const int BaselineCalculationPoints = 10;
        [BsonIgnore]
        public string BaselineString => IsFinished ? ConvertDoubleToString(this.Baseline) : NoValueString;
        [BsonIgnore]
        public string BaselineStringWithUnit => IsFinished ? this.BaselineString + " mV." : NoValueString;
        /// <summary>
        /// Read-only view. The private backing property is stored under the field name
        /// TotalBaseline, and in this class only CalculateBaselineAndBaselineSTD assigns it.
        /// </summary>
        [BsonIgnore]
        public double Baseline => this._Baseline;
        [BsonField("TotalBaseline")]
        private double _Baseline { get; set; } = 0;
        /// <summary>
        /// Does nothing until the item is finished. It also leaves the previous baseline and
        /// deviation untouched when either reading set has no more points than the peak detector's
        /// minimum. The values come from the original raw readings, scaled by the volt-to-millivolt
        /// coefficient, while the peak position comes from the processed readings.
        /// </summary>
        public void CalculateBaselineAndBaselineSTD()
        {
            if (!this.IsFinished)
            {
                return;
            }

            if (this.ProcessedReadings != null && this.ProcessedReadings.Count > DetectPeak.DefaultMinimumPointsForDetectingPeak && this.OriginalReadings != null && this.OriginalReadings.Count > DetectPeak.DefaultMinimumPointsForDetectingPeak)
            {
                // Only the first entry of the processed peak list is considered. Later peaks never
                // move the baseline window.
                if (this.ProcessedReadings.Peaks != null && this.ProcessedReadings.Peaks.Count > 0)
                {
                    var firstPeak = this.ProcessedReadings.Peaks[0];
                    // The first peak must begin at least one full window into the trace and inside
                    // the processed point count. Otherwise this branch is skipped and the
                    // middle-of-trace fallback below is used, even though peaks exist.
                    if (firstPeak != null && firstPeak.BeginningPos >= BaselineCalculationPoints && firstPeak.BeginningPos < this.ProcessedReadings.Count)
                    {
                        var rawDataAtBaseline = this.OriginalReadings.GetYValues(firstPeak.BeginningPos - BaselineCalculationPoints, firstPeak.BeginningPos, Calculations.AreaUnit_V_to_MV_ConvertingCoef);
                        this._Baseline = MathTools.CalcMeanValue(rawDataAtBaseline);
                        this._BaselineSTD = MathTools.StandardDeviation(rawDataAtBaseline);
                        return;
                    }
                }

                //If there is no peak at all, still do the statistics and return value, because peak might be edited by user or system.

                //when there is no peak at all, then take value from middle.
                var beginPos = this.OriginalReadings.Count / 2 - 5;
                var rawData = this.OriginalReadings.GetYValues(beginPos, beginPos + 9, Calculations.AreaUnit_V_to_MV_ConvertingCoef);
                this._Baseline = MathTools.CalcMeanValue(rawData);
                this._BaselineSTD = MathTools.StandardDeviation(rawData);
            }
        }

        [BsonIgnore]
        public string BaselineSTDString => IsFinished ? ConvertDoubleToString(this.BaselineSTD) : NoValueString;
        [BsonIgnore]
        public double BaselineSTD => this._BaselineSTD;
        [BsonField("TotalBaselineSTD")]
        private double _BaselineSTD { get; set; } = 0;

        /// <summary>
        /// Stored with the item and handed to Calculations.ConvertedLabeledValue through
        /// LabeledValue, so changing it can change the labeled value.
        /// </summary>
        public Types.Hg_Vapor_Equation_Type HgVaporEquationType { get; set; }

        #endregion

        #region AD12 scan results for checking baseline stablity or other stuff

        [BsonIgnore]
        public System.Collections.ObjectModel.ObservableCollection<AD12ScanResultForWorkSheet> AD12ScanResults
        {
            get
            {
                System.Collections.ObjectModel.ObservableCollection<AD12ScanResultForWorkSheet> output = new System.Collections.ObjectModel.ObservableCollection<AD12ScanResultForWorkSheet>();
                for (int i = 0; i < _AD12ScanResults.Count; i++)
                {
                    output.Add((AD12ScanResultForWorkSheet)_AD12ScanResults[i].Clone());
                }
                return output;
            }
        }
        private List<AD12ScanResultForWorkSheet> _AD12ScanResults { get; set; } = [];

        /// <summary>
        /// This method only allows us to add new AD-12 scan results, rather than editing an existed item with IndexOf. 
        /// </summary>
        /// <param name="result">The AD-12 scanned result.</param>
        public void AddAD12ScanResult(AD12ScanResultForWorkSheet? result)
        {
            // Null results are dropped silently. A non-null result is stored as the same object,
            // not a clone, so later changes by the caller show up in the stored list.
            if (result != null)
            {
                this._AD12ScanResults.Add(result);
            }
        }

        public void ClearAD12Results()
        {
            this._AD12ScanResults.Clear();
        }

        #endregion

        #region Calibration

        private CalibrationResult? _primarySpeciesCalibrationResult;

        /// <summary>
        /// Reads return the imported calibration while IsUsingImportedCalibration is set; otherwise
        /// they return the item's own one. Writes always go to the own field, so an imported result
        /// never overwrites the stored calibration. The own result is stored under the field name
        /// CalibrationResult.
        /// </summary>
        [BsonField("CalibrationResult")]
        public CalibrationResult? PrimarySpeciesCalibrationResult
        {
            get => !IsUsingImportedCalibration ? this._primarySpeciesCalibrationResult : ImportedCalibrationResult;
            protected set => this._primarySpeciesCalibrationResult = value;
        }
        public void SetCalibrationResult(CalibrationResult? calibrationResult)
        {
            // Keeps a clone, so later changes to the caller's object do not reach the item. Null
            // clears the own calibration. While imported mode is on, the change is not visible
            // through the getter.
            this.PrimarySpeciesCalibrationResult = calibrationResult != null ? (CalibrationResult)calibrationResult.Clone() : null;
        }

        /// <summary>
        /// Lives only in memory because of BsonIgnore. After the item is loaded from the database
        /// it is null until set again.
        /// </summary>
        [BsonIgnore]
        public CalibrationResult? ImportedCalibrationResult { get; protected set; } = null;
        public void SetImportedCalibrationResult(CalibrationResult? calibrationResult)
        {
            this.ImportedCalibrationResult = calibrationResult != null ? (CalibrationResult)calibrationResult.Clone() : null;
        }

        /// <summary>
        /// Also not stored, so a reloaded item reads its own calibration until this is set again.
        /// </summary>
        [BsonIgnore]
        public bool IsUsingImportedCalibration { get; protected set; } = false;
        public void SetIsUsingImportedCalibration(bool isUsing)
        {
            this.IsUsingImportedCalibration = isUsing;
        }

        //Unlike calibration result which can be replaced when user wants, CalibrationSettings is only allowed to be SET ONLY ONCE when adding new sample.
        public required CalibrationSettings CalibrationSettings { get; set; }

        public void SetCalibrationSettings(CalibrationSettings? calibrationSettings)
        {
            // A null argument keeps the current settings; otherwise a clone replaces them.
            if (calibrationSettings != null)
            {
                this.CalibrationSettings = (CalibrationSettings)calibrationSettings.Clone();
            }
        }

        #region Calibration Setting Paramters

        /// <summary>
        /// These pass-throughs and the setters below read and change the CalibrationSettings object
        /// in place. Clone copies only the reference, so a clone and its source share one settings
        /// object, and a change made through either shows in both.
        /// </summary>
        [BsonIgnore]
        public Types.CalibrationType CalibrationType => this.CalibrationSettings.CalibrationType;
        public void SetCalibrationType(Types.CalibrationType calibrationType)
        {
            this.CalibrationSettings.CalibrationType = calibrationType;
        }

        /// <summary>
        /// Changes only the default auto-fill volume inside the calibration settings. It does not
        /// touch AnalysisVolume_Aqueous.
        /// </summary>
        public void SetDefaultAnalysisSampleVolume_Aqueous(double defaultAnalysisSampleVolume_Aqueous)
        {
            this.CalibrationSettings.DefaultAutoFillVolume_Aqueous = defaultAnalysisSampleVolume_Aqueous;
        }

        /// <summary>
        /// Both temperatures, with SampleVolume_Gaseous, are passed to the labeled-value
        /// conversion, so changing them can change LabeledValue and
        /// RealConcentrationOfLabeledValue.
        /// </summary>
        [BsonIgnore]
        public double SourceTemperature => this.CalibrationSettings.SourceTemperature_Gaseous;
        public void SetSourceTemperature(double sourceTemperature_Gaseous)
        {
            this.CalibrationSettings.SourceTemperature_Gaseous = sourceTemperature_Gaseous;
        }

        [BsonIgnore]
        public double SyringeTemperature => this.CalibrationSettings.SyringeTemperature_Gaseous;
        public void SetSyringeTemperature(double syringeTemperature_Gaseous)
        {
            this.CalibrationSettings.SyringeTemperature_Gaseous = syringeTemperature_Gaseous;
        }

        [BsonIgnore]
        public int PeakIndexOfPrimarySpecies => this.CalibrationSettings.PeakIndexOfPrimarySpecie;
        public void SetPeakIndexOfPrimarySpecie(int targetedPeakIndex)
        {
            // Negative indices are stored as 0.
            this.CalibrationSettings.PeakIndexOfPrimarySpecie = targetedPeakIndex >= 0 ? targetedPeakIndex : 0;
        }
       
        /// <summary>
        /// Read by _FinalResult_Aqueous. Only regular samples use it, to decide whether the group's
        /// mean prepared blank is subtracted.
        /// </summary>
        [BsonIgnore]
        public bool IsUsingPreparedBlanks => this.CalibrationSettings.IsUsingPreparedBlanks;
        public void SetIsUsingPreparedBlanks(bool isUsingPreparedBlanks)
        {
            this.CalibrationSettings.IsUsingPreparedBlanks = isUsingPreparedBlanks;
        }
        #endregion


        #endregion

        #region Readings / Raw Data
        /// <summary>
        /// Virtual views over the two backing reading sets. AddOriginalData, SetRetentionPeakAreas
        /// and all peak lookups go through these views. AddReadingData and the replace and clear
        /// methods use the backing properties directly, so a derived class that returns a different
        /// set would split these paths.
        /// </summary>
        [BsonIgnore]
        public virtual WelmeTia.Data.DataProcess.DataPoints OriginalReadings => this.OriginalRawData;

        [BsonIgnore]
        public virtual WelmeTia.Data.DataProcess.DataPoints ProcessedReadings => this.ProcessedRawData;
        protected WelmeTia.Data.DataProcess.DataPoints OriginalRawData { get; set; } = new();
        protected WelmeTia.Data.DataProcess.DataPoints ProcessedRawData { get; set; } = new();

        /// <summary>
        /// A null or empty list is ignored, and the existing retention areas stay. Both reading
        /// sets get the same areas, so retention-index lookups agree between raw and processed
        /// data.
        /// </summary>
        public void SetRetentionPeakAreas(List<PresetPeakAreaPosition>? retentionPeakAreas)
        {
            //This needs to be done first to allow adding raw data point as new peak even if ProcessedReadings.Peaks has no peak.
            if (retentionPeakAreas != null && retentionPeakAreas.Count > 0)
            {
                this.OriginalReadings.SetRetentionPeakAreas(retentionPeakAreas);
                this.ProcessedReadings.SetRetentionPeakAreas(retentionPeakAreas);
            }
        }

        /// <summary>
        /// Add multiple signals at once.
        /// </summary>
        /// <param name="yValueList"></param>
        public void AddReadingDataArray(double[] yValueList)
        {
            // A null array is ignored. Each value goes through AddReadingData, so NaN entries are
            // skipped without leaving a gap in X.
            if (yValueList != null)
            {
                for (int i = 0; i < yValueList.Length; i++)
                {
                    this.AddReadingData(yValueList[i]);
                }
            }
        }

        public void AddReadingData(double yValue)
        {
            // NaN readings are dropped. Because X is derived from the current count, the next
            // valid reading takes the slot the NaN would have had. For example, readings 1.0, NaN,
            // 2.0 land at steps 0 and 1.
            if (!double.IsNaN(yValue))
            {
                this.OriginalRawData.AddXY(XValue_Base + XValue_Step_For100Milliseconds * this.OriginalRawData.Count, yValue);
            }
        }

        /// <summary>
        /// Appends with the caller's own X values, unlike AddReadingData, and without NaN
        /// filtering. Null input is ignored.
        /// </summary>
        public void AddOriginalData(List<WelmeTia.Data.DataProcess.DataPoint>? dataPoints)
        {
            if (dataPoints != null)
            {
                for (int i = 0; i < dataPoints.Count; i++)
                {
                    this.OriginalReadings.AddXY(dataPoints[i].X, dataPoints[i].Y);
                }
            }
        }

        public void ReplaceOriginalData(WelmeTia.Data.DataProcess.DataPoints? dataPoints)
        {
            // Clearing happens only when the new data is non-null, so passing null keeps the
            // existing raw readings. Each point's X and Y are then appended through
            // AddOriginalData.
            if (dataPoints != null)
            {
                this.ClearOriginalReadings();
                this.AddOriginalData(dataPoints.Points);
            }
        }

        public void ClearOriginalReadings()
        {
            this.OriginalRawData.Clear();
        }

        public void ReplaceProcessedData(WelmeTia.Data.DataProcess.DataPoints? dataPoints)
        {
            // Same null rule as ReplaceOriginalData. Each point's X and Y are copied into the
            // processed set one by one.
            if (dataPoints != null)
            {
                this.ClearProcessedReadings();
                for (int i = 0; i < dataPoints.Count; i++)
                {
                    this.ProcessedRawData.AddXY(dataPoints[i].X, dataPoints[i].Y);
                }
            }
        }

        public void ClearProcessedReadings()
        {
            this.ProcessedRawData.Clear();
        }
        #endregion

        [BsonIgnore]
        public string DefaultFileNameExtensionOfData => "RAW";
        /// <summary>
        /// Exports the processed readings, not the raw ones. DefaultFileNameExtensionOfData gives
        /// the extension that goes with this text.
        /// </summary>
        public string ExportToSyrelorRAW()
        {
            return this.ProcessedRawData.ExportToSyrelorRAW();
        }

        #region PeakArea and Retention

        /// <summary>
        /// Looks up the primary species by the calibration settings' peak index. The out value is
        /// the position to use when indexing ProcessedReadings.Peaks.
        /// </summary>
        protected bool IsPeakOfPrimarySpecieExisted(out int peakStoreIndexInPeaks)
        {
            return this.ProcessedReadings.IsPeakExisted(this.PeakIndexOfPrimarySpecies, out peakStoreIndexInPeaks);
        }

        [BsonIgnore]
        public bool IsTargetedPeakCustomized
        {
            get
            {
                int peakStoreIndexInPeaks;

                // Returns false when the primary peak is not found, so a row with no primary peak
                // never counts as customized.
                if (this.IsPeakOfPrimarySpecieExisted(out peakStoreIndexInPeaks))
                {
                    return this.ProcessedReadings.Peaks[peakStoreIndexInPeaks].HasBeenEdited;
                }

                return false;
            }
        }
        /// <summary>
        /// Area, flag and edit lookups in this class all go through this processed-readings call,
        /// so raw readings never supply peaks.
        /// </summary>
        public WelmeTia.Data.DataProcess.SamplePeak? GetSamplePeak(int peakIndexDefinesInRetentionPeakAreas)
        {
            return this.ProcessedReadings.GetSamplePeakClone(peakIndexDefinesInRetentionPeakAreas);
        }

        public bool HasAnyPeak => this.ProcessedReadings.HasAnyPeak;

        public int NumberOfRetentionAreas => this.ProcessedReadings.RetentionPeakAreas.Count;

        #endregion

        #region Properties

        /// <summary>
        /// Document id in the LiteDB collection.
        /// </summary>
        [BsonId]
        public int SyrelorWorksheetItemId { get; set; }

        /// <summary>
        /// Used internally to store the row index of the list. Set by <see cref="SyrelorWorksheet"/>.
        /// </summary>
        public int SortId { get; set; }

        /// <summary>
        /// Blank or whitespace names are replaced by DefaultSampleName on write. The read path also
        /// replaces a blank backing value. SampleType, LabeledValue, the ETF/ETFX default name and
        /// the QC-driven strings are all parsed from this text on access, so any change here alters
        /// them at once.
        /// </summary>
        [BsonIgnore]
        public string SampleName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this._SampleName))
                {
                    this._SampleName = DefaultSampleName;
                }
                return this._SampleName;
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    this._SampleName = DefaultSampleName;
                }
                else
                {
                    this._SampleName = value;
                }
            }
        }
        private string _SampleName { get; set; } = DefaultSampleName;

        public string TrapId { get; set; } = string.Empty;
        public string Comment { get; set; } = string.Empty;

        /// <summary>
        /// Device and auto sampler are runtime links that are not stored. Clone shares them with
        /// the source.
        /// </summary>
        [BsonIgnore]
        private Device26002700? _Device;
        public void SetDevice26002700(Device26002700? device)
        {
            this._Device = device;
        }
        [BsonIgnore]
        public Device26002700? Device => this._Device;

        [BsonIgnore]
        public WelmeTia.Devices.AS.AutoSampler? AutoSampler { get; set; }

        [BsonIgnore]
        public WelmeTia.Devices.AS.SamplePosition? SamplePosition
        {
            get => this._SamplePosition;

            // Writes are ignored silently once the item is running or finished. A null value while
            // editing is allowed becomes a new wash-station position, so this setter never stores
            // null.
            set
            {
                if (this.AllowEditing)
                {
                    if (value == null)
                    {
                        this._SamplePosition = WelmeTia.Devices.AS.SamplePosition.CreateWashStationPosition();
                    }
                    else
                    {
                        this._SamplePosition = value;
                    }
                }
            }
        }
        private WelmeTia.Devices.AS.SamplePosition _SamplePosition { get; set; } = WelmeTia.Devices.AS.SamplePosition.CreateWashStationPosition();

        [BsonIgnore]
        public string SamplePositionText
        {
            // Shows "WS" only when the backing position is null. The setter edits the existing
            // position object in place rather than replacing it. Because Clone copies that
            // reference, a clone and its source see the same change. A new position is looked up
            // by name only when none exists.
            get => this._SamplePosition == null ? "WS" : this._SamplePosition.ToString();
            set
            {
                if (this.AllowEditing)
                {
                    if (this._SamplePosition != null)
                    {
                        this._SamplePosition.SetSamplePosition(value);
                    }
                    else
                    {
                        this._SamplePosition = WelmeTia.Devices.AS.SamplePosition.GetSamplePositionByPositionName(value);
                    }
                }
            }
        }

        [BsonIgnore]
        public WelmeTia.Devices.AS.SamplePosition? RinsePosition
        {
            get => this._RinsePosition;
            set
            {
                // Same editing lock and null rule as SamplePosition. The public backing property
                // can still be assigned directly, bypassing both.
                if (this.AllowEditing)
                {
                    if (value == null)
                    {
                        this._RinsePosition = WelmeTia.Devices.AS.SamplePosition.CreateWashStationPosition();
                    }
                    else
                    {
                        this._RinsePosition = value;
                    }
                }
            }
        }
        public WelmeTia.Devices.AS.SamplePosition? _RinsePosition { get; set; } = WelmeTia.Devices.AS.SamplePosition.CreateWashStationPosition();

        /// <summary>
        /// There will be many situations worksheet will be changed that should be saved 
        /// to database, but user might not want to save them.
        /// 
        /// For example:
        ///         User set an auto audit, it won't take effect unless click save.
        ///         
        ///         User delete a row, it won't be changed in database unless click save.
        ///
        /// Revert to the previous version does not need to specified anything because
        /// it is still in MLS its original form.
        /// </summary>
        public bool IsModifiedForWorksheetAudit { get; private set; } = false;
        private bool _hadBeenModifiedForWorksheetAudit = false;
        /// <summary>
        /// Latches: once IsModifiedForWorksheetAudit has been true, this stays true.
        /// SetToNotModifiedForWorksheetAudit clears only the current flag, so the item still
        /// reports that it had been modified.
        /// </summary>
        public bool HadBeenModifiedForWorksheetAudit
        {
            get
            {
                if (this.IsModifiedForWorksheetAudit)
                {
                    this._hadBeenModifiedForWorksheetAudit = true;
                }

                return this._hadBeenModifiedForWorksheetAudit;
            }
            private set => this._hadBeenModifiedForWorksheetAudit = value;
        }
        /// <summary>
        /// Sets both flags together, so the latched flag is true even if the getter is never read
        /// while the current flag is set.
        /// </summary>
        public void SetToModifiedForWorksheetAudit()
        {
            this.IsModifiedForWorksheetAudit = true;
            this.HadBeenModifiedForWorksheetAudit = true;
        }
        public void SetToNotModifiedForWorksheetAudit()
        {
            this.IsModifiedForWorksheetAudit = false;
        }
        #endregion

        #region Data
        /// <summary>
        /// For quickly determining whether or not any data processing are done on this instance without parsing contents. 
        /// </summary>
        [BsonIgnore]
        public string Flags
        {
            get
            {
                // Precedence is as follows. "OL" is returned when there is no peak at all and the
                // item is overloaded. Otherwise, with a primary peak, "ED" beats "OL", which beats
                // "FB", else "OK"; without a primary peak the result is "NP". So an overloaded row
                // whose primary peak was edited reports "ED", and an overloaded row that has other
                // peaks but not the primary one reports "NP".
                if (!this.HasAnyPeak && this.IsOverloaded)
                {
                    return "OL";
                }

                WelmeTia.Data.DataProcess.SamplePeak? retPeakMemberInSequenceItem = this.GetSamplePeak(this.PeakIndexOfPrimarySpecies);

                if (retPeakMemberInSequenceItem != null)
                {
                    if (retPeakMemberInSequenceItem.HasBeenEdited)
                    {
                        return "ED";
                    }
                    else if (this.IsOverloaded)
                    {
                        return "OL";
                    }
                    else if (retPeakMemberInSequenceItem.HasForcedBaseline)
                    {
                        return "FB";
                    }
                    else
                    {
                        return "OK";
                    }
                }
                else
                {
                    return "NP";
                }
            }
        }

        [BsonIgnore]
        public string WorksheetAuditMark
        {
            get
            {
                // Shows "X" only while the current audit flag is set. The latched HadBeenModified
                // flag does not affect it.
                if (!this.IsModifiedForWorksheetAudit)
                {
                    return string.Empty;
                }
                else
                {
                    return "X";
                }
            }
        }

        /// <summary>
        /// Volts from GetPeakArea for the primary species. The millivolt property multiplies by
        /// 1000, so 0.0123 V becomes 12.3 mV and prints as 12.30000.
        /// </summary>
        [BsonIgnore]
        public double PeakAreaForPrimarySpeciesVolt => this.GetPeakArea(this.PeakIndexOfPrimarySpecies);
        [BsonIgnore]
        public double PeakAreaForPrimarySpeciesMiniVolt => this.PeakAreaForPrimarySpeciesVolt * 1000;
        [BsonIgnore]
        public string PeakAreaForPrimarySpeciesMiniVoltString => ConvertDoubleToString(this.PeakAreaForPrimarySpeciesMiniVolt);
        /// <summary>
        /// Edited peaks report their customized area, others the automatic one. A missing peak
        /// gives 0. Negative areas are clamped to 0, and so is NaN, because the comparison is
        /// false. A result of 0 therefore cannot tell a missing peak from an empty one.
        /// </summary>
        public double GetPeakArea(int zeroBasedPeakIndex)
        {
            WelmeTia.Data.DataProcess.SamplePeak? samplePeak = this.GetSamplePeak(zeroBasedPeakIndex);
            double output = 0;
            if (samplePeak != null)
            {
                output = samplePeak.HasBeenEdited ? samplePeak.PeakAreaOfBaselineInterpolationCustomized : samplePeak.PeakAreaOfBaselineInterpolation;
            }
            return output > 0 ? output : 0;
        }

        /// <summary>
        /// Uses the current culture, so the decimal separator follows the user's settings. For
        /// example, 1.5 prints as "1.50000" in an English culture and "1,50000" in a German one.
        /// </summary>
        public static string ConvertDoubleToString(double dblVal)
        {
            return dblVal.ToString(DoubleToStringFormat, System.Globalization.CultureInfo.CurrentCulture);
        }
        [BsonIgnore]
        public double RawResult
        {
            get
            {
                if (this.IsAqueousMethod)
                {
                    return this.RawResult_Aqueous * 1000d;
                }
                return this.RawResult_Gaseous;
            }
        }

        [BsonIgnore]
        public string RawResultString
        {
            // Shows the dash when results may not be shown or the item is unfinished. Aqueous text
            // uses RawResult as is, already ×1000. Gaseous text is multiplied by the coefficient
            // of the chosen gaseous reporting unit.
            get
            {
                if (!this.CanShowRawResult)
                {
                    return NoValueString;
                }
                var value = this.IsAqueousMethod ? ConvertDoubleToString(this.RawResult) : ConvertDoubleToString(this.RawResult * Types.GetConvertingCoefficient(this.CurrentReportingUnitSettings.RawResultGaseousReportingUnit));
                return this.IsFinished ? value : NoValueString;
            }
        }
        /// <summary>
        /// Both aliases return the same text. The method type decides inside RawResultString which
        /// calculation applies.
        /// </summary>
        [BsonIgnore]
        public string RawResultAqueousString => this.RawResultString;
        [BsonIgnore]
        public string RawResultGaseousString => this.RawResultString;

        [BsonIgnore]
        public double GrossConcentration
        {
            // Unscaled. GrossConcentrationString multiplies the aqueous value by 1000 for display,
            // and ReportResult_Gaseous wraps whichever value this returns.
            get
            {
                if (this.IsAqueousMethod)
                {
                    return this.GrossConcentration_Aqueous;
                }
                return this.GrossConcentration_Gaseous;
            }
        }

        [BsonIgnore]
        public string GrossConcentrationString
        {
            // Aqueous gross concentration is shown ×1000 without a unit coefficient; gaseous uses
            // the reporting-unit coefficient. This differs from RawResultString, where the aqueous
            // ×1000 is already inside RawResult.
            get
            {
                if (!this.CanShowRawResult)
                {
                    return NoValueString;
                }

                if (this.IsFinished)
                {
                    if (this.IsAqueousMethod)
                    {
                        return ConvertDoubleToString(this.GrossConcentration * 1000d);
                    }
                    else
                    {
                        return ConvertDoubleToString(this.GrossConcentration * Types.GetConvertingCoefficient(this.CurrentReportingUnitSettings.GrossConcentrationGaseousReportingUnit));
                    }
                }
                else
                {
                    return NoValueString;
                }
            }
        }
        [BsonIgnore]
        public string GrossConcentrationAqueousString => this.GrossConcentrationString;
        [BsonIgnore]
        public string GrossConcentrationGaseousString => this.GrossConcentrationString;

        /// <summary>
        /// Also true when only an imported calibration is active, because it reads through
        /// PrimarySpeciesCalibrationResult.
        /// </summary>
        [BsonIgnore]
        public bool HasCalibration => this.PrimarySpeciesCalibrationResult != null;

        [BsonIgnore]
        public bool HasQCAndFinishedStandardRow => this.SampleOldQcCalculatedResults != null && this.SampleOldQcCalculatedResults.IsAnyFinishedStandardRow;

        [BsonIgnore]
        public bool CanShowRawResult
        {
            // A QC-failure block always wins. Otherwise a calibration is needed, plus one of three
            // things: QC results with a finished standard row, a prepared-blank sample type, or an
            // imported calibration. For example, a regular sample with its own calibration but no
            // finished standard row shows no results.
            get
            {
                if (this.DoNotCalculateResultDueToQcFailure)
                {
                    return false;
                }

                if (this.HasCalibration && this.HasQCAndFinishedStandardRow)
                {
                    return true;
                }
                else if (this.HasCalibration && !this.HasQCAndFinishedStandardRow && this.SampleType == Types.SampleTypeOf26002700.Blank_Prepared)
                {
                    return true;
                }
                else if (this.HasCalibration && !this.HasQCAndFinishedStandardRow && this.ImportedCalibrationResult != null)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The final result of this sample is calculated with Mean Prepared Blanks of the same group, so it is locked upon receiving Mean Prepared Blank calculated result.
        /// Use this for calculating Recoveries for Spikes and CRMs.
        ///
        /// Although the LabeledValue is in 'ug' or 'mg', but since the ratedao of labeledvalue to analysisvol to aliquot to exdil are the same base,
        /// thus the unit does not matter in this calculation.
        /// </summary>
        [BsonIgnore]
        public double FinalResultOfLiquidLabeledValueForCalculatingRecovery_ng_per_ml
        {
            // Evaluated left to right. Labeled value 5, analysis volume 25, aliquot 5 and dilution
            // 2 give 5 × 25 / 5 × 2 = 50. The aliquot setter accepts 0, which makes the division
            // yield infinity or NaN.
            get
            {
                return this.LabeledValue * this.AnalysisVolume_Aqueous / this.Aliquot_Aqueous * this.ExternalDilutionFactor_Aqueous;
            }
        }

        /// <summary>
        /// Parsed from the sample name and converted again on every read, using the current aqueous
        /// volumes and mass and the gaseous temperatures and volume. The spiked or duplicated name
        /// output is discarded.
        /// </summary>
        [BsonIgnore]
        public double LabeledValue => this.ParseSampleNameToConvertedLabeledValue(this.SampleName, this.MethodType,
                                                        sampleAnalysisVolumeInMl_Aqueous: this.AnalysisVolume_Aqueous,
                                                        sampleAliquotInMl_Aqueous: this.Aliquot_Aqueous,
                                                        sampleMassInGram_Aqueous: this.SampleMass_Aqueous,
                                                        digestVolumeInMl_Aqueous: this.DigestVolume_Aqueous,
                                                        sourceTemp_Gaseous: this.SourceTemperature,
                                                        syringeTemp_Gaseous: this.SyringeTemperature,
                                                        sampleVolumeInLiter_Gaseous: this.SampleVolume_Gaseous,
                                                        this.HgVaporEquationType, out _);


        /// <summary>
        /// The ug and mg is taken account into sample name, therefore the received original labeled value is in either ug or mg.
        /// This method will return the real concentration of the labeled value.
        /// </summary>
        [BsonIgnore]
        public double RealConcentrationOfLabeledValue
        {
            get
            {
                // Gaseous labeled values pass through unchanged; aqueous ones are scaled by the
                // labeled-unit-to-final-unit coefficient.
                if (this.IsGaseousMethod)
                {
                    return this.LabeledValue;
                }
                return this.LabeledValue * Calculations.Coefficient_LabeledUnit_To_FinalUnit_Aqueous;
            }
        }




        /// <summary>
        /// Recomputed from the name on every access, so renaming a row changes its type
        /// immediately. Derived classes may override this.
        /// </summary>
        [BsonIgnore]
        public virtual Types.SampleTypeOf26002700 SampleType => this.GetSampleTypeFromSampleName(this.SampleName, this.MethodType);

        [BsonIgnore]
        public string SampleTypeString => Types.GetFriendlyName_SampleType(this.SampleType);

        /// <summary>
        /// Blank values fall back to the default name for the current MethodType; other values are
        /// trimmed. Neither this property nor its public backing property is stored, so after
        /// loading from the database the name comes from that fallback.
        /// </summary>
        [BsonIgnore]
        public required string MethodName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this._MethodName))
                {
                    this._MethodName = Types.GetMethodName(this.MethodType);
                }
                return this._MethodName;
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    this._MethodName = Types.GetMethodName(this.MethodType);
                }
                else
                {
                    this._MethodName = value.Trim();
                }
            }
        }

        [BsonIgnore]
        public string _MethodName { get; set; } = string.Empty;

        /// <summary>
        /// Init-only, so a method type cannot change after construction. Name fallbacks, default
        /// volumes and sample parsing all read it.
        /// </summary>
        public virtual required Types.MethodType MethodType { get; init; }

        [BsonIgnore]
        public virtual bool IsGaseousMethod => Types.IsGaseousMethod(this.MethodType);

        [BsonIgnore]
        public virtual bool IsAqueousMethod => Types.IsAqueousMethod(this.MethodType);

        [BsonIgnore]
        public virtual bool Is2600Method => Types.Is2600Method(this.MethodType);

        [BsonIgnore]
        public virtual bool Is2600HMethod => Types.Is2600HMethod(this.MethodType);

        [BsonIgnore]
        public virtual bool Is2700Method => Types.Is2700Method(this.MethodType);

        /// <summary>
        /// Group numbers are one-based. Values below 1, such as 0 or −2, are stored as 1.
        /// </summary>
        [BsonIgnore]
        public int SampleGroupNumber { get => this._SampleGroupOneBasedNumber; set => this._SampleGroupOneBasedNumber = value < 1 ? 1 : value; }
        private int _SampleGroupOneBasedNumber { get; set; } = 1;
        public void SetMeanPreparedBlanks(double meanPreparedBlanksOfTheGroup)
        {
            // Read only by _FinalResult_Aqueous, and only for regular samples with prepared blanks
            // enabled.
            this.MeanPreparedBlanks = meanPreparedBlanksOfTheGroup;
        }
        protected double MeanPreparedBlanks { get; set; }

        [BsonIgnore]
        public ReportingUnitSettings CurrentReportingUnitSettings { get; private set; } = new ReportingUnitSettings();
        /// <summary>
        /// A null argument keeps the current settings; otherwise a clone replaces them, so the
        /// caller's object stays independent.
        /// </summary>
        public void SetReportingUnitSettings(ReportingUnitSettings reportingUnitSettings)
        {
            if (reportingUnitSettings != null)
            {
                this.CurrentReportingUnitSettings = (ReportingUnitSettings)reportingUnitSettings.Clone();
            }
        }

        /// <summary>
        /// For DAO only. Because some of EPA like 1630, the digest volume / sample mass / liquid volume is 
        /// not always 1, and DAO set these three member to 1 for displaying consistency with MLS.
        /// But, there is required an original result for them.
        /// </summary>
        [BsonIgnore]
        public ReportResult_Aqueous ReportResult_Aqueous => Calculations.CalcReportResults_Aqueous(this.FinalResult_Aqueous, this.DigestVolume_Aqueous, this.SampleMass_Aqueous);

        [BsonIgnore]
        public string ReportResult_Aqueous_SolidConcentration_NanogramPerDigest
        {
            // Builds ReportResult_Aqueous anew on each access from the final result, digest volume
            // and sample mass. It then shows the per-digest value only when results may be shown
            // and the item is finished.
            get
            {
                if (!this.CanShowRawResult)
                {
                    return NoValueString;
                }


                if (this.ReportResult_Aqueous == null)
                {
                    return NoValueString;
                }
                else
                {
                    var value = ConvertDoubleToString(this.ReportResult_Aqueous.SolidConcentration_NanogramPerDigest);
                    return this.IsFinished ? value : NoValueString;
                }
            }
        }

        [BsonIgnore]
        public string ReportResult_Aqueous_SolidConcentration_NanogramPerGram
        {
            // An infinite per-gram value shows as the dash. A finite value is scaled by the
            // coefficient of the chosen solid reporting unit and shown only once the item is
            // finished.
            get
            {
                if (!this.CanShowRawResult)
                {
                    return NoValueString;
                }


                if (double.IsInfinity(this.ReportResult_Aqueous.SolidConcentration_NanogramPerGram))
                {
                    return NoValueString;
                }

                var value = this.ReportResult_Aqueous.SolidConcentration_NanogramPerGram * Types.GetConvertingCoefficient(this.CurrentReportingUnitSettings.SolidConcentrationAqueousReportingUnit);

                if (this.ReportResult_Aqueous == null)
                {
                    return NoValueString;
                }
                else
                {
                    return this.IsFinished ? ConvertDoubleToString(value) : NoValueString;
                }
            }
        }


        /// <summary>
        /// Built from GrossConcentration, which picks the aqueous or gaseous value by method type.
        /// </summary>
        [BsonIgnore]
        public ReportResult_Gaseous ReportResult_Gaseous => new ReportResult_Gaseous() { GasConcentration_NanogramPerCubicMeter = this.GrossConcentration };

        /// <summary>
        /// Fixed columns 1 to 6 map to zero-based peak indices 0 to 5, each shown in millivolts.
        /// </summary>
        [BsonIgnore]
        public string PeakArea1_String => GetPeakAreaString(0);
        [BsonIgnore]
        public string PeakArea2_String => GetPeakAreaString(1);
        [BsonIgnore]
        public string PeakArea3_String => GetPeakAreaString(2);
        [BsonIgnore]
        public string PeakArea4_String => GetPeakAreaString(3);
        [BsonIgnore]
        public string PeakArea5_String => GetPeakAreaString(4);
        [BsonIgnore]
        public string PeakArea6_String => GetPeakAreaString(5);

        public string GetPeakAreaString(int zeroBasedPeakIndex)
        {
            // Unfinished items show the dash even when peaks already exist.
            if (!this.IsFinished)
            {
                return NoValueString;
            }

            return ConvertDoubleToString(this.GetPeakArea(zeroBasedPeakIndex) * 1000); //convert V to mV
        }


        #region 2600H
        /// <summary>
        /// The label of BtoA ratedao in worksheetvm only shows when BrClConcentration_Aqueous > 0
        /// </summary>
        [BsonIgnore]
        public double BrClConcentration_Aqueous
        {
            get => this._brClConcentration;
            // Stored as a fraction. Anything outside 0 to 1 is stored as 0 rather than clamped, so
            // 1.2 becomes 0, not 1. NaN passes both comparisons and is stored as NaN.
            set => this._brClConcentration = value < 0.0d || value > 1.0d ? 0.0d : value;
        }

        [BsonIgnore]
        public double BrClConcentration_Aqueous_Percentage
        {
            get => this.BrClConcentration_Aqueous * 100;
            // Percent input divided by 100: 25 becomes 0.25, while 150 or −5 become 0.
            set => this.BrClConcentration_Aqueous = value < 0 || value > 100 ? 0.0D : (value / 100);
        }
        protected double _brClConcentration = 0.0D;

        [BsonIgnore]
        public string BrClConcentration_AqueousString
        {
            get
            {
                // Zero means not set and shows the dash. Other values print with two decimals in
                // the current culture, so 0.25 shows as 0.25.
                if (this.BrClConcentration_Aqueous.Equals(0.0D))
                {
                    return NoValueString;
                }

                return this.BrClConcentration_Aqueous.ToString(DoubleToStringLowPrecisionFormat);
            }
        }
        #endregion

        [BsonIgnore]
        public double AnalysisVolume_Aqueous
        {
            get => this._analysisVolume_aqueous;
            // Negative values are replaced by the default for the current MethodType. Field
            // initializers run before MethodType is assigned, so the initial value is the default
            // of a fixed method type.
            set => this._analysisVolume_aqueous = value < 0.0d ? Calculations.DefaultSampleVolumeInMLFor_Aqueous(this.MethodType) : value;
        }
        protected double _analysisVolume_aqueous = Calculations.DefaultSampleVolumeInMLFor_Aqueous(WelmeTia.Devices.Types.MethodType.EPA_1631);

        [BsonIgnore]
        public double Aliquot_Aqueous
        {
            get => this._aliquot;
            // Negative aliquots become 1.0, while zero is kept. The dilution, digest volume and
            // sample mass setters below follow the same rule.
            set => this._aliquot = value < 0.0d ? 1.0d : value;
        }
        protected double _aliquot = 1.0d;

        [BsonIgnore]
        public static double DefaultExternalDilutionFactor => 1.0d;
        [BsonIgnore]
        public double ExternalDilutionFactor_Aqueous
        {
            get => this._dilution;
            set => this._dilution = value < 0.0d ? 1.0d : value;
        }
        protected double _dilution = SyrelorWorksheetItem.DefaultExternalDilutionFactor;

        [BsonIgnore]
        public static double DefaultDigestVolume => 1.0d;
        [BsonIgnore]
        public double DigestVolume_Aqueous
        {
            get => this._digestVolume;
            set => this._digestVolume = value < 0.0d ? 1.0d : value;
        }
        protected double _digestVolume = SyrelorWorksheetItem.DefaultDigestVolume;

        [BsonIgnore]
        public static double DefaultSampleMass_Aqueous => 1.0d;
        [BsonIgnore]
        public double SampleMass_Aqueous
        {
            get => this._sampleMass;
            set => this._sampleMass = value < 0.0d ? 1.0d : value;
        }
        protected double _sampleMass = SyrelorWorksheetItem.DefaultSampleMass_Aqueous;

        /// <summary>
        /// Only for Aqueous. Use 26002700.GrossConcentrationStringAqueous in Gaseous.
        /// </summary>
        [BsonIgnore]
        public double RawResult_Aqueous
        {
            get
            {
                // Returns 0 in three cases: QC blocks results, no calibration is available, or the
                // item is unfinished. Every sample type except the calibration blank asks for the
                // mean system blank to be subtracted. The peak area passed is the primary species
                // area in volts.
                if (this.DoNotCalculateResultDueToQcFailure)
                {
                    return 0;
                }

                if (this.PrimarySpeciesCalibrationResult == null || !this.IsFinished)
                {
                    return 0;
                }

                bool isSystemBlank_MinimumLevel = this.SampleType != Types.SampleTypeOf26002700.Blank_Calibration;
                //2024.10.19 Weird Bug that if put all calibrated values into Calculations.CalcRawResult the value will not be correct, so pass the splitted one Peak Area Volt and it is working.

                return Calculations.CalcRawResult_Aqueous(this.PeakAreaForPrimarySpeciesVolt, this.CalibrationType, this.PrimarySpeciesCalibrationResult, subtractMeanSystemBlank: isSystemBlank_MinimumLevel);
            }
        }

        /// <summary>
        /// Used to Calculate 'Dillution' For Subclass of DillutableSyrelorWorksheetItem.
        /// OBSOLETE because Dillution is a Description, hence causes BSON Serializer Fail.
        /// </summary>
        protected double _GrossConcentration_Aqueous()
        {
            // Combines the raw aqueous result with aliquot, analysis volume, external dilution and
            // method type. All of these are read at call time, so any setter change shows on the
            // next read.
            return Calculations.CalcGrossResult_Aqueous(this.RawResult_Aqueous, this.Aliquot_Aqueous, this.AnalysisVolume_Aqueous, this.ExternalDilutionFactor_Aqueous, this.MethodType);
        }

        /// <summary>
        /// Only for Aqueous. Use <see cref="GrossConcentrationAqueousString" />.
        /// </summary>
        [BsonIgnore]
        public double GrossConcentration_Aqueous => this._GrossConcentration_Aqueous();

        protected double _FinalResult_Aqueous()
        {
            // Only regular samples may subtract the group's mean prepared blank, and only when the
            // calibration settings enable prepared blanks. All other types pass false and 0. The
            // BrCl fraction is passed in every case.
            if (this.SampleType != Types.SampleTypeOf26002700.RegularSample)
            {
                return Calculations.CalcFinalResult_Aqueous(this._GrossConcentration_Aqueous(), this.BrClConcentration_Aqueous, false, 0);
            }

            return Calculations.CalcFinalResult_Aqueous(this._GrossConcentration_Aqueous(), this.BrClConcentration_Aqueous, this.IsUsingPreparedBlanks, this.MeanPreparedBlanks);
        }

        /// <summary>
        ///     For aqueous method only, because Gaseous method does not have internal dilution factor.
        /// </summary>
        [BsonIgnore]
        public double FinalResult_Aqueous => this._FinalResult_Aqueous();

        /// <summary>
        ///     For aqueous method only, because Gaseous method does not have internal dilution factor.
        ///     This gives 'ng/L'.
        /// </summary>
        [BsonIgnore]
        public double FinalResult_AqueousDefaultNanoGramPerLiter => this._FinalResult_Aqueous() * 1000d;

        /// <summary>
        /// For aqueous method only, because Gaseous method does not have internal dilution factor.
        /// Until LabeledValue, all same as MLS describes.
        /// </summary>
        [BsonIgnore]
        public string FinalResult_AqueousString
        {
            get
            {
                if (!this.CanShowRawResult)
                {
                    return NoValueString;
                }

                // Multiplies by the reporting-unit coefficient and then by 1000. With a
                // coefficient of 1, a final result of 0.0025 prints as 2.50000.
                var result = this.FinalResult_Aqueous * Types.GetConvertingCoefficient(this.CurrentReportingUnitSettings.FinalResultAqueousReportingUnit);
                return this.IsFinished ? ConvertDoubleToString(result * 1000d) : NoValueString;
            }
        }

        protected double _SolidConcentrationPerDigest_Aqueous()
        {
            // Derived from FinalResult_Aqueous and the digest volume. The per-mass result below
            // builds on this value and the sample mass.
            return Calculations.CalcSolidConcentrationPerDigest_Aqueous(this.FinalResult_Aqueous, this.DigestVolume_Aqueous);
        }
        [BsonIgnore]
        public double SolidConcentrationPerDigest_Aqueous => this._SolidConcentrationPerDigest_Aqueous();

        protected double _SolidConcentrationInMass_Aqueous()
        {
            return Calculations.CalcSolidConcentrationInMass_Aqueous(this._SolidConcentrationPerDigest_Aqueous(), this.SampleMass_Aqueous);
        }
        [BsonIgnore]
        public double SolidConcentrationInMass_Aqueous => this._SolidConcentrationInMass_Aqueous();

        [BsonIgnore]
        public static double DefaultSampleVolume_Gaseous => 1.0d;
        [BsonIgnore]
        public double SampleVolume_Gaseous
        {
            // Zero or NaN reads back as 1.0, so the gross gaseous calculation never divides by 0
            // through this property; negative values pass through. For example, a raw result of 2
            // with 0.5 gives GrossConcentration_Gaseous 2 / 0.5 × 1000 = 4000.
            get => this._SampleVolume_Gaseous.Equals(0d) || double.IsNaN(this._SampleVolume_Gaseous) ? DefaultSampleVolume_Gaseous : this._SampleVolume_Gaseous;
            set => this._SampleVolume_Gaseous = value;
        }
        private double _SampleVolume_Gaseous { get; set; } = DefaultSampleVolume_Gaseous;//Gaseous only

        /// <summary>
        /// Only Gaseous mode.
        /// </summary>
        [BsonIgnore]
        public double RawResult_Gaseous
        {
            get
            {
                // Same zero rules as the aqueous path. As there, only calibration blanks skip the
                // mean system blank subtraction.
                if (this.DoNotCalculateResultDueToQcFailure)
                {
                    return 0;
                }

                if (this.PrimarySpeciesCalibrationResult == null || !this.IsFinished)
                {
                    return 0;
                }

                bool isSystemBlank_MinimumLevel = this.SampleType != Types.SampleTypeOf26002700.Blank_Calibration;
                //2024.10.19 Weird Bug that if put all calibrated values into Calculations.CalcRawResult the value will not be correct, so pass the splitted one Peak Area Volt and it is working.

                return Calculations.CalcRawResult_Gaseous(this.PeakAreaForPrimarySpeciesVolt, this.CalibrationType, this.PrimarySpeciesCalibrationResult, subtractMeanSystemBlank: isSystemBlank_MinimumLevel);
            }
        }

        /// <summary>
        /// Use <see cref="GrossConcentrationGaseousString" />.
        /// </summary>
        [BsonIgnore]
        public double GrossConcentration_Gaseous => this.RawResult_Gaseous / this.SampleVolume_Gaseous * 1000d;

        #endregion

        #region Handling SyrelorWorksheetItem Ui States
        //These properties are invented in some cases and can also seen as the result of pre-decided logics.
        //They are believed to be designed exclusively for UI control, to determine what control will be allowed to be displayed or used.
        //Therefore, they won't be stored in database, and need to be BSonIgnored. These properties can be affected by the basic properties / raw data.

        [BsonIgnore]
        public bool AllowEditing => !this.IsFinished && !this.IsRunning;
        /// <summary>
        /// AllowEditing is true only while the item is neither running nor finished. Paused or
        /// invalidated items can still be edited.
        /// </summary>
        [BsonIgnore]
        public bool NotAllowEditing => !this.AllowEditing;

        public virtual void SetInvalidatedStatus(bool isInvalidated)
        {
            this.IsInvalidated = isInvalidated;
        }
        /// <summary>
        /// Stored under the field name IsInvalidated. It is changed through SetInvalidatedStatus or
        /// ApplyQcActions, and it blocks CanBeRun and IsFinishedAndValid.
        /// </summary>
        [BsonField("IsInvalidated")]
        public virtual bool IsInvalidated { get; private set; }

        /// <summary>
        /// Passing text decorations which defines how will a sample row will look once invalidated or revalidated.
        /// </summary>
        public string InvalidatedRevalidatedRowTextDecorationsString
        {
            get
            {
                // Returns "Strikethrough" for invalidated rows and an empty string otherwise.
                if (this.IsInvalidated)
                {
                    return this.InvalidatedRowTextDecorations;
                }
                return this.ValidatedRowTextDecorations;
            }
        }

        protected virtual void SetNotStartedStatus(bool notStarted)
        {
            // In this class only SetToFinished calls this. Starting a run does not clear
            // IsNotStarted, which stays true until the item is finished.
            this.IsNotStarted = notStarted;
        }
        public virtual bool IsNotStarted { get; private set; } = true;
        public virtual DateTimeOffset StartRunDateTime { get; private set; } = DateTimeOffset.MinValue;

        public virtual void SetRunningStatus(bool running)
        {
            this.IsRunning = running;
        }
        /// <summary>
        /// Not stored, so an item loaded from the database is never running.
        /// </summary>
        [BsonIgnore]
        public virtual bool IsRunning { get; private set; }
        [BsonIgnore]
        public virtual bool IsNotRunning => !this.IsRunning;
        public virtual void SetPausedStatus(bool paused)
        {
            this.IsPaused = paused;
        }
        public virtual bool IsPaused { get; private set; } = false;


        [BsonIgnore]
        public string IsRunningVisibility => this.IsRunning ? VisibleString : HiddenString;
        [BsonIgnore]
        public string IsFinishedVisibility => this.IsFinished ? VisibleString : HiddenString;
        /// <summary>
        /// Because a running item can still have IsNotStarted set, this also requires IsNotRunning
        /// to hide the not-started marker during a run.
        /// </summary>
        [BsonIgnore]
        public string IsNotStartedVisibility => this.IsNotStarted && this.IsNotRunning ? VisibleString : HiddenString;

        /// <summary>
        /// Runnable only while it is not running, not finished and not invalidated. Paused items
        /// qualify.
        /// </summary>
        [BsonIgnore]
        public bool CanBeRun => !this.IsRunning && !this.IsFinished && !this.IsInvalidated;

        public virtual DateTimeOffset EndRunDateTime { get; private set; } = DateTimeOffset.MinValue;
        /// <summary>
        /// Stamps the end time with the local clock. It then clears not-started, running and paused
        /// before setting IsFinished. From then on AllowEditing is false, so the position setters
        /// ignore writes. Nothing in this class sets IsFinished back to false, and the start time
        /// is left as it was.
        /// </summary>
        internal virtual void SetToFinished()
        {
            this.SetEndRunDateTime(DateTimeOffset.Now); //Even if Auto Sequencer not started, should allow set worksheetItem status, neccessary for device header worksheet testing.
            this.SetNotStartedStatus(false); //Worksheet will use IsNotFinished to update status string when it is not finished. This will decide start and pause button available.
            this.SetRunningStatus(false); //This will let device worksheet control button be clickable / not clickable.
            this.SetPausedStatus(false);
            this.IsFinished = true;
        }
        public virtual bool IsFinished { get; private set; } = false;
        [BsonIgnore]
        public virtual bool IsNotFinished => !this.IsFinished;
        [BsonIgnore]
        public virtual bool IsFinishedAndValid => this.IsFinished && !this.IsInvalidated;

        /// <summary>
        /// Read by Flags. It reports "OL" only when no peak exists at all, or when the primary peak
        /// exists and is not edited.
        /// </summary>
        public virtual bool IsOverloaded { get; private set; } = false;
        public void SetToOverloaded(bool isOverloaded)
        {
            this.IsOverloaded = isOverloaded;
        }

        public required DateTimeOffset CreatedDateTime { get; init; }
        public void SetStartRunDateTime(DateTimeOffset startDT)
        {
            this.StartRunDateTime = startDT;
        }
        /// <summary>
        /// The MinValue default lies before the Unix epoch cutoff, so an item whose start time was
        /// never set shows Not Started.
        /// </summary>
        [BsonIgnore]
        public string StartRunDateTimeString => this.StartRunDateTime <= this.EarliestDateTime ? NotStartedString : SystemTools.LogDateTimeDTS(this.StartRunDateTime, true);

        private void SetEndRunDateTime(DateTimeOffset endDT)
        {
            this.EndRunDateTime = endDT;
        }
        [BsonIgnore]
        public string EndRunDateTimeString => this.EndRunDateTime <= this.EarliestDateTime ? NotFinishedString : SystemTools.LogDateTimeDTS(this.EndRunDateTime, true);

        /// <summary>
        /// Clears only the running flag. Paused, finished and the run times stay as they are.
        /// </summary>
        public virtual void ClearRunningStatus()
        {
            this.SetRunningStatus(false);
        }

        public virtual object Clone()
        {
            // MemberwiseClone copies every field first. QC settings, own calibration, QC results,
            // reporting units, scan results and both reading sets are then replaced by copies.
            // Everything else stays shared with the source, including CalibrationSettings,
            // ImportedCalibrationResult, both positions, device, auto sampler, data context,
            // ETF/ETFX resources, the custom prefix list and the event handler.
            var clone = (SyrelorWorksheetItem)this.MemberwiseClone();
            clone.SampleOldQcSettings = this.SampleOldQcSettings != null ? (OldQC_Settings)this.SampleOldQcSettings.Clone() : null;
            // While imported mode is on, the getter returns the imported calibration. The clone's
            // own calibration field then receives a copy of that imported result, and the clone
            // also inherits IsUsingImportedCalibration.
            clone.PrimarySpeciesCalibrationResult = this.PrimarySpeciesCalibrationResult != null ? (CalibrationResult)this.PrimarySpeciesCalibrationResult.Clone() : null;
            clone.SampleOldQcCalculatedResults = this.SampleOldQcCalculatedResults != null ? (OldQC_CalculatedValues)this.SampleOldQcCalculatedResults.Clone() : null;

            if (this.CurrentReportingUnitSettings != null)
            {
                clone.CurrentReportingUnitSettings = (ReportingUnitSettings)this.CurrentReportingUnitSettings.Clone();
            }

            clone._AD12ScanResults = new List<AD12ScanResultForWorkSheet>();
            foreach (var scanResult in this._AD12ScanResults)
            {
                clone._AD12ScanResults.Add((AD12ScanResultForWorkSheet)scanResult.Clone());
            }

            clone.OriginalRawData = (WelmeTia.Data.DataProcess.DataPoints)this.OriginalRawData.Clone();
            clone.ProcessedRawData = (WelmeTia.Data.DataProcess.DataPoints)this.ProcessedRawData.Clone();
            return clone;
        }

        public static SyrelorWorksheetItem Create(Types.MethodType methodType, string methodName, CalibrationSettings calibrationSettings,
                                           IList<WelmeTia.Data.DataProcess.Peak.PresetPeakAreaPosition>? presetPeakAreaPositions,
                                           Device26002700? device, WelmeTia.Devices.AS.AutoSampler? autoSampler,
                                           WelmeTia.Devices.AS.SamplePosition? samplePosition,
                                           WelmeTia.Devices.AS.SamplePosition? rinsePosition,
                                           double analysisVolume_Aqueous, double aliquot_Aqueous, double sample_mass_Aqueous, double externalDilutionFactor_Aqueous, double digestVolume_Aqueous,
                                           double brClLevel_Aqueous, string sampleName, CalibrationResult? calibrationResult, OldQC_Settings? qC_Settings, ETF_ETFX_Resources? eTFX_Resources,
                                           ReportingUnitSettings reportingUnitSettings)
        {
            // Forwards every argument unchanged to the private constructor, which does all cloning
            // and validation.
            return new SyrelorWorksheetItem(methodType, methodName, calibrationSettings, presetPeakAreaPositions, device, autoSampler, samplePosition, rinsePosition,
                                  analysisVolume_Aqueous, aliquot_Aqueous, sample_mass_Aqueous, externalDilutionFactor_Aqueous, digestVolume_Aqueous, brClLevel_Aqueous,
                                  sampleName, calibrationResult, qC_Settings, eTFX_Resources, reportingUnitSettings);
        }

        /// <summary>
        /// Clones the reporting units, calibration settings, positions, calibration result and QC
        /// settings before keeping them. Device, auto sampler and ETF/ETFX resources are kept by
        /// reference. A blank methodName throws InvalidOperationException after the settings have
        /// been created.
        /// </summary>
        [SetsRequiredMembers]
        private SyrelorWorksheetItem(Types.MethodType methodType, string methodName, CalibrationSettings calibrationSettings,
                                   IList<WelmeTia.Data.DataProcess.Peak.PresetPeakAreaPosition>? presetPeakAreaPositions,
                                   Device26002700? device, WelmeTia.Devices.AS.AutoSampler? autoSampler,
                                   WelmeTia.Devices.AS.SamplePosition? samplePosition,
                                   WelmeTia.Devices.AS.SamplePosition? rinsePosition,
                                   double analysisVolume_Aqueous, double aliquot_Aqueous, double sample_mass_Aqueous, double externalDilutionFactor_Aqueous, double digestVolume_Aqueous,
                                   double brClLevel_Aqueous, string sampleName, CalibrationResult? calibrationResult, OldQC_Settings? qC_Settings, ETF_ETFX_Resources? eTFX_Resources,
                                   ReportingUnitSettings reportingUnitSettings)
        {
            this.CurrentReportingUnitSettings = reportingUnitSettings != null ? (ReportingUnitSettings)reportingUnitSettings.Clone() : new ReportingUnitSettings();
            this.ETFX_Resources = eTFX_Resources;
            // DataContext cannot have been set yet inside the constructor, so the fallback
            // settings are always created with a null context.
            calibrationSettings = calibrationSettings != null ? (CalibrationSettings)calibrationSettings.Clone() : CalibrationSettings.Create(methodType, methodName, this.DataContext);
            this.CalibrationSettings = calibrationSettings;
            // Retention areas go straight to the backing sets here, so a null or empty list is
            // passed through as is rather than skipped as in SetRetentionPeakAreas.
            this.OriginalRawData.SetRetentionPeakAreas(presetPeakAreaPositions);
            this.ProcessedRawData.SetRetentionPeakAreas(presetPeakAreaPositions);
            this.CreatedDateTime = DateTimeOffset.Now;

            if (string.IsNullOrWhiteSpace(methodName))
            {
                throw new InvalidOperationException("Method Name cannot be null when creating SyrelorWorksheetItem.");
            }
            // MethodType must be assigned before MethodName because the name setter's fallback
            // reads it.
            this.MethodType = methodType;
            this.MethodName = methodName;
            this.SetDevice26002700(device);
            this.AutoSampler = autoSampler;
            // The item is not yet running or finished, so the position setters accept these
            // values. A null argument becomes a new default SamplePosition, not the wash-station
            // position the setter would create.
            this.SamplePosition = samplePosition != null ? (WelmeTia.Devices.AS.SamplePosition)samplePosition.Clone() : new WelmeTia.Devices.AS.SamplePosition();
            this.RinsePosition = rinsePosition != null ? (WelmeTia.Devices.AS.SamplePosition)rinsePosition.Clone() : new WelmeTia.Devices.AS.SamplePosition();
            // NaN or negative inputs are skipped and leave the field defaults: the fixed-method
            // analysis volume, and 1.0 for the others. Zero is accepted.
            if (!double.IsNaN(analysisVolume_Aqueous) && analysisVolume_Aqueous >= 0d)
            {
                this.AnalysisVolume_Aqueous = analysisVolume_Aqueous;
            }
            if (!double.IsNaN(aliquot_Aqueous) && aliquot_Aqueous >= 0d)
            {
                this.Aliquot_Aqueous = aliquot_Aqueous;
            }
            if (!double.IsNaN(sample_mass_Aqueous) && sample_mass_Aqueous >= 0d)
            {
                this.SampleMass_Aqueous = sample_mass_Aqueous;
            }
            if (!double.IsNaN(externalDilutionFactor_Aqueous) && externalDilutionFactor_Aqueous >= 0d)
            {
                this.ExternalDilutionFactor_Aqueous = externalDilutionFactor_Aqueous;
            }
            if (!double.IsNaN(digestVolume_Aqueous) && digestVolume_Aqueous >= 0d)
            {
                this.DigestVolume_Aqueous = digestVolume_Aqueous;
            }

            // Values from 0 to 1 are kept. A value above 1 passes this check, but the setter then
            // stores 0.
            if (!double.IsNaN(brClLevel_Aqueous) && brClLevel_Aqueous >= 0d)
            {
                this.BrClConcentration_Aqueous = brClLevel_Aqueous;
            }
            // A null name becomes empty, which the SampleName setter turns into DefaultSampleName.
            this.SampleName = sampleName == null ? string.Empty : sampleName;
            // Without a calibration, a new one for the method type is created.
            // SetCalibrationResult then clones it once more.
            calibrationResult = calibrationResult != null ? (CalibrationResult)calibrationResult.Clone() : CalibrationResult.Create(methodType);
            this.SetCalibrationResult(calibrationResult);
            // Default QC settings are built for a regular sample, using the primary peak index
            // from the cloned calibration settings. SetSampleOldQcSettings clones them again.
            qC_Settings = qC_Settings != null ? (OldQC_Settings)qC_Settings.Clone() : OldQC_Settings.Create(methodType, Types.SampleTypeOf26002700.RegularSample, calibrationSettings.PeakIndexOfPrimarySpecie);
            this.SetSampleOldQcSettings(qC_Settings);
        }
        #endregion

        #region ETF ETFX

        private SyrelorWorksheetItem() { }
        [BsonIgnore]
        private ETF_ETFX_Resources? ETFX_Resources { get; set; }
        public void SetETF_ETFX_Resources(ETF_ETFX_Resources? eTF_ETFX_Resources)
        {
            this.ETFX_Resources = eTF_ETFX_Resources;
        }

        [BsonIgnore]
        public string Current_ETF_ETFX_Filename_Of_Sequence
        {
            // Computed lazily and cached once non-blank. It starts from the default for the method
            // and sample type, and is replaced by the method's per-sample-type filename when a
            // data context is set and the method is found by name. The cache is not cleared, so a
            // later rename that changes SampleType keeps the earlier filename until a blank value
            // is assigned. Reads are trimmed; the setter stores the value untrimmed.
            get
            {
                if (string.IsNullOrWhiteSpace(this._Current_ETF_ETFX_Filename_Of_Sequence))
                {
                    this._Current_ETF_ETFX_Filename_Of_Sequence = Types.GetDefault_ETF_ETFX_FileName_ForSampleRow(this.MethodType, this.SampleType);

                    if (this.DataContext != null)
                    {
                        var method = this.DataContext.GetMethodByMethodName(this.MethodName);

                        if (method != null && method.ETF_ETFX_File_Settings_ForSampleTypes != null)
                        {
                            this._Current_ETF_ETFX_Filename_Of_Sequence = method.ETF_ETFX_File_Settings_ForSampleTypes.Get_ETF_ETFX_Filename(this.MethodType, this.SampleType);
                        }
                    }
                }
                return this._Current_ETF_ETFX_Filename_Of_Sequence.Trim();
            }
            set
            {
                this._Current_ETF_ETFX_Filename_Of_Sequence = value;
            }
        }

        private string _Current_ETF_ETFX_Filename_Of_Sequence { get; set; } = string.Empty;

        public string GetCurrent_ETF_ETFX_Text_Of_Sequence()
        {

            // Uses the current filename when that file exists, else starts from empty. If the text
            // is blank either way, the default file for the method and sample type is read
            // instead. ETFX_Resources must be set, by the constructor or SetETF_ETFX_Resources,
            // before this or the exists check is called, since neither checks it for null.
            string output = this.IsCurrent_ETF_ETFX_Filename_Exist() ? this.ETFX_Resources.GetTextOf_ETF_ETFX_File(this.MethodType, this.MethodName, this.Current_ETF_ETFX_Filename_Of_Sequence) : string.Empty;

            if (string.IsNullOrWhiteSpace(output))
            {
                var etfxFileNameDefault = Types.GetDefault_ETF_ETFX_FileName_ForSampleRow(this.MethodType, this.SampleType);
                output = this.ETFX_Resources.GetTextOf_ETF_ETFX_File(this.MethodType, this.MethodName, etfxFileNameDefault);
            }

            return output;
        }
        public bool IsCurrent_ETF_ETFX_Filename_Exist()
        {
            return this.ETFX_Resources.ETF_ETFX_FileExists(this.MethodType, this.MethodName, this.Current_ETF_ETFX_Filename_Of_Sequence);
        }

        #endregion
        #region Sequence Counting

        [BsonIgnore]
        public System.EventHandler<SequenceCountingEventArgs>? OnSequenceCountingComing { get; set; }
        #endregion

        #region QC LIST

        /// <summary>
        /// Both QC flags are stored under their own field names. They have internal setters, and in
        /// this class only ApplyQcActions changes them.
        /// </summary>
        [BsonField("NeedsToMarkSampleRowDueToQcFailure")]
        public bool NeedsToMarkSampleRowDueToQcFailure { get; internal set; } = false;

        [BsonField("DoNotCalculateResultDueToQcFailure")]
        public bool DoNotCalculateResultDueToQcFailure { get; internal set; } = false;
        [BsonIgnore]
        public bool NeedToMarkSampleRow => this.NeedsToMarkSampleRowDueToQcFailure;

        [BsonIgnore]
        public string FontStyleOfSampleNameByQCCheck
        {
            get
            {
                if (this.NeedToMarkSampleRow)
                {
                    // Returns the System.Drawing FontStyle names, "Italic" for marked rows and
                    // "Regular" otherwise. The weight property below returns the WPF names "Bold"
                    // or "Normal".
                    return FontStyle.Italic.ToString();
                }
                return FontStyle.Regular.ToString();
            }
        }

        [BsonIgnore]
        public string FontWeightOfSampleNameByQCCheck
        {
            get
            {
                if (this.NeedToMarkSampleRow)
                {
                    return System.Windows.FontWeights.Bold.ToString();
                }
                return System.Windows.FontWeights.Normal.ToString();
            }
        }

        public void ApplyQcActions(IQcActions? qcActions, bool changeInvalidateStatus)
        {
            // Both flags are reset first, so null actions or actions with nothing to do clear
            // earlier marks. Invalidation is only ever turned on here, never off, and only when
            // changeInvalidateStatus allows it.
            this.NeedsToMarkSampleRowDueToQcFailure = false;
            this.DoNotCalculateResultDueToQcFailure = false;

            if (qcActions != null && qcActions.HaveActionsNeedToBeTaken)
            {
                if (qcActions.NeedsToMarkSampleRow)
                {
                    this.NeedsToMarkSampleRowDueToQcFailure = true;
                }

                if (changeInvalidateStatus && qcActions.NeedsToInvalidateTheSampleRow)
                {
                    this.SetInvalidatedStatus(true);
                }

                if (qcActions.NeedsToNotCalculateResultOfTheSampleRow)
                {
                    this.DoNotCalculateResultDueToQcFailure = true;
                }
            }
        }

        /// <summary>
        /// NaN when there are no QC results. The string form then shows the dash; otherwise it uses
        /// the two-decimal percent format.
        /// </summary>
        [BsonIgnore]
        public double RSD => this.SampleOldQcCalculatedResults == null ? double.NaN : this.SampleOldQcCalculatedResults.RSD;

        [BsonIgnore]
        public string RSDString
        {
            get
            {
                if (!double.IsNaN(this.RSD))
                {
                    return this.RSD.ToString(DoubleToPercentFormat);
                }

                return NoValueString;
            }
        }

        [BsonIgnore]
        public double RPD => this.SampleOldQcCalculatedResults == null ? double.NaN : this.SampleOldQcCalculatedResults.RPD;

        [BsonIgnore]
        public string RPDString
        {
            get
            {
                if (!double.IsNaN(this.RPD))
                {
                    return this.RPD.ToString(DoubleToPercentFormat);
                }

                return NoValueString;
            }
        }

        /// <summary>
        /// NaN unless QC results exist and either contain a finished standard row or an imported
        /// calibration is set.
        /// </summary>
        [BsonIgnore]
        public double Recovery => this.SampleOldQcCalculatedResults != null && (this.SampleOldQcCalculatedResults.IsAnyFinishedStandardRow || this.ImportedCalibrationResult != null)
                         ? this.SampleOldQcCalculatedResults.Recovery
                         : double.NaN;

        [BsonIgnore]
        public string RecoveryString
        {
            get
            {
                // Shows the dash for NaN recovery or hidden results, and for blank, clean,
                // duplicate and regular sample types. Standards, IPR, OPR, spikes, spike
                // duplicates and CRM/LCS show recovery ×100 with two decimals once finished, so
                // 0.953 shows as 95.30. A sample type not listed here throws
                // NotImplementedException.
                if (double.IsNaN(this.Recovery) || !this.CanShowRawResult)
                {
                    return NoValueString;
                }

                switch (this.SampleType)
                {
                    case Types.SampleTypeOf26002700.Blank_Prepared:
                        {
                            return NoValueString;
                        }
                    case Types.SampleTypeOf26002700.Clean:
                        {
                            return NoValueString;
                        }
                    case Types.SampleTypeOf26002700.Blank_Calibration:
                        {
                            return NoValueString;
                        }
                    case Types.SampleTypeOf26002700.Standard:
                        {
                            return this.IsFinished && (this.SampleOldQcCalculatedResults != null && !double.IsNaN(this.Recovery)) ? (this.Recovery * 100).ToString(DoubleToStringLowPrecisionFormat) : NoValueString;
                        }
                    case Types.SampleTypeOf26002700.IPR:
                        {
                            return this.IsFinished && (this.SampleOldQcCalculatedResults != null && !double.IsNaN(this.Recovery)) ? (this.Recovery * 100).ToString(DoubleToStringLowPrecisionFormat) : NoValueString;
                        }
                    case Types.SampleTypeOf26002700.OPR:
                        {
                            return this.IsFinished && (this.SampleOldQcCalculatedResults != null && !double.IsNaN(this.Recovery)) ? (this.Recovery * 100).ToString(DoubleToStringLowPrecisionFormat) : NoValueString;
                        }
                    case Types.SampleTypeOf26002700.MatrixDuplicates:
                        {
                            return NoValueString;
                        }
                    case Types.SampleTypeOf26002700.MatrixSpike:
                        {
                            return this.IsFinished && (this.SampleOldQcCalculatedResults != null && !double.IsNaN(this.Recovery)) ? (this.Recovery * 100).ToString(DoubleToStringLowPrecisionFormat) : NoValueString;
                        }
                    case Types.SampleTypeOf26002700.MatrixSpikeDuplicates:
                        {
                            return this.IsFinished && (this.SampleOldQcCalculatedResults != null && !double.IsNaN(this.Recovery)) ? (this.Recovery * 100).ToString(DoubleToStringLowPrecisionFormat) : NoValueString;
                        }
                    case Types.SampleTypeOf26002700.CRM_LCS:
                        {
                            return this.IsFinished && (this.SampleOldQcCalculatedResults != null && !double.IsNaN(this.Recovery)) ? (this.Recovery * 100).ToString(DoubleToStringLowPrecisionFormat) : NoValueString;
                        }
                    case Types.SampleTypeOf26002700.RegularSample:
                        {
                            return NoValueString;
                        }
                    default:
                        break;
                }
                throw new NotImplementedException();
            }
        }
        /// <summary>
        /// Rechecked on every access from the current QC results and settings. IsPassedOldQCCheck
        /// counts a null check result as passed.
        /// </summary>
        [BsonIgnore]
        public OldQC_CheckedResults? OldQCCheckedResult => Calculations.CheckOldQCValues(this, this.SampleOldQcCalculatedResults, this.SampleOldQcSettings);

        [BsonField("SampleQCSettings")]
        public OldQC_Settings? SampleOldQcSettings { get; protected set; }
        public void SetSampleOldQcSettings(OldQC_Settings? qC_Settings)
        {
            // Stored as a clone under the field name SampleQCSettings; null clears it. The
            // calculated QC results below follow the same pattern under SampleQCCalculatedResults.
            this.SampleOldQcSettings = qC_Settings != null ? (OldQC_Settings)qC_Settings.Clone() : null;
        }

        [BsonField("SampleQCCalculatedResults")]
        public OldQC_CalculatedValues? SampleOldQcCalculatedResults { get; protected set; }
        public void SetSampleOldQcCalculatedResults(OldQC_CalculatedValues? qC_CalculatedValues)
        {
            this.SampleOldQcCalculatedResults = qC_CalculatedValues != null ? (OldQC_CalculatedValues)qC_CalculatedValues.Clone() : null;
        }

        [BsonIgnore]
        public bool IsPassedOldQCCheck => this.OldQCCheckedResult == null || this.OldQCCheckedResult.IsPassedQCCheck;

        #endregion

        #region Sample Name and Labeled Value

        protected virtual double ParseSampleNameToConvertedLabeledValue(string sampleUniqueFriendlyName, Types.MethodType methodType,
            double sampleAnalysisVolumeInMl_Aqueous, double sampleAliquotInMl_Aqueous, double sampleMassInGram_Aqueous, double digestVolumeInMl_Aqueous,
            double sourceTemp_Gaseous, double syringeTemp_Gaseous, double sampleVolumeInLiter_Gaseous, Types.Hg_Vapor_Equation_Type hgVaporEquationType,
            out string spikedOrDuplicatedSampleName)
        {
            // The parse supplies the sample type, raw value and unit. A failed conversion turns
            // the value into 0.
            this.ParseSampleName(sampleUniqueFriendlyName, methodType, out Types.SampleTypeOf26002700 sampleType, out double rawLabeledValue, out Types.SampleUnitForCalibrationAndQC originalSampleUnit, out spikedOrDuplicatedSampleName);

            if (!Calculations.ConvertedLabeledValue(rawLabeledValue, out double actualUnitBaseValue, originalSampleUnit, methodType,
                                          sampleAnalysisVolumeInMl_Aqueous, sampleAliquotInMl_Aqueous, sampleMassInGram_Aqueous, digestVolumeInMl_Aqueous,
                                          sourceTemp_Gaseous, syringeTemp_Gaseous, sampleVolumeInLiter_Gaseous, hgVaporEquationType))
            {
                actualUnitBaseValue = 0.0d;
            }

            // Only standards, IPR, OPR, spikes, spike duplicates and CRM/LCS return the converted
            // value. Clean, blanks, duplicates and regular samples always return 0. Any other type
            // throws NotImplementedException.
            switch (sampleType)
            {
                case Types.SampleTypeOf26002700.Clean: return 0.0d;
                case Types.SampleTypeOf26002700.Blank_Calibration: return 0.0d;
                case Types.SampleTypeOf26002700.Blank_Prepared: return 0.0d;
                case Types.SampleTypeOf26002700.Standard: return actualUnitBaseValue;
                case Types.SampleTypeOf26002700.IPR: return actualUnitBaseValue;
                case Types.SampleTypeOf26002700.OPR: return actualUnitBaseValue;
                case Types.SampleTypeOf26002700.MatrixDuplicates: return 0.0d;
                case Types.SampleTypeOf26002700.MatrixSpike: return actualUnitBaseValue;
                case Types.SampleTypeOf26002700.MatrixSpikeDuplicates: return actualUnitBaseValue;
                case Types.SampleTypeOf26002700.CRM_LCS: return actualUnitBaseValue;
                case Types.SampleTypeOf26002700.RegularSample: return 0.0d;
                default:
                    throw new NotImplementedException();
            }
        }

        protected virtual Types.SampleTypeOf26002700 GetSampleTypeFromSampleName(string sampleName, Types.MethodType methodType)
        {
            // Runs the full parse and keeps only the returned type; the value, unit and prefix
            // outputs are discarded.
            return this.ParseSampleName(sampleName, methodType, out Types.SampleTypeOf26002700 sampleType,
                                   out double rawLabeledValue, out Types.SampleUnitForCalibrationAndQC originalSampleUnit, out string spikedOrDuplicatedSampleName);
        }

        public virtual string GetRegularSampleNamePrefixFromSpikedOrDuplicated(string sampleNameofMD_MS_MSD, Types.MethodType methodType)
        {
            // Returns the regular-sample prefix found by the parse for spike and duplicate names.
            // For every other type the parse leaves it empty.
            var retRegularSampleName = string.Empty;

            this.ParseSampleName(sampleNameofMD_MS_MSD, methodType, out Types.SampleTypeOf26002700 sampleType,
                                   out double rawLabeledValue, out Types.SampleUnitForCalibrationAndQC originalSampleUnit, out retRegularSampleName);

            return retRegularSampleName;
        }
        /// <summary>
        /// The text is lowercased and trimmed first, so case and surrounding spaces do not matter.
        /// A value whose unit does not suit the method type counts as a failure, just like
        /// unparseable text.
        /// </summary>
        protected virtual bool GetLabeledValueAndUnit(string input, Types.MethodType methodType, out double labeledValue, out Types.SampleUnitForCalibrationAndQC sampleUnit)
        {
            //The input is the raw text from worksheetvm.SampleName.
            return Types.ParseLabeledValueAndUnitTypeFromString(input.Trim().ToLowerInvariant(), out labeledValue, out sampleUnit) &&
                Types.IsMethodTypeAndSampleUnitMatching(methodType, sampleUnit);
        }

        //this method never works when sampleName contains both MS and MSD, because the last parsed sampletype is always MSD 
        protected virtual Types.SampleTypeOf26002700 ParseSampleName_Obsolete(string sampleName, Types.MethodType methodType,
            out Types.SampleTypeOf26002700 sampleType, out double rawLabeledValue, out Types.SampleUnitForCalibrationAndQC originalSampleUnit,
            out string spikedOrDuplicatedSampleName)
        {
            //EPA doc examples: {2017-06-19-551} {CRM-HG-L-001} {PCB_MD} {PCB} {Std} {MS} {MD} {MSD} {Clean Methanol}
            //					{1pptCH3Hg} {CH3Hg} {Hg} {2pptdMH20Hg} {10pptdMH20Hg} {100pptHg}
            //MS/MD/MSD can only be applied to PCB/Hg samples.
            sampleType = Types.SampleTypeOf26002700.RegularSample;
            rawLabeledValue = 0.0d;
            originalSampleUnit = Types.SampleUnitForCalibrationAndQC.InValidUnit;
            spikedOrDuplicatedSampleName = string.Empty;

            if (string.IsNullOrWhiteSpace(sampleName))
            {
                return sampleType; //SampleType.Regular
            }

            // Every punctuation after the first in the list is replaced by the first, so any of
            // them separates tokens in the same way.
            for (int j = 1; j < Types.PunctuationsOfInputShortcutOfSampleType.Count; j++)
            {
                sampleName = sampleName.Replace(Types.PunctuationsOfInputShortcutOfSampleType[j], Types.PunctuationsOfInputShortcutOfSampleType[0]);
            }
            var samples = sampleName.Split(Types.PunctuationsOfInputShortcutOfSampleType[0], StringSplitOptions.RemoveEmptyEntries); //SampleType.Regular;

            if (samples.Length == 0)
            {
                return sampleType;
            }
            if (samples.Length == 1) //CLEAN or BLANK
            {
                sampleType = Types.GetSampleTypeFromString(samples[0], this.CustomNamePrefixList);
                if (sampleType != Types.SampleTypeOf26002700.Clean && sampleType != Types.SampleTypeOf26002700.Blank_Calibration && sampleType != Types.SampleTypeOf26002700.Blank_Prepared)
                {
                    sampleType = Types.SampleTypeOf26002700.RegularSample;
                }

                return sampleType;
            }
            if (samples.Length == 2) //STD and MD and MSD
            {
                sampleType = Types.GetSampleTypeFromString(samples[0], this.CustomNamePrefixList);
                // Two tokens: duplicate types take the second token as the regular-sample name.
                // Standard-like types need a valid labeled value there; anything else becomes
                // regular.
                if (sampleType == Types.SampleTypeOf26002700.MatrixSpikeDuplicates || sampleType == Types.SampleTypeOf26002700.MatrixDuplicates)
                {
                    spikedOrDuplicatedSampleName = samples[1].Trim();
                }
                else if (sampleType == Types.SampleTypeOf26002700.IPR || sampleType == Types.SampleTypeOf26002700.OPR || sampleType == Types.SampleTypeOf26002700.Standard || sampleType == Types.SampleTypeOf26002700.CRM_LCS)
                {
                    if (this.GetLabeledValueAndUnit(samples[1], methodType, out double lblVal, out Types.SampleUnitForCalibrationAndQC lblSU))
                    {
                        rawLabeledValue = lblVal;
                        originalSampleUnit = lblSU;
                    }
                    else
                    {
                        sampleType = Types.SampleTypeOf26002700.RegularSample;
                    }
                }
                else
                {
                    sampleType = Types.SampleTypeOf26002700.RegularSample;
                }
                return sampleType;
            }
            // Three tokens: only matrix spike or CRM/LCS are accepted, with the labeled value in
            // the third token. Names with four or more tokens always end up regular.
            if (samples.Length == 3) //{PCB_MSD} {PCB} {Std} {MS} {MD} {MSD} {Clean Methanol}
            {
                sampleType = Types.GetSampleTypeFromString(samples[0], this.CustomNamePrefixList);
                if (sampleType == Types.SampleTypeOf26002700.MatrixSpike || sampleType == Types.SampleTypeOf26002700.CRM_LCS)
                {
                    if (sampleType == Types.SampleTypeOf26002700.MatrixSpike) //is PCB_MS or Hg_MS
                    {
                        spikedOrDuplicatedSampleName = samples[1].Trim(); //MUST TRIM
                    }

                    if (this.GetLabeledValueAndUnit(samples[2], methodType, out double lblVal, out Types.SampleUnitForCalibrationAndQC lblSU))
                    {
                        rawLabeledValue = lblVal;
                        originalSampleUnit = lblSU;
                    }
                    else
                    {
                        sampleType = Types.SampleTypeOf26002700.RegularSample;
                    }
                }
                else
                {
                    sampleType = Types.SampleTypeOf26002700.RegularSample;
                }
                return sampleType;
            }
            else //TOO LONG
            {
                sampleType = Types.SampleTypeOf26002700.RegularSample;
            }

            return sampleType;
        }

        /// <summary>
        /// Classifies by token count in three overlapping passes. Names with 3 or 4 tokens are
        /// tested for matrix spike or CRM/LCS. Names with 2 or 3 tokens are then tested for
        /// duplicates and standard-like types, and names with 1 or 2 tokens for clean and blanks.
        /// Each later pass acts only when the earlier ones left RegularSample. So a three-token
        /// name that fails the spike test gets a second chance, and names with five or more tokens
        /// are always regular.
        /// </summary>
        protected virtual Types.SampleTypeOf26002700 ParseSampleName(string sampleName, Types.MethodType methodType,
            out Types.SampleTypeOf26002700 sampleType, out double rawLabeledValue, out Types.SampleUnitForCalibrationAndQC originalSampleUnit,
            out string spikedOrDuplicatedRegularSampleNamePrefix)
        {
            //EPA doc examples: {StdNameInSequences} {UserNameForSpikedOrDuplicated} {LabeledValueAndUnit}
            //	- {2017-06-19-551} {CRM-HG-L-001} {PCB_S_5.0ng} {PCB_S} --origin dao
            //	- {2017-06-19-551} {CRM-HG-L-001} {PCB} {Std} {5.0ng} {PCB_MD} --PCB or Hg, sample type: STD uses std uses prepared standards for spiking
            //  - {2017-06-19-551} {CRM-HG-L-001} {PCB_MS} {PCB_MD} {PCB} {Clean Methanol}
            //RESPONSE						 --
            //  {MLS description}                            {Example:}
            //	- {StandardNameInSequences} 				 {Std}
            //	- {AnyIPRNameInSequences} 					 {IPR} {C_Cl6H8_250ng}
            //	- {AnyOPRNameInSequences} 					 {Opr} {C6H5OCl_200ng}
            //	- {MatrixDuplicates} {RegularSampleName}     {500难题_{MD} {500难题_MD}
            //	- {MatrixSpikes} {RegularSampleName} 		 {500难题_{MS} {500难题_MS}
            //	- {MatrixSpikeDuplicates} {RegularSampleName} {regularname_MSD} unsure about Dual Extraction!!!
            //	- {MatrixSpikeDuplicates} {RegularSampleName} {4ml_MD} {4ml_MSD}
            //	- {CRMInSequencesName} 						 {CRM_LCS_5.0ng}
            //	- {BlankCalName} 							 {Blank}
            //	- {BlankPrepName} 							 {Clean}
            //	- {BlankPrepName} 							 ---
            sampleType = Types.SampleTypeOf26002700.RegularSample;
            rawLabeledValue = 0.0d;
            originalSampleUnit = Types.SampleUnitForCalibrationAndQC.InValidUnit;
            spikedOrDuplicatedRegularSampleNamePrefix = string.Empty;

            if (string.IsNullOrWhiteSpace(sampleName))
            {
                return sampleType; //SampleType.Regular
            }

            for (int i = 1; i < Types.PunctuationsOfInputShortcutOfSampleType.Count; i++)
            {
                sampleName = sampleName.Replace(Types.PunctuationsOfInputShortcutOfSampleType[i], Types.PunctuationsOfInputShortcutOfSampleType[0]);
            }
            // RemoveEmptyEntries drops the empty pieces produced by consecutive or trailing
            // separators, so they do not change the token count.
            var samples = sampleName.Split(Types.PunctuationsOfInputShortcutOfSampleType[0], StringSplitOptions.RemoveEmptyEntries); //SampleType.Regular
            bool isABBSpikedAndDuplicated = false;

            if (samples.Length == 0)
            {
                return sampleType; //SampleType.Regular;
            }
            if (samples.Length == 3 || samples.Length == 4) //{PCB_MSD} {PCB} {Std} {MS} {MD} {MSD} {Clean Methanol}
            {
                sampleType = Types.GetSampleTypeFromString(samples[0], this.CustomNamePrefixList);
                var secondTokenSampleType = Types.GetSampleTypeFromString(samples[1], this.CustomNamePrefixList);

                // Token order is accepted both ways. If the first token is not a matrix spike but
                // the second is, the type comes from the second token and the first becomes the
                // regular-sample prefix; otherwise the second token is the prefix.
                if (sampleType != Types.SampleTypeOf26002700.MatrixSpike && secondTokenSampleType == Types.SampleTypeOf26002700.MatrixSpike)
                {
                    sampleType = secondTokenSampleType;
                    isABBSpikedAndDuplicated = true;
                }

                if (sampleType == Types.SampleTypeOf26002700.MatrixSpike || sampleType == Types.SampleTypeOf26002700.CRM_LCS)
                {
                    if (sampleType == Types.SampleTypeOf26002700.MatrixSpike) //is PCB_MS or Hg_MS
                    {
                        spikedOrDuplicatedRegularSampleNamePrefix = isABBSpikedAndDuplicated ? samples[0].Trim() : samples[1].Trim(); //MUST TRIM
                    }

                    // The labeled value is always the third token, so with four tokens the last
                    // one is ignored. An invalid value or a unit that does not match the method
                    // demotes the name to regular.
                    if (this.GetLabeledValueAndUnit(samples[2], methodType, out double lblVal, out Types.SampleUnitForCalibrationAndQC lblSU))
                    {
                        rawLabeledValue = lblVal;
                        originalSampleUnit = lblSU;
                    }
                    else
                    {
                        sampleType = Types.SampleTypeOf26002700.RegularSample;
                    }
                }
                else
                {
                    sampleType = Types.SampleTypeOf26002700.RegularSample;
                }
            }
            if (samples.Length == 2 || samples.Length == 3) //STD and MD and MSD
            {
                if (sampleType == Types.SampleTypeOf26002700.RegularSample)
                {
                    sampleType = Types.GetSampleTypeFromString(samples[0], this.CustomNamePrefixList);
                    var secondTokenSampleType = Types.GetSampleTypeFromString(samples[1], this.CustomNamePrefixList);

                    // As in the spike pass, a duplicate keyword may come first or second.
                    // Whichever token is not the keyword becomes the regular-sample prefix.
                    if (sampleType != Types.SampleTypeOf26002700.MatrixSpikeDuplicates && sampleType != Types.SampleTypeOf26002700.MatrixDuplicates)
                    {
                        if (secondTokenSampleType == Types.SampleTypeOf26002700.MatrixSpikeDuplicates || secondTokenSampleType == Types.SampleTypeOf26002700.MatrixDuplicates)
                        {
                            sampleType = secondTokenSampleType;
                            isABBSpikedAndDuplicated = true;
                        }
                    }

                    if (sampleType == Types.SampleTypeOf26002700.MatrixSpikeDuplicates || sampleType == Types.SampleTypeOf26002700.MatrixDuplicates)
                    {
                        spikedOrDuplicatedRegularSampleNamePrefix = isABBSpikedAndDuplicated ? samples[0].Trim() : samples[1].Trim();
                    }
                    else if (sampleType == Types.SampleTypeOf26002700.IPR || sampleType == Types.SampleTypeOf26002700.OPR || sampleType == Types.SampleTypeOf26002700.Standard || sampleType == Types.SampleTypeOf26002700.CRM_LCS)
                    {
                        // Standard-like types read their labeled value from the second token, so
                        // in a three-token name the third token is ignored in this pass.
                        if (this.GetLabeledValueAndUnit(samples[1], methodType, out double lblVal, out Types.SampleUnitForCalibrationAndQC lblSU))
                        {
                            rawLabeledValue = lblVal;
                            originalSampleUnit = lblSU;
                        }
                        else
                        {
                            sampleType = Types.SampleTypeOf26002700.RegularSample;
                        }
                    }
                    else
                    {
                        sampleType = Types.SampleTypeOf26002700.RegularSample;
                    }
                }
            }
            if (samples.Length == 1 || samples.Length == 2) //CLEAN or BLANK
            {
                if (sampleType == Types.SampleTypeOf26002700.RegularSample)
                {
                    // Only the first token is checked, so a two-token name whose first token is a
                    // clean or blank keyword still gets that type.
                    sampleType = Types.GetSampleTypeFromString(samples[0], this.CustomNamePrefixList);
                    if (sampleType != Types.SampleTypeOf26002700.Clean && sampleType != Types.SampleTypeOf26002700.Blank_Calibration && sampleType != Types.SampleTypeOf26002700.Blank_Prepared)
                    {
                        sampleType = Types.SampleTypeOf26002700.RegularSample;
                    }
                }
            }
            return sampleType;
        }

        public string GetSampleNamePrefixFromFullRegularSampleName(string fullRegularSampleName)
        {
            // Returns the first token after the same separator normalization, trimmed. A blank or
            // separator-only name gives an empty string.
            if (string.IsNullOrWhiteSpace(fullRegularSampleName))
            {
                return string.Empty;
            }

            for (int j = 1; j < Types.PunctuationsOfInputShortcutOfSampleType.Count; j++)
            {
                fullRegularSampleName = fullRegularSampleName.Replace(Types.PunctuationsOfInputShortcutOfSampleType[j], Types.PunctuationsOfInputShortcutOfSampleType[0]);
            }
            var samples = fullRegularSampleName.Split(Types.PunctuationsOfInputShortcutOfSampleType[0], StringSplitOptions.RemoveEmptyEntries); //SampleType.Regular;

            if (samples.Length == 0)
            {
                return string.Empty;
            }
            else
            {
                return samples[0].Trim();
            }
        }

        public string GetSampleNamePrefixFromRegularSample(SyrelorWorksheetItem regularSample)
        {
            // A null row gives an empty string; otherwise the row's current SampleName is used.
            if (regularSample == null)
            {
                return string.Empty;
            }

            return this.GetSampleNamePrefixFromFullRegularSampleName(regularSample.SampleName);
        }

        public string GetRegularSampleNamePrefix()
        {
            return this.GetSampleNamePrefixFromFullRegularSampleName(this.SampleName);
        }
        #endregion

        #region Custom Samplename Prefixes

        /// <summary>
        /// Null until SetCustomSampleNamePrefixList is given a non-null list. It is passed to every
        /// GetSampleTypeFromString call in the parsers.
        /// </summary>
        [BsonIgnore]
        private SampleNamePrefixList CustomNamePrefixList { get; set; }
        public void SetCustomSampleNamePrefixList(SampleNamePrefixList? customSampleNamePrefixList)
        {
            // A null argument keeps the current list; otherwise a new list is built from the given
            // one.
            if (customSampleNamePrefixList != null)
            {
                this.CustomNamePrefixList = new SampleNamePrefixList(customSampleNamePrefixList);
            }
        }
        #endregion

        protected virtual void Dispose(bool disposing)
        {
            // Runs once; later calls do nothing. It clears the scan results and both reading sets,
            // and leaves calibration, QC and other members as they are. A clone has its own copies
            // of these lists, so disposing one item does not empty another's.
            if (!this._disposedValue)
            {
                if (disposing)
                {
                    this._AD12ScanResults.Clear();
                    this.ClearOriginalReadings();
                    this.ClearProcessedReadings();
                }

                this._disposedValue = true;
            }
        }
        private bool _disposedValue { get; set; } = false;
        public void Dispose()
        {
            this.Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        #region Sorter
        /// <summary>
        /// Orders by end time, ascending. The same reference, or a null on either side, compares as
        /// equal. Items never finished keep MinValue and sort first.
        /// </summary>
        public class ComparerOfEndRunDateTime : Comparer<SyrelorWorksheetItem>
        {
            public override int Compare(SyrelorWorksheetItem? x, SyrelorWorksheetItem? y)
            {
                if (object.ReferenceEquals(x, y) || x == null || y == null)
                {
                    return 0;
                }

                return x.EndRunDateTime.CompareTo(y.EndRunDateTime);
            }
        }

        /// <summary>
        /// Same rules as the end-time comparer, applied to start time. Items never started keep
        /// MinValue and sort first.
        /// </summary>
        public class ComparerOfStartRunDateTime : Comparer<SyrelorWorksheetItem>
        {
            public override int Compare(SyrelorWorksheetItem? x, SyrelorWorksheetItem? y)
            {
                if (object.ReferenceEquals(x, y) || x == null || y == null)
                {
                    return 0;
                }

                return x.StartRunDateTime.CompareTo(y.StartRunDateTime);
            }
        }

        #endregion
    }
}
