/*
 * Autosampler rack picker view model that adds only an internal wrapper to its base, so code in
 * this assembly can run the base class's autosampler test command for a given command type and
 * sample position.
 */
using EvteRia.ViewModel;
using WelmeTia.Data.DataProcess.Peak;
using WelmeTia.Devices;
using WelmeTia.Devices.AS;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Repository;
using static WelmeTia.Devices.Types;
using WelmeTia.Logging;

namespace EvteRia.ViewModel
{
    public class AutoSamplerRackPickerWPFViewModel: BaseViewModel
    {
        public AutoSamplerRackPickerWPFViewModel(
            IDataContextEvteRia dataContextEvteRia, WelmeTiaLogger logger, Device26002700 device26002700): base(dataContextEvteRia, logger, device26002700)
        {
        }
        /// <summary>
        /// Passes both arguments straight to ProcessAutoSamplerTestCommand and returns its result
        /// unchanged; additionalInfo is whatever that call sets.
        /// </summary>
        internal bool InvokeProcessAutoSamplerTestCommand(CommandTypeOf26002700 commandType, SamplePosition samplePos, out string additionalInfo)
        {
            return this.ProcessAutoSamplerTestCommand(commandType, samplePos,  out additionalInfo);
        }
    }
}
