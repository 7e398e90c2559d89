using WelmeTia.Data.DataProcess;
using WelmeTia.Data.DataProcess.Filters;
using WelmeTia.Data.DataProcess.Peak;
using Xunit;

namespace WelmeTia.Tests;

public class PeakDetectionTests
{
    /// <summary>A Gaussian peak of the given height at index 300 (sigma 15 points) on a baseline of 0.5 with a drift.</summary>
    private static DataPoints MakeReadings(double height, double drift)
    {
        var readings = new DataPoints();
        for (int i = 0; i < 600; i++)
        {
            double z = (i - 300) / 15.0;
            readings.AddXY(i, 0.5 + drift * i + height * Math.Exp(-z * z / 2));
        }
        return readings;
    }

    /// <summary>Smoothing, balancing and extremum detection, as a worksheet row's readings go through them.</summary>
    [Fact]
    public void PeakIsFoundAndMeasuredAfterSmoothingAndBalancing()
    {
        var parameters = ParametersForDetectPeak.Create([new PresetPeakAreaPosition(100, 500, "Hg")]);

        Assert.True(MovingAverageFilter.CalcSimpleMovingAverage(MakeReadings(2.0, 0), out var smoothed, DetectPeak.DefaultMANumberOfPoints));
        Assert.True(BalanceReadingsFilter.CalcBalanceReadings(smoothed, out var balanced, parameters.ParametersBalancing.BalancingCalcPoints));
        DetectPeak.ExtremumNew(balanced, parameters.PresetPeakAreaPositions, parameters, out var peaks, out var baselines);

        Assert.Equal(0.5, baselines[0], 3);
        var peak = Assert.Single(peaks);
        Assert.InRange(peak.PeakPosition, 300, 306);               // the trailing average shifts it by a few points
        Assert.InRange(peak.PeakValue - baselines[0], 1.9, 2.05);
        Assert.InRange(peak.FWHM, 3.2, 3.9);                         // 2.355 sigma = 35 points at 10 points a second
        Assert.Equal(peaks, balanced.Peaks);
    }

    [Fact]
    public void BalancingRemovesTheDrift()
    {
        var readings = MakeReadings(0, 0.01);
        Assert.True(BalanceReadingsFilter.CalcBalanceReadings(readings, out var balanced));

        double driftBefore = readings[599].Y - readings[0].Y, driftAfter = balanced[599].Y - balanced[0].Y;
        Assert.True(Math.Abs(driftAfter) < 0.1 * Math.Abs(driftBefore), $"drift {driftBefore} became {driftAfter}");
        // A straight drift is taken out whole: both ends sit at the same level.
        Assert.Equal(balanced[0].Y, balanced[599].Y, 6);
        Assert.False(BalanceReadingsFilter.CalcBalanceReadings(new DataPoints(), out _));
    }

    [Fact]
    public void NoPeakIsReportedBelowTheMinimumHeight()
    {
        var parameters = ParametersForDetectPeak.Create([new PresetPeakAreaPosition(100, 500, "Hg")]);
        parameters.MinimumPeakHeight = 0.01;

        DetectPeak.ExtremumNew(MakeReadings(0.001, 0), parameters.PresetPeakAreaPositions, parameters, out var peaks, out _);

        Assert.Empty(peaks);
    }
}
