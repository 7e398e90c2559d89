using WelmeTia.Data.DataProcess.Peak;
using WelmeTia.Devices;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.Sequence;
using Xunit;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Tests;

public class BuiltInEventTablesTests
{
    /// <summary>Each built-in event table of each method loads, as the program reads it, into steps of that method's instrument ending in Done.</summary>
    [Fact]
    public void EveryBuiltInTableLoadsForItsMethodsInstrument()
    {
        var resources = new ETF_ETFX_Resources(null);
        var device = new Device26002700();
        foreach (MethodType method in Enum.GetValues<MethodType>())
            foreach (string file in method.GetOriginal_ETF_ETFX_FileList() ?? [])
            {
                RunSequence? sequence = RunSequence.Create(resources.GetTextOf_ETF_ETFX_File(method, "", file), device, method.GetSupportedDeviceTypeIdentity(), true);
                Assert.True(sequence != null && sequence.CommandList!.Any(c => c.SequenceCommandType == (int)Sequence2600CommandType.Done), $"{method}\\{file}");
            }
    }

    /// <summary>
    /// A regular sample's default table reads, at ten readings a second from the A/D start to Done,
    /// past the start of its method's primary-species window by more than the readings balancing needs.
    /// </summary>
    [Fact]
    public void EachDefaultSampleTableReadsIntoItsPrimarySpeciesWindow()
    {
        var resources = new ETF_ETFX_Resources(null);
        var device = new Device26002700();
        foreach (MethodType method in Enum.GetValues<MethodType>())
        {
            ParametersForDetectPeak parameters = EPA_Method.Create(method, resources).ParametersDetectPeak!;
            int windowStart = parameters.PresetPeakAreaPositions[method.GetDefaultPrimarySpeciesPeakIndex()].PeakIndexBegin;
            string file = method.GetDefault_ETF_ETFX_FileName_ForSampleRow(SampleTypeOf26002700.RegularSample);
            List<Command> steps = RunSequence.Create(resources.GetTextOf_ETF_ETFX_File(method, "", file), device, method.GetSupportedDeviceTypeIdentity(), true)!.CommandList!;
            int adStart = method.Is2700Method() ? (int)Sequence2700CommandType.AD24Start : (int)Sequence2600CommandType.AD24Start;
            double readFor = steps.Single(c => c.SequenceCommandType == (int)Sequence2600CommandType.Done).CommandStartTime
                - steps.Single(c => c.SequenceCommandType == adStart).CommandStartTime;
            Assert.True(readFor * 10 > windowStart + parameters.ParametersBalancing.BalancingCalcPoints, $"{method}\\{file}: {readFor} s");
        }
    }
}
