using LiteDB;
using WelmeTia.Data.DataProcess;

namespace EvteRia.Model
{
    /// <summary>
    /// A data structure to hold peak params for showing in Sample Result Row Detail.
    /// All the fields in this structure, beside of PeakZeroBasedIndex, are encoded as string.
    /// This is because the data needs to display exactly as what the data format is.
    /// For example, if the value needs to contains two-digit decimal, then the double value will need to encode with ToString("F2").
    /// Note this data structure will only be constructed from SamplePeak and the data is read only.
    /// Peak actions that change the values will be done through the SamplePeak structure.
    /// </summary>
    public class PeakDetailsForSampleRowDetail
    {
        /// <summary>
        /// Every displayed field starts as this marker, so fields the constructor does not set
        /// still read N/A.
        /// </summary>
        public const string NA = "N/A";

        public string PeakName { get; set; } = NA;
        public string StartPos { get; set; } = NA;
        public string EndPos { get; set; } = NA;
        public string PeakMaxPos { get; set; } = NA;
        public string PeakHeight { get; set; } = NA;
        public string PeakWidth { get; set; } = NA;
        public string PeakArea { get; set; } = NA;
        public string Flag { get; set; } = NA;

        [BsonIgnore]
        public static bool UsingGroupSeparatorForDoubleToString
        {
            get
            {
                // Fixed at false, so the format character is always "F", with no thousands
                // separators.
                return false;
            }
        }

        [BsonIgnore]
        public static string DoubleToStringFormatChar
        {
            get
            {
                return UsingGroupSeparatorForDoubleToString ? "N" : "F";
            }
        }

        /// <summary>
        /// Five decimal places; for example, a height of 0.0123456 times 1000 displays as
        /// "12.34560".
        /// </summary>
        public int DoubleDigits
        {
            get
            {
                return 5;
            }
        }

        /// <summary>
        /// Parameterless constructor, kept private so the class can be built without going through
        /// the SamplePeak constructor.
        /// </summary>
        private PeakDetailsForSampleRowDetail()
        {

        }

        public PeakDetailsForSampleRowDetail(SamplePeak samplePeak, string peakName, int peakZeroBasedIndex, bool usingStandardBaseline = false)
        {
            PeakZeroBasedIndex = peakZeroBasedIndex;

            // A blank or whitespace name falls back to a one-based label, so index 0 becomes "Peak
            // 1".
            if (string.IsNullOrWhiteSpace(peakName))
            {
                PeakName = $"Peak {peakZeroBasedIndex + 1}";
            }
            else
            {
                PeakName = peakName;
            }

            if (samplePeak != null)
            {
                StartPos = samplePeak.BeginningPosCustomized.ToString("D");
                EndPos = samplePeak.EndingPosCustomized.ToString("D");
                PeakMaxPos = samplePeak.PeakPositionCustomized.ToString("D");
                // Height is measured above the standard baseline noise and scaled by 1000 before
                // formatting.
                PeakHeight = ((samplePeak.PeakValueCustomized - samplePeak.StandardBaselineNoise) * 1000.0).ToString($"{DoubleToStringFormatChar}{DoubleDigits}");
                // Width is in the same integer position units as the start and end positions, for
                // example 120 minus 100 gives "20".
                PeakWidth = (samplePeak.EndingPosCustomized - samplePeak.BeginningPosCustomized).ToString("D");
                if (usingStandardBaseline)
                {
                    PeakArea = (samplePeak.PeakAreaOfStandardBaselineCustomized * 1000.0).ToString($"{DoubleToStringFormatChar}{DoubleDigits}");
                }
                else
                {
                    PeakArea = (samplePeak.PeakAreaOfBaselineInterpolationCustomized * 1000.0).ToString($"{DoubleToStringFormatChar}{DoubleDigits}");
                }

                // When a peak is both edited and has a forced baseline, ED takes precedence over
                // FB.
                if (samplePeak.HasBeenEdited)
                {
                    Flag = "ED";
                }
                else if (samplePeak.HasForcedBaseline)
                {
                    Flag = "FB";
                }
                else
                {
                    Flag = "OK";
                }
            }
            else
            {
                // Without a peak, only the name and the NP flag are set; every other field stays
                // N/A.
                Flag = "NP";
            }
        }

        public int PeakZeroBasedIndex { get; set; }
    }
}
