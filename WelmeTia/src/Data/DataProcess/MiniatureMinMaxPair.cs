/*
 * Tracks the lowest-Y and highest-Y points seen within one miniature block, and hands them back in
 * X order for drawing. The starting Y sentinels, MaxValue for the min and MinValue for the max,
 * make the first finite point replace both. DataPoints calls TestYValueMinMax for each point in a
 * block, then reads FirstPoint and SecondPoint into the block's two display slots.
 */
using System;

namespace WelmeTia.Data.DataProcess
{
    public class MiniatureMinMaxPair : ICloneable
    {
        /// <summary>
        /// Points with NaN in X or Y are rejected without change. The return value is true when the
        /// input became the new min, the new max or both, and this tells the caller to rewrite the
        /// display slots.
        /// </summary>
        public bool TestYValueMinMax(DataPoint input)
        {
            if(Double.IsNaN(input.Y) || Double.IsNaN(input.X))
                return false;
            bool isMMChanged = false;
            if (input.Y > MaxPoint.Y)
            {
                MaxPoint = input;
                isMMChanged = true;
            }
            if (input.Y < MinPoint.Y)
            {
                MinPoint = input;
                isMMChanged = true;
            }
            return isMMChanged;
        }

        /// <summary>
        /// Orders the pair by X so the min and max are drawn in sample order. When both are the
        /// same single point, FirstPoint and SecondPoint return that one point.
        /// </summary>
        public  DataPoint FirstPoint
        {
            get
            {
                if(!(MinPoint.Equals(Double.NaN)) && !(MaxPoint.Equals(Double.NaN)))
                {
                    if ((MinPoint.X<MaxPoint.X))
                    {
                        return MinPoint;
                    }
                    else
                    {
                        return MaxPoint;
                    }
                }
                else if(!(MinPoint.Equals(Double.NaN))) return MinPoint;
                else if(!(MaxPoint.Equals(Double.NaN))) return MaxPoint;
                return new DataPoint(Double.NaN, Double.NaN);
            }
        }
        public DataPoint SecondPoint
        {
            get
            {
                if (!(MinPoint.Equals(Double.NaN)) && !(MaxPoint.Equals(Double.NaN)))
                {
                    if ((MinPoint.X < MaxPoint.X))
                    {
                        return MaxPoint;
                    }
                    else
                    {
                        return MinPoint;
                    }
                }
                else if (!(MinPoint.Equals(Double.NaN))) return MinPoint;
                else if (!(MaxPoint.Equals(Double.NaN))) return MaxPoint;
                return new DataPoint(Double.NaN, Double.NaN);
            }
        }

        public object Clone()
        {
            return new MiniatureMinMaxPair()
            {
                MinPoint = (DataPoint)this.MinPoint.Clone(),
                MaxPoint = (DataPoint)this.MaxPoint.Clone()
            };
        }

        /// <summary>
        /// The private setters mean only TestYValueMinMax and Clone change these, and Clone copies
        /// each point, so a copied pair shares no DataPoint with the original.
        /// </summary>
        public DataPoint MinPoint { get; private set; } = new DataPoint(Double.NaN, Double.MaxValue);
        public DataPoint MaxPoint { get; private set; } = new DataPoint(Double.NaN, Double.MinValue);
    }
}
