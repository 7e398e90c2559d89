using WelmeTia.Devices;
using WelmeTia.Devices.EvteRia.QC;
using WelmeTia.Devices.EvteRia.QC.Conditions;
using WelmeTia.Devices.EvteRia.Worksheet;
using Xunit;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Tests;

[Collection(nameof(EvteRiaStore))]
public class QcConditionsTests
{
    /// <summary>
    /// Each method family's conditions, as its factory builds them, checked on two IPR rows of a
    /// calibrated worksheet: one read on the curve, one read half again above it.
    /// </summary>
    [Theory]
    [InlineData(MethodType.EPA_1631, "ng/L", 300, 600, "QcConditionOfIprOfEpa1631_01_RecoveryRange")]
    [InlineData(MethodType.EPA_1630, "ng/L", 800, 2400, "QcConditionOfIprOfEpa1630_01_RecoveryRange")]
    [InlineData(MethodType.ASTM_D6350_NaturalGas, "μL", 300, 600, "QcConditionOfIprOfAstmD6350_01_FinalResultShiftFromLabeledValue")]
    public async Task IprOnTheCurvePassesAndIprHalfAgainAboveFails(MethodType methodType, string unit, int peakAt, int count, string failingCondition)
    {
        using var store = new EvteRiaStore();
        var ws = (await store.CreateWorksheetAsync(methodType.GetMethodName(), "qc")).Worksheet!;
        SyrelorWorksheetItem Row(string name, double height) => EvteRiaStore.AddRow(ws, name, height, peakAt, count);
        foreach (double height in new[] { 0.0010, 0.0012, 0.0011 }) Row("Calblk", height);
        foreach (var (labeled, height) in new[] { ("0.5", 0.1), ("1", 0.2), ("5", 1.0), ("25", 5.0), ("100", 20.0) }) Row($"Std_{labeled}{unit}", height);
        var onCurve = Row($"IPR_5{unit}", 1.0);
        var above = Row($"IPR_5{unit}", 1.5);
        ws.ReCalculateAll(out _, out var failedInWorksheet, out bool passed);

        var conditions = BaseQcConditions.Create(methodType);
        bool Check(SyrelorWorksheetItem item, out IQcConditions failed)
            => conditions.CheckIfPassedQcConditions(
                   [QC_Target_Type.SingleSampleRow, QC_Target_Type.MultipleSampleRowsOrTheWholeWorksheet],
                   [QC_Checkpoint_Type.CheckWhenReCalculatedTheWorksheet],
                   [onCurve.SampleType], ws, item, out _, out failed);

        Assert.Equal(SampleTypeOf26002700.IPR, onCurve.SampleType);
        Assert.True(Check(onCurve, out var failedOnCurve), string.Join("; ", failedOnCurve.GetDescriptions(true)));
        Assert.False(Check(above, out var failedAbove));
        Assert.Equal(failingCondition, Assert.Single(failedAbove.Conditions).GetType().Name);

        // The method read back from its store carries the same conditions into the worksheet's
        // recalculation, where the blanks and standards pass theirs and only that IPR fails.
        Assert.False(passed);
        Assert.Equal(failingCondition, Assert.Single(failedInWorksheet.Conditions).GetType().Name);
    }

    /// <summary>An EPA 1630 rule that takes a 1631 rule's check names the limit it checks, in its name and in its actions.</summary>
    [Fact]
    public void Epa1630RulesNameTheirOwnLimits()
    {
        var msd = new QcConditionOfMsdOfEpa1630_01_RPD();
        var opr = new QcConditionOfOprOfEpa1630_01_RecoveryRange();
        Assert.Contains($"{msd.FloatingValue:P2}", msd.Name);
        Assert.Contains($"{opr.FloatingValueRange.Min:P2}", opr.Name);
        Assert.All(msd.Actions.ActionList, a => Assert.Equal(msd.Name, a.AdditionalInformation));
        Assert.All(opr.Actions.ActionList, a => Assert.Equal(opr.Name, a.AdditionalInformation));
    }

    /// <summary>The rule of five non-zero standards for calculating counts finished standards only, not queued ones.</summary>
    [Fact]
    public async Task FiveNonZeroStandardsForCalculatingCountOnlyFinishedStandards()
    {
        using var store = new EvteRiaStore();
        var ws = (await store.CreateWorksheetAsync(MethodType.EPA_1631.GetMethodName(), "five")).Worksheet!;
        foreach (var (labeled, height) in new[] { ("0", 0.001), ("0.5", 0.1), ("1", 0.2), ("5", 1.0), ("25", 5.0) }) EvteRiaStore.AddRow(ws, $"Std_{labeled}ng/L", height);
        EvteRiaStore.AddRow(ws, "Std_100ng/L");

        Assert.Equal(5, ws.FinishedValidStandards.Count);
        Assert.False(new QcConditionOfStandardOfEpa1631_02_5NonZeroStandardPointsForCalculate().CheckIfPassedQcCondition(ws, null));
    }
}
