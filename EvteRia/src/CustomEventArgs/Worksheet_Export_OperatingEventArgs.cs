/*
 * Gives an export handler the method name, the worksheet file path and its name without extension.
 */
using Syncfusion.Windows.Tools.Controls;

namespace EvteRia.CustomEventArgs
{
    public class Worksheet_Export_OperatingEventArgs : BaseEventArgs
    {
        public string MethodName { get; set; } = string.Empty;

        public string WorksheetFileNameWithoutExtension { get; set; } = string.Empty;

        public string WorksheetFilePath { get; set; } = string.Empty;
    }
}
