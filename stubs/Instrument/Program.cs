// Stand-in for the 2600/2700 instrument and its auto-samplers, run on its own:
//   Instrument [2600|2600H|2700] [--external-as]
// prints the instrument's port (then the external auto-sampler's) and answers until stopped.
using Instrument;

var model = args.Contains("2700") ? AnalyserModel.Model2700 : args.Contains("2600H") ? AnalyserModel.Model2600H : AnalyserModel.Model2600;
using var standIn = new InstrumentStandIn(model, SamplerModel.AIM3300, args.Contains("--external-as") ? SamplerModel.IEH01 : null);
standIn.Start();
Console.WriteLine(standIn.PortName);
if (standIn.ExternalAutoSamplerPortName.Length > 0)
    Console.WriteLine(standIn.ExternalAutoSamplerPortName);
Thread.Sleep(Timeout.Infinite);
