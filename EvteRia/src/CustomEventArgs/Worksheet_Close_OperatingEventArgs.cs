/*
 * Bundles what a worksheet close handler needs: both tab controls, the tab being closed, the tab
 * control's close arguments, the selected index, method name and file path.
 */
using Syncfusion.Windows.Tools.Controls;


namespace EvteRia.CustomEventArgs
{
    public class Worksheet_Close_OperatingEventArgs : BaseEventArgs
    {
        public TabControlExt? TabControlWorksheetList { get; set; } = null;

        public TabControlExt? TabControlOpenedWorksheets { get; set; } = null;

        public TabItemExt? CurrentTabItemExt { get; set; } = null;

        public CloseTabEventArgs? CloseTabEventArgs { get; set; } = null;


        /// <summary>
        /// Starts at -1, outside any valid tab index, until a caller sets it.
        /// </summary>
        public int SelectedTabIndex { get; set; } = -1;

        
        public string UniqueMethodName { get; set; } = string.Empty;

        public string FilePath { get; set; }  = string.Empty;
    }
}
