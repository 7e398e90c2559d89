/*
 * Holds numeric helpers for measured data: mean, least-squares line fit, Pearson correlation and
 * R², population standard deviation, counts of points within bands around the mean, and a
 * control-limit check. The fit and correlation methods are extension methods on DataPoints and
 * read its X/Y pairs. The other methods take plain lists or scalar values. Each method works on
 * its own inputs and shares no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using WelmeTia.Data.DataProcess;

namespace WelmeTia.Utilities {
    public static class MathTools {
        /// <summary>
        /// Returns 0 for a null or empty list, so callers cannot tell that case apart from a real
        /// mean of 0.
        /// </summary>
        public static double CalcMeanValue(List<double> input) {
            if (input != null && input.Count >= 1) {
                return input.Average();
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Ordinary least squares for y = yIntercept + slope·x. It returns false for fewer than two
        /// points or when all X values are equal. The optional origin is added as one more sample,
        /// not as a fixed intercept. Example: (1,2),(2,4),(3,6) gives mean X 2 and mean Y 4, a
        /// covariance sum of 4 and an X-spread sum of 2, so slope is 2 and intercept 0.
        /// </summary>
        public static bool LinearLeastSquares(this DataPoints inputOri, bool addZeroZeroPoint, out double yIntercept, out double slope) {
            // The origin point goes into this new local collection, so the caller's inputOri gets
            // no extra point.
            DataPoints input = new DataPoints();
            if (addZeroZeroPoint) {
                input.AddXY(0, 0);
                input.AddRange(inputOri);
            } else {
                input.AddRange(inputOri);
            }
            // y = yIntercept + slope * x + eps
            yIntercept = 0;
            slope = 0;
            // The out values were set to 0 above, so every false return leaves slope and intercept
            // at 0.
            if (input.Count < 2) {
                return false;
            }
            double sumOfX = 0;
            double sumOfY = 0;
            for (int i = 0; i < input.Count; i++) {
                sumOfX += input[i].X;
                sumOfY += input[i].Y;
            }
            double ssX = 0;
            double sumCodev = 0;
            double avgOfX = sumOfX / input.Count;
            double avgOfY = sumOfY / input.Count;
            for (int i = 0; i < input.Count; i++) {
                double diffX = input[i].X - avgOfX;
                double diffY = input[i].Y - avgOfY;
                sumCodev += diffX * diffY;
                ssX += diffX * diffX;
            }
            // ssX is 0 only when every X equals the mean, which would make the slope undefined.
            if (ssX == 0) {
                return false;
            }
            try {
                slope = sumCodev / ssX;
                yIntercept = avgOfY - (slope * avgOfX);
            } catch (DivideByZeroException) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Pearson r from the deviations about the two means. It returns 0 for null input or fewer
        /// than two points. If all X or all Y are equal, the denominator is 0 and the result is
        /// NaN. Example: (1,2),(2,4),(3,6) gives 4 / √(2·8) = 1.
        /// </summary>
        public static double CorrelationCoefficient(this DataPoints input) {
            if (input == null || input.Count < 2) {
                return 0;
            }
            double sum_mult = 0;
            double sum_sq_x = 0;
            double sum_sq_y = 0;
            double mean_x = input.Points.Average(x => x.X);
            double mean_y = input.Points.Average(y => y.Y);
            for (int i = 0; i < input.Count; i++) {
                sum_mult += (input.Points[i].X - mean_x) * (input.Points[i].Y - mean_y);
                sum_sq_x += Math.Pow(input.Points[i].X - mean_x, 2);
                sum_sq_y += Math.Pow(input.Points[i].Y - mean_y, 2);
            }
            return sum_mult / Math.Sqrt(sum_sq_x * sum_sq_y);
        }

        /// <summary>
        /// Squares r, so a negative and a positive correlation of the same strength give the same
        /// R²; a NaN r stays NaN.
        /// </summary>
        public static double CalcR2(this DataPoints input) {
            return Math.Pow(CorrelationCoefficient(input), 2);
        }

        /// <summary>
        /// Population standard deviation from one pass of sums; it returns 0 for null input or
        /// fewer than two values. Example: 2,4,4,4,5,5,7,9 gives a sum of 40 and a sum of squares
        /// of 232, so √(8·232 − 1600)/8 = 16/8 = 2.
        /// </summary>
        public static double StandardDeviation(List<double> input) {
            if (input == null || input.Count < 2) {
                return 0;
            }
            double sum = 0;
            double sumOfPower2 = 0;
            for (int i = 0; i < input.Count; i++) {
                sum += input[i];
                sumOfPower2 += Math.Pow(input[i], 2);
            }
            return RealTimeSD(sum, sumOfPower2, input.Count);
        }

        /// <summary>
        /// Computes √(n·Σx² − (Σx)²)/n, the population deviation, from running totals, so callers
        /// can update the sums one sample at a time. A non-positive inner value, such as all-equal
        /// data or rounding below zero, returns 0.
        /// </summary>
        public static double RealTimeSD(double sumOfValue, double sumOfPower2Value, int numberOfPoints) {
            if (numberOfPoints > 1) {
                double sumOfPower2 = sumOfPower2Value * numberOfPoints - Math.Pow(sumOfValue, 2);
                if (sumOfPower2 > 0) {
                    return Math.Sqrt(sumOfPower2) / numberOfPoints;
                }
            }
            return 0;
        }

        /// <summary>
        /// Two-pass population deviation (dividing by n, not n−1); unlike StandardDeviation, a
        /// single value gives 0 through the formula itself rather than the guard.
        /// </summary>
        public static double NonRealTimeSD(List<double> input) {
            if (input != null && input.Count > 0) {
                double mean = input.Average();
                return Math.Sqrt(input.Sum(item => Math.Pow(item - mean, 2)) / input.Count);
            } else {
                return 0;
            }
        }

        /// <summary>
        /// For each half-width in ranges, counts the values within mean ± width, with both ends
        /// inclusive; a value is counted in every range that contains it. Example: data 1,2,3 (mean
        /// 2) with ranges 0.5 and 1 gives counts 1 and 3. It returns false with an empty list when
        /// either input is null or empty.
        /// </summary>
        public static bool GetNumberOfPointsInTheRanges(IList<double> inputData, IList<double> ranges, out List<int> numbersOfPointsInTheRanges) {
            numbersOfPointsInTheRanges = new List<int>();
            if (inputData == null || ranges == null || inputData.Count < 1 || ranges.Count < 1) {
                return false;
            }
            double mean = inputData.Sum() / inputData.Count;
            numbersOfPointsInTheRanges.AddRange(Enumerable.Repeat(0, ranges.Count));
            for (int i = 0; i < inputData.Count; i++) {
                for (int j = 0; j < ranges.Count; j++) {
                    bool lower = inputData[i] >= mean - ranges[j];
                    bool higher = inputData[i] <= mean + ranges[j];
                    if (lower & higher) {
                        numbersOfPointsInTheRanges[j]++;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// True only when realVal lies strictly outside targetVal ± sigmaStep·sigmaIndex. Example:
        /// target 10, step 2, index 3 gives limits 4 and 16, so 16 returns false and 16.1 returns
        /// true.
        /// </summary>
        public static bool CheckIfSurpassedControlLine(double realVal, double targetVal, double sigmaStep, double sigmaIndex) {
            return (realVal > targetVal + sigmaStep * sigmaIndex || realVal < targetVal - sigmaStep * sigmaIndex) ? true : false;
        }

    }
}
