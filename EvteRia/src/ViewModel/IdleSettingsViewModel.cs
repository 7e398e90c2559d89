/*
 * A view model with no members of its own; its constructor forwards the data context, logger and
 * device to BaseViewModel.
 */
using WelmeTia.Devices;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Logging;

namespace EvteRia.ViewModel
{
    public class IdleSettingsViewModel : BaseViewModel
    {
        public IdleSettingsViewModel(IDataContextEvteRia dataContextEvteRia, WelmeTiaLogger logger, Device26002700 device26002700)
            : base(dataContextEvteRia, logger, device26002700)
        {
            // This runs after the base constructor, so the instance handed over has already been
            // set up by BaseViewModel.
            this.SetCurrentIdleSettingsViewModel(this);
        }
    }
}
