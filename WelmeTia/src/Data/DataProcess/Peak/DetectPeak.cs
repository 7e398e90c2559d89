/*
 * Finds peaks in a DataPoints series inside index ranges the caller supplies. Each public
 * detection method first calls PreProcessPeakDetecting to clip the ranges and choose one baseline
 * per kept range. It then skips ranges whose max minus min is too small and looks for a start and
 * an end index in each remaining range. Each start and end pair goes to CalculatePeak.Calc with
 * that range's baseline and 10 points per second, and non-null results are collected. Apart from
 * Delta's early exit, every method then replaces input.Peaks with the collected peaks, sorts them
 * and returns the same input. The baseline helpers at the end check the flatness of the first
 * points and average them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using WelmeTia.Utilities;

namespace WelmeTia.Data.DataProcess.Peak
{
    public static class DetectPeak
    {
        #region Private or internal

        /// <summary>
        /// Returns the ranges that still hold at least DefaultMinimumPointsForDetectingPeak (30)
        /// points once the end is clipped to the last index. standardBaselines gets exactly one
        /// entry per kept range, in the same order, so callers pair baselines[i] with the i-th
        /// returned range. Example: with 100 points, range 80..150 is clipped to 80..99, has 20
        /// points and is dropped, while range 10..60 is kept with 51 points.
        /// </summary>
        internal static IList<PresetPeakAreaPosition> PreProcessPeakDetecting(this DataPoints input, IList<PresetPeakAreaPosition> positions, ParametersForDetectPeak parametersDetectPeak, out List<double> standardBaselines)
        {
            // Per-range baselines are used only when ParametersStandardBaseline is non-null and
            // its flag is set. Otherwise every kept range gets commonBaseline, which stays 0.
            bool uniqueBaselinePerPeak = parametersDetectPeak.ParametersStandardBaseline != null && parametersDetectPeak.ParametersStandardBaseline.UniqueBaselinePerPeak;
            double minPeakHeight = parametersDetectPeak.MinimumPeakHeight;
            var result = new List<PresetPeakAreaPosition>();
            standardBaselines = new List<double>();
            // Raises any setting below DefaultMinimumPeakHeight to that default. Here the result
            // only feeds the per-range baseline calculation.
            minPeakHeight = GetTheValidMinPeakHeightSetting(minPeakHeight);
            // standardBaselines is already a non-null empty list at this point, so callers get two
            // empty lists for null input, fewer than 30 points or no ranges.
            if (input == null || input.Count < DefaultMinimumPointsForDetectingPeak || positions == null || positions.Count < 1)
            {
                return result;
            }
            double commonBaseline = 0;
            for (int i = 0; i < positions.Count; i++)
            {
                int begin = positions[i].PeakIndexBegin, end = positions[i].PeakIndexEnd;
                double standardBaseline = 0;
                if (uniqueBaselinePerPeak)
                {
                    // Runs on the range as given, before end is clipped below. The bool result is
                    // not checked, so a failed calculation leaves standardBaseline at 0.
                    input.CalculateStandardBaseline(minPeakHeight, begin, end, out standardBaseline);
                }
                // Only the end is clamped. A negative begin is handled by the check below, which
                // drops the range.
                end = end >= input.Count ? input.Count - 1 : end;
                // The point count is inclusive. Example: 10..39 is 30 points and is kept, while
                // 10..38 is 29 points and is dropped.
                if (begin > -1 && end - begin + 1 >= DefaultMinimumPointsForDetectingPeak)
                {
                    // A new position object carries the clipped end, so the caller's list is left
                    // unchanged.
                    result.Add(new PresetPeakAreaPosition(begin, end, positions[i].PeakAreaName));
                    standardBaselines.Add(uniqueBaselinePerPeak ? standardBaseline : commonBaseline);
                }
            }

            return result;
        }

        public enum DetectPeakMethod
        { Fixed, Delta, Variance, SecondOrderFiniteDifference, Extremum }

        public const double DefaultEndSlopeThreshold = -0.000025;
        public static int DefaultMANumberOfPoints => 8;
        public static double DefaultEMAFactor => 0.9;
        /// <summary>
        /// Minimum series and range size, shared by preprocessing and both baseline helpers.
        /// </summary>
        public static int DefaultMinimumPointsForDetectingPeak => 30;
        /// <summary>
        /// Number of leading points used both for the flatness check and for the baseline average.
        /// </summary>
        public static int DefaultBaselineCalculationPoints => 20;
        /// <summary>
        /// Floor applied to any smaller minimum peak height by GetTheValidMinPeakHeightSetting.
        /// </summary>
        public static double DefaultMinimumPeakHeight => 0.00001;
        public static double DefaultStartSlopeThreshold => 0.00025;
        public static int DefaultStartSlopeCheckingDataPoints => 10;
        public static int DefaultEndSlopeCheckingDataPoints => 20;
        public static double DefaultStartVarianceThreshold => 0.0000000002;
        public static double DefaultEndVarianceThreshold => 0.09;
        public static int DefaultVarianceWidthOfEndWindow => 20;
        public static double DefaultStartDeltaThreshold => 0.00005;
        public static double DefaultEndDeltaThreshold => 0.00005;
        public static int DefaultDeltaWidthOfStartWindow => 10;
        /// <summary>
        /// Delta uses this fixed width, not AfterPeakWindowWidthForDelta, as the gap after minIndex
        /// before it starts searching for an end.
        /// </summary>
        public static int DefaultDeltaWidthOfEndWindow => 20;
        /// <summary>
        /// Gap after minIndex before FiniteDifference starts accepting end points.
        /// </summary>
        public static int DefaultFD2ndEndWindowWidth => 20;
        /// <summary>
        /// Gap after minIndex before ExtremumOld's first pass starts tracking the end minimum.
        /// </summary>
        public static int DefaultExtremumEndWindowWidth => 20;
        public static int DefaultExtremumBeforePeakWidth => 100;
        public static int DefaultExtremumAfterPeakWidth => 100;
        public static int DefaultExtremumNoisePeakContinueRisePoints => 5;

        #endregion

        #region Public methods
        /// <summary>
        /// Customized for "Fixed" method. If x=m, y=n, then x(m), x(m+1), ..., x(n-1), x(n) is a peak.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="positions"></param>
        /// <param name="detectPeakParameters"></param>
        /// <param name="samplePeaks">out</param>
        /// <param name="baselines">out</param>
        /// <returns></returns>
        public static DataPoints Fixed(this DataPoints input, IList<PresetPeakAreaPosition> positions, ParametersForDetectPeak detectPeakParameters, out IList<SamplePeak> samplePeaks, out List<double> baselines)
        {
            // baselines is filled here and indexed in step with clippedPositions below.
            var clippedPositions = PreProcessPeakDetecting(input, positions, detectPeakParameters, out baselines);
            samplePeaks = new List<SamplePeak>();

            #region Algorithm

            // Points per second passed to CalculatePeak.Calc; every method uses the same 10.
            const int pointsPerSecond = 10;
            // No search happens inside a range. A range becomes a peak only when its max minus min
            // is strictly greater than MinimumPeakHeight, while the other methods also accept a
            // height equal to it.
            for (int i = 0; i < clippedPositions.Count; i++)
            {
                int start = clippedPositions[i].PeakIndexBegin;
                int end = clippedPositions[i].PeakIndexEnd;
                // The second argument is a length (end - start + 1), as in the other methods.
                if (input.GetMaxAndMin(start, end - start + 1, out var min, out var max, out var maxIndex, out var minIndex) && max - min > detectPeakParameters.MinimumPeakHeight)
                {
                    // The clipped range bounds themselves are the peak start and end.
                    var peak = CalculatePeak.Calc(input, start, end, baselines[i], pointsPerSecond);
                    if (peak != null)
                    {
                        samplePeaks.Add(peak);
                    }
                }
            }

            #endregion

            //Add the detected peaks to DataPoints
            input.Peaks.Clear();
            // Clearing first means peaks from any earlier detection call on this input do not
            // survive.
            input.Peaks.AddRange(samplePeaks);
            // Sorted with the element type's default ordering, so the order does not depend on the
            // order of the ranges.
            input.Peaks.Sort();
            // Returns the same instance, so detection calls can be chained.
            return input;
        }

        /// <summary>
        /// The coefficient list from StandardDeviationAndMaxMin over a range is scanned once. The
        /// start is the first coefficient above BeforePeakThresholdForDelta. The end is the first
        /// later coefficient below AfterPeakThresholdForDelta at an index past minIndex plus
        /// AfterPeakWindowWidthForDelta. This method reuses the Delta threshold and width fields.
        /// </summary>
        public static DataPoints Variance(this DataPoints input, IList<PresetPeakAreaPosition> positions, ParametersForDetectPeak detectPeakParameters, out IList<SamplePeak> samplePeaks, out List<double> baselines)
        {
            var clippedPositions = PreProcessPeakDetecting(input, positions, detectPeakParameters, out baselines);
            samplePeaks = new List<SamplePeak>();

            #region Algorithm

            for (int i = 0; i < clippedPositions.Count; i++)
            {
                int start = clippedPositions[i].PeakIndexBegin;
                int end = clippedPositions[i].PeakIndexEnd;

                if (input.GetMaxAndMin(start, end - start + 1, out var min, out var max, out var maxIndex, out var minIndex))
                {
                    // A height exactly equal to the minimum passes here.
                    if (max - min < detectPeakParameters.MinimumPeakHeight)
                    {
                        continue;
                    }
                    // The loop below treats coefficients[j] as belonging to absolute index start +
                    // j, so coefficients[0] lines up with the range's first point.
                    input.StandardDeviationAndMaxMin(start, end - start + 1, out var windowMin, out var windowMax, out var windowSD, true, out var sdList, out var coefficients);
                    bool isStarted = false, isEnd = false;
                    int peakStart = 0, peakEnd = 0;
                    if (coefficients != null)
                    {
                        for (int j = 0; j < coefficients.Count; j++)
                        {
                            if (!isStarted)
                            {
                                // The comparison is strict, so a coefficient equal to the
                                // threshold does not start a peak.
                                if (coefficients[j] > detectPeakParameters.BeforePeakThresholdForDelta)
                                {
                                    isStarted = true;
                                    peakStart = start + j;
                                }
                            }
                            else if (!isEnd)
                            {
                                // The end cannot fall within AfterPeakWindowWidthForDelta points
                                // after minIndex. Example: start 100, minIndex 150 and width 20
                                // need j > 70, which is absolute index 171 or later. The first
                                // qualifying j wins, because isEnd then blocks further checks.
                                if (j + start > minIndex + detectPeakParameters.AfterPeakWindowWidthForDelta
                                    && coefficients[j] < detectPeakParameters.AfterPeakThresholdForDelta)
                                {
                                    isEnd = true;
                                    peakEnd = start + j;
                                }
                            }
                        }

                        // If either boundary was not found, the range yields no peak.
                        if (isStarted && isEnd)
                        {
                            const int pointsPerSecond = 10;
                            var peak = CalculatePeak.Calc(input, peakStart, peakEnd, baselines[i], pointsPerSecond);
                            if (peak != null)
                            {
                                samplePeaks.Add(peak);
                            }
                        }
                    }
                }
            }

            #endregion

            //Add the detected peaks to DataPoints
            input.Peaks.Clear();
            input.Peaks.AddRange(samplePeaks);
            input.Peaks.Sort();
            return input;
        }

        /// <summary>
        /// Uses two sliding windows. A start is the first index where the rise across
        /// BeforePeakWindowWidthForDelta points reaches the before threshold. An end is found at or
        /// after minIndex + 20, where the drop across AfterPeakWindowWidthForDelta points is at
        /// most the after threshold. At most one peak is produced per range.
        /// </summary>
        public static DataPoints Delta(this DataPoints input, IList<PresetPeakAreaPosition> presetPositions, ParametersForDetectPeak detectPeakParameters, out IList<SamplePeak> samplePeaks, out List<double> baselines)
        {
            var clippedPositions = PreProcessPeakDetecting(input, presetPositions, detectPeakParameters, out baselines);
            samplePeaks = new List<SamplePeak>();
            // With a width below 2 the method returns before any search. input.Peaks is left as it
            // was, and the baselines from preprocessing are still returned.
            if (detectPeakParameters.BeforePeakWindowWidthForDelta < 2 || detectPeakParameters.AfterPeakWindowWidthForDelta < 2)
            {
                return input;
            }
            // The loop limit below subtracts the larger width, so both window ends stay inside the
            // range. Example: area 0..99 with widths 10 and 20 gives end = 100 - 19 = 81, so j
            // runs to 80 and the farthest read is j + 19 = 99.
            int maxWindowWidth = detectPeakParameters.BeforePeakWindowWidthForDelta > detectPeakParameters.AfterPeakWindowWidthForDelta ? detectPeakParameters.BeforePeakWindowWidthForDelta : detectPeakParameters.AfterPeakWindowWidthForDelta;
            for (var i = 0; i < clippedPositions.Count; i++)
            {
                var peakAreaStart = clippedPositions[i].PeakIndexBegin;
                var peakAreaEnd = clippedPositions[i].PeakIndexEnd;
                int peakStart = -1, peakEnd = -1;
                bool isStarted = false, isEnd = false;
                // Writes absolute values back into the caller's parameter object on every
                // iteration, so the object's thresholds are non-negative after the call.
                detectPeakParameters.BeforePeakThresholdForDelta = Math.Abs(detectPeakParameters.BeforePeakThresholdForDelta);
                detectPeakParameters.AfterPeakThresholdForDelta = Math.Abs(detectPeakParameters.AfterPeakThresholdForDelta);

                // minIndex is used below as the pivot that separates the start search from the end
                // search.
                if (input.GetMaxAndMin(peakAreaStart, peakAreaEnd - peakAreaStart + 1, out var min, out var max, out var maxIndex, out var minIndex))
                {
                    if (max - min < detectPeakParameters.MinimumPeakHeight)
                    {
                        continue;
                    }
                    // minOfPeak and peakMin record the lowest point seen during the end search.
                    // They serve as a fallback end.
                    var minOfPeak = 0;
                    var peakMin = double.MaxValue;
                    for (int j = peakAreaStart, end = peakAreaEnd + 1 - (maxWindowWidth - 1); j < end; j++)
                    {
                        if (!isStarted)
                        {
                            // The rise is measured from j to the last point of the before-window.
                            // Example: width 10 with Y[j] = 1.0 and Y[j+9] = 1.0001 gives 0.0001,
                            // which meets a threshold of 0.00005, so the peak starts at j.
                            // Equality is tested separately so that an exact match also counts.
                            var deltaBefore = input[j + detectPeakParameters.BeforePeakWindowWidthForDelta - 1].Y - input[j].Y;
                            if (deltaBefore.Equals(detectPeakParameters.BeforePeakThresholdForDelta) || deltaBefore > detectPeakParameters.BeforePeakThresholdForDelta)
                            {
                                isStarted = true;
                                peakStart = j;
                            }
                        }
                        else if (j >= minIndex + DefaultDeltaWidthOfEndWindow)
                        {
                            if (!isEnd)
                            {
                                // Tracks the lowest Y seen during the end search, using strict
                                // comparison so the earliest lowest point is kept.
                                if(j>minIndex && input[j].Y<peakMin)
                                {
                                    minOfPeak = j;
                                    peakMin = input[j].Y;
                                }
                                // The drop runs from j to the last point of the after-window. When
                                // it is at most the threshold, the end is put at that window's
                                // last point rather than at j.
                                var deltaAfter = input[j].Y - input[j + detectPeakParameters.AfterPeakWindowWidthForDelta - 1].Y;
                                if (deltaAfter.Equals(detectPeakParameters.AfterPeakThresholdForDelta) || deltaAfter < detectPeakParameters.AfterPeakThresholdForDelta)
                                {
                                    isEnd = true;
                                    peakEnd = j + detectPeakParameters.AfterPeakWindowWidthForDelta - 1;
                                }
                            }
                        }
                        // This fallback runs only on the final loop step. If a start exists but no
                        // end, and max minus the tracked low reaches MinimumPeakHeight, the end
                        // becomes that low point. If the end search never ran, peakMin is still
                        // double.MaxValue, the difference is negative and the fallback does not
                        // fire.
                        if (isStarted && !isEnd && max - peakMin >= detectPeakParameters.MinimumPeakHeight && j == end - 1)
                        {
                            isEnd = true;
                            peakEnd = minOfPeak;
                        }
                        if (isStarted && isEnd)
                        {
                            const int pointsPerSecond = 10;
                            var peak = CalculatePeak.Calc(input, peakStart, peakEnd, baselines[i], pointsPerSecond);
                            if (peak != null)
                            {
                                samplePeaks.Add(peak);
                            }
                            // Stops scanning this range after the first start and end pair,
                            // whether or not Calc returned a peak.
                            break;
                        }
                    }
                }
            }
            //Add the detected peaks to DataPoints
            input.Peaks.Clear();
            input.Peaks.AddRange(samplePeaks);
            input.Peaks.Sort();
            return input;
        }
        /// <summary>
        /// Looks for coefficients equal to 2 in a finite-difference sequence. The start is taken
        /// before minIndex and the end after minIndex + 20. orderNumber is clamped to 1..10, so 0
        /// becomes 1 and 15 becomes 10.
        /// </summary>
        public static DataPoints FiniteDifference(this DataPoints input, IList<PresetPeakAreaPosition> positions, ParametersForDetectPeak detectPeakParameters, int orderNumber, out IList<SamplePeak> samplePeaks, out List<double> baselines)
        {
            // Throws before preprocessing, so a null input never reaches the empty-result path in
            // PreProcessPeakDetecting.
            ArgumentNullException.ThrowIfNull(input, nameof(input));

            var presetPositions = PreProcessPeakDetecting(input, positions, detectPeakParameters, out baselines);
            samplePeaks = new List<SamplePeak>();
            #region Algorithm
            if (orderNumber < 1)
            {
                orderNumber = 1;
            }
            else if (orderNumber > 10)
            {
                orderNumber = 10;
            }

            for (int i = 0; i < presetPositions.Count; i++)
            {
                int start = presetPositions[i].PeakIndexBegin;
                int end = presetPositions[i].PeakIndexEnd;

                if (input.GetMaxAndMin(start, end - start + 1, out var min, out var max, out var maxIndex, out var minIndex))
                {
                    if (max - min < detectPeakParameters.MinimumPeakHeight)
                    {
                        continue;
                    }
                    // Called on the whole input for each range, and the loop below compares
                    // coefficient index j directly with minIndex and passes j to Calc as an
                    // absolute index.
                    var coefficients = input.HighOrderFiniteDifference(orderNumber, out var inputMin, out var inputMax, out var fdList);
                    if (coefficients != null && coefficients.Count > 0)
                    {
                        int peakStart = -1, peakEnd = -1;
                        bool isStarted = false, isEnd = false;
                        for (int j = 0; j < coefficients.Count; j++)
                        {
                            if (j < minIndex)
                            {
                                // Each match before minIndex overwrites peakStart, so the last
                                // match before minIndex becomes the start. An end cannot be set
                                // yet, so no peak is cut off early.
                                if (coefficients[j].DblEqual(2))
                                {
                                    isStarted = true;
                                    peakStart = j;
                                }
                            }
                            else if (j > minIndex + DefaultFD2ndEndWindowWidth)
                            {
                                if (coefficients[j].DblEqual(2))
                                {
                                    isEnd = true;
                                    peakEnd = j;
                                }
                            }
                            if (isStarted && isEnd)
                            {
                                const int pointsPerSecond = 10;
                                var peak = CalculatePeak.Calc(input, peakStart, peakEnd, baselines[i], pointsPerSecond);
                                if (peak != null)
                                {
                                    samplePeaks.Add(peak);
                                }
                                break;
                            }
                        }
                    }
                }
            }
            #endregion
            //Add the detected peaks to DataPoints
            input.Peaks.Clear();
            input.Peaks.AddRange(samplePeaks);
            input.Peaks.Sort();
            return input;
        }

        /// <summary>
        /// Finds the start and end around minIndex in two passes. The first pass scans the range
        /// once. Before minIndex, the start follows each new running minimum from the range start.
        /// Past minIndex + 20, the end follows each new running minimum. If either side is missing,
        /// a fallback walks outward from minIndex instead.
        /// </summary>
        public static DataPoints ExtremumOld(this DataPoints input, IList<PresetPeakAreaPosition> positions, ParametersForDetectPeak detectPeakParameters, out IList<SamplePeak> samplePeaks, out List<double> baselines)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }
            var presetPositions = PreProcessPeakDetecting(input, positions, detectPeakParameters, out baselines);
            samplePeaks = new List<SamplePeak>();

            for (int i = 0; i < presetPositions.Count; i++)
            {
                int start = presetPositions[i].PeakIndexBegin;
                int end = presetPositions[i].PeakIndexEnd;

                if (input.GetMaxAndMin(start, end - start + 1, out var min, out var max, out var maxIndex, out var minIndex))
                {
                    if (max - min < detectPeakParameters.MinimumPeakHeight)
                    {
                        continue;
                    }

                    int peakStart = -1, peakEnd = -1;

                    bool isStarted = false, isEnd = false;
                    double startMin = double.MaxValue, endMin = double.MaxValue;

                    // j stops before end, so this pass never looks at the range's last point.
                    for (int j = start; j < end; j++)
                    {
                        if (j < minIndex)
                        {
                            // The comparison is strict, so when values tie the earliest index
                            // keeps the start.
                            if (startMin > input[j].Y)
                            {
                                startMin = input[j].Y;
                                isStarted = true;
                                peakStart = j;
                            }
                        }
                        else if (j > minIndex + DefaultExtremumEndWindowWidth)
                        {
                            if (endMin > input[j].Y)
                            {
                                endMin = input[j].Y;
                                isEnd = true;
                                peakEnd = j;
                            }
                        }
                    }
                    // gotPeak decides whether Calc is called. It is true when the first pass found
                    // both sides, or when the fallback produces an ordered pair.
                    var gotPeak = false;
                    if (isStarted && isEnd)
                    {
                        gotPeak = true;
                    }
                    else
                    {
                        peakStart = -1;
                        peakEnd = -1;
                        // The fallback tolerance is one twentieth of the range height. Example:
                        // max - min = 1.0 gives 0.05, so a walk stops at the first point more than
                        // 0.05 above the lowest value it has passed.
                        var heightDiffer = (max - min) / 20;
                        var minVal = double.MaxValue;
                        // Walks left from just before minIndex toward start. If minIndex equals
                        // start, this loop does not run and peakStart stays -1.
                        for (int j = minIndex - 1; j >= start; j--)
                        {
                            if (minVal > input[j].Y)
                            {
                                minVal = input[j].Y;
                                // isStarted may still be true from the first pass even when this
                                // loop sets nothing. That is why the check below also tests the
                                // indices themselves.
                                isStarted = true;
                                peakStart = j;
                            }
                            if (input[j].Y - minVal > heightDiffer)
                            {
                                break;
                            }
                        }
                        minVal = double.MaxValue;
                        // Walks right from just after minIndex, including the range's last point.
                        for (int j = minIndex + 1; j <= end; j++)
                        {
                            if (minVal > input[j].Y)
                            {
                                minVal = input[j].Y;
                                isEnd = true;
                                peakEnd = j;
                            }
                            if (input[j].Y - minVal > heightDiffer)
                            {
                                break;
                            }
                        }
                        // peakStart must be strictly positive, so a start at index 0 is rejected
                        // in this fallback.
                        if (isStarted && isEnd && peakStart > 0 && peakEnd > 0 && peakStart < peakEnd)
                        {
                            gotPeak = true;
                        }
                    }

                    if (gotPeak)
                    {
                        const int pointsPerSecond = 10;
                        var peak = CalculatePeak.Calc(input, peakStart, peakEnd, baselines[i], pointsPerSecond);
                        if (peak != null)
                        {
                            samplePeaks.Add(peak);
                        }
                    }
                }
            }

            //Add the detected peaks to DataPoints
            input.Peaks.Clear();
            input.Peaks.AddRange(samplePeaks);
            input.Peaks.Sort();
            return input;
        }

        /// <summary>
        /// Walks outward from minIndex on each side and follows the running minimum to set the
        /// start and the end. Once a walk is more than BeforePeakWindowWidthForExtremum or
        /// AfterPeakWindowWidthForExtremum points from minIndex, it stops after
        /// NoisePeakContinueRisePointsForExtremum consecutive rises away from minIndex. No first
        /// pass is used.
        /// </summary>
        public static DataPoints ExtremumNew(this DataPoints input, IList<PresetPeakAreaPosition> presetPositions, ParametersForDetectPeak detectPeakParameters, out IList<SamplePeak> samplePeaks, out List<double> baselines)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }
            var clippedPositions = PreProcessPeakDetecting(input, presetPositions, detectPeakParameters, out baselines);
            samplePeaks = new List<SamplePeak>();

            for (var i = 0; i < clippedPositions.Count; i++)
            {
                var start = clippedPositions[i].PeakIndexBegin;
                var end = clippedPositions[i].PeakIndexEnd;

                if (input.GetMaxAndMin(start, end - start + 1, out var min, out var max, out var maxIndex, out var minIndex))
                {
                    if (max - min < detectPeakParameters.MinimumPeakHeight)
                    {
                        continue;
                    }

                    int peakStart = -1, peakEnd = -1;

                    var gotPeak = false;

                    //for here to find peak start
                    var minVal = double.MaxValue;
                    // Counts consecutive rises away from minIndex. It resets to 0 whenever a new
                    // minimum is reached.
                    var noisePointCounters = 0;
                    for (int j = minIndex - 1; j >= start; j--)
                    {
                        if (minVal > input[j].Y)
                        {
                            minVal = input[j].Y;
                            peakStart = j;
                            noisePointCounters = 0;
                        }
                        else if (minVal < input[j].Y && minIndex - j > detectPeakParameters.BeforePeakWindowWidthForExtremum)
                        {
                            // Compares with the neighbour nearer minIndex. Example: with the rise
                            // setting at 5, five successive points, each higher than the one
                            // before it, end the walk, while any fall or flat step resets the
                            // count.
                            if (input[j].Y > input[j + 1].Y)
                            {
                                noisePointCounters++;
                            }
                            else
                            {
                                noisePointCounters = 0;
                            }
                            if (noisePointCounters >= detectPeakParameters.NoisePeakContinueRisePointsForExtremum)
                            {
                                break;
                            }


                        }
                    }


                    //in order to find peak end
                    noisePointCounters = 0;
                    minVal = double.MaxValue;
                    // The right walk includes the range's last point. If minIndex is that last
                    // point, the loop does not run and peakEnd stays -1, so no peak is produced.
                    for (int j = minIndex + 1; j <= end; j++)
                    {
                        if (minVal > input[j].Y)
                        {
                            minVal = input[j].Y;
                            peakEnd = j;
                            noisePointCounters = 0;
                        }
                        else if (minVal < input[j].Y && j - minIndex > detectPeakParameters.AfterPeakWindowWidthForExtremum)
                        {
                            // This mirrors the left walk, comparing with the previous index, which
                            // is the neighbour nearer minIndex.
                            if (input[j].Y > input[j - 1].Y)
                            {
                                noisePointCounters++;
                            }
                            else
                            {
                                noisePointCounters = 0;
                            }
                            if (noisePointCounters >= detectPeakParameters.NoisePeakContinueRisePointsForExtremum)
                            {
                                break;
                            }
                        }
                    }
                    // Unlike ExtremumOld's fallback, a start at index 0 is accepted here.
                    if (peakStart >= 0 && peakEnd > 0 && peakStart < peakEnd)
                    {
                        gotPeak = true;
                    }

                    if (gotPeak)
                    {
                        const int pointsPerSecond = 10;
                        var peak = CalculatePeak.Calc(input, peakStart, peakEnd, baselines[i], pointsPerSecond);
                        if (peak != null)
                        {
                            samplePeaks.Add(peak);
                        }
                    }
                }
            }

            //Add the detected peaks to DataPoints
            input.Peaks.Clear();
            input.Peaks.AddRange(samplePeaks);
            input.Peaks.Sort();
            return input;
        }

        #region Detect peaks by windows start
        /// <summary>
        /// Returns true when the first 20 points are flat enough to serve as a baseline. It takes a
        /// 5-point moving average of each, skips NaN averages, and tests whether the spread between
        /// the largest and smallest average is below minPeakHeight. It always reads from index 0,
        /// whatever range a caller is working on. A series shorter than 30 points returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool CheckBaselineValidity(this DataPoints input, double minPeakHeight)
        {
            if (!(input.Count < DefaultMinimumPointsForDetectingPeak))
            {
                minPeakHeight = GetTheValidMinPeakHeightSetting(minPeakHeight);
                //compute baseline validity
                var wnd = new MovingAverageCalculator();

                var outMax = double.MinValue;
                var outMin = double.MaxValue;

                // firstPt is passed as true only with the first sample and false for every later
                // sample.
                var firstPt = true;

                for (var i = 0; i < DefaultBaselineCalculationPoints; i++)
                {
                    // Reads Y_Value, while the detection methods read Y.
                    var movAvg = wnd.CalcLiveSimpleMovingAverage(input[i].Y_Value, 5, firstPt);
                    firstPt = false;

                    if (!double.IsNaN(movAvg))
                    {
                        if (movAvg > outMax)
                        {
                            outMax = movAvg;
                        }

                        if (movAvg < outMin)
                        {
                            outMin = movAvg;
                        }
                    }
                }
                // If every average were NaN, outMax - outMin would be double.MinValue -
                // double.MaxValue, which is negative infinity, so the result would be true.
                return outMax - outMin < minPeakHeight;
            }
            return false;
        }

        /// <summary>
        /// Applies the range overload to the whole series.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool CalculateStandardBaseline(this DataPoints input, double minPeakHeight, out double baseline)
        {
            return CalculateStandardBaseline(input, minPeakHeight, 0, input.Count - 1, out baseline);
        }

        /// <summary>
        /// Returns false with a baseline of 0 when the series has fewer than 30 points or the index
        /// span endIndex - startIndex is 30 or less. For example, 0..30 fails and 0..31 proceeds.
        /// The flatness check looks at the series start, not at startIndex.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool CalculateStandardBaseline(this DataPoints input, double minPeakHeight, int startIndex, int endIndex, out double baseline)
        {
            baseline = 0;
            if (input.Count < DefaultMinimumPointsForDetectingPeak || endIndex - startIndex <= DefaultMinimumPointsForDetectingPeak)
            {
                return false;
            }

            minPeakHeight = GetTheValidMinPeakHeightSetting(minPeakHeight);
            if (CheckBaselineValidity(input, minPeakHeight))
            {
                // Averages 20 Y_Values starting one past startIndex. For startIndex 10 these are
                // indices 11..30. The sum is always divided by 20, even if Take returns fewer
                // points.
                baseline = input.Points.Skip(startIndex + 1).Take(DefaultBaselineCalculationPoints).Select(a => a.Y_Value).Sum() / DefaultBaselineCalculationPoints;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Used by preprocessing and both baseline helpers, so they all share the same floor.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static double GetTheValidMinPeakHeightSetting(double inputMinPeakHeight)
        {
            // Written as a negated less-than so that NaN, which fails every comparison, is
            // returned unchanged rather than replaced by the default.
            if (!(inputMinPeakHeight < DefaultMinimumPeakHeight))
            {
                return inputMinPeakHeight;
            }

            return DefaultMinimumPeakHeight;
        }

        /// <summary>
        /// Parameters come end first. The Y difference is divided by the inclusive point count, not
        /// the index distance. Example: startPos 0 and endPos 10 with Y going from 0 to 1.1 give
        /// 1.1 / 11 = 0.1.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static double GetSlope(this DataPoints input, int endPos, int startPos)
        {
            return (input[endPos].Y_Value - input[startPos].Y_Value) / (endPos - startPos + 1);
        }
        #endregion
        #endregion
    }
}
