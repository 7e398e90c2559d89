/*
 * Bundles the settings that drive peak detection on reading series. These are global minimum
 * height and point count, window widths and thresholds for two detection groups, nested balancing,
 * smoothing and baseline settings, and a list of named preset index ranges where peaks are
 * expected. Factory methods build an instance from a list of ranges, copying each range. Clone
 * gives a deep copy so edited settings never leak back into the source. Display, Browsable and
 * Editable attributes decide how each value appears in a property editor. BsonIgnore keeps
 * computed text out of LiteDB storage.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using WelmeTia.Devices.CustomEditors_SyncFusion;
using System.ComponentModel.DataAnnotations;
using Syncfusion.Windows.Shared;
using System.Linq;
using System.Text;
using LiteDB;

namespace WelmeTia.Data.DataProcess.Peak
{
    [Editor(typeof(Double), typeof(Obsolete_DoubleType_Editor))]
    public class ParametersForDetectPeak : ICloneable
    {
        /// <summary>
        /// A list of preset ranges with lookup and description helpers. ToString returns a fixed
        /// label instead of the list contents.
        /// </summary>
        public class CustomizedListPresetPeakAreaPosition : List<PresetPeakAreaPosition>
        {
            public CustomizedListPresetPeakAreaPosition()
            {

            }
            /// <summary>
            /// A null source gives an empty list. Otherwise each entry is cloned, so the new list
            /// shares no range objects with the source.
            /// </summary>
            public CustomizedListPresetPeakAreaPosition(CustomizedListPresetPeakAreaPosition source)
            {
                if (source != null)
                {
                    foreach (var p in source)
                    {
                        this.Add((PresetPeakAreaPosition)p.Clone());
                    }
                }
            }


            /// <summary>
            /// An index counts only if it is inside the list and below
            /// DataPoints.MaxRetentionPeakAreas. Entries past that limit are treated as absent by
            /// the name and description lookups.
            /// </summary>
            public bool IsRetentionWindowExisted(int zeroBasedIndex)
            {
                return zeroBasedIndex > -1 && zeroBasedIndex < this.Count && (zeroBasedIndex < DataPoints.MaxRetentionPeakAreas);
            }

            /// <summary>
            /// Out-of-range indices give an empty string instead of an exception.
            /// </summary>
            public string GetRetentionWindowName(int zeroBasedIndex)
            {
                if (this.IsRetentionWindowExisted(zeroBasedIndex))
                {
                    return this[zeroBasedIndex].PeakAreaName;
                }
                return string.Empty;
            }

            public override string ToString()
            {
                return "Preset Peak Positions";
            }

            /// <summary>
            /// Null entries are skipped, and numbering starts at 1 over the remaining ones. For
            /// example, two ranges give "Peak 1 Hg0: 0 - 500" on one line and "Peak 2 MeHg: 501 -
            /// 1200" on the next. An empty list gives an empty string.
            /// </summary>
            public string GetAllRetentionWindowsDescription()
            {
                StringBuilder sbDisplay = new StringBuilder();

                if (this.Count > 0)
                {
                    int i = 1;

                    var windows = this.Select(a=>a).Where(a=>a != null);

                    foreach (var window in windows)
                    {
                        // windows is re-enumerated by Count() on every pass; the last item uses
                        // Append so the text ends without a line break.
                        if (i < windows.Count())
                        {
                            sbDisplay.AppendLine($"Peak {i} {window}");
                        }
                        else
                        {
                            sbDisplay.Append($"Peak {i} {window}");
                        }
                        i++;
                    }

                    return sbDisplay.ToString();
                }

                return string.Empty;
            }

            /// <summary>
            /// Uses the same bounds rule as IsRetentionWindowExisted. Valid entries are formatted
            /// by PresetPeakAreaPosition.ToString.
            /// </summary>
            public string GetRetentionWindowDescription(int zeroBasedIndex)
            {
                if (this.IsRetentionWindowExisted(zeroBasedIndex))
                {
                    return this[zeroBasedIndex].ToString();
                }

                return string.Empty;
            }
        }



        public const string PeakFlagNoPeak = "NP";
        public const string PeakFlagOriginal = "OK";
        public const string PeakFlagModified = "ED";
        public const string PeakFlagOverloaded = "OL";
        public const string PeakFlagForcedBaseline = "FB";

        #region Preset PeakAreas


        /// <summary>
        /// Four adjacent, non-overlapping ranges from 0 to 2400. Create clones each one, so callers
        /// never edit these shared static instances.
        /// </summary>
        private static List<PresetPeakAreaPosition> Default_Multiple_SpeciesMercury_PresetPeakAreaPositions { get; }
            = [
                new PresetPeakAreaPosition(0, 500, "Hg0"),
                new PresetPeakAreaPosition(501, 1200, "MeHg"),
                new PresetPeakAreaPosition(1201, 2333, "InHg"),
                new PresetPeakAreaPosition(2334, 2400, "PrHg")// between 2333 ~ 2400
                ];

        /// <summary>
        /// Used as the end index of the single default range built by
        /// PresetPeakAreaPosition.Create.
        /// </summary>
        public static int Default_SingleSpecieMercuryPeakAreaEndIndex { get; } = 6000;

        [Browsable(false)]
        public List<string> PresetPeakAreaNamesList
        {
            // Blank names get a substitute label: "Primary Peak" when the list has exactly one
            // entry, otherwise "Peak n". For example, names "" and "MeHg" give "Peak 1: Peak 1"
            // and "Peak 2: MeHg". A null list gives an empty result.
            get
            {
                var list = new List<string>();
                if (this.PresetPeakAreaPositions != null)
                {
                    int idx = 1;
                    foreach (var name in this.PresetPeakAreaPositions.Select(a => a.PeakAreaName))
                    {
                        var newName = name;
                        if(string.IsNullOrWhiteSpace(newName) )
                        {
                            if(this.PresetPeakAreaPositions.Count == 1)
                            {
                                newName = "Primary Peak";
                            }
                            else
                            {
                                newName = $"Peak {idx}";
                            }
                        }
                        list.Add($"Peak {idx++}: {newName}");
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// This is computed from the ranges on each read, so it is excluded from storage and hidden
        /// from the editor.
        /// </summary>
        [BsonIgnore]
        [Browsable(false)]
        public string PresetPeakAreasDescription
        {
            get
            {
                if (this.PresetPeakAreaPositions != null)
                {
                    return this.PresetPeakAreaPositions.GetAllRetentionWindowsDescription();
                }
                return string.Empty;
            }
        }


        #endregion Preset PeakAreas

        #region NEW version

        /// <summary>
        /// Builds settings preloaded with copies of the four default named ranges.
        /// </summary>
        public static ParametersForDetectPeak CreateForDefault1630Method()
        {
            return Create(Default_Multiple_SpeciesMercury_PresetPeakAreaPositions);
        }

        /// <summary>
        /// A null argument leaves the new object's list empty. Otherwise each given range is
        /// cloned, so later edits to the input list do not reach these settings.
        /// </summary>
        public static ParametersForDetectPeak Create(IList<PresetPeakAreaPosition> presetPeakAreaPositions)
        {
            var parameters = new ParametersForDetectPeak();


            if (presetPeakAreaPositions != null)
            {
                parameters.PresetPeakAreaPositions.Clear();

                foreach (var p in presetPeakAreaPositions)
                {
                    parameters.PresetPeakAreaPositions.Add((PresetPeakAreaPosition)p.Clone());
                }
            }

            return parameters;
        }

        /// <summary>
        /// MemberwiseClone copies the plain values. The three nested settings objects are then
        /// replaced by their own clones, or by fresh defaults when null. The range list is rebuilt
        /// with cloned entries, so no reference is shared with the original.
        /// </summary>
        public object Clone()
        {
            var copy = (ParametersForDetectPeak)this.MemberwiseClone();
            copy.ParametersBalancing = this.ParametersBalancing != null ? (ParametersForBalancing)this.ParametersBalancing.Clone() : ParametersForBalancing.Create();
            copy.ParametersStandardBaseline = this.ParametersStandardBaseline != null ? (ParametersForStandardBaseline)this.ParametersStandardBaseline.Clone() : ParametersForStandardBaseline.Create();
            copy.ParametersSmoothing = this.ParametersSmoothing != null ? (ParametersForSmoothing)this.ParametersSmoothing.Clone() : ParametersForSmoothing.Create();

            if (this.PresetPeakAreaPositions != null)
            {
                copy.PresetPeakAreaPositions = new CustomizedListPresetPeakAreaPosition(this.PresetPeakAreaPositions);
            }
            else
            {
                copy.PresetPeakAreaPositions = new CustomizedListPresetPeakAreaPosition();
            }

            return copy;
        }

        /// <summary>
        /// Returns empty text, so any display of the object as a whole shows nothing.
        /// </summary>
        public override string ToString()
        {
            return string.Empty;
        }

        #endregion



        #region basic properties

        [Display(
            GroupName = "General",
            Name = "Minimum height of a peak (raw readings)",
            Description = "Minimum height of a peak (raw readings)")]
        public double MinimumPeakHeight { get; set; } = DetectPeak.DefaultMinimumPeakHeight;

        [Display(
            GroupName = "General",
            Name = "Minimum data points of a peak",
            Description = "Minimum data points of a peak")]
        public int MinimumPointsForDetectingPeak { get; set; } = DetectPeak.DefaultMinimumPointsForDetectingPeak;

        /// <summary>
        /// The setter is private. Create fills the existing list in place, and only Clone assigns a
        /// new list.
        /// </summary>
        [Display(
            GroupName = "General",
            Name = "Peak positions (data points), maximum 6 peaks",
            Description = "Peak positions")]
        public CustomizedListPresetPeakAreaPosition PresetPeakAreaPositions { get; private set; } = new();


        #endregion  basic properties


        #region for Delta Method



        /// <summary>
        /// These four values belong to the "2600 Peak Detecting" group: the widths of the sampling
        /// windows before and after a peak and their thresholds in raw readings.
        /// </summary>
        [Display(
            GroupName = "2600 Peak Detecting",
            Name = "Sampling length before the peak (data points)",
            Description = "Sampling length before the peak")]
        public int BeforePeakWindowWidthForDelta { get; set; } = DetectPeak.DefaultDeltaWidthOfStartWindow;

        [Display(
            GroupName = "2600 Peak Detecting",
            Name = "Sampling threshold before the peak (raw readings)",
            Description = "Sampling threshold before the peak (raw readings)")]
        public double BeforePeakThresholdForDelta { get; set; } = DetectPeak.DefaultStartDeltaThreshold;

        [Display(
            GroupName = "2600 Peak Detecting",
            Name = "Sampling length after the peak (data points)",
            Description = "Sampling length after the peak")]
        public int AfterPeakWindowWidthForDelta { get; set; } = DetectPeak.DefaultDeltaWidthOfEndWindow;

        [Display(
            GroupName = "2600 Peak Detecting",
            Name = "Sampling threshold after the peak (raw readings)",
            Description = "Sampling threshold after the peak (raw readings")]
        public double AfterPeakThresholdForDelta { get; set; } = DetectPeak.DefaultEndDeltaThreshold;

        #endregion for Delta Method


        #region for Extremum Method


        /// <summary>
        /// These three values belong to the "2700 Peak Detecting" group: window widths before and
        /// after the peak and a count of rising points used to ignore noise.
        /// </summary>
        [Display(
             GroupName = "2700 Peak Detecting",
             Name = "Sampling length before the peak (data points)",
             Description = "Sampling length before the peak")]
        public int BeforePeakWindowWidthForExtremum { get; set; } = DetectPeak.DefaultExtremumBeforePeakWidth;

        [Display(
            GroupName = "2700 Peak Detecting",
            Name = "Sampling length after the peak (data points)",
            Description = "Sampling length after the peak")]
        public int AfterPeakWindowWidthForExtremum { get; set; } = DetectPeak.DefaultExtremumAfterPeakWidth;

        [Display(
            GroupName = "2700 Peak Detecting",
            Name = "Noise ignoring threshold (data points)",
            Description = "Noise ignoring threshold")]
        public int NoisePeakContinueRisePointsForExtremum { get; set; } = DetectPeak.DefaultExtremumNoisePeakContinueRisePoints;


        #endregion for Extremum Method


        #region baseline/smooth/balanced




        /// <summary>
        /// The three nested settings objects are marked read-only in the editor. Clone replaces
        /// each with a copy, or with a default when it is null.
        /// </summary>
        [Editable(false)]
        [Display(
            GroupName = "Baseline/Smoothing/Balancing",
            Name = "Balancing settings",
            Description = "Balancing settings")]
        public ParametersForBalancing ParametersBalancing { get; set; } = ParametersForBalancing.Create();


        [Editable(false)]
        [Display(
            GroupName = "Baseline/Smoothing/Balancing",
            Name = "Smoothing settings",
            Description = "Smoothing settings")]
        public ParametersForSmoothing ParametersSmoothing { get; set; } = ParametersForSmoothing.Create();


        [Editable(false)]
        [Display(
            GroupName = "Baseline/Smoothing/Balancing",
            Name = "Baseline settings",
            Description = "Baseline settings")]
        public ParametersForStandardBaseline ParametersStandardBaseline { get; set; } = ParametersForStandardBaseline.Create();

        #endregion baseline/smooth/balanced

    }
    /// <summary>
    /// Holds the smoothing choice and its parameters. All members are enums, ints and doubles, so
    /// MemberwiseClone already gives an independent copy.
    /// </summary>
    [Editor("SmoothingMethodEditing", typeof(Obsolete_EnumType_SmoothingMethod_Editor))]
    [Editor(typeof(Double), typeof(Obsolete_DoubleType_Editor))]
    public class ParametersForSmoothing : ICloneable
    {
        /// <summary>
        /// Hidden from the editor; it is edited through SmoothingMethodEditing, and only this enum
        /// is stored.
        /// </summary>
        [Browsable(false)]
        public SmoothingMethod SmoothingMethod { get; set; }

        [Display(
            Name = "Smoothing Type",
            Description = "Smoothing Type")]
        [BsonIgnore]
        public string SmoothingMethodEditing
        {
            get => this.SmoothingMethod.GetFriendlyName_PeakSmoothingMethod();
            set => this.SmoothingMethod = this.SmoothingMethod.FindSmoothingMethodByFriendlyName(value);
        }

        [Display(
                Name = "Number of data points (for simple moving average)",
                Description = "Number of data points (for simple moving average)")]
        public int NumberOfPointsForMA { get; set; } = DetectPeak.DefaultMANumberOfPoints; // !!! Do not use 11, it will distort the peak shape

        [Display(
            Name = "Exponential factor (for exponential moving average)",
            Description = "Exponential factor (for exponential moving average)")]
        public double FactorOfEMA { get; set; } = DetectPeak.DefaultEMAFactor;


        public static ParametersForSmoothing Create()
        {
            return (new ParametersForSmoothing());
        }
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        public override string ToString()
        {
            return string.Empty;
        }
    }
    /// <summary>
    /// Holds baseline settings. It has only an int and a bool, so a shallow copy fully separates
    /// the clone.
    /// </summary>
    public class ParametersForStandardBaseline : ICloneable
    {
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        public static ParametersForStandardBaseline Create()
        {
            return (new ParametersForStandardBaseline());
        }


        public override string ToString()
        {
            return string.Empty;
        }

        [Display(
            Name = "How many data points to be used to calculate baseline",
            Description = "How many data points to be used to calculate baseline")]
        public int BaselineCalculationPoints { get; set; } = DetectPeak.DefaultBaselineCalculationPoints;


        /// <summary>
        /// Hidden from the editor and true by default, so new instances use a separate baseline for
        /// each peak.
        /// </summary>
        [Browsable(false)]
        [Display(
            Name = "Each peak has its own baseline",
            Description = "Each peak has its own baseline")]
        public bool UniqueBaselinePerPeak { get; set; } = true;

    }


    /// <summary>
    /// Represents a peak area with a specific start and end index, used for peak detection and analysis.
    /// </summary>
    /// <remarks>The <see cref="PresetPeakAreaPosition"/> class provides properties and methods to define
    /// and manipulate peak areas, including their start and end indices, and a name for identification. It supports
    /// cloning and resetting, making it suitable for scenarios where peak metadata needs to be duplicated or
    /// reinitialized.</remarks>
    public class PresetPeakAreaPosition : ICloneable
    {
        [Display(Name = "Peak Name", Description = "Peak Area Name")]
        public string PeakAreaName { get; set; } = string.Empty;

        /// <summary>
        /// Leaves both indices at zero and the name empty.
        /// </summary>
        public PresetPeakAreaPosition() { }
        public PresetPeakAreaPosition(int peakStart, int peakEnd, string peakAreaName)
        {
            this.PeakIndexBegin = peakStart;
            this.PeakIndexEnd = peakEnd;
            this.PeakAreaName = peakAreaName;
        }
        /// <summary>
        /// The source must not be null, because its properties are read directly.
        /// </summary>
        public PresetPeakAreaPosition(PresetPeakAreaPosition input)
        {
            this.PeakIndexBegin = input.PeakIndexBegin;
            this.PeakIndexEnd = input.PeakIndexEnd;
            this.PeakAreaName = input.PeakAreaName;
        }

        [Display(Name = "Begin Index (Zero-based)", Description = "Peak Begin Index (Zero-based)")]
        public int PeakIndexBegin { get; set; }

        [Display(Name = "End Index (Zero-based)", Description = "Peak End Index (Zero-based)")]
        public int PeakIndexEnd { get; set; }


        /// <summary>
        /// Counts both ends inclusively. For example, 501 to 1200 gives 700, and 0 to 500 gives
        /// 501. When end is not greater than begin, including when the two are equal, the result is
        /// -1.
        /// </summary>
        public int PeakWidth()
        {
            if ((this.PeakIndexEnd - this.PeakIndexBegin) <= 0)
            {
                return -1;
            }

            return (this.PeakIndexEnd - this.PeakIndexBegin) + 1;
        }

        /// <summary>
        /// Overwrites all three values in place, so existing references to this object see the
        /// change.
        /// </summary>
        public void CopyFrom(int peakStart, int peakEnd, string peakAreaName)
        {
            this.PeakIndexBegin = peakStart;
            this.PeakIndexEnd = peakEnd;
            this.PeakAreaName = peakAreaName;
        }
        public void CopyFrom(PresetPeakAreaPosition input)
        {
            this.PeakIndexBegin = input.PeakIndexBegin;
            this.PeakIndexEnd = input.PeakIndexEnd;
            this.PeakAreaName = input.PeakAreaName;
        }

        /// <summary>
        /// Builds a single unnamed range from 0 to Default_SingleSpecieMercuryPeakAreaEndIndex.
        /// With the default of 6000 that is 6001 points.
        /// </summary>
        public static PresetPeakAreaPosition Create()
        {
            var position = new PresetPeakAreaPosition();
            position.CopyFrom(0, ParametersForDetectPeak.Default_SingleSpecieMercuryPeakAreaEndIndex, string.Empty);
            return position;
        }
        /// <summary>
        /// Two ints and a string are the only state, so a memberwise copy is independent of the
        /// source.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        /// <summary>
        /// Gives text such as "Hg0: 0 - 500", which the list's description helpers embed after
        /// "Peak n".
        /// </summary>
        public override string ToString()
        {
            return $"{this.PeakAreaName}: {this.PeakIndexBegin} - {this.PeakIndexEnd}";
        }
    }
}
