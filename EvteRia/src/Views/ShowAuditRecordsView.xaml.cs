/*
 * Shows, as a modal dialog, the audit records of a worksheet, limited to the chosen worksheet
 * items that are flagged as modified. ShowAuditRecords applies the theme, rebuilds
 * CurrentAuditRecords in place through GenerateDataSource, raises change notifications through
 * RefreshView and then blocks in ShowDialog. Column widths are fixed per-mille shares of the
 * grid's ActualWidth and are renotified on load and on every resize. Closing only hides the window
 * unless the application is exiting, so one instance can be shown again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using WelmeTia.Devices.EvteRia.Worksheet;

namespace EvteRia.Views
{
    /// <summary>
    /// Interaction logic for ShowAuditRecordsView.xaml
    /// </summary>
    public partial class ShowAuditRecordsView : BaseView
    {

        /// <summary>
        /// Stays false until OnLoaded runs, and RefreshView does nothing while it is false, so
        /// notifications raised before the first load are left to OnLoaded.
        /// </summary>
        private bool IsUIReady = false;
        public System.Windows.Media.Brush BorderBrushColor { get; } = System.Windows.Media.Brushes.Gray;
        public Thickness BorderBrushThickness { get; } = new Thickness(0.5);
        /// <summary>
        /// Filled in place and never replaced, so the grid's binding keeps tracking the same
        /// collection across calls.
        /// </summary>
        public ObservableCollection<SyrelorWorksheetAuditRecord> CurrentAuditRecords { get; } = [];


        public ShowAuditRecordsView()
        {
            InitializeComponent();
        }

        public string CurrentTitle => "Audit Records";
 
        /// <summary>
        /// The shares add up to 1000, so the columns fill the grid: at 800 wide, UniqueID gets 40,
        /// the five middle columns 120 each and ModifiedDateTime 160.
        /// </summary>
        public double DataGridWith => sfDataGridCal_AuditRecords.ActualWidth;
        public double UniqueIDColWidth => DataGridWith * 50 / 1000.0;
        public double SampleNameColWidth => DataGridWith * 150 / 1000.0;
        public double OperatorColWidth => DataGridWith * 150 / 1000.0;
        public double ModifiedFiledColWidth => DataGridWith * 150 / 1000.0;
        public double OriginalValueColWidth => DataGridWith * 150 / 1000.0;
        public double UpdatedValueColWidth => DataGridWith * 150 / 1000.0;
        public double ModifiedDateTimeColWidth => DataGridWith * 200 / 1000.0;

        /// <summary>
        /// A null worksheet or an empty item list leaves CurrentAuditRecords exactly as it was,
        /// because the collection is only cleared past both checks.
        /// </summary>
        private void GenerateDataSource(SyrelorWorksheet worksheet, List<SyrelorWorksheetItem> selectedWorksheetItems)
        {
            if (worksheet is not null)
            {
                //selectedWorksheetItems==null mean show all audit records of all worksheetitems of this worksheetitem
                selectedWorksheetItems ??= [.. worksheet.Items];
                if (selectedWorksheetItems.Count > 0)
                {
                    CurrentAuditRecords.Clear();
                    List<int> selectedSyrelorWorksheetItemIdList = [];
                    foreach (var wsItem in selectedWorksheetItems)
                    {
                        // Null entries and items without the audit-modified flag are skipped, so
                        // their records never reach the grid.
                        if (wsItem is not null && wsItem.HadBeenModifiedForWorksheetAudit)
                        {
                            selectedSyrelorWorksheetItemIdList.Add(wsItem.SyrelorWorksheetItemId);
                        }
                    }
                    if (selectedSyrelorWorksheetItemIdList.Count > 0)
                    {
                        // Records keep the order they have in worksheet.AuditRecords, and a record
                        // is included when its item id is in the list.
                        foreach (var auditRecord in worksheet.AuditRecords.Where(a => selectedSyrelorWorksheetItemIdList.Contains(a.SyrelorWorksheetItemId)))
                            CurrentAuditRecords.Add(auditRecord);
                    }
                }
            }
        }


        public void ShowAuditRecords(string currentTheme, SyrelorWorksheet worksheet, List<SyrelorWorksheetItem> selectedWorksheetItems)
        {
            // Before the first load the theme is only stored, and OnLoaded applies it.
            bool themeChanged = !CurrentTheme.Equals(currentTheme);
            CurrentTheme = currentTheme;
            if (IsLoaded && themeChanged)
                SwitchTheme(CurrentTheme);
            ClearView();
            GenerateDataSource(worksheet, selectedWorksheetItems);
            RefreshView();
            // Blocks until the window is hidden or closed.
            ShowDialog();
        }


        private void ClearView()
        {
        }

        private void RefreshView()
        {
            if (IsUIReady)
            {
                OnPropertyChanged(nameof(CurrentAuditRecords));
                OnPropertyChanged(nameof(UniqueIDColWidth));
                OnPropertyChanged(nameof(SampleNameColWidth));
                OnPropertyChanged(nameof(OperatorColWidth));
                OnPropertyChanged(nameof(ModifiedFiledColWidth));
                OnPropertyChanged(nameof(OriginalValueColWidth));
                OnPropertyChanged(nameof(UpdatedValueColWidth));
                OnPropertyChanged(nameof(ModifiedDateTimeColWidth));
                OnPropertyChanged(nameof(CurrentTitle));
                if (sfDataGridCal_AuditRecords?.View is not null)
                    sfDataGridCal_AuditRecords.View.Refresh();
            }

        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Applies the theme stored by ShowAuditRecords, then runs the first RefreshView that
            // IsUIReady allowed to be skipped before.
            SwitchTheme(CurrentTheme);
            IsUIReady = true;
            RefreshView();
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling and hiding keeps the instance usable for later ShowDialog calls; the
            // window only really closes when the application is exiting.
            if (!IsExitAppClosing)
            {
                //not closing the view, we simply hide it
                e.Cancel = true;
                Hide();
            }
        }

        private void sfDataGridCal_AuditRecords_ItemsSourceChanged(object sender, Syncfusion.UI.Xaml.Grid.GridItemsSourceChangedEventArgs e)
        {

        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The column widths are derived from ActualWidth, so they must be renotified whenever
            // the size changes.
            RefreshView();
        }
    }
}
