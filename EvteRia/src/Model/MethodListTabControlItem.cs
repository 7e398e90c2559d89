using System.Collections.ObjectModel;
using WelmeTia.Devices.EvteRia;

namespace EvteRia.Model
{
    /// <summary>
    /// A class to represent tab control item to display method list with title and the corresponding method content
    /// </summary>
    public class MethodListTabControlItem
    {
        /// <summary>
        /// Header is the tab title and Content holds the method's worksheet indexes; all three
        /// start non-null so bindings never see null.
        /// </summary>
        public string Header { get; set; } = string.Empty;
        public string MethodUniqueName { get; set; } = string.Empty;
        public ObservableCollection<SyrelorWorksheetIndex> Content { get; set; } = new();
    }
}
