using System.IO.Ports;
using Instrument;
using WelmeTia.Devices;
using WelmeTia.Devices.AS;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Devices.Sequence;
using WelmeTia.IO;
using Xunit;
using SerialPort = WelmeTia.IO.Ports.SerialPort;

namespace WelmeTia.Tests;

/// <summary>
/// Device26002700 created as App's ConfigureServices creates it, talking to the instrument stand-in
/// over a Linux pseudo-terminal. A pty refuses RTS with Handshake.None, hence RequestToSend here.
/// The class runs alone: a status return must be read within the device's 250 ms, and System.IO.Ports
/// on Linux takes about 1 ms for each byte ReadData reads.
/// </summary>
[CollectionDefinition(nameof(InstrumentTests), DisableParallelization = true)]
[Collection(nameof(InstrumentTests))]
public sealed class InstrumentTests : IDisposable
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
    private readonly Device26002700 device = new();
    private InstrumentStandIn? standIn;

    public void Dispose()
    {
        device.Disconnect();
        SerialPort.CurrentCOMPortsVidPidList.RemoveAll(v => v.COMPortName == standIn?.PortName);
        standIn?.Dispose();
    }

    /// <summary>Starts a stand-in and connects as the program does; a USB product id stands in for what the port search finds on Windows.</summary>
    private async Task<Analyser26002700> Connect(AnalyserModel model, string? usbProductId = null)
    {
        standIn = new InstrumentStandIn(model);
        standIn.Start();
        if (usbProductId != null)
            SerialPort.CurrentCOMPortsVidPidList.Add(new VidPid { VID = VidPid.VID_Syrelor, PID = usbProductId, COMPortName = standIn.PortName });

        Assert.True(device.ConnectToInstrument(standIn.PortName, "", false, cHandshake: Handshake.RequestToSend));
        Assert.True(await device.AutoCheckConnectionAndSetInstrumentTypeAsync().WaitAsync(Wait));
        return standIn.Analyser;
    }

    [Theory]
    [InlineData(AnalyserModel.Model2600, null, Types.DeviceTypeIdentity.Instrument2600Legacy, "1.20")]
    [InlineData(AnalyserModel.Model2600H, VidPid.PID_2600H, Types.DeviceTypeIdentity.Instrument2600HMI, "2.10")]
    [InlineData(AnalyserModel.Model2700, VidPid.PID_2700, Types.DeviceTypeIdentity.Instrument2700Legacy, "1.80")]
    public async Task ConnectsIdentifiesAndUpdatesTheSerialNumber(AnalyserModel model, string? usbProductId, Types.DeviceTypeIdentity identity, string firmware)
    {
        Analyser26002700 analyser = await Connect(model, usbProductId);

        Assert.Equal(identity, device.CurrentDeviceTypeIdentity);
        Assert.True(device.ReadSerialNumberAndFMRevision(out string sn, out string fw));
        Assert.Equal(("1001", firmware), (sn, fw));

        Assert.True(device.UpdateSerialNumber("4321"));
        Assert.False(device.ValidateSerialNumber("70000"));
        Assert.False(device.UpdateSerialNumber("70000"));  // refused before anything is sent
        Assert.Single(analyser.Received, r => r.StartsWith("P97,"));
        Assert.True(device.ReadSerialNumberAndFMRevision(out sn, out _));
        Assert.Equal(("4321", "4321"), (sn, device.SerialNumber));
    }

    [Fact]
    public async Task ReadsStatusAndSetsIdleStateAndLimitsOfA2700()
    {
        Analyser26002700 analyser = await Connect(AnalyserModel.Model2700, VidPid.PID_2700);
        byte[] id = device.CurrentDevId;

        Assert.True(device.CheckCurrentStatusFor2700_24(id, out var status) && status.IsValid());
        Assert.False(device.IsWaterSensorAlarmActivated);

        Assert.True(device.Get2700IdleState(id, out var idle));
        idle.Vavle_03_IdleState = true;
        idle.TrapHeaterIdleTemperature_Display = 55;
        Assert.True(device.Set2700IdleState(id, idle));

        Assert.True(device.GetStatusReturn2700_06_DetectorAndLampLimits(id, out var limits));
        limits.LampCurrentMax_Display = 35;
        Assert.True(device.SetParameter2700_06_DetectorAndLampLimits(id, limits));
        Assert.True(device.GetStatusReturn2700_10_WaterDetectParameters(id, out var water));
        water.WaterDetectMax_Display = 150;
        Assert.True(device.SetParameter2700_10_WaterDetectParameters(id, water));

        Assert.True(device.Get2700IdleState(id, out idle));
        Assert.True(idle.Vavle_03_IdleState);
        Assert.Equal(55, idle.TrapHeaterIdleTemperature_Display);
        Assert.True(device.GetStatusReturn2700_06_DetectorAndLampLimits(id, out limits));
        Assert.Equal(35, limits.LampCurrentMax_Display);
        Assert.True(device.GetStatusReturn2700_10_WaterDetectParameters(id, out water));
        Assert.Equal(150, water.WaterDetectMax_Display);

        // A status return that reports water raises the alarm.
        bool alarmed = false;
        device.OnWaterDetectedAlarm += (_, _) => alarmed = true;
        analyser.WaterDetected = true;
        Assert.True(device.CheckCurrentStatusFor2700_24(id, out _));
        Assert.True(alarmed && device.IsWaterSensorAlarmActivated);
    }

    /// <summary>A water alarm on a 2600 HMI, as the run's alarm handler passes it on: acquisition stops and valve 4 opens for 300 s.</summary>
    [Fact]
    public async Task AWaterAlarmOnA2600HStopsAndOpensItsValve()
    {
        Analyser26002700 analyser = await Connect(AnalyserModel.Model2600H, VidPid.PID_2600H);
        int before = analyser.Received.Length;
        device.ProceedWhenWaterAlarmReceived(false);
        Assert.Equal(new[] { "D", "A8,1,300" }, analyser.Received[before..]);
    }

    /// <summary>
    /// A regular sample row of an EPA 1631 worksheet runs its default built-in table as a run does:
    /// it loads, heats and reads in order, and the readings added to the row give it a peak area.
    /// </summary>
    [Fact]
    public async Task RunsTheDefaultTableOfASampleRowAndItsReadingsGiveAPeak()
    {
        Analyser26002700 analyser = await Connect(AnalyserModel.Model2600);
        // The lamp wizard's readings: an AD12 scan, and one A/D line read as soon as its Go is sent.
        Assert.True(device.GetAD12Scan_2600(out _, false));
        Assert.True(device.GetOneLineOfAD24_2600Legacy(out List<double> line, false));
        Assert.Equal(10, line.Count);
        analyser.LinePeriod = TimeSpan.FromMilliseconds(100);  // each 950 ms poll finds its line ready
        analyser.PeakDelay = TimeSpan.FromMilliseconds(1000);  // about the 100th reading, mid-read
        analyser.PeakWidth = TimeSpan.FromMilliseconds(30);

        using var store = new EvteRiaStore();
        SyrelorWorksheet worksheet = (await store.CreateWorksheetAsync("EPA_1631", "run1")).Worksheet!;
        SyrelorWorksheetItem row = EvteRiaStore.AddRow(worksheet, "Sample A");
        Assert.Equal(Types.SampleTypeOf26002700.RegularSample, row.SampleType);
        device.OnReceivedAD24Data += (_, e) => { lock (row) row.AddReadingDataArray(e.Data); };
        RunSequence sequence = RunSequence.Create(device, device.CurrentDeviceTypeIdentity, true)!;
        Assert.True(sequence.ClearAndLoadSequence(row.GetCurrent_ETF_ETFX_Text_Of_Sequence(), row.SamplePosition));
        var ended = new TaskCompletionSource<SequenceEndedReason>();
        sequence.OnSequenceEnded += (_, e) => ended.TrySetResult(e.EndedReason);

        int before = analyser.Received.Length;
        Assert.True(sequence.StartSequence(out string error, false, true, Types.MethodType.EPA_1631, CancellationToken.None), error);
        Assert.Equal(SequenceEndedReason.EndedByDoneCommand, await ended.Task.WaitAsync(Wait * 2));

        // Done status check, load valve and pump, heater, A/D restart and start, lines read one by one, the AD12 scan, fan, Done.
        string[] received = analyser.Received[before..], others = received.Where(r => r[0] != 'R').ToArray();
        Assert.Equal(new[] { "D", "A6,1,2", "A11,2048,2", "A1,200,3", "G0", "G500" }, others.Take(6));
        Assert.Equal(new[] { "!20", "A3,1,3", "D", "D" }, others.Skip(6));
        int readings = row.OriginalReadings.Count;
        Assert.Equal(Enumerable.Range(1, readings / 10).Select(n => "R" + n), received.Where(r => r[0] == 'R').Take(readings / 10));
        Assert.InRange(readings, 190, 230);  // ten a line, one line a poll, for 20 s
        Assert.False(analyser.IsAcquiring || device.IsPolling);

        worksheet.ProcessFinishingAWorksheetItemWithDefaultPeakDetectingMethod(row);
        // The heater's peak, 1 V high with a sigma of 3 readings: about 1000 mV x 2.5 x 3 readings. Noise alone gives under 100.
        Assert.InRange(row.PeakAreaForPrimarySpeciesMiniVolt, 7000, 8000);
    }

    [Fact]
    public async Task MovesTheAutoSamplerOverItsMat()
    {
        await Connect(AnalyserModel.Model2600);
        AutoSamplerAimIeh sampler = standIn!.BuiltInAutoSampler!;
        AutoSampler autoSampler = AutoSampler.Create(AutoSampler.AutoSamplerModel.AIM3300, Mat.Create(false));
        device.SetAutoSampler(autoSampler);

        Assert.True(device.SendASModelStatusCommand(out string model));
        Assert.Equal("OK(AIM3300)", model);
        Assert.True(device.SendASSetMatCommand(autoSampler.CurrentMat, out _));
        Assert.True(device.SendASUpCommand(out _));
        Assert.True(device.SendASMoveToWashStationCommand(out _));
        Assert.True(device.SendASReadPositionCommand(out _, out NeedlePosition wash));
        autoSampler.SetWashStationPosition(wash);
        AssertAt(sampler, wash);

        Assert.True(device.SendASMoveSampleCommand(new SamplePosition(1, 5), out _));
        Assert.True(device.SendASDownCommand(out _));
        Assert.True(device.SendASReadPositionCommand(out _, out NeedlePosition atSample));
        AssertAt(sampler, atSample);
        Assert.NotEqual((wash.X, wash.Y), (atSample.X, atSample.Y));
        Assert.Equal(((AS_AIM3000SeriesOrIEHSeries)autoSampler).NeedleDown_Z, atSample.Z);

        Assert.True(device.SendASUpCommand(out _));
        Assert.Equal(0, sampler.Needle.Z);
        Assert.True(device.SendASResetCommand(out _));
        Assert.True(device.SendASReadPositionCommand(out _, out NeedlePosition home));
        Assert.Equal((0.0, 0.0, 0.0), (home.X, home.Y, home.Z));
    }

    /// <summary>The sampler reports its position to one decimal.</summary>
    private static void AssertAt(AutoSamplerAimIeh sampler, NeedlePosition read)
    {
        Assert.Equal(sampler.Needle.X, read.X, 1);
        Assert.Equal(sampler.Needle.Y, read.Y, 1);
        Assert.Equal(sampler.Needle.Z, read.Z, 1);
    }

    [Fact]
    public async Task AnInstrumentThatDoesNotAnswerFailsToConnect()
    {
        Assert.False(device.ConnectToInstrument("/dev/no-such-port", "", false, cHandshake: Handshake.RequestToSend));
        Assert.False(device.IsInstrumentConnected());

        using var silentLine = new PseudoTerminal(_ => null);
        Assert.True(device.ConnectToInstrument(silentLine.SlavePath, "", false, cHandshake: Handshake.RequestToSend));
        Assert.False(await device.AutoCheckConnectionAndSetInstrumentTypeAsync().WaitAsync(Wait));
        Assert.False(device.ReadSerialNumberAndFMRevision(out string sn, out _));
        Assert.Equal("", sn);
    }

}
