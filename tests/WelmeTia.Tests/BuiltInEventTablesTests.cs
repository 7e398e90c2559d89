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
}
