/*
 * Carries a rename request: the list grid, the selected worksheet entry and the new file path.
 */
using WelmeTia.Devices.EvteRia;
using EvteRia.Views;

namespace EvteRia.CustomEventArgs
{
    public class Worksheet_Rename_OperatingEventArgs : BaseEventArgs
    {
        public UC_WorksheetListDataGrid? DataGrid {  get; set; } = null;

        public SyrelorWorksheetIndex? SelectedItem { get; set; } = null;

        public string NewWorksheetFilePath {  get; set; } = string.Empty;

        /// <summary>
        /// Both computed properties read SelectedItem on every get and give empty strings while it
        /// is null.
        /// </summary>
        public string MethodName { get => this.SelectedItem is not null ? this.SelectedItem.MethodUniqueName : string.Empty; }

        public string OriginWorksheetFilePath { get => this.SelectedItem is not null ? this.SelectedItem.WorksheetUri : string.Empty; } 
    }
}
