/*
 * Holds fixed sizes and a margin for the tasks panel's icons and menu items, and on construction
 * passes its services to BaseViewModel and registers itself through SetCurrentTasksPanelViewModel.
 */
using WelmeTia.Devices;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Logging;

namespace EvteRia.ViewModel
{
    public class UC_TasksPanelViewModel : BaseViewModel
    {
        public int IconSize { get; set; } = 18;
        public int MenuItemWidth { get; set; } = 10000;
        public int MenuItemHeight { get; set; } = 20;

        public System.Windows.Thickness MenuItemMargin { get; set; } = new System.Windows.Thickness(-8, 0, 0, 0);

        public UC_TasksPanelViewModel(IDataContextEvteRia dataContextEvteRia, WelmeTiaLogger logger, Device26002700 device26002700) : base(dataContextEvteRia, logger, device26002700)
        {
            SetCurrentTasksPanelViewModel(this);
        }
    }
}
