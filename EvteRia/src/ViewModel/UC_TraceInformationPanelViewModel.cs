/*
 * Adds nothing to BaseViewModel; uses its parameterless constructor.
 */
namespace EvteRia.ViewModel
{
    public class UC_TraceInformationPanelViewModel : BaseViewModel
    {
        public UC_TraceInformationPanelViewModel()
        {
        }

    }
}
