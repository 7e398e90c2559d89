// Stand-in for the instrument on its serial line: a 2600/2700 analyser with its built-in
// auto-sampler on one pseudo-terminal, and optionally an external auto-sampler on a second one.
namespace Instrument;

/// <summary>
/// Hosts the stand-in (also from a test): after <see cref="Start"/>, open <see cref="PortName"/>
/// as the instrument's COM port. Frames starting with ESC go to the analyser, other lines to the
/// built-in auto-sampler (the program sends both over the same port).
/// </summary>
public sealed class InstrumentStandIn : IDisposable
{
    private PseudoTerminal? _instrumentLine, _externalLine;

    public Analyser26002700 Analyser { get; }
    public AutoSamplerAimIeh? BuiltInAutoSampler { get; }
    public AutoSamplerAimIeh? ExternalAutoSampler { get; }

    /// <summary>Slave path of the instrument's port, e.g. /dev/pts/3; empty before Start.</summary>
    public string PortName => _instrumentLine?.SlavePath ?? string.Empty;
    public string ExternalAutoSamplerPortName => _externalLine?.SlavePath ?? string.Empty;

    public InstrumentStandIn(AnalyserModel model = AnalyserModel.Model2600,
        SamplerModel? builtInAutoSampler = SamplerModel.AIM3300, SamplerModel? externalAutoSampler = null)
    {
        Analyser = new Analyser26002700(model);
        BuiltInAutoSampler = builtInAutoSampler is { } b ? new AutoSamplerAimIeh(b) : null;
        ExternalAutoSampler = externalAutoSampler is { } e ? new AutoSamplerAimIeh(e, 2) : null;
    }

    public void Start()
    {
        _instrumentLine ??= new PseudoTerminal(line =>
            line.Length > 0 && line[0] == Analyser26002700.Escape ? Analyser.Answer(line)
            : line.Length > 0 ? BuiltInAutoSampler?.Answer(line) : null);
        if (ExternalAutoSampler != null)
            _externalLine ??= new PseudoTerminal(line => line.Length > 0 ? ExternalAutoSampler.Answer(line) : null);
    }

    public void Dispose()
    {
        _instrumentLine?.Dispose();
        _externalLine?.Dispose();
    }
}
