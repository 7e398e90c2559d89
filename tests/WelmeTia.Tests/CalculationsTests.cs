using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Devices.EvteRia.Worksheet;
using Xunit;

namespace WelmeTia.Tests;

[Collection(nameof(EvteRiaStore))]
public class CalculationsTests
{
    /// <summary>Labeled ng/L and peak height (0.2 V per ng/L) of each standard, so the curve is straight.</summary>
    private static readonly (string Labeled, double Height)[] Standards = [("0.5", 0.1), ("1.0", 0.2), ("5.0", 1.0), ("25", 5.0), ("50", 10.0), ("100", 20.0)];

    /// <summary>Three calibration blanks, six standards and a sample, run on an EPA 1631 worksheet.</summary>
    private static async Task<(OpenedWorksheetObject Opened, List<SyrelorWorksheetItem> Blanks, List<SyrelorWorksheetItem> Stds, SyrelorWorksheetItem Sample)>
        RunCalibratedWorksheetAsync(EvteRiaStore store, string name)
    {
        var opened = await store.CreateWorksheetAsync("EPA_1631", name);
        var ws = opened.Worksheet!;
        var blanks = new[] { 0.010, 0.012, 0.011 }.Select(h => EvteRiaStore.AddRow(ws, "Calblk", h)).ToList();
        var stds = Standards.Select(s => EvteRiaStore.AddRow(ws, $"Std_{s.Labeled}ng/L", s.Height)).ToList();
        return (opened, blanks, stds, EvteRiaStore.AddRow(ws, "Sample A", 2.0));
    }

    /// <summary>Calibration factor method: CF = (area - mean blank area) / (labeled ng/L * 0.001), averaged over the standards.</summary>
    private static double MeanCalibrationFactor(IEnumerable<SyrelorWorksheetItem> stds, double meanBlank)
        => stds.Average(a => (a.PeakAreaForPrimarySpeciesVolt - meanBlank) / (a.LabeledValue * 0.001));

    [Fact]
    public async Task CurveAndFinalResultsFollowTheStandardsAndAreRecalculatedAfterAChange()
    {
        using var store = new EvteRiaStore();
        var (opened, blanks, stds, sample) = await RunCalibratedWorksheetAsync(store, "cal");
        var ws = opened.Worksheet!;

        double meanBlank = blanks.Average(a => a.PeakAreaForPrimarySpeciesVolt);
        double cf = MeanCalibrationFactor(stds, meanBlank);
        var curve = ws.PrimarySpeciesCalibrationResult!;
        Assert.True(curve.IsValidCalibrationResult);
        Assert.Equal(meanBlank, curve.MeanSystemBlankPeaks, 9);
        Assert.Equal(cf, curve.MeanCalibrationFactor, 6);
        Assert.True(curve.R2 > 0.9999, $"R2 {curve.R2}");
        Assert.Equal((sample.PeakAreaForPrimarySpeciesVolt - meanBlank) / cf * 1000, sample.FinalResult_AqueousDefaultNanoGramPerLiter, 6);
        Assert.InRange(sample.FinalResult_AqueousDefaultNanoGramPerLiter, 9, 11);   // a 2 V peak reads about 10 ng/L
        Assert.All(stds, a => Assert.InRange(a.Recovery, 0.9, 1.1));

        // The curve computed twice from the same points is the same curve.
        var points = ws.InputOfFinishedValidStandards;
        points.CalcCalibrationResult(ws.AddingZeroZeroPoint, ws.PeakAreasOfSystemBlanks, ws.MethodType);
        Assert.Equal(curve.CalibrationSlope, points.CalcCalibrationResult(ws.AddingZeroZeroPoint, ws.PeakAreasOfSystemBlanks, ws.MethodType).CalibrationSlope, 6);

        // Ignoring the lowest standard, as the editor's invalidate command does, changes the curve.
        stds[0].SetInvalidatedStatus(true);
        ws.ReCalculateAll(out _, out _, out bool passed);
        double cf5 = MeanCalibrationFactor(stds.Skip(1), meanBlank);
        Assert.NotEqual(cf, cf5, 3);
        Assert.Equal(cf5, ws.PrimarySpeciesCalibrationResult!.MeanCalibrationFactor, 6);
        Assert.Equal((sample.PeakAreaForPrimarySpeciesVolt - meanBlank) / cf5 * 1000, sample.FinalResult_AqueousDefaultNanoGramPerLiter, 6);

        // EPA 1631 calculates nothing from fewer than five standards: the sample's result is withheld.
        stds[1].SetInvalidatedStatus(true);
        ws.ReCalculateAll(out _, out var failed, out passed);
        Assert.False(passed);
        Assert.Contains(failed.Conditions, a => a.GetType().Name == "QcConditionOfStandardOfEpa1631_02_5NonZeroStandardPointsForCalculate");
        Assert.Equal(0, sample.FinalResult_AqueousDefaultNanoGramPerLiter);
    }

    /// <summary>
    /// The import-calibration dialog, then the QC sigma-limits chart over the saved worksheets: a
    /// worksheet read back without a valid curve of its own is left out of the list.
    /// </summary>
    [Fact]
    public async Task CalibrationIsImportedFromASavedWorksheetAndSigmaLimitsListBothWorksheets()
    {
        using var store = new EvteRiaStore();
        var db = store.Db;
        var (source, _, _, sourceSample) = await RunCalibratedWorksheetAsync(store, "calibrated");
        Assert.True(db.UpdateWorksheet(source.WorksheetUriPath, source.Worksheet!, out string errInfo).IsSuccess, errInfo);

        var imported = await db.ImportCalibrationAsync(source.WorksheetUriPath, EvteRiaStore.Timeout);
        Assert.True(imported.HasImportedCalibrationResult, imported.ErrorMessage);
        Assert.Equal(9, imported.ImportedCalibrationSampleRows!.Count);
        Assert.Equal(source.Worksheet!.PrimarySpeciesCalibrationResult!.MeanCalibrationFactor, imported.ImportedCalibrationResult.MeanCalibrationFactor, 9);

        // A worksheet with no standards of its own takes the imported curve, as the editor applies it.
        var target = await store.CreateWorksheetAsync("EPA_1631", "samples only");
        var ws = target.Worksheet!;
        var sample = EvteRiaStore.AddRow(ws, "Sample A", 2.0);
        Assert.Equal(0, sample.FinalResult_AqueousDefaultNanoGramPerLiter);
        ws.SetIsUsingImportedCalibration(true);
        ws.SetImportedCalibrationResult(imported, source.WorksheetUriPath, ws.Operator, DateTimeOffset.Now);
        ws.ReCalculateAll(out _, out _, out _);
        Assert.Equal(sourceSample.FinalResult_AqueousDefaultNanoGramPerLiter, sample.FinalResult_AqueousDefaultNanoGramPerLiter, 6);
        Assert.True(db.UpdateWorksheet(target.WorksheetUriPath, ws, out errInfo).IsSuccess, errInfo);
        Assert.Single((await db.OpenWorksheetAsync(target.WorksheetUriPath, EvteRiaStore.Timeout, true)).Worksheet!.ImportedCalibrationHistoricRecords,
                      a => a.ImportedWorksheetName == source.WorksheetUriPath);

        var (second, _, _, _) = await RunCalibratedWorksheetAsync(store, "calibrated 2");
        Assert.True(db.UpdateWorksheet(second.WorksheetUriPath, second.Worksheet!, out errInfo).IsSuccess, errInfo);
        var worksheets = db.GetSyrelorWorksheetListByUniqueMethodName("EPA_1631", "", DateTimeOffset.Now.AddHours(-1), DateTimeOffset.Now.AddHours(1));
        var sigma = db.GetQCSigmaLimitsControlList(" sample a", worksheets, DateTimeOffset.Now.AddHours(-1), DateTimeOffset.Now.AddHours(1));
        Assert.True(sigma.IsSuccess, sigma.ErrorMessage);
        Assert.True(sigma.IsAqueousMethod);
        Assert.Equal(3, worksheets.Count);
        Assert.Equal(["calibrated", "calibrated 2"], sigma.Controls.Select(a => a.WorksheetName).Order());
        Assert.All(sigma.Controls, a => Assert.Equal(sourceSample.FinalResult_AqueousDefaultNanoGramPerLiter, a.FinalResult, 6));
    }
}
