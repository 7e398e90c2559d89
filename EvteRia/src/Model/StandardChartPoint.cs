/*
 * Holds one named chart point that pairs a peak area with a labeled value; the parameterless
 * constructor leaves the name empty and both numbers at zero.
 */
namespace EvteRia.Model;

    public class StandardChartPoint
    {
        public string PointName { get; set; } = string.Empty;
        public double PeakArea  { get; set; }
        public double LabeledValue { get; set; }
        public StandardChartPoint()
        { }
        public StandardChartPoint(string pointName, double peakArea, double labeledValue)
         {
            PointName = pointName;
            PeakArea = peakArea;
            LabeledValue = labeledValue;
        }
    }
