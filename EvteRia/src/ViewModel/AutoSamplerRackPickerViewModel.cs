/*
 * Declares a view model that adds no members of its own and relies entirely on BaseViewModel.
 */
using Syncfusion.Windows.Shared;
using WelmeTia.Data.DataProcess.Peak;
using WelmeTia.Devices;
using WelmeTia.Devices.AS;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Repository;
using static WelmeTia.Devices.Types;
using WelmeTia.Logging;



namespace EvteRia.ViewModel
{
    public class AutoSamplerRackPickerViewModel: BaseViewModel
    {
        /// <summary>
        /// Implicitly calls BaseViewModel's parameterless constructor, so no data context, logger
        /// or device is passed, unlike AutoSamplerRackPickerWPFViewModel.
        /// </summary>
        public AutoSamplerRackPickerViewModel()
        {
        }

    }
}
