/*
 * Keeps running state for two live smoothing filters, fed one sample per call. The simple moving
 * average holds a sliding window and a running total, and the exponential one holds its last
 * output and coefficient. Each filter restarts when its isANewCalc argument is true, and the two
 * never share state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelmeTia.Data.DataProcess
{
    public class MovingAverageCalculator
    {
        #region For moving average calculation
        private List<double> CalcLiveSimpleMovingAverage_dataArray { get; } = new List<double>();
        private double CalcLiveSimpleMovingAverage_total { get; set; }
        /// <summary>
        /// Returns NaN until numberOfPoints samples have arrived, then the average of the latest
        /// numberOfPoints. The total is updated by adding the new sample and subtracting the
        /// oldest, rather than by summing the window again. For example, with a window of 3, inputs
        /// 1, 2, 3, 6 give NaN, NaN, 2 and 11/3 ≈ 3.667.
        /// </summary>
        public double CalcLiveSimpleMovingAverage(double input, int numberOfPoints, bool isANewCalc)
        {
            double result = Double.NaN;
            if (isANewCalc)
            {
                CalcLiveSimpleMovingAverage_total = 0;
                CalcLiveSimpleMovingAverage_dataArray.Clear();
            }

            CalcLiveSimpleMovingAverage_dataArray.Add(input);

            if (CalcLiveSimpleMovingAverage_dataArray.Count < numberOfPoints)
            {
                CalcLiveSimpleMovingAverage_total += input;
            }
            else if (CalcLiveSimpleMovingAverage_dataArray.Count == numberOfPoints)
            {
                CalcLiveSimpleMovingAverage_total += input;
                result = CalcLiveSimpleMovingAverage_total / numberOfPoints;
            }
            else
            {
                CalcLiveSimpleMovingAverage_total = CalcLiveSimpleMovingAverage_total + input
                                                       - CalcLiveSimpleMovingAverage_dataArray[0];
                CalcLiveSimpleMovingAverage_dataArray.RemoveAt(0);
                result = CalcLiveSimpleMovingAverage_total / numberOfPoints;
            }

            return result;
        }


        private double ExponentialMovingAverage_Result { get; set; }
        private double ExponentialCoefficient { get; set; }
        /// <summary>
        /// A restart seeds the average with the input and returns it, but only if the coefficient
        /// lies strictly between 0 and 1. Otherwise the coefficient is set to NaN, and every later
        /// call returns NaN until a valid restart. Before the first restart the coefficient is 0,
        /// which also yields NaN.
        /// </summary>
        public double CalcLiveExponentialMovingAverage(double input, bool isANewCalc = false,
                                                        double exponentialCoefficient = Double.NaN)
        {
            double output = Double.NaN;

            if (isANewCalc)
            {
                if (!Double.IsNaN(exponentialCoefficient) &&
                     exponentialCoefficient > 0.0 && exponentialCoefficient < 1.0)
                {
                    ExponentialCoefficient = exponentialCoefficient;
                    ExponentialMovingAverage_Result = input;
                    output = input;
                }
                else
                {
                    ExponentialCoefficient = Double.NaN;

                }
            } 
            else if(!Double.IsNaN(ExponentialCoefficient) && 
                     ExponentialCoefficient > 0.0 &&
                     ExponentialCoefficient < 1.0)
            {
                // For example, with coefficient 0.2, previous average 10 and input 20, the output
                // is 0.2*20 + 0.8*10 = 12.
                output = ExponentialCoefficient * input
                            + (1 - ExponentialCoefficient) * ExponentialMovingAverage_Result;
                ExponentialMovingAverage_Result = output;
            }
            
            return output;
        }
        #endregion
    }
}
