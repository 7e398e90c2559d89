/*
 * Code-behind for a paged grid listing worksheets. It holds the worksheet collection as a
 * dependency property and caps its own and the pager's size whenever the list is set or refreshed.
 * Context-menu clicks and a mouse handler on the selected row become events that the host handles.
 * Open, rename, delete and export all read the grid's selected SyrelorWorksheetIndex. Rename and
 * delete first ask the IDataContextEvteRia whether that worksheet is open and stop with an error
 * box if it is. The pager's page size is derived from the grid's height when the pager loads.
 */
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Repository;
using EvteRia.CustomEventArgs;
using Syncfusion.UI.Xaml.Controls.DataPager;
using System.Windows.Controls.Primitives;
using EvteRia.ViewModel;


namespace EvteRia.Views
{
    /// <summary>
    /// UC_WorksheetListDataGrid.xaml 的交互逻辑
    /// </summary>
    public partial class UC_WorksheetListDataGrid:BaseUserControl
    {
        /// <summary>
        /// The public constructor is the one that stores the data context; rename, delete and open
        /// do nothing while it is null.
        /// </summary>
        private UC_WorksheetListDataGrid() { }
        public UC_WorksheetListDataGrid(IDataContextEvteRia dataContextEvteRia)
        {
            // Stored before InitializeComponent, so the value is already set when the XAML is
            // loaded.
            this.DataContextEvteRia = dataContextEvteRia;
            this.InitializeComponent();
        }

        private IDataContextEvteRia DataContextEvteRia { get; set; }
        
        public static string CurrentTheme => BaseViewModel.StaticCurrentTheme;

        /// <summary>
        /// AffectsRender makes a new collection value trigger a re-render; the default value is
        /// null.
        /// </summary>
        public static readonly DependencyProperty WorksheetsProperty = DependencyProperty.Register(
                "Worksheets", typeof(ObservableCollection<SyrelorWorksheetIndex>), typeof(UC_WorksheetListDataGrid), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public ObservableCollection<SyrelorWorksheetIndex> Worksheets
        {
            get
            {
                // Returns null both when the property is unset and when it holds some other type.
                if (this.GetValue(WorksheetsProperty) is ObservableCollection<SyrelorWorksheetIndex> carryOvers)
                {
                    return carryOvers;
                }
                return null;
            }
            set
            {
                // The size caps are reapplied before the value is stored, but a WPF binding writes
                // the dependency property directly and skips this setter, so in that case the caps
                // come only from RefreshDataGrid.
                this.MaxHeight = UIConstants.MaxHeight;
                this.MaxWidth = UIConstants.MaxWidth;

                this.dataPager.MaxHeight = UIConstants.MaxHeight;
                this.dataPager.MaxWidth = UIConstants.MaxWidth;

                this.SetValue(WorksheetsProperty, value);
            }
        }

        #region Public Members

        /// <summary>
        /// The host performs the operations; this control only gathers the selected worksheet's
        /// method name, path and, for rename, the new path.
        /// </summary>
        public event EventHandler<Worksheet_Open_OperatingEventArgs> OnOpenWorksheet_Clicked;
        public event EventHandler<Worksheet_Rename_OperatingEventArgs> OnRenameWorksheet_Clicked;
        public event EventHandler<Worksheet_Delete_OperatingEventArgs> OnDeleteWorksheet_Clicked;
        public event EventHandler<Worksheet_Export_OperatingEventArgs> OnExportWorksheet_Clicked;
        public event EventHandler OnImportWorksheet_Clicked;

        /// <summary>
        /// Let the host check whether a handler is attached, because raising an event with no
        /// handler does nothing.
        /// </summary>
        public bool IsOnOpenWorksheet_ClickedSubscribed => OnOpenWorksheet_Clicked != null;
        public bool IsOnRenameWorksheet_ClickedSubscribed => OnRenameWorksheet_Clicked != null;
        public bool IsOnDeleteWorksheet_ClickedSubscribed => OnDeleteWorksheet_Clicked != null;
        public bool IsOnExportWorksheet_ClickedSubscribed => OnExportWorksheet_Clicked != null;
        public bool IsOnImportWorksheet_ClickedSubscribed => OnImportWorksheet_Clicked != null;
        public bool HasAnyEventSubscribed
        {
            get
            {
                // The non-short-circuit | reads every flag, and the import event is left out of
                // this check.
                return IsOnOpenWorksheet_ClickedSubscribed | IsOnRenameWorksheet_ClickedSubscribed |
                    IsOnDeleteWorksheet_ClickedSubscribed | IsOnExportWorksheet_ClickedSubscribed;
            }
        }
        #endregion

        #region Event handlers

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Reapplies the size caps and refreshes the grid's view; the null check skips the refresh
        /// while the grid has no view yet.
        /// </summary>
        public void RefreshDataGrid()
        {
            this.MaxHeight = UIConstants.MaxHeight;
            this.MaxWidth = UIConstants.MaxWidth;

            this.dataPager.MaxHeight = UIConstants.MaxHeight;
            this.dataPager.MaxWidth = UIConstants.MaxWidth;
            this.sfDataGrid.View?.Refresh();
        }

        private void SfDataGrid_RecordDeleting(object sender, RecordDeletingEventArgs e)
        {
        }

        /// <summary>
        /// After a row is deleted, refreshes so the sizes and paging match the shorter list.
        /// </summary>
        private void SfDataGrid_RecordDeleted(object sender, RecordDeletedEventArgs e)
        {
            this.RefreshDataGrid();
        }

        private void OpenWorksheetMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (this.sfDataGrid.SelectedItem is SyrelorWorksheetIndex worksheetInfo)
            {
                this.OpenAWorksheet(worksheetInfo);
            }
        }

        /// <summary>
        /// Rename needs a selected row, a data context and a worksheet that is not currently open;
        /// only then is the rename dialog shown, and its out parameter supplies the new path for
        /// the event.
        /// </summary>
        private void RenameWorksheetMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (this.sfDataGrid.SelectedItem is SyrelorWorksheetIndex worksheetInfo)
            {
                var dataContext = this.DataContextEvteRia;
                if (dataContext != null)
                {
                    // A rename of an open worksheet is refused with an error box, and nothing else
                    // happens.
                    if (dataContext.IsWorksheetBeingOpened(worksheetInfo.WorksheetUri))
                    {
                        //Show message box telling user that the Worksheet is being opened.Please close it first.
                        MessageBox.Show(Window.GetWindow(this),
                            $"Worksheet '{worksheetInfo.WorksheetFileNameWithoutExtension}' is being opened. Please close it first.",
                            "Cannot Proceed", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    //Call view(dialog) to rename this Worksheet 
                    var result = App.GetService<RenameWorksheetView>().ShowAndRenameWorksheet(CurrentTheme, worksheetInfo.WorksheetUri, out string newFilePath);
                    // When the dialog returns false, no event is raised.
                    if (result)
                    {
                        //Fire event: OnRenameWorksheet_Clicked
                        this.OnRenameWorksheet_Clicked?.Invoke(this, new Worksheet_Rename_OperatingEventArgs()
                        {
                            DataGrid = this,
                            SelectedItem = worksheetInfo,
                            NewWorksheetFilePath = newFilePath
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same open-worksheet guard as rename, but no dialog or confirmation is shown
        /// here; the event carries the method name and path.
        /// </summary>
        private void DeleteWorksheetMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (this.sfDataGrid.SelectedItem is SyrelorWorksheetIndex worksheetInfo)
            {
                var dataContext = this.DataContextEvteRia;
                if (dataContext != null)
                {
                    if (dataContext.IsWorksheetBeingOpened(worksheetInfo.WorksheetUri))
                    {
                        //Show message box telling user that the Worksheet is being opened.Please close it first.
                        MessageBox.Show(Window.GetWindow(this),
                            $"Worksheet '{worksheetInfo.WorksheetFileNameWithoutExtension}' is being opened. Please close it first.",
                            "Cannot Proceed", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    this.OnDeleteWorksheet_Clicked?.Invoke(this, new Worksheet_Delete_OperatingEventArgs()
                    {
                        MethodName = worksheetInfo.MethodUniqueName, WorksheetFilePath = worksheetInfo.WorksheetUri
                    });
                }
            }
        }

        private void ExportWorksheetMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Reads the SelectedItem property, which wraps the same grid selection; export needs
            // no data context and has no open-worksheet check.
            if (this.SelectedItem is SyrelorWorksheetIndex worksheetInfo)
            {
                this.OnExportWorksheet_Clicked?.Invoke(this, new Worksheet_Export_OperatingEventArgs()
                {
                    MethodName = worksheetInfo.MethodUniqueName, WorksheetFilePath = worksheetInfo.WorksheetUri,
                    WorksheetFileNameWithoutExtension = worksheetInfo.WorksheetFileNameWithoutExtension
                });
            }
        }

        /// <summary>
        /// Import needs no selection, so it fires every time with empty EventArgs.
        /// </summary>
        private void ImportWorksheetMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.OnImportWorksheet_Clicked?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Null when nothing is selected or the selection is not a SyrelorWorksheetIndex.
        /// </summary>
        public SyrelorWorksheetIndex SelectedItem
        {
            get
            {
                if (this.sfDataGrid.SelectedItem is SyrelorWorksheetIndex worksheetInfo)
                {
                    return worksheetInfo;
                }

                return null;
            }
        }
        /// <summary>
        /// Mouse handler that opens the selected row through the same path as the Open menu item.
        /// </summary>
        private void OnOpenAWorksheet(object sender, MouseButtonEventArgs e)
        {
            if (this.sfDataGrid.SelectedItem is SyrelorWorksheetIndex worksheetInfo)
            {
                this.OpenAWorksheet(worksheetInfo);
            }
        }
        private void OpenAWorksheet(SyrelorWorksheetIndex worksheetIndex)
        {
            // No event is raised without a data context, even though the event args do not use it.
            if (worksheetIndex!=null&&this.DataContextEvteRia!=null)
            {
                this.OnOpenWorksheet_Clicked?.Invoke(this, new Worksheet_Open_OperatingEventArgs()
                {
                    MethodName = worksheetIndex.MethodUniqueName, WorksheetFilePath = worksheetIndex.WorksheetUri
                });
            }
        }

        private void dataPager_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            RefreshDataGrid();
        }

        /// <summary>
        /// Fits the page size to the number of whole rows that the grid's visible height can hold.
        /// </summary>
        private void dataPager_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!double.IsNaN(this.sfDataGrid.ActualHeight) && !double.IsNaN(this.sfDataGrid.HeaderRowHeight) && !double.IsNaN(this.sfDataGrid.RowHeight))
                {
                    // The header row and a 3-unit margin are subtracted. Example: ActualHeight
                    // 403, header 40 and row 30 give 360, and 360 / 30 = 12 rows per page.
                    var dataGridHeight = this.sfDataGrid.ActualHeight - this.sfDataGrid.HeaderRowHeight - 3;
                    var dataGridRowHeight = this.sfDataGrid.RowHeight;
                    // When the remaining height is no more than one row, the existing page size is
                    // kept.
                    if (dataGridHeight > dataGridRowHeight)
                    {
                        // The cast truncates and drops a partial row: 370 / 30 = 12.33 becomes 12.
                        var pageSize = (int)(dataGridHeight / dataGridRowHeight);
                        this.dataPager.PageSize = pageSize;
                    }
                }
            }
            catch(Exception)
            {
                ;
            }
        }
        #endregion
    }
}
