using System.Runtime.CompilerServices;

namespace WelmeTia.Data.DataProcess.Peak;

/// <summary>
/// This class contains the methods to calculate details of each peak detected.
/// </summary>
public static class CalculatePeak
{
    #region Constant defination
    /// <summary>
    /// Constant for transforming voltage to mV.
    /// With mV as the unit.
    /// </summary>
    public const double PeakAreaUnit_v_to_mv_Coefficient = 1000.0f;
    private const double NumberOfPointsPerSecondFor26002700 = 10.0;
    #endregion

    /// <summary>
    /// This method is to calculate various parameters of the peak according to the given start and end position.
    /// it is the most refined method to calculate the peak, it needs to calculate all aspects of the peak
    /// Calculation method have access to the number of 10% stands, 90%, FWHM, rise time, the fall time, total cumulative charge, etc.
    /// All measurements , are the unit of time data points available label.
    /// </summary>
    /// <param name="input">Input point collection</param>
    /// <param name="startPos">Start position</param>
    /// <param name="endPos">End position</param>
    /// <param name="standardBaseline">Standard baseline noise value</param>
    /// <param name="numberOfPointsPerSecond">How many points per second in the DataPoins: 10.</param>
    /// <returns>Sample peak instance</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static SamplePeak? Calc(this DataPoints input, int startPos, int endPos,
    double standardBaseline, double numberOfPointsPerSecond = NumberOfPointsPerSecondFor26002700)
    {
        // Only the end position is bounds-checked. The start position must not be negative, and it
        // is assumed not to exceed endPos.
        if (input == null || input.Count < endPos + 1) { return null; }

        var samplePeak = new SamplePeak()
        {
            BeginningPos = startPos,
            ValueOfPeakBeginning = input[startPos].Y,
            EndingPos = endPos,
            ValueOfPeakEnding = input[endPos].Y,
            StandardBaselineNoise = standardBaseline
        };

        var peakPos = 0;
        var maxValue = double.MinValue;
        // Strict comparison keeps the first point of a flat top as the peak.
        for ( var ii = startPos; ii < endPos + 1; ii++ )
        {
            if ( input[ii].Y_Value > maxValue )
            {
                maxValue = input[ii].Y_Value;
                peakPos = ii;
            }
        }
        // Peak height above the baseline. Every threshold below is a fraction of it, measured from
        // the baseline.
        var peakHeight = maxValue - standardBaseline;

        // Calc major position
        samplePeak.PeakPosition = peakPos;

        samplePeak.TotalAccumulation = 0;
        for ( var ii = startPos; ii < endPos + 1; ii++ )
        {
            // Calc first 10%
            if ( samplePeak.First10PercentPos == 0 && input[ii].Y_Value - samplePeak.StandardBaselineNoise > peakHeight * 0.1 && ii < samplePeak.PeakPosition )
            {
                samplePeak.First10PercentPos = ii;
            }
            // Calc first 90%
            if ( samplePeak.First90PercentPos == 0 && input[ii].Y_Value - samplePeak.StandardBaselineNoise > peakHeight * 0.9 && ii > samplePeak.First10PercentPos && ii < samplePeak.PeakPosition )
            {
                samplePeak.First90PercentPos = ii;
            }
            // Calc second 90%
            if ( samplePeak.Second90PercentPos == 0 && input[ii].Y_Value - samplePeak.StandardBaselineNoise < peakHeight * 0.9 && ii > samplePeak.PeakPosition )
            {
                samplePeak.Second90PercentPos = ii;
            }
            // Calc second 10%
            if ( samplePeak.Second10PercentPos == 0 && input[ii].Y_Value - samplePeak.StandardBaselineNoise < peakHeight * 0.1 && ii > samplePeak.Second90PercentPos && ii > samplePeak.PeakPosition )
            {
                samplePeak.Second10PercentPos = ii;
            }
            // Calc first half
            if ( samplePeak.FirstHalfPos == 0 && input[ii].Y_Value - samplePeak.StandardBaselineNoise > peakHeight * 0.5 && ii < samplePeak.PeakPosition )
            {
                samplePeak.FirstHalfPos = ii;
            }
            // Calc second half
            if ( samplePeak.FirstHalfPos > 0 && samplePeak.SecondHalfPos == 0 && input[ii].Y_Value - samplePeak.StandardBaselineNoise < peakHeight * 0.5 && ii > samplePeak.PeakPosition )
            {
                samplePeak.SecondHalfPos = ii - 1;
            }
            // Calc total accumulation
            samplePeak.TotalAccumulation += input[ii].Y_Value;
        }

        // Calc FWHM
        if ( samplePeak.FirstHalfPos > 0 && samplePeak.SecondHalfPos > 0
                && samplePeak.First10PercentPos > 0 && samplePeak.First90PercentPos > 0
                && samplePeak.Second10PercentPos > 0 && samplePeak.Second90PercentPos > 0 )
        {
            samplePeak.FWHM = ( samplePeak.SecondHalfPos - samplePeak.FirstHalfPos ) / numberOfPointsPerSecond;
            samplePeak.RiseTime = ( samplePeak.First90PercentPos - samplePeak.First10PercentPos ) / numberOfPointsPerSecond;
            samplePeak.FallTime = ( samplePeak.Second10PercentPos - samplePeak.Second90PercentPos ) / numberOfPointsPerSecond;
        }

        // Calc Peak height
        samplePeak.PeakValue = maxValue;

        // Makes the customized values start as a copy of the detected ones, so HasBeenEdited is
        // false on return.
        samplePeak.ResetCustomizedPeakToOriginalPeak();

        return samplePeak;
    }
}
