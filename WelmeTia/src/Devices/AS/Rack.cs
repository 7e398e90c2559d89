/*
 * Models autosampler racks: the nested enum and the static name and size tables classify rack
 * types and map them to display names, and Create builds the concrete subclass for a type. Each
 * subclass fixes its grid geometry through the protected constructor and turns a SamplePosition
 * into an ASCommand string. That string is either a move_sample call with rack and sample indexes
 * or a move_xy call with computed coordinates, followed by the suffix AutoSampler returns for the
 * model. The original 3x7 and 3x8 racks renumber samples with SyrelorSampleIndexToAIMSampleIndex.
 * The Syrelor racks either add offsets to the wash-station origin or interpolate between four
 * calibrated corners, and standards on IEH models reuse the wash-station command.
 */
using LiteDB;
using System;
using System.Collections.Generic;
using WelmeTia.Data;
using WelmeTia.Data.DataProcess;

namespace WelmeTia.Devices.AS
{
    public abstract class Rack : ICloneable
    {
        /// <summary>
        /// Aliased members share values, so Sample_Rack_Divider equals Original_3_By_7 (0) and
        /// OverSize_Rack_Divider equals Syrelor_3_By_5_OverSize_3X (2). The helpers below sort
        /// types by comparing against these dividers and against 100, so new values must keep that
        /// order.
        /// </summary>
        public enum AutoSamplerRackType
        {
            // Sample Racks
            Sample_Rack_Divider = 0,
            Original_3_By_7 = 0,
            Original_3_By_8 = 1,
            OverSize_Rack_Divider = 2,
            Syrelor_3_By_5_OverSize_3X = 2,
            /// <summary>
            /// Values 0 to 3 index _SampleRackNameList and _SampleRackSizeList directly, so a new
            /// sample rack needs an entry at the same position in both lists and a value below 100.
            /// </summary>
            Syrelor_4_By_6_OverSize_3X = 3,

            // Standards Racks
            Standards_AIM3300_1_By_6 = 100,

            // Wash Station Rack
            WashStation = 1000,
            /// <summary>
            /// 10000 is above Standards_AIM3300_1_By_6 and WashStation, so IsStandardRackType and
            /// GetRackName handle this type separately.
            /// </summary>
            Syrelor_3_By_8 = 10000,
        };

        /// <summary>
        /// GetRackTypeByRackName compares against this with ==, so the match is exact and
        /// case-sensitive.
        /// </summary>
        private static readonly string _WashStationName = "Wash Station";
        /// <summary>
        /// Position i is the name of enum value i. Syrelor_3_By_8 has no entry of its own and
        /// reuses position 1, so it shows the same name as Original_3_By_8.
        /// </summary>
        private static List<string> _SampleRackNameList { get; } = ["Syrelor 3 X 7 Rack", "Syrelor 3 X 8 Rack", "Syrelor 3 X 5 Oversize (3X) Rack", "Syrelor 4 X 6 Oversize (3X) Rack"];
        /// <summary>
        /// Position i belongs to Standards_AIM3300_1_By_6 + i, which both GetRackName and
        /// GetRackTypeByRackName rely on.
        /// </summary>
        private static List<string> _StandardsRackNameList { get; } = ["Syrelor 1 X 6 Standards Rack"];
        /// <summary>
        /// Holds one entry per sample name, indexed by the enum value.
        /// </summary>
        private static List<int> _SampleRackSizeList { get; } = [1, 1, 3, 3];

        // Return a rack name for a give auto sampler rack type
        public static string GetRackName(AutoSamplerRackType type)
        {
            // Both exact matches are tested first because both values are at or above 100 and
            // would otherwise fall into the standards branch.
            if (type == AutoSamplerRackType.WashStation) return _WashStationName;
            else if (type == AutoSamplerRackType.Syrelor_3_By_8) return _SampleRackNameList[(int)AutoSamplerRackType.Original_3_By_8];
            else if (type >= AutoSamplerRackType.Standards_AIM3300_1_By_6)
            {
                // Any value from 100 up that reaches here is offset from the standards base, so
                // 100 gives index 0.
                int index = (int)type - (int)AutoSamplerRackType.Standards_AIM3300_1_By_6;

                // Values with no standards entry, such as 101 or 5000, fall back to the first
                // standards name rather than throwing.
                if (index < 0 || index >= _StandardsRackNameList.Count)
                {
                    return _StandardsRackNameList[0];
                }

                return _StandardsRackNameList[index];
            }
            else if (type >= 0)
            {
                var index = (int)type;

                // Values 4 to 99 have no sample entry and fall back to the first name, so
                // (AutoSamplerRackType)5 yields "Syrelor 3 X 7 Rack".
                if (index < 0 || index >= _SampleRackNameList.Count)
                {
                    return _SampleRackNameList[0];
                }

                return _SampleRackNameList[index];
            }
            // Only negative values reach this point, and they get an empty name.
            return "";
        }


        /// <summary>
        /// True for 100 up to 999. Syrelor_3_By_8 at 10000 is excluded by the upper bound.
        /// </summary>
        public static bool IsStandardRackType(AutoSamplerRackType rackType) => rackType >= AutoSamplerRackType.Standards_AIM3300_1_By_6 && rackType < AutoSamplerRackType.WashStation;
        /// <summary>
        /// Accepts every value from 0 through 100 inclusive, so WashStation (1000) and
        /// Syrelor_3_By_8 (10000) return false.
        /// </summary>
        public static bool IsSampleRackType(AutoSamplerRackType rackType) => rackType <= AutoSamplerRackType.Standards_AIM3300_1_By_6 && rackType >= 0;

        public static bool IsWashStationRackType(AutoSamplerRackType rackType) => rackType == AutoSamplerRackType.WashStation;

        /// <summary>
        /// Covers values 2 to 99, which in the current enum are the two OverSize members.
        /// </summary>
        public static bool IsOverSizeRack(AutoSamplerRackType rackType) => rackType >= AutoSamplerRackType.OverSize_Rack_Divider && rackType < AutoSamplerRackType.Standards_AIM3300_1_By_6;

        public static AutoSamplerRackType GetRackTypeByRackName(string rackName)
        {
            var idx = _SampleRackNameList.IndexOf(rackName);
            // The list position is the enum value, so "Syrelor 3 X 8 Rack" returns Original_3_By_8
            // (1) and not Syrelor_3_By_8.
            if (idx >= 0) return (AutoSamplerRackType)idx;

            idx = _StandardsRackNameList.IndexOf(rackName);
            // Mirrors GetRackName: the position in the standards list is added to the base value
            // 100.
            if (idx >= 0) return AutoSamplerRackType.Standards_AIM3300_1_By_6 + idx;

            if (rackName == _WashStationName) return AutoSamplerRackType.WashStation;

            // Unknown names, including ones that differ only in case or spacing, map to 0, which
            // is also the Original 3x7 value. A failed lookup therefore cannot be told apart from
            // that rack.
            return AutoSamplerRackType.Sample_Rack_Divider;
        }

        public static int GetSampleRackSize(AutoSamplerRackType rackType)
        {
            // Only values below 100 read the size table, so standards, the wash station and
            // Syrelor_3_By_8 report 0. For example, Syrelor_4_By_6_OverSize_3X (3) returns 3.
            if (rackType >= AutoSamplerRackType.Sample_Rack_Divider && rackType < AutoSamplerRackType.Standards_AIM3300_1_By_6)
            {
                return _SampleRackSizeList[(int)rackType];
            }

            return 0;
        }

        /// <summary>
        /// Returns a copy so that callers cannot change the shared static list.
        /// </summary>
        public static IList<string> GetSampleRackNameList() => new List<string>(_SampleRackNameList);

        /// <summary>
        /// Lists the sample racks whose size is at most maxRackSize. With sizes [1, 1, 3, 3], a
        /// maxRackSize of 1 returns the first two names. Names without a size entry are never
        /// returned.
        /// </summary>
        public static IList<string> GetSampleRackNameListByRackSize(int maxRackSize)
        {
            var nameList = new List<string>();
            // Index i reads both lists, so the size and name lists must stay aligned by enum
            // value.
            for (int i = 0; i < _SampleRackSizeList.Count; i++)
            {
                if (_SampleRackSizeList[i] <= maxRackSize)
                {
                    nameList.Add(_SampleRackNameList[i]);
                }
            }

            return nameList;
        }

        /// <summary>
        /// Returns a copy, as the sample list method does.
        /// </summary>
        public static IList<string> GetStandardsRackNameList() => new List<string>(_StandardsRackNameList);

        public static int SyrelorSampleIndexToAIMSampleIndex(int sampleIndex, int maxCols)
        {
            // The AIM autosampler numbers the samples as a snake
            // i.e. the row goes from right to left and then left to rigth
            // but the Syrelor configuration samples the array like mouse beheavior selecting a text
            // Ex: For a 4 x 6 rack, 
            // Syrelor : | 01 | 02 | 03 | 04 | 
            //          | 05 | 06 | 07 | 08 |
            //          | 09 | 10 | 11 | 12 |
            //          | 13 | 14 | 15 | 16 |
            //          | 17 | 18 | 19 | 20 |
            //          | 21 | 22 | 23 | 24 |
            //
            // AIM   :  | 04 | 03 | 02 | 01 | 
            //          | 08 | 07 | 06 | 05 |
            //          | 12 | 11 | 10 | 09 |
            //          | 16 | 15 | 14 | 13 |
            //          | 20 | 19 | 18 | 17 |
            //          | 24 | 23 | 22 | 21 |
            var row = (sampleIndex - 1) / maxCols;                        
            // Keeps the row and mirrors the column within it. With maxCols 4 and sampleIndex 6:
            // row = 5 / 4 = 1, col = 4 - (5 % 4) = 3, and the result is 1 * 4 + 3 = 7, matching
            // the table. Every row is mirrored the same way, so applying the mapping twice returns
            // the input (7 maps back to 6).
            var col = maxCols - ((sampleIndex - 1) % maxCols);
            return (row * maxCols) + col;
        }

        public static int SyrelorSampleIndexToIEHSampleIndex(int sampleIndex, int maxCols)
        {
            // Same logic as AIMSample index , IEH as same modules as AIM3300 so same code        
            return SyrelorSampleIndexToAIMSampleIndex(sampleIndex, maxCols);
        }

        public static Rack Create(AutoSamplerRackType type)
        {
            Rack rack;

            // Returns a new instance on every call. Because aliases share values, the
            // Sample_Rack_Divider and OverSize_Rack_Divider cases also handle Original_3_By_7 and
            // Syrelor_3_By_5_OverSize_3X.
            switch (type)
            {
                case AutoSamplerRackType.Sample_Rack_Divider:
                    rack = new Rack_Original_3_By_7();
                    break;
                case AutoSamplerRackType.Original_3_By_8:
                    rack = new Rack_Original_3_By_8();
                    break;
                case AutoSamplerRackType.OverSize_Rack_Divider:
                    rack = new Rack_Syrelor_3_By_5_Oversize_3X();
                    break;
                case AutoSamplerRackType.Syrelor_4_By_6_OverSize_3X:
                    rack = new Rack_Syrelor_4_By_6_Oversize_3X();
                    break;
                case AutoSamplerRackType.Syrelor_3_By_8:
                    rack = new Rack_Syrelor_3_By_8();
                    break;
                case AutoSamplerRackType.Standards_AIM3300_1_By_6:
                    rack = new Rack_Standards_AIM3300_1_By_6();
                    break;
                case AutoSamplerRackType.WashStation:
                    rack = new Rack_WashStation_1_By_1();
                    break;
                default:
                    // Any value without a case, such as 101, throws instead of returning null.
                    throw new ArgumentException("Trying to crate an invalid rack type from RackFactory");
            }

            return rack;
        }

        public abstract string Name { get; }
        public abstract AutoSamplerRackType RackType { get; }

        /// <summary>
        /// Only the protected constructor sets this flag. The oversize and wash-station flags are
        /// instead derived from RackType on each read.
        /// </summary>
        public bool IsOriginalRack { get; private set; }
        public bool IsOversizedRack => IsOverSizeRack(RackType);

        public bool IsRackWashStation => IsWashStationRackType(RackType);

        public bool IsRackForStandards {  get; private set; }
        /// <summary>
        /// TotalWays is the highest valid sample index; the original and standards subclasses check
        /// SampleIndex against it.
        /// </summary>
        public int TotalWays { get; private set; }
        public int Columns { get; private set; }
        public int Rows { get; private set; }
        /// <summary>
        /// Returns 0 for every type outside 0 to 99, as GetSampleRackSize does.
        /// </summary>
        public int RackSize => GetSampleRackSize(RackType);

        /// <summary>
        /// Private, so subclasses must go through the protected constructor that sets the geometry.
        /// </summary>
        private Rack() { }

        /// <summary>
        /// Columns come before rows. Rack_Syrelor_4_By_6_Oversize_3X passes 4 columns and 6 rows,
        /// and its corner interpolation reads them back.
        /// </summary>
        protected Rack(bool isOriginal, bool isRackForStandards, int totalWays, int columns, int rows)
        {
            IsOriginalRack = isOriginal;
            IsRackForStandards = isRackForStandards;
            TotalWays = totalWays;
            Columns = columns;
            Rows = rows;
        }


        public object Clone()
        {
            // Shallow copy. Every stored field is a bool or an int, so the clone shares no state
            // with the original.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Depending on the subclass, this returns null, throws, or builds a command. The optional
        /// points are read only by racks that need a wash-station origin or four calibrated
        /// corners.
        /// </summary>
        public abstract ASCommand GetCommandMoveToSample(SamplePosition samplePosition, AutoSampler.AutoSamplerModel autoSamplerModel, NeedlePosition washStationPosition = null, DataPoint topLeft = null, DataPoint topRight = null, DataPoint bottomLeft = null, DataPoint bottomRight = null);
    }

    public class Rack_Original_3_By_7 : Rack
    {
        public override string Name => Rack.GetRackName(AutoSamplerRackType.Sample_Rack_Divider);
        public override AutoSamplerRackType RackType => AutoSamplerRackType.Sample_Rack_Divider;
        public Rack_Original_3_By_7() : base(true, false, 21, 7, 3) { }

        public override ASCommand GetCommandMoveToSample(SamplePosition samplePosition, AutoSampler.AutoSamplerModel autoSamplerModel, NeedlePosition washStationPosition = null, DataPoint topLeft = null, DataPoint topRight = null, DataPoint bottomLeft = null, DataPoint bottomRight = null)
        {
            // Sample indexes outside 1 to 21 and rack index 0 return null rather than throwing.
            if (samplePosition.SampleIndex >= 1 && samplePosition.SampleIndex <= TotalWays && samplePosition.RackIndex >= 1)
            {
                // Sample 1 on rack 2 becomes AIM index 7, so the command is move_sample(2, 7)
                // followed by the model's suffix.
                int samplePosition_AIM = SyrelorSampleIndexToAIMSampleIndex(samplePosition.SampleIndex, 7);

                var stringWithIndexes = $"move_sample({samplePosition.RackIndex}, {samplePosition_AIM})" + AutoSampler.GetCommandSuffix(autoSamplerModel);
                return new ASCommand { IsStringCommand = true, StringCommand = stringWithIndexes };
            }

            return null;
        }
    }

    public class Rack_Original_3_By_8 : Rack
    {
        public override string Name => Rack.GetRackName(AutoSamplerRackType.Original_3_By_8);
        public override AutoSamplerRackType RackType => AutoSamplerRackType.Original_3_By_8;
        public Rack_Original_3_By_8() : base(true, false, 24, 8, 3) { }

        public override ASCommand GetCommandMoveToSample(SamplePosition samplePosition, AutoSampler.AutoSamplerModel autoSamplerModel, NeedlePosition washStationPosition = null, DataPoint topLeft = null, DataPoint topRight = null, DataPoint bottomLeft = null, DataPoint bottomRight = null)
        {
            if (samplePosition.SampleIndex >= 1 && samplePosition.SampleIndex <= TotalWays && samplePosition.RackIndex >= 1)
            {
                // With 8 columns, sample 9 has row 1 and col 8 - 0 = 8, which gives AIM index 16.
                int samplePosition_AIM = SyrelorSampleIndexToAIMSampleIndex(samplePosition.SampleIndex, 8);

                var stringWithIndexes = $"move_sample({samplePosition.RackIndex}, {samplePosition_AIM})" + AutoSampler.GetCommandSuffix(autoSamplerModel);
                return new ASCommand { IsStringCommand = true, StringCommand = stringWithIndexes };
            }

            return null;
        }
    }

    public class Rack_Standards_AIM3300_1_By_6 : Rack
    {
        public override AutoSamplerRackType RackType => AutoSamplerRackType.Standards_AIM3300_1_By_6;
        public Rack_Standards_AIM3300_1_By_6() : base(true, true, 6, 6, 1) { }
        public override string Name => Rack.GetRackName(AutoSamplerRackType.Standards_AIM3300_1_By_6);

        public override ASCommand GetCommandMoveToSample(SamplePosition samplePosition, AutoSampler.AutoSamplerModel autoSamplerModel, NeedlePosition washStationPosition = null, DataPoint topLeft = null, DataPoint topRight = null, DataPoint bottomLeft = null, DataPoint bottomRight = null)
        {
            // Rack index 0 is the standards slot, matching the "S" prefix in SamplePosition. Any
            // other rack index returns null.
            if (samplePosition.RackIndex == 0 && samplePosition.SampleIndex >= 1 && samplePosition.SampleIndex <= TotalWays)
            {
                string stringWithIndexes;

                if (!AutoSampler.IsIEHAutoSamplerModel(autoSamplerModel))
                {
                    // The sample index goes out unchanged, without the mirroring the sample racks
                    // apply, so standard 3 becomes move_sample(0, 3).
                    stringWithIndexes = $"move_sample({samplePosition.RackIndex}, {samplePosition.SampleIndex})" + AutoSampler.GetCommandSuffix(autoSamplerModel);
                }
                else
                {
                    // if it is an IEH the stadards are directly in the wash station and a different command is used
                    stringWithIndexes = new Rack_WashStation_1_By_1().GetCommandMoveToSample(samplePosition, autoSamplerModel, washStationPosition)?.StringCommand ?? string.Empty;
                }

                // On IEH models the string is move_sample(0,0) plus the suffix for every standard,
                // because the wash-station rack ignores the position.
                return new ASCommand { IsStringCommand = true, StringCommand = stringWithIndexes };
            }

            return null;
        }
    }

    public class Rack_Syrelor_3_By_5_Oversize_3X : Rack
    {
        public Rack_Syrelor_3_By_5_Oversize_3X() : base(false, false, 15, 3, 5) { }

        public override string Name => Rack.GetRackName(AutoSamplerRackType.OverSize_Rack_Divider);
        public override AutoSamplerRackType RackType => AutoSamplerRackType.OverSize_Rack_Divider;

        public override ASCommand GetCommandMoveToSample(SamplePosition samplePosition, AutoSampler.AutoSamplerModel autoSamplerModel, NeedlePosition washStationPosition = null, DataPoint topLeft = null, DataPoint topRight = null, DataPoint bottomLeft = null, DataPoint bottomRight = null)
        {
            // The wash-station position is the origin for all coordinates, so it is required. A
            // null throws before the model check runs.
            ArgumentNullException.ThrowIfNull(washStationPosition, nameof(washStationPosition));

            if (autoSamplerModel != AutoSampler.AutoSamplerModel.AIM3300)
                throw new NotImplementedException($"AutoSampler model: {autoSamplerModel} hasn't been tested to use this rack {nameof(Rack_Syrelor_3_By_5_Oversize_3X)}.");

            // The rack index only gates this check. The coordinates below depend on the sample
            // index and the origin alone.
            if (samplePosition.RackIndex > 3)
                throw new NotImplementedException("Don't support AIM 3600 autosampler currently");

            int adjustedSampleIndex = samplePosition.SampleIndex;

            // Out-of-range sample indexes are redirected to sample 1 rather than rejected, so
            // index 0 or 16 moves to the first slot.
            if(adjustedSampleIndex < 1 || adjustedSampleIndex > 15)
            {
                adjustedSampleIndex = 1;
            }

            // The offset lists are read at adjustedSampleIndex - 1. F3 with the invariant culture
            // always writes three decimals with a dot, whatever the user's locale.
            var xCoord = (washStationPosition.X+Utilities.AutoSamplerTools.FullSize_3_5_Rack_SampleXPosList[adjustedSampleIndex - 1]).ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
            var yCoord = (washStationPosition.Y+Utilities.AutoSamplerTools.FullSize_3_5_Rack_SampleYPosList[adjustedSampleIndex - 1]).ToString("F3", System.Globalization.CultureInfo.InvariantCulture);

            var stringWithIndexes = $"move_xy({xCoord},{yCoord})" + AutoSampler.GetCommandSuffix(autoSamplerModel);

            return new ASCommand { IsStringCommand = true, StringCommand = stringWithIndexes };
        }
    }

    public class Rack_Syrelor_3_By_8 : Rack
    {
        public override string Name => Rack.GetRackName(AutoSamplerRackType.Syrelor_3_By_8);
        public override AutoSamplerRackType RackType => AutoSamplerRackType.Syrelor_3_By_8;
        public Rack_Syrelor_3_By_8() : base(false, false, 24, 8, 3) { }

        public override ASCommand GetCommandMoveToSample(SamplePosition samplePosition, AutoSampler.AutoSamplerModel autoSamplerModel, NeedlePosition washStationPosition = null, DataPoint topLeft = null, DataPoint topRight = null, DataPoint bottomLeft = null, DataPoint bottomRight = null)
        {
            // A null origin and out-of-range indexes both fall through to the
            // InvalidOperationException at the end, so this rack never returns null.
            if(washStationPosition is not null)
            {
                int rackIndex = samplePosition.RackIndex;
                int sampleIndex = samplePosition.SampleIndex;

                if (sampleIndex >= 1 && sampleIndex <= TotalWays && rackIndex >= 1)
                {
                    // These sums are formatted with the invariant culture and full precision, unlike
                    // the oversize racks' invariant F3 format.
                    var stringWithIndexes = FormattableString.Invariant($"move_xy({washStationPosition.X+Utilities.AutoSamplerTools.Syrelor_3_By_8_Rack_SampleXPos(rackIndex, sampleIndex)}, {washStationPosition.Y+Utilities.AutoSamplerTools.Syrelor_3_By_8_Rack_SampleYPos(rackIndex, sampleIndex)})") + AutoSampler.GetCommandSuffix(autoSamplerModel);

                    return new ASCommand { IsStringCommand = true, StringCommand = stringWithIndexes };
                }
            }

            throw new InvalidOperationException("NeedlePosition? washStationPosition cannot be null - Rack_Syrelor_3_By_8:GetCommandMoveToSample");
        }
    }

    public class Rack_Syrelor_4_By_6_Oversize_3X : Rack
    {
        public Rack_Syrelor_4_By_6_Oversize_3X() : base(false, false, 24, 4, 6) { }
        public override string Name => Rack.GetRackName(AutoSamplerRackType.Syrelor_4_By_6_OverSize_3X);
        public override AutoSamplerRackType RackType => AutoSamplerRackType.Syrelor_4_By_6_OverSize_3X;

        public override ASCommand GetCommandMoveToSample(SamplePosition samplePosition, AutoSampler.AutoSamplerModel autoSamplerModel, NeedlePosition washStationPosition = null, DataPoint topLeft = null, DataPoint topRight = null, DataPoint bottomLeft = null, DataPoint bottomRight = null)
        {
            // Only AIM3300 and IEH01 are handled; every other model throws
            // NotImplementedException.
            switch (autoSamplerModel)
            {
                case AutoSampler.AutoSamplerModel.AIM3300:
                case AutoSampler.AutoSamplerModel.IEH01:
                    {
                        int adjustedSampleIndex = samplePosition.SampleIndex;
                        // Indexes outside 1 to 24 are redirected to sample 1, as on the 3x5 rack.
                        if (adjustedSampleIndex < 1 || adjustedSampleIndex > 24)
                        {
                            adjustedSampleIndex = 1;
                        }

                        string stringWithIndexes = string.Empty;
                        if (autoSamplerModel is AutoSampler.AutoSamplerModel.AIM3300)
                        {
                            // The AIM branch works only from the four calibrated corner points, so
                            // each must be supplied. The wash-station position is not used here.
                            ArgumentNullException.ThrowIfNull(topLeft, nameof(topLeft));
                            ArgumentNullException.ThrowIfNull(topRight, nameof(topRight));
                            ArgumentNullException.ThrowIfNull(bottomLeft, nameof(bottomLeft));
                            ArgumentNullException.ThrowIfNull(bottomRight, nameof(bottomRight));

                            //Step 1: The position of the calibration points are on the corners of the oversized rack.

                            //New Formula - Accounts for skew when you click the samples in the same exact spot
                            //Step 1: Make a line using the Top Left X, Y, and Bottom left X, Y

                            int columnIndex = (adjustedSampleIndex - 1) % Columns;
                            // Samples are numbered row by row, with column 0 on the topLeft side
                            // and columns counted toward topRight. On this 4-column rack, sample 6
                            // gives column 1 and row 1.
                            int rowIndex = (adjustedSampleIndex - 1) / Columns;
                            int xMaxIndex = Columns - 1;
                            // With 4 columns and 6 rows, the interpolation weights run over 3
                            // column steps and 5 row steps.
                            int yMaxIndex = Rows - 1;

                            // Step 1: Inner Lines of the oversized rack
                            DataPoint topLeftInner = new DataPoint(((topLeft.X * (xMaxIndex - columnIndex)) + (topRight.X * columnIndex)) / (xMaxIndex), ((topLeft.Y * (xMaxIndex - columnIndex)) + (topRight.Y * columnIndex)) / (xMaxIndex));

                            // topLeftInner and bottomLeftInner lie the same fraction, columnIndex
                            // / 3, along the top and bottom edges. Together they define the line
                            // through the sample's column, even when the rack is skewed.
                            DataPoint bottomLeftInner = new DataPoint(((bottomLeft.X * (xMaxIndex - columnIndex)) + (bottomRight.X * columnIndex)) / (xMaxIndex), ((bottomLeft.Y * (xMaxIndex - columnIndex)) + (bottomRight.Y * columnIndex)) / (xMaxIndex));

                            // topRightInner and bottomRightInner lie rowIndex / 5 down the left
                            // and right edges and define the line through the sample's row.
                            DataPoint topRightInner = new DataPoint(((topLeft.X * (yMaxIndex - rowIndex)) + (bottomLeft.X * rowIndex)) / (yMaxIndex), ((topLeft.Y * (yMaxIndex - rowIndex)) + (bottomLeft.Y * rowIndex)) / (yMaxIndex));

                            DataPoint bottomRightInner = new DataPoint(((topRight.X * (yMaxIndex - rowIndex)) + (bottomRight.X * rowIndex)) / (yMaxIndex), ((topRight.Y * (yMaxIndex - rowIndex)) + (bottomRight.Y * rowIndex)) / (yMaxIndex));

                            //Step 2: Calculate slopes
                            double a1 = bottomLeftInner.Y - topLeftInner.Y;
                            double b1 = topLeftInner.X - bottomLeftInner.X;
                            // Each line is stored as a*x + b*y = c, built from its two points. The
                            // sample lies where the column line and the row line cross, which
                            // Cramer's rule with the determinant below finds.
                            double c1 = (a1 * topLeftInner.X) + (b1 * topLeftInner.Y);

                            double a2 = bottomRightInner.Y - topRightInner.Y;
                            double b2 = topRightInner.X - bottomRightInner.X;
                            double c2 = (a2 * topRightInner.X) + (b2 * topRightInner.Y);

                            // See if the lines are parallel
                            double determinant = a1 * b2 - a2 * b1;
                            // if lines are parallel - do nothing

                            // Calculate the inner line - so indivudla panels can be pressed anywhere on the same row
                            DataPoint coordinateOfSamplePos = new DataPoint(((b2 * c1 - b1 * c2) / determinant), ((a1 * c2 - a2 * c1) / determinant));

                            // Example with corners (0,0), (30,0), (0,50), (30,50) and sample 6:
                            // the column line runs from (10,0) to (10,50) and the row line from
                            // (0,10) to (30,10). The determinant is 50 * -30 = -1500, and the
                            // intersection is (10, 10), sent as move_xy(10.000,10.000).
                            string xString = coordinateOfSamplePos.X.ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
                            string yString = coordinateOfSamplePos.Y.ToString("F3", System.Globalization.CultureInfo.InvariantCulture);

                            // These coordinates are absolute, taken from the corner points. The
                            // 3x5 and 3x8 racks instead add offsets to the wash-station origin.
                            stringWithIndexes = $"move_xy({xString},{yString})" + AutoSampler.GetCommandSuffix(autoSamplerModel);
                        }
                        else if (autoSamplerModel is AutoSampler.AutoSamplerModel.IEH01)
                        {
                            // IEH01 ignores the requested rack index, always addresses rack 4 with
                            // a mirrored sample number, and does not need the corner points.
                            // Sample 6 becomes column 3, row 1, index 7, which gives
                            // move_sample(4,7).
                            int id = 4;

                            // Reverses the columns for the IEH's right-to-left numbering, the same
                            // as SyrelorSampleIndexToIEHSampleIndex with 4 columns. Sample 1
                            // becomes 4.
                            int columnIndex = (4) - ((adjustedSampleIndex - 1) % 4);
                            int rowIndex = (adjustedSampleIndex - 1) / 4;

                            stringWithIndexes = $"move_sample({id},{rowIndex * 4 + columnIndex})" + AutoSampler.GetCommandSuffix(autoSamplerModel);
                        }

                        return new ASCommand { IsStringCommand = true, StringCommand = stringWithIndexes };
                    }
                default:
                    throw new NotImplementedException($"AutoSampler model: {autoSamplerModel} hasn't been tested to use this rack {nameof(Rack_Syrelor_4_By_6_Oversize_3X)}.");
            }
        }
    }

    public class Rack_WashStation_1_By_1 : Rack
    {
        public override string Name => Rack.GetRackName(AutoSamplerRackType.WashStation);
        public override AutoSamplerRackType RackType => AutoSamplerRackType.WashStation;
        /// <summary>
        /// Flagged as both original and for standards, with a single way.
        /// Rack_Standards_AIM3300_1_By_6 creates one of these to get the IEH standards command.
        /// </summary>
        public Rack_WashStation_1_By_1() : base(true, true, 1, 1, 1) { }

        public override ASCommand GetCommandMoveToSample(SamplePosition samplePosition, AutoSampler.AutoSamplerModel autoSamplerModel, NeedlePosition washStationPosition = null, DataPoint topLeft = null, DataPoint topRight = null, DataPoint bottomLeft = null, DataPoint bottomRight = null)
        {
            // Command doesn't have any dependency on sample position
            // It will always move to wash station (0,0)
            var stringWithIndexes = "move_sample(0,0)" + AutoSampler.GetCommandSuffix(autoSamplerModel);
            return new ASCommand { IsStringCommand = true, StringCommand = stringWithIndexes };
        }
    }
}
