/*
 * Smooths a reading series with second- or third-order recursive low-pass filters, each driven by
 * its own fixed gain and feedback constants. Every X value is kept and every Y value is replaced
 * by the filter output. A worker primes the filter with 300 copies of the first reading, then
 * feeds all readings in order. Input and output history arrays persist across those calls. Unlike
 * BesselFilter, these entry points return nothing.
 */
namespace WelmeTia.Data.DataProcess.Filters
{
    public static class ButterworthFilter
    {
        public static void Calc2rd(DataPoints input, out DataPoints output)
        {
            Calc2rdButterworthLowPass(input, out output, 4.806381793e+02, -8.752145483e-1, 1.8668922797e+0);
        }

        public static void Calc3rd(DataPoints input, out DataPoints output)
        {
            Calc3rdButterworthLowPass(input, out output, 1.047751171e+04, 8.2814627540e-1, -2.6404834928e+0, 2.8115736773e+0);
        }

        #region details of 2nd/3rd order

        /// <summary>
        /// Reads input[0] before the main loop, so an empty input cannot be processed.
        /// </summary>
        private static void Calc2rdButterworthLowPass(DataPoints input, out DataPoints output, double gain, double coeff1, double coeff2)
        {
            var xv = new double[3];//輸入儲存
            var yv = new double[3];//輸出儲存
            output = new();
            // The 300 warm-up steps settle the history on the first reading's level, so the
            // filtered curve does not begin with a climb from zero.
            for (int i = 0; i < 300; i++)
            {
                _Calc2rdButterworthLowPass(ref xv, ref yv, input[0].Y, gain, coeff1, coeff2);
            }

            var size = input.Count;
            for (int i = 0; i < size; i++)
            {
                output.AddXY(input[i].X, _Calc2rdButterworthLowPass(ref xv, ref yv, input[i].Y, gain, coeff1, coeff2));
            }
        }

        /// <summary>
        /// Shifts the input and output histories one slot and computes a new output. That output is
        /// the new scaled input plus twice the middle one plus the oldest, plus coeff1 and coeff2
        /// times the two previous outputs.
        /// </summary>
        private static double _Calc2rdButterworthLowPass(ref double[] xv, ref double[] yv, double input, double gain, double coeff1, double coeff2)
        {
            xv[0] = xv[1];
            xv[1] = xv[2];
            xv[2] = input / gain;

            yv[0] = yv[1];
            yv[1] = yv[2];
            yv[2] = (xv[0] + xv[2]) + 2 * xv[1] + (coeff1 * yv[0]) + (coeff2 * yv[1]);

            return (yv[2]);
        }




        /// <summary>
        /// Primes the history with the first reading, then filters each point in order, reusing the
        /// same xv and yv arrays throughout.
        /// </summary>
        private static void Calc3rdButterworthLowPass(DataPoints input, out DataPoints output, double gain, double coeff1, double coeff2, double coeff3)
        {
            var xv = new double[4];//輸入儲存
            var yv = new double[4];//輸出儲存
            output = new();
            for (int i = 0; i < 300; i++)
            {
                _Calc3rdButterworthLowPass(ref xv, ref yv, input[0].Y, gain, coeff1, coeff2, coeff3);
            }

            var size = input.Count;
            for (int i = 0; i < size; i++)
            {
                output.AddXY(input[i].X, _Calc3rdButterworthLowPass(ref xv, ref yv, input[i].Y, gain, coeff1, coeff2, coeff3));
            }
        }

        /// <summary>
        /// Uses 1-3-3-1 input weights over four scaled inputs and three weighted past outputs. The
        /// arrays are updated in place so the next call continues from this step.
        /// </summary>
        private static double _Calc3rdButterworthLowPass(ref double[] xv, ref double[] yv, double input, double gain, double coeff1, double coeff2, double coeff3)
        {
            xv[0] = xv[1];
            xv[1] = xv[2];
            xv[2] = xv[3];
            xv[3] = input / gain;

            yv[0] = yv[1];
            yv[1] = yv[2];
            yv[2] = yv[3];
            yv[3] = (xv[0] + xv[3]) + 3 * (xv[1] + xv[2]) + (coeff1 * yv[0]) + (coeff2 * yv[1]) + (coeff3 * yv[2]);

            return (yv[3]);
        }

        #endregion details of 2nd/3rd order
    }
}
