using System.Globalization;
using WelmeTia.Devices.AS;
using Xunit;
using static WelmeTia.Devices.AS.AutoSampler;
using static WelmeTia.Devices.AS.Rack;

namespace WelmeTia.Tests;

public class MatLayoutTests
{
    /// <summary>
    /// An auto-sampler of each model with a standards rack and its full set of 3 x 8 racks: its mat has the
    /// model's layout, and a sample position becomes the move the sampler is sent (snake numbering, the
    /// model's line end; the IEH takes standards from rack 1).
    /// </summary>
    [Theory]
    [InlineData(AutoSamplerModel.AIM3200, typeof(MatLayout_AIM3200), 2, new[] { -1 }, "move_sample(0, 2)\r\n", "\r\n")]
    [InlineData(AutoSamplerModel.AIM3300, typeof(MatLayout_AIM3300), 3, new[] { 0 }, "move_sample(0, 2)\r\n", "\r\n")]
    [InlineData(AutoSamplerModel.AIM3600, typeof(MatLayout_AIM3600), 7, new[] { 0, 1, 4 }, "move_sample(0, 2)\r\n", "\r\n")]
    [InlineData(AutoSamplerModel.IEH01, typeof(MatLayout_IEH01), 3, new[] { 0 }, "move_sample(1, 8)\r", "\r")]
    public void SamplePositionOnEachMatLayout(AutoSamplerModel model, Type layoutType, int sampleRacks, int[] oversizePositions, string standardTwoMove, string lineEnd)
    {
        var sampler = AutoSampler.Create(model, [AutoSamplerRackType.Standards_AIM3300_1_By_6],
            Enumerable.Repeat(AutoSamplerRackType.Original_3_By_8, sampleRacks).ToList());
        MatLayout layout = sampler.CurrentMat.MatLayout;

        Assert.IsType(layoutType, layout);
        Assert.Equal(sampleRacks, sampler.CurrentMat.SampleRacks.Count);
        Assert.Equal(sampleRacks, layout.MaxNumberOfSampleRacks);
        Assert.Equal(sampleRacks, layout.AllowedRackSizeAtPositions.Count);
        Assert.Equal(oversizePositions.Where(p => p >= 0), Enumerable.Range(0, sampleRacks).Where(p => layout.AllowOverSizeRack(p, 3)));

        Assert.Equal(standardTwoMove, sampler.GetCommandMoveToSample(new SamplePosition(0, 2)).StringCommand);
        // Rack B, third vial: the sampler numbers each row from the right, so 8 - 2 = 6.
        Assert.Equal("move_sample(2, 6)" + lineEnd, sampler.GetCommandMoveToSample(new SamplePosition(2, 3)).StringCommand);
        Assert.Equal($"move_sample({sampleRacks}, 24){lineEnd}", sampler.GetCommandMoveToSample(new SamplePosition(sampleRacks, 17)).StringCommand);
        Assert.Equal("move_sample(0,0)" + lineEnd, sampler.GetCommandMoveToSample(SamplePosition.CreateWashStationPosition()).StringCommand);

        // Out of range: a vial past the rack's 24, a rack past the model's last, a position past the layout's.
        Assert.Equal("", sampler.GetCommandMoveToSample(new SamplePosition(1, 25)).StringCommand);
        Assert.Equal("", sampler.GetCommandMoveToSample(new SamplePosition(sampleRacks + 1, 1)).StringCommand);
        Assert.Throws<ArgumentOutOfRangeException>(() => layout.AllowOverSizeRack(sampleRacks, 1));
    }

    /// <summary>Filling worksheet rows walks the mat: the standards, then each sample rack, back to rack A after the last.</summary>
    [Fact]
    public void NextSamplePositionWalksTheMat()
    {
        Mat mat = Mat.Create(AutoSamplerModel.AIM3300, [Rack.Create(AutoSamplerRackType.Standards_AIM3300_1_By_6)],
            [Rack.Create(AutoSamplerRackType.Original_3_By_7), Rack.Create(AutoSamplerRackType.Original_3_By_8)], null);

        string Next(string position) => mat.GetNextSamplePosition(SamplePosition.GetSamplePositionByPositionName(position)).ToString();

        Assert.Equal("S1", Next("WS"));
        Assert.Equal("S6", Next("S5"));
        Assert.Equal("A1", Next("S6"));
        Assert.Equal("B1", Next("A21"));
        Assert.Equal("B22", Next("B21"));
        Assert.Equal("A1", Next("B24"));
        Assert.Equal("A1", mat.GetNextSamplePosition(new SamplePosition(3, 1)).ToString());    // no rack C on this mat
        Assert.Throws<NotImplementedException>(() => MatLayoutFactory.Create((AutoSamplerModel)4));
    }

    /// <summary>The 3 x 8 rack's move is sent with a decimal point whatever the machine's culture.</summary>
    [Fact]
    public void The3By8RackMoveKeepsADecimalPointUnderACommaCulture()
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var move = new Rack_Syrelor_3_By_8().GetCommandMoveToSample(new SamplePosition(1, 1), AutoSamplerModel.AIM3300, new NeedlePosition(12.25, 20.5, 0));
            Assert.DoesNotMatch(@"\d,\d", move.StringCommand);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
