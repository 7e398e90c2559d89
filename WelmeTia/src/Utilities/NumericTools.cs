/*
 * Compares doubles with a tolerance, 1e-12 by default, so rounding noise does not decide equality
 * or order. The equal test needs a gap strictly below the tolerance and the lower and higher tests
 * need one strictly above it, so a gap of exactly the tolerance passes none of them. The combined
 * methods OR two of the tests together.
 */
using System;

namespace WelmeTia.Utilities {
    public static class NumericTools {
        public const double DoubleCompareDifference = 0.000000000001;

        /// <summary>
        /// Math.Abs on the tolerance lets a negative argument act like its positive value; for
        /// example, 1.0 and 1.0 + 1e-13 count as equal under the default.
        /// </summary>
        public static bool DblEqual(this double num1, double num2, double difference = DoubleCompareDifference) {
            if (Math.Abs(num1 - num2) < Math.Abs(difference)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when num1 is below num2 by more than the tolerance.
        /// </summary>
        public static bool DblLower(double num1, double num2, double difference = DoubleCompareDifference) {
            if (num2 - num1 > Math.Abs(difference)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when num1 is above num2 by more than the tolerance.
        /// </summary>
        public static bool DblHigher(double num1, double num2, double difference = DoubleCompareDifference) {
            if (num1 - num2 > Math.Abs(difference)) {
                return true;
            }
            return false;
        }

        public static bool DblEqualOrLower(double num1, double num2, double difference = DoubleCompareDifference) {
            return DblEqual(num1, num2, difference) || DblLower(num1, num2, difference);
        }

        public static bool DblEqualOHigher(double num1, double num2, double difference = DoubleCompareDifference) {
            return DblEqual(num1, num2, difference) || DblHigher(num1, num2, difference);
        }
    }
}
