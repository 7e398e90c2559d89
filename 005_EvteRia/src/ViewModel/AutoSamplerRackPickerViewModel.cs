using Syncfusion.Windows.Shared;
using EvteRia.Controls;
using WelmeTia.Data.DataProcess.Peak;
using WelmeTia.Devices;
using WelmeTia.Devices.AS;
using WelmeTia.Devices.MessageRegion.Log;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Devices.Types;
using WelmeTia.Logging;
using WelmeTia.UICommon.Commands;
using WelmeTia.Units;



namespace EvteRia.ViewModel
{
    public class AutoSamplerRackPickerViewModel: BaseViewModel
    {
        public AutoSamplerRackPickerViewModel()
        {
        }

    }
}
