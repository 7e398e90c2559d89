/*
 * Represents an autosampler position as a rack index and a sample index, and converts it to and
 * from short names. "WS" is the wash station (0,0), "S1" to "S6" are standards on rack 0, and "A",
 * "B" or "C" followed by 1 to 24 name racks 1 to 3. Parsing trims and upper-cases the name and
 * falls back to the wash station for anything it cannot read, while the Is...PosName methods
 * validate names with the same ranges. ToString formats through GeneratePositionString, CompareTo
 * orders by rack and then sample, and LiteDB does not store IsWashStation.
 */
using LiteDB;
using System;
using System.Collections.Generic;

namespace WelmeTia.Devices.AS
{
    public class SamplePosition : IComparable<SamplePosition>, ICloneable
    {
        /// <summary>
        /// Three characters fit the longest names built here, such as "A24" or "C24".
        /// </summary>
        public static int MaxLengthOfSamplePositionName => 3;

        public const string WashStationPositionName = "WS";
        public const string InvalidPosition = "N/A";

        /// <summary>
        /// The position in this list is the rack index: 0 is the standards prefix and 1 to 3 are
        /// the sample racks.
        /// </summary>
        private static List<string> SampleRackNamePrefixList { get; } = ["S", "A", "B", "C"];

        public static int MaxStandardIndex => 6;
        public static int MaxSampleIndex => 24;

        public SamplePosition() { }
        public SamplePosition(int rackIndex, int sampleIndex)
        {
            // Starts at (0,0), so rejected input leaves the wash-station position. A negative
            // index, or a sample index below 1 on a sample rack, is rejected, while rack 0 takes
            // any non-negative sample index.
            SampleIndex = 0;
            RackIndex = 0;

            if (rackIndex < 0 || sampleIndex < 0) return;
            if (rackIndex > 0 && sampleIndex < 1) return;

            SampleIndex = sampleIndex;
            RackIndex = rackIndex;
        }
        public static SamplePosition CreateWashStationPosition() => new() { RackIndex = 0, SampleIndex = 0 };


        public int RackIndex { get; set; }
        public int SampleIndex { get; set; }

        /// <summary>
        /// Not stored by LiteDB; it is derived from the two indexes on each read.
        /// </summary>
        [BsonIgnore]
        public bool IsWashStation => (RackIndex == 0 && SampleIndex == 0);

        // ICloneable implementation
        public object Clone()
        {
            // Shallow copy of two ints, so the clone is independent of the original.
            return this.MemberwiseClone();
        }

        public int CompareTo(SamplePosition other)
        {
            // A null other makes this instance sort after it, because control falls through to the
            // final return 1.
            if (other is not null)
            {
                // if the current RackIndex is less than the otherer RackIndex -> This object is before 
                if (RackIndex < other.RackIndex) return -1;

                // if the current RackIndex is the sameas the other RackIndex -> I need to compare the sample indexes
                else if (RackIndex == other.RackIndex)
                {
                    // if the current SampleIndex is less that the other SampleIndex -> This object is before
                    if (SampleIndex < other.SampleIndex) return -1;

                    //if the current SampleIndex is the same has the other SampleIndex -> Object are equal
                    else if (SampleIndex == other.SampleIndex) return 0;
                }
            }

            // Reached when this rack index is higher, or the racks match and this sample index is
            // higher. For example, (1,1) sorts after (0,6).
            return 1;
        }

        public void SetSamplePosition(string sampleName)
        {
            // Invalid names leave both indexes unchanged. GetSamplePositionByPositionName called
            // on its own would reset them to the wash station.
            if (IsSamplePosName(sampleName) || IsStandardPosName(sampleName) || IsWashStationPosName(sampleName))
            {
                var pos = GetSamplePositionByPositionName(sampleName);
                RackIndex = pos.RackIndex;
                SampleIndex = pos.SampleIndex;
            }
        }


        public static SamplePosition GetSamplePositionByPositionName(string posName)
        {
            // Blank input, "WS" and every unrecognised name all return (0,0), so the result alone
            // cannot show whether parsing succeeded.
            if (string.IsNullOrWhiteSpace(posName)) return CreateWashStationPosition();

            posName = posName.Trim().ToUpperInvariant();
            if (posName == WashStationPositionName) return CreateWashStationPosition();

            // The string is non-empty here, so taking one character is valid. A one-character name
            // leaves an empty index, which then fails to parse.
            string prefix = posName[..1];
            string idx = posName[1..];

            // Find the index of the rack prefix
            var listIdx = SampleRackNamePrefixList.FindIndex(a => a.Contains(prefix));
            // Each prefix is one letter, so Contains acts as an equality test. Rack 0 accepts 1 to
            // 6 and racks 1 to 3 accept 1 to 24, so " b12 " becomes "B12" and yields (2,12).
            if ((listIdx > 0 && int.TryParse(idx, out int sampleIdx) && sampleIdx > 0 && sampleIdx <= MaxSampleIndex) ||
                (listIdx == 0 && int.TryParse(idx, out sampleIdx) && sampleIdx > 0 && sampleIdx <= MaxStandardIndex))
            {
                return new SamplePosition(listIdx, sampleIdx);
            }

            return CreateWashStationPosition();
        }

        public static string GeneratePositionString(int rackIndex, int sampleIndex)
        {
            if (rackIndex == 0 && sampleIndex == 0) return WashStationPositionName;
            else if (rackIndex == 0 && sampleIndex > 0)
            {
                // Rack 0 with a positive sample is a standard and gets the "S" prefix without a
                // check on the 1 to 6 range. Racks 1 to 3 get their letter, so (3,24) becomes
                // "C24".
                return $"{SampleRackNamePrefixList[rackIndex]}{sampleIndex}";
            }
            else if (rackIndex > 0 && rackIndex < SampleRackNamePrefixList.Count && sampleIndex > 0)
            {
                return $"{SampleRackNamePrefixList[rackIndex]}{sampleIndex}";
            }

            // Negative indexes, rack indexes of 4 or more, and a sample rack with sample 0 all
            // produce "N/A".
            return InvalidPosition;
        }
        public static bool IsWashStationPosName(string posName)
        {
            if (string.IsNullOrWhiteSpace(posName)) return false;
            // Case and surrounding spaces are ignored, so " ws " matches.
            return posName.Trim().ToUpperInvariant().Equals(WashStationPositionName);
        }
        public static bool IsStandardPosName(string posName)
        {
            if (string.IsNullOrWhiteSpace(posName)) return false;

            string standName = posName.Trim().ToUpperInvariant();
            // One-character names are rejected before the index part is sliced off.
            if (standName.Length <= 1) return false;

            var isStandards = standName[..1].Equals(SampleRackNamePrefixList[0]);
            var idxIsNum = int.TryParse(standName[1..], out int sampleIdx);
            
            // int.TryParse accepts leading zeros, so "s03" counts as standard 3.
            return isStandards && idxIsNum && (sampleIdx > 0 && sampleIdx <= MaxStandardIndex);
        }
        public static bool IsSamplePosName(string posName)
        {
            if (string.IsNullOrWhiteSpace(posName)) return false;

            string sampleName = posName.Trim().ToUpperInvariant();
            if (sampleName.Length <= 1) return false;

            // Slicing from 1 leaves the "A", "B" and "C" prefixes and excludes the standards
            // prefix.
            var isStandards = SampleRackNamePrefixList[1..].Contains(sampleName[..1]);
            var idxIsNum = int.TryParse(sampleName[1..], out int sampleIdx);

            return isStandards && idxIsNum && (sampleIdx > 0 && sampleIdx <= MaxSampleIndex);
        }
        public static bool IsValidPosName(string posName) => IsSamplePosName(posName) || IsWashStationPosName(posName) || IsStandardPosName(posName);

        public override string ToString()
        {
            // For any position within the ranges above, this produces a name that
            // GetSamplePositionByPositionName parses back to the same indexes.
            return GeneratePositionString(RackIndex, SampleIndex);
        }
    }
}
