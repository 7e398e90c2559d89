/*
 * Smooths a reading series with fixed-coefficient recursive low-pass filters of second or third
 * order, keeping each X and replacing each Y. Each public method passes its own gain and feedback
 * constants to a worker. The worker first runs the filter 300 times on the first reading to settle
 * its state, then streams every reading through it in order. Two small arrays carry the last
 * inputs and outputs from one step to the next, so the per-sample step depends on being called in
 * sequence with the same arrays.
 */
namespace WelmeTia.Data.DataProcess.Filters
{
    public static class BesselFilter
    {
        /// <summary>
        /// Second-order IIR low-pass; the return value is always true,
        /// as with Calc3rd.
        /// </summary>
        public static bool Calc2rd(DataPoints input, out DataPoints output)
        {
            var hasResult = true;

            // The result of the worker is not checked, since it too always reports success.
            Calc2rdBesselLowPass(input, out output, 3.077726984e+02, -8.123692828e-1, 1.7993726784e+0);

            return hasResult;
        }

        public static bool Calc3rd(DataPoints input, out DataPoints output)
        {
            var hasResult = true;

            Calc3rdBesselLowPass(input, out output, 4.0325664500e+03, 7.2454382300e-1, -2.4131512833e+0, 2.6866236120e+0);

            return hasResult;
        }

        #region details of 2nd/3rd order

        /// <summary>
        /// The input must hold at least one point, because input[0] is read before the main loop
        /// runs.
        /// </summary>
        private static bool Calc2rdBesselLowPass(DataPoints input, out DataPoints output, double gain, double coeff1, double coeff2)
        {
            var isOK = true;

            var xv = new double[3];//Input storage
            var yv = new double[3];//Output storage
            output = new();
            // Feeding the first reading repeatedly pulls the zero-filled history toward the
            // filter's steady response to that level. As a result, the output starts near the data
            // instead of rising from zero at the first samples.
            for (int i = 0; i < 300; i++)
            {
                _Calc2rdBesselLowPass(ref xv, ref yv, input[0].Y, gain, coeff1, coeff2);
            }

            var size = input.Count;
            // The same xv and yv arrays are passed on from the warm-up, so the first real sample
            // sees the settled history.
            for (int i = 0; i < size; i++)
            {
                output.AddXY(input[i].X, _Calc2rdBesselLowPass(ref xv, ref yv, input[i].Y, gain, coeff1, coeff2));
            }

            return (isOK);
        }

        /// <summary>
        /// Each call shifts the three-sample histories one place left, then adds the scaled new
        /// input and the new output. The output is the 1-2-1 weighted sum of the last three scaled
        /// inputs plus the two previous outputs weighted by coeff1 and coeff2. The arrays are
        /// changed in place, which is how state carries between calls.
        /// </summary>
        private static double _Calc2rdBesselLowPass(ref double[] xv, ref double[] yv, double input, double gain, double coeff1, double coeff2)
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
        /// Follows the same warm-up then stream pattern as the second-order worker, with four-slot
        /// histories. Like that worker, it needs a non-empty input.
        /// </summary>
        private static void Calc3rdBesselLowPass(DataPoints input, out DataPoints output, double gain, double coeff1, double coeff2, double coeff3)
        {
            var xv = new double[4];//Input storage
            var yv = new double[4];//Output storage
            output = new();
            for (int i = 0; i < 300; i++)
            {
                _Calc3rdBesselLowPass(ref xv, ref yv, input[0].Y, gain, coeff1, coeff2, coeff3);
            }

            var size = input.Count;
            for (int i = 0; i < size; i++)
            {
                output.AddXY(input[i].X, _Calc3rdBesselLowPass(ref xv, ref yv, input[i].Y, gain, coeff1, coeff2, coeff3));
            }
        }

        /// <summary>
        /// The output is the 1-3-3-1 weighted sum of the last four scaled inputs plus the three
        /// previous outputs weighted by coeff1 to coeff3. The histories shift left by one on each
        /// call.
        /// </summary>
        private static double _Calc3rdBesselLowPass(ref double[] xv, ref double[] yv, double input, double gain, double coeff1, double coeff2, double coeff3)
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
