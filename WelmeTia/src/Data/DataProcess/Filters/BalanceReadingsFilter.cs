/*
 * Flattens a drifting reading series with the same end-average slope correction as
 * AdjustSlopeFilter. The result is a named, coloured chart curve that also keeps the source's
 * miniature levels and retention peak areas. Callers check the returned flag: a null or too short
 * input yields false and a bare empty series.
 */
using static WelmeTia.ChartsDefinitions.ForInstrumentsTester;

namespace WelmeTia.Data.DataProcess.Filters
{
    public static class BalanceReadingsFilter
    {
        public static bool CalcBalanceReadings(DataPoints readings, out DataPoints balancedReadings, int calcPoint = 50, ChartCurveType curveType = ChartCurveType.Balanced)
        {
            var isDone = false;

          
            if (readings != null && readings.Count > calcPoint)
            {
                double y1 = 0;
                double y2 = 0;

                var size = readings.Count;

                // The legend name is looked up by the curve type's integer value in
                // ChartCurveLegendNameList, so curveType must map to a valid index there. The
                // colour is always the balanced-curve colour.
                balancedReadings = new(readings.MiniatureLevels) { Name = ChartCurveLegendNameList[(int)curveType], Color = TheBalancedCurveColor };

                // Sums calcPoint/2 points from each end, then divides by calcPoint/2, e.g. 25
                // points divided by 25 for the default 50.
                for (int i = 0; i < (calcPoint / 2); i++)
                {
                    y1 += readings[i].Y;
                    y2 += readings[size - 1 - i].Y;
                }
                y1 /= (calcPoint / 2);
                y2 /= (calcPoint / 2);

                // Example: 1000 readings with calcPoint 50 give a slope of (tail average - head
                // average) / 975.
                var slope = (y2 - y1) / (size - (calcPoint / 2));

                for (int i = 0; i < readings.Count; i++)
                {
                    // Each point is pivoted about index size/2, so the middle reading keeps its
                    // value and the two ends move in opposite directions.
                    balancedReadings.AddXY(readings[i].X, readings[i].Y - (slope * (i - (size / 2))));
                }
                // Retention peak areas are carried over so later peak work on the balanced curve
                // still sees the same windows.
                balancedReadings.SetRetentionPeakAreas(readings.RetentionPeakAreas);

                isDone = true;
            }
            else
            {
                balancedReadings = new();
            }

            return (isDone);
        }
    }
}
