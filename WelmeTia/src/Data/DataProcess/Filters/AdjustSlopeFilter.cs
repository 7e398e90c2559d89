/*
 * Removes a straight-line drift from a series of readings. It averages a few points at each end
 * and derives a slope from the gap between those averages. It then tilts every point about the
 * middle index by that slope, keeping X values as they are. It returns false with an empty result
 * when the series is null or too short.
 */
namespace WelmeTia.Data.DataProcess.Filters
{
    public static class AdjustSlopeFilter
    {
        public static bool Calc(DataPoints readings, out DataPoints balancedReadings, int minimumPoints = 10)
        {
            var hasResult = false;
            balancedReadings = new();

            // The series needs more than minimumPoints entries, so the head and tail windows of
            // minimumPoints/2 points each cannot overlap.
            if (readings != null && readings.Count > minimumPoints)
            {
                double y1 = 0;
                double y2 = 0;

                var size = readings.Count;
                // The loop runs minimumPoints/2 times and divides by minimumPoints/2, e.g. 5
                // samples summed and divided by 5 for the default 10.
                for (int i = 0; i < (minimumPoints / 2); i++)
                {
                    y1 += readings[i].Y;
                    y2 += readings[size - 1 - i].Y;
                }
                y1 /= (minimumPoints / 2);
                y2 /= (minimumPoints / 2);

                // Example: 100 readings with the default 10 give y1 and y2 as averages of 5 points
                // each, and slope = (y2 - y1) / 95.
                var slope = (y2 - y1) / (size - (minimumPoints / 2));

                for (int i = 0; i < readings.Count; i++)
                {
                    // The correction is zero at index size/2 (integer division). With 100 points,
                    // point 0 gains 50*slope, point 50 is unchanged and point 99 loses 49*slope.
                    balancedReadings.AddXY(readings[i].X, readings[i].Y - (slope * (i - (size / 2))));
                }

                hasResult = true;
            }
            return hasResult;
        }
    }
}
