/*
 * Gives an open handler the tab control to open into, the method name and the worksheet file path.
 */
using Syncfusion.Windows.Tools.Controls;

namespace EvteRia.CustomEventArgs
{
    public class Worksheet_Open_OperatingEventArgs : BaseEventArgs
    {
        public TabControlExt? TabControlOpenedWorksheet { get; set; } = null;

        public string MethodName { get; set; } = string.Empty;

        public string WorksheetFilePath { get; set; } = string.Empty;
    }
}
