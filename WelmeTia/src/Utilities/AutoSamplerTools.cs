/*
 * Provides rack geometry for a Cartesian autosampler: fixed X/Y step and offset values, two
 * 15-entry position lists for a 3-by-5 rack, and two functions that turn a rack number and a
 * 1-based sample number into X and Y for a 3-by-8 rack layout. The X and Y functions split the
 * sample number the same way, so a caller needs both to get one position. The shift fields with
 * inline initializers are set before the static constructor body runs.
 */
using System.Collections.Generic;

namespace WelmeTia.Utilities
{
    /// <summary>
    /// Contains a function for Cartesian Autosampler
    /// </summary>
    public static class AutoSamplerTools
    {
        //this Y step is for the stranged racks where sample index is vertical.
        public const double Syrelor_24RackXStep = 32.6;
        public const double Syrelor_24RackYStep = 28.93;

        //wash station position is calculated on the T5 side
        public const double RelativeWashStationX_3_By_8_Rack = 12.0;
        public const double RelativeWashStationY_3_By_8_Rack = 10.56;

        public static readonly double Syrelor_3_By_8_Rack_1_Sample8_XShift = 35.8;
        /// <summary>
        /// Y shifts are stored as differences: racks 1 and 2 give 0.98 and rack 3 gives 1.48,
        /// subject to floating-point rounding.
        /// </summary>
        public static readonly double Syrelor_3_By_8_Rack_1_Sample8_YShift = 170.9 - 169.92;

        public static readonly double Syrelor_3_By_8_Rack_2_Sample8_XShift = 145.8;
        public static readonly double Syrelor_3_By_8_Rack_2_Sample8_YShift = 170.9 - 169.92;

        public static readonly double Syrelor_3_By_8_Rack_3_Sample8_XShift = 253.8;
        public static readonly double Syrelor_3_By_8_Rack_3_Sample8_YShift = 170.9 - 169.42;

        //wash station position is calculated on the Exsites side
        public const double MeasureTimeWashStationX_3_5_Rack = 12.0;
        public const double MeasureTimeWashStationY_3_5_Rack = 10.56;

        public const double InchToMillimeter = 25.4;

        /// <summary>
        /// Set in the static constructor, and added to every entry of the matching list below.
        /// </summary>
        public static readonly double MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterX;
        public static readonly double MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterY;
        public static readonly List<double> FullSize_3_5_Rack_SampleXPosList;
        public static readonly List<double> FullSize_3_5_Rack_SampleYPosList;

        //static constructor
        static AutoSamplerTools()
        {
            // These must be assigned before the lists are built, since every list entry reads
            // them; with the order swapped the lists would add 0.0 instead.
            MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterX = -8.999999999999986;
            MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterY = -0.0600000000000005;

            // Entry i belongs to column i / 3 and row i % 3 of a 5-column, 3-row layout: X repeats
            // each column value three times and Y cycles through three row values. For i = 0, X ≈
            // 64.9732 - 9.0 = 55.9732 and Y = 22.9108 - 0.06 = 22.8508; for i = 4, X ≈ 126.001 and
            // Y ≈ 102.81.
            FullSize_3_5_Rack_SampleXPosList = new List<double>(15)
                            {
                                64.97319999999999 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterX,
                                64.97319999999999 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterX,
                                64.97319999999999 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterX,
                                135.001 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterX,
                                135.001 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterX,
                                135.001 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterX,
                                205.02879999999996 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterX,
                                205.02879999999996 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterX,
                                205.02879999999996 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterX,
                                275.03119999999996 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterX,
                                275.03119999999996 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterX,
                                275.03119999999996 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterX,
                                345.059 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterX,
                                345.059 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterX,
                                345.059 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterX
                            };

            FullSize_3_5_Rack_SampleYPosList = new List<double>(15)
                            {
                                22.9108 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterY,
                                102.86999999999999 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterY,
                                182.8292 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterY,
                                22.9108 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterY,
                                102.86999999999999 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterY,
                                182.8292 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterY,
                                22.9108 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterY,
                                102.86999999999999 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterY,
                                182.8292 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterY,
                                22.9108 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterY,
                                102.86999999999999 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterY,
                                182.8292 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterY,
                                22.9108 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterY,
                                102.86999999999999 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterY,
                                182.8292 + MeasureTimeFullSize_3_5_Rack_FirstIndex_CenterY,
                            };
        }

        /// <summary>
        /// Sample numbers are 1-based and run down a column of 8 before moving to the next column,
        /// so samples 1–8 share column 0 and 9–16 share column 1. X is the rack's shift plus 32.6
        /// per column; e.g. rack 2, sample 10 gives (10 - 1) / 8 = 1 and 145.8 + 32.6 = 178.4. A
        /// rack number other than 1, 2 or 3 leaves the shift at 0.0, and neither argument is
        /// range-checked.
        /// </summary>
        public static double Syrelor_3_By_8_Rack_SampleXPos(int rackIndex, int sampleIndex)
        {
            int columnIndex = (sampleIndex - 1)/8;
            double startX = 0.0;
            if (1 == rackIndex)
            {
                startX = Syrelor_3_By_8_Rack_1_Sample8_XShift;
            }
            if (2 == rackIndex)
            {
                startX = Syrelor_3_By_8_Rack_2_Sample8_XShift;
            }
            if(3 == rackIndex)
            {
                startX = Syrelor_3_By_8_Rack_3_Sample8_XShift;
            }

            return startX + columnIndex * Syrelor_24RackXStep;
        }

        /// <summary>
        /// Y is the position within the column, (sample - 1) % 8, times 28.93, plus the rack's Y
        /// shift; e.g. rack 3, sample 10 gives row 1 and 1.48 + 28.93 = 30.41. Because the C#
        /// remainder keeps the sign of the dividend, a sample number of 0 gives row -1 and a Y
        /// below the shift.
        /// </summary>
        public static double Syrelor_3_By_8_Rack_SampleYPos(int rackIndex, int sampleIndex)
        {
            int rowIndex = (sampleIndex - 1) % 8;
            double startY = 0.0;
            if (1 == rackIndex)
            {
                startY = Syrelor_3_By_8_Rack_1_Sample8_YShift;
            }
            if (2 == rackIndex)
            {
                startY = Syrelor_3_By_8_Rack_2_Sample8_YShift;
            }
            if (3 == rackIndex)
            {
               startY = Syrelor_3_By_8_Rack_3_Sample8_YShift;
            }

            return startY + rowIndex * Syrelor_24RackYStep;
        }
    }
}
