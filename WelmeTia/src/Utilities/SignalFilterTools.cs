using System;
using System.Numerics;

namespace WelmeTia.Utilities
{
    /// <summary>
    /// Several calculations to support the specific needs of Frequency Response.
    /// For example you may use a 4096 sized FFT to generate an approximate curve of the sine wave. The highest frequency what a FFT can indicate is the Nyquist Frequency.
    /// Nyquist Frequency = The number of sample points divided by 2 / time used to generate the whole original signal
    /// * Support read_all. The FFT will take the vary amount of data. It's vulnearble to DFT leackage due to the incomplete cycle of a certain frequency and cutoff.
    /// Samples ==> FFT ==> IFFT. When sampling period is the multiple of the period of the sine wave. The FFT to IFFT won't lose too much of info.
    /// </summary>
    public static class SignalFilterTools
    {
        /// <summary>
        /// The mathematical constant e, 2.718281828459045.
        /// </summary>
        public static readonly double MATH_E = Math.Exp(1); //2.718281828459045
        /// <summary>
        /// The imaginary part is 0, so raising this value to a purely imaginary power gives cos +
        /// i·sin of that power.
        /// </summary>
        public static readonly Complex MATH_E_C = new(MATH_E, 0); //2.718281828459045 but this is a real number ONLY. No information on the angular value.
        public static readonly double MATH_PI = Math.PI;//3.141592653589793238462643383279502884197
        private const int MinimumNumberOfSamples = 4;

        /// <summary>
        /// FFT converts Time Series (signal) into Fourier Series (signal) which can contribute to further researches.
        /// a+bi ==> exp^(bi)=cos(b)+sin(b)i
        /// The input is padded with zeros up to the next power of the radix.
        /// Only the radix 2 transform is calculated; other radixes return false.
        /// </summary>
        /// <param name="timeSampleInputs">The original timeSampleInputs input that will be converted into number of samples.</param>
        /// <param name="frequencyOutput">The output points. Its length is the next power of the radix above the number of samples.</param>
        /// <param name="radix">The radix of the transform.</param>
        public static bool FastFourierTransform(double[] timeSampleInputs, out Complex[]? frequencyOutput, RadixEnum radix = RadixEnum.Radix2)
        {

            bool isSuccessful = false;
            frequencyOutput = null;
            // The array is always padded to the next power strictly above the count, so a count
            // that is already a power still doubles: 8 samples become 16 points. Fewer than 4
            // samples give -1 and return false.
            int frequencyCorePoints = GetClosestLengthOfSamples(timeSampleInputs.Length, radix);

            if (frequencyCorePoints > -1)
            {
                frequencyOutput = new Complex[frequencyCorePoints];
                double[] timeSample = new double[frequencyCorePoints];

                //Cleaning the memory:
                Array.Clear(timeSample, default, frequencyCorePoints);
                //Rebuild a timeSamples for calculation
                Array.Copy(timeSampleInputs, default, timeSample, default, timeSampleInputs.Length);

                // Only Radix2 is handled. Radix4 and Radix8 fall through with isSuccessful false,
                // but frequencyOutput is still allocated.
                switch (radix)
                {
                    case RadixEnum.Radix2:
                        isSuccessful = CooleyYukeyFFTRadix2(ref timeSample, ref frequencyOutput);
                        break;
                }
            }

            return isSuccessful;
        }

        /// <summary>
        /// Radix 2 transform of the samples, split into even and odd index inputs.
        /// https://rosettacode.org/wiki/Fast_Fourier_transform the example 1.
        /// https://www.mathworks.com/help/matlab/math/fourier-transforms.html
        /// </summary>
        private static bool CooleyYukeyFFTRadix2(ref double[] timeSampleInput, ref Complex[]? frequencyOutput)
        {
            bool isSuccessfulExecution = false;
            try
            {
                //{Math.E ^ -2(1i) * PI / N) }}
                double angleStep = -2 * MATH_PI / timeSampleInput.Length;

                //{\mathrm {e})^{(-2\pi i/N)k}={\mathrm {e}}^{-2\pi ik/N}={\mathrm {e}}^{\frac {-2\pi ik}{N}}}
                Complex twiddleFactor;
                twiddleFactor = default;
                Complex power;
                power = default;

                Complex exponent = Complex.Zero;
                Complex evenSum = Complex.Zero;
                Complex oddSum = Complex.Zero;

                // k is N/2, and each p fills bins p and p + k from one butterfly, so the loop
                // covers all N outputs.
                for (int k = timeSampleInput.Length / 2, p = 0; p < k; p++)
                {
                    evenSum = Complex.Zero;
                    oddSum = Complex.Zero;
                    //Complex result for the exponential.
                    exponent = new Complex(0, angleStep * p);
                    //e to the power of the exponent
                    twiddleFactor = Complex.Pow(MATH_E_C, exponent);

                    for (int n = 0; n < k; n++)
                    {
                        // The half size transform factor e^(-2*pi*i*p*n/(N/2)) changes with both p and n.
                        power = Complex.Pow(MATH_E_C, new Complex(0, angleStep * 2 * p * n));
                        evenSum += timeSampleInput[2 * n] * power; //Even index inputs;
                        oddSum += timeSampleInput[2 * n + 1] * power; //Odd index inputs
                    }

                    frequencyOutput[p] = evenSum + twiddleFactor * oddSum;
                    frequencyOutput[k + p] = evenSum - twiddleFactor * oddSum;

                }

                isSuccessfulExecution = true;
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
            }

            return isSuccessfulExecution;
        }


        /// <summary>
        /// Returns the next power of the radix above the number of samples,
        /// or -1 if there are fewer than 4 samples.
        /// </summary>
        public static int GetClosestLengthOfSamples(int originalNumberOfSample, RadixEnum radix)
        {
            try
            {
                if (originalNumberOfSample >= MinimumNumberOfSamples)
                {
                    // For example 4 samples with radix 2 give floor(log2 4) + 1 = 3 and 2^3 = 8;
                    // 1000 samples give 2^10 = 1024. The outer Floor removes rounding error from
                    // Math.Pow.
                    return Convert.ToInt32(Math.Floor(Math.Pow((int)radix, Math.Floor(Math.Log(originalNumberOfSample, (int)radix)) + 1)));
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
                return -1;
            }
        }

        /// <summary>
        /// The radix of the transform.
        /// </summary>
        [FlagsAttribute]
        public enum RadixEnum
        {
            Radix2 = 2, Radix4 = 4, Radix8 = 8
        }

    }
}
