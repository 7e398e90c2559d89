/*
 * A single X/Y pair that serves as a plain data sample and as a low/high range. The many alias
 * properties only forward to X or Y. They carry BsonIgnore, so LiteDB stores only X and Y, and
 * Browsable(false), so property grids hide them. The range helpers work on Min and Max rather than
 * on X and Y directly, so a range still behaves the same if its bounds were entered in the other
 * order.
 */
using LiteDB;
using System;
using System.Linq;
using WelmeTia.Devices.CustomEditors_SyncFusion;
using WelmeTia.Utilities;


namespace WelmeTia.Data.DataProcess
{
    [System.ComponentModel.Editor(typeof(double), typeof(Obsolete_DoubleType_Editor))]
    public class DataPoint : ICloneable
    {
        #region Inline binding to legacy X/Y props (for minimum coding change)
        /// <summary>
        /// Each alias in this region reads and writes X or Y itself and has no storage of its own.
        /// Setting X_LabeledVolume therefore also changes X_Slope, X_DateTime and every other X
        /// alias of the same point.
        /// </summary>
        [BsonIgnore]
        [System.ComponentModel.Browsable(false)]
        public double X_LowRange
        {
            get => X;
            set => X = value;
        }

        [BsonIgnore]
        [System.ComponentModel.Browsable(false)]
        public double Y_HighRange
        {
            get => Y;
            set => Y = value;
        }

        [BsonIgnore]
        [System.ComponentModel.Browsable(false)]
        public double X_LabeledConcentration
        {
            get => X;
            set => X = value;
        }

        [BsonIgnore]
        [System.ComponentModel.Browsable(false)]
        public double X_LabeledVolume
        {
            get => X;
            set => X = value;
        }

        [BsonIgnore]
        [System.ComponentModel.Browsable(false)]
        public double X_LabeledRawMassAmount
        {
            get => X;
            set => X = value;
        }

        [BsonIgnore]
        [System.ComponentModel.Browsable(false)]
        public double Y_PeakArea
        {
            get => Y;
            set => Y = value;
        }

        [BsonIgnore]
        [System.ComponentModel.Browsable(false)]
        public double Y_RawConcentration
        {
            get => Y;
            set => Y = value;
        }

        [BsonIgnore]
        [System.ComponentModel.Browsable(false)]
        public double Y_GrossConcentration
        {
            get => Y;
            set => Y = value;
        }

        [BsonIgnore]
        [System.ComponentModel.Browsable(false)]
        public double Y_FinalConcentration
        {
            get => Y;
            set => Y = value;
        }

        [BsonIgnore]
        [System.ComponentModel.Browsable(false)]
        public double X_Slope
        {
            get => X;
            set => X = value;
        }

        [BsonIgnore]
        [System.ComponentModel.Browsable(false)]
        public double Y_YIntercept
        {
            get => Y;
            set => Y = value;
        }

        [BsonIgnore]
        [System.ComponentModel.Browsable(false)]
        public double X_DateTime
        {
            get => X;
            set => X = value;
        }

        [BsonIgnore]
        [System.ComponentModel.Browsable(false)]
        public double Y_Value
        {
            get => Y;
            set => Y = value;
        }
        #endregion

        /// <summary>
        /// Only X and Y are persisted. The "Low"/"High" display names reflect their use as range
        /// bounds, but nothing here enforces X &lt;= Y.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Low")]
        public double X { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "High")]
        public double Y { get; set; }


        public DataPoint() {}

        public DataPoint(DataPoint dataPoint)
        {
            this.CopyFrom(dataPoint);
        }

        public DataPoint(double xValue, double yValue)
        {
            this.CopyFrom(xValue, yValue);
        }

        public void CopyFrom(DataPoint dataPoint)
        {
            X = dataPoint.X;
            Y = dataPoint.Y;
        }

        public void CopyFrom(double xValue, double yValue)
        {
            X = xValue;
            Y = yValue;
        }

        /// <summary>
        /// A shallow copy is a full copy here, because the only stored state is the two doubles
        /// behind X and Y.
        /// </summary>
        public object Clone() => MemberwiseClone();

        public override string ToString() => $"Recovery: {X}, {Y}";

        #region For Qgrid Binding Purpose
        public static string XBindingName { get; } = nameof(X);
        public static string YBindingName { get; } = nameof(Y);
        /// <summary>
        /// Max and Min order the pair, so a range with X=10, Y=2 is treated as [2, 10] by the
        /// checks below.
        /// </summary>
        [BsonIgnore]
        [System.ComponentModel.Browsable(false)]
        public double Max { get => Math.Max(X, Y); }
        [BsonIgnore]
        [System.ComponentModel.Browsable(false)]
        public double Min { get => Math.Min(X, Y); }

        /// <summary>
        /// Reads the smaller value but always writes X. For example, with X=5, Y=2 the getter shows
        /// 2, and setting it to 1 leaves X=1, Y=2.
        /// </summary>
        [BsonIgnore]
        [System.ComponentModel.Browsable(false)]
        public double MinForEdit { get => Min; set => X = value; }

        [BsonIgnore]
        [System.ComponentModel.Browsable(false)]
        public double MaxForEdit { get => Max; set => Y = value; }
        #endregion

        /// <summary>
        /// A value is in range unless one of the two outside tests claims it. For example, with
        /// X=10, Y=2 and isIncludingHighBound false, 10 is rejected but 9.5 is accepted.
        /// </summary>
        public bool IsWithinRange(double value, bool isIncludingLowBound, bool isIncludingHighBound)
        {
            if (IsLowerThanTheRange(value, isIncludingLowBound)) return false;
            if (IsHigherThanTheRange(value, isIncludingHighBound)) return false;
            return true;
        }

        /// <summary>
        /// When the bound is included, only a strictly lower value lies outside. When it is
        /// excluded, NumericTools.DblEqualOrLower also counts a value at the bound as outside.
        /// IsHigherThanTheRange mirrors this against Max.
        /// </summary>
        public bool IsLowerThanTheRange(double value, bool includingLowBound)
        {
            double lowBound = Min;
            if (includingLowBound)
            {
                return value < lowBound;
            }
            return (NumericTools.DblEqualOrLower(value, lowBound));
        }

        public bool IsHigherThanTheRange(double value, bool includingHighBound)
        {
            double highBound = Max;
            if (includingHighBound)
            {
                return value > highBound;
            }
            return (NumericTools.DblEqualOHigher(value, highBound));
        }
    }
}
