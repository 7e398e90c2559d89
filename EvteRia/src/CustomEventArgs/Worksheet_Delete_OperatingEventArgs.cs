/*
 * Names the method and the worksheet file that a delete request targets.
 */
using Syncfusion.Windows.Tools.Controls;

namespace EvteRia.CustomEventArgs
{
    public class Worksheet_Delete_OperatingEventArgs : BaseEventArgs
    {
        public string MethodName { get; set; } = string.Empty;

        public string WorksheetFilePath { get; set; } = string.Empty;
    }
}
