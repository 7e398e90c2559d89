namespace WelmeTia.Data.DataProcess.Filters
{
    /// <summary>
    /// Smooths a whole series with MovingAverageCalculator. The output has one point per input
    /// point, at the same X, and keeps the input's miniature levels and retention windows.
    /// </summary>
    public static class MovingAverageFilter
    {
        /// <summary>
        /// Each point is the mean of the last numberOfPoints inputs; the first points, before a full
        /// window has arrived, are the mean of the inputs so far.
        /// </summary>
        public static bool CalcSimpleMovingAverage(DataPoints readings, out DataPoints smoothedReadings, int numberOfPoints)
        {
            smoothedReadings = new(readings?.MiniatureLevels ?? []);
            if (readings == null || readings.Count == 0 || numberOfPoints < 1)
            {
                return false;
            }

            var calculator = new MovingAverageCalculator();
            double totalOfFirstPoints = 0;
            for (int i = 0; i < readings.Count; i++)
            {
                double average = calculator.CalcLiveSimpleMovingAverage(readings[i].Y, numberOfPoints, i == 0);
                if (double.IsNaN(average))
                {
                    totalOfFirstPoints += readings[i].Y;
                    average = totalOfFirstPoints / (i + 1);
                }
                smoothedReadings.AddXY(readings[i].X, average);
            }
            smoothedReadings.SetRetentionPeakAreas(readings.RetentionPeakAreas);
            return true;
        }

        /// <summary>
        /// The first point is kept as it is; the factor must lie strictly between 0 and 1.
        /// </summary>
        public static bool CalcExponentialMovingAverage(DataPoints readings, out DataPoints smoothedReadings, double factorOfEMA)
        {
            smoothedReadings = new(readings?.MiniatureLevels ?? []);
            if (readings == null || readings.Count == 0 || !(factorOfEMA > 0.0 && factorOfEMA < 1.0))
            {
                return false;
            }

            var calculator = new MovingAverageCalculator();
            for (int i = 0; i < readings.Count; i++)
            {
                smoothedReadings.AddXY(readings[i].X, calculator.CalcLiveExponentialMovingAverage(readings[i].Y, i == 0, factorOfEMA));
            }
            smoothedReadings.SetRetentionPeakAreas(readings.RetentionPeakAreas);
            return true;
        }
    }
}
