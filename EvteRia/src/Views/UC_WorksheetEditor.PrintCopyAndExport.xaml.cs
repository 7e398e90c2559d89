/*
 * Handles the worksheet editor's context-menu and toolbar actions: preset sample names, audit
 * records, running logs, print preview, clipboard copy and paste, batch peak-chart printing, Excel
 * export and the standard curve. Copy actions call SetSortId on the worksheet, sort the selected
 * grid rows by SortId and write them to the clipboard, either as tab-separated name and mass or
 * volume lines or as JSON for whole rows. Paste actions read the clipboard and map its entries
 * onto rows by SortId, starting at the grid's SelectedItem. They refuse the paste if a target row
 * is running, then update the rows, call AssignDefaultETF_ETFX or insert new rows, and call
 * RefreshEditor. Printing first writes three header lines and a footer line onto the view model
 * held in Resources, then builds new print settings and opens the preview.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Syncfusion.UI.Xaml.Grid;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using EvteRia.Model;
using EvteRia.ViewModel;
using WelmeTia;
using WelmeTia.Devices;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Utilities;
using WelmeTia.WPFUI;
using ProgressBar = System.Windows.Controls.ProgressBar;

namespace EvteRia.Views
{
    /// <summary>
    /// Interaction logic for UC_WorksheetEditor.xaml
    /// </summary>
    public partial class UC_WorksheetEditor : BaseUserControl
    {
        #region Common

        /// <summary>
        /// The clicked menu item's string Header is used as the preset sample name. If the sender
        /// is not a MenuItem or its header is not a string, nothing happens.
        /// </summary>
        private void InsertPresetSampleNames_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.Header is string s)
            {
                List<SyrelorWorksheetItem> selectedItems = [];
                // The selection is copied into a list, and the same list is used for the rename
                // and for the default assignment. Cast expects every selected item to be a
                // SyrelorWorksheetItem.
                selectedItems.AddRange(sfDataGridWorksheetItems.SelectedItems.Cast<SyrelorWorksheetItem>());
                ChangeSampleNameOfSelectedRowsToPresetSampleName(selectedItems, s);
                // Defaults are assigned after the rename, so they are based on the new preset
                // names.
                AssignDefaultETF_ETFX(selectedItems);
            }
        }

        private void ShowAuditRecordsForSelectedRowsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Passes a new list holding a copy of the current selection, not the grid's live
            // collection.
            ShowAuditRecordsForSelectedRows(new List<object>(sfDataGridWorksheetItems.SelectedItems));
        }

        private void ShowAllAuditRecordsForCurrentWorksheetMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ShowAllAuditRecordsForCurrentWorksheet();
        }

        private void ResetSelectedModifiedRowsToOriginalMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ResetSelectedModifiedRowsToOriginal(sfDataGridWorksheetItems.SelectedItems.ToList());            
        }

        private void hyperLinkMoreDetailsOfRunningSequence_Click(object sender, RoutedEventArgs e)
        {
            // The view is resolved from the application's service container and shown with the
            // editor's current theme.
            SequenceRunningDetailsView seqRunDetailsView = App.GetService<SequenceRunningDetailsView>();
            seqRunDetailsView.ShowSequenceRunningDetails(CurrentTheme);
        }

        private void hyperLinkCopyRunningLogsToClipboard_Click(object sender, RoutedEventArgs e)
        {
            // Without a loaded worksheet the click is ignored. Whitespace-only log text counts as
            // no data, so the user gets a warning and the clipboard is left untouched.
            if (CurrentWorksheetLocal == null) return;
            string allLogsAsText = CurrentWorksheetLocal.GetAllRunningLogsAsString();
            if (string.IsNullOrWhiteSpace(allLogsAsText))
            {
                System.Windows.MessageBox.Show($"There is no running log available for the current worksheet.", "No Data", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            System.Windows.Clipboard.SetText(allLogsAsText);
            System.Windows.MessageBox.Show($"All the running log of the current worksheet has been copied to the system clipboard.", "Copied", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void hyperLinkCopyCalibrationImportingHistoryToClipboard_Click(object sender, RoutedEventArgs e)
        {
            // Follows the same pattern as the running-log copy: return silently without a
            // worksheet, warn when the history text is blank, otherwise copy it and confirm.
            if (CurrentWorksheetLocal == null) return;
            string allCalibrationImportingHistoryAsText = CurrentWorksheetLocal.GetAllCalibrationImportingHistoryAsString();
            if (string.IsNullOrWhiteSpace(allCalibrationImportingHistoryAsText))
            {
                System.Windows.MessageBox.Show($"There is no calibration importing history available for the current worksheet.", "No Data", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            System.Windows.Clipboard.SetText(allCalibrationImportingHistoryAsText);
            System.Windows.MessageBox.Show($"All the calibration importing history of the current worksheet have been copied to the system clipboard.", "Copied", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        #endregion

        #region Printing
        
        /// <summary>
        /// The footer height of 20 is the base unit. The header uses three times this, 60, so it
        /// has room for HeaderText1 to HeaderText3.
        /// </summary>
        private static int FooterHeightForPrinting => 20;
        
        private static int HeaderHeightWithDescriptionForPrinting => FooterHeightForPrinting * 3;

        /// <summary>
        /// Shown in the printed header when the operator name is blank. The description reuses it.
        /// </summary>
        private static string EmptyOperatorName => "None";

        private static string EmptyDescription => EmptyOperatorName;

        /// <summary>
        /// Blank instrument numbers and missing calibration values both print as "N/A".
        /// </summary>
        private static string EmptyInstrumentNumber => EmptyCalibration;

        private static string EmptyCalibration => "N/A";

        /// <summary>
        /// Three spaces separate the fields placed on one header line.
        /// </summary>
        private static string PrintHeaderFooterSeparator => "   ";

        private static int PrintTemperaturePrecision => 2;

        /// <summary>
        /// Produces the format string "F2", so a temperature of 25.456 prints as "25.46".
        /// </summary>
        private static string PrintTemperatureDoubleToString => $"F{PrintTemperaturePrecision}";
       
        /// <summary>
        /// This is used for showing print layout by using syncfusion control.
        /// </summary>
        public void PrintWorksheet()
        {
            // Returns silently if the "ViewModel" resource is not a UC_WorksheetEditorViewModel or
            // no worksheet is loaded. The header and footer strings below are written onto that
            // view model.
            if (Resources["ViewModel"] is not UC_WorksheetEditorViewModel viewModel || CurrentWorksheetLocal == null) return;
            // The "Imported Calibration:" prefix goes at the start of HeaderText2 only when the
            // worksheet uses an imported calibration. Otherwise that line starts with a space.
            string importedString = CurrentWorksheetLocal.IsUsingImportedCalibration ? $"Imported Calibration:" : string.Empty;
            // The footer text holds the print time and ends with " - ".
            viewModel.FooterText = $"Printed on {SystemTools.LogDate_DTS(DateTimeOffset.Now)} - ";
            string operatorName = string.IsNullOrWhiteSpace(CurrentWorksheetLocal.Operator) ? $"{EmptyOperatorName}" : $"{CurrentWorksheetLocal.Operator.Trim()}";
            string description = string.IsNullOrWhiteSpace(CurrentWorksheetLocal.Description) ? $"{EmptyDescription}" : $"{CurrentWorksheetLocal.Description.Trim()}";
            string instrumentNumber = string.IsNullOrWhiteSpace(CurrentWorksheetLocal.SerialNumberOfInstrument) ? $"{EmptyInstrumentNumber}" : $"{CurrentWorksheetLocal.SerialNumberOfInstrument.Trim()}";
            // All three calibration fields start as "N/A". They are replaced only when a primary
            // species calibration result exists and is valid.
            string cf = $"{EmptyCalibration}";
            string cfSd = $"{EmptyCalibration}";
            string cfRsd = $"{EmptyCalibration}";
            // Both temperatures are always formatted, but they appear in the header only for
            // gaseous methods.
            string sourceTemp = $"{CurrentWorksheetLocal.SourceTemperature_Gaseous.ToString(PrintTemperatureDoubleToString)}";
            string syringeTemp = $"{CurrentWorksheetLocal.SyringeTemperature_Gaseous.ToString(PrintTemperatureDoubleToString)}";
            if (CurrentWorksheetLocal.PrimarySpeciesCalibrationResult != null && CurrentWorksheetLocal.PrimarySpeciesCalibrationResult.IsValidCalibrationResult)
            {
                cf = $"{CurrentWorksheetLocal.PrimarySpeciesCalibrationResult.MeanCalibrationFactorString}";
                cfSd = $"{CurrentWorksheetLocal.PrimarySpeciesCalibrationResult.StandardDeviationOfCalibrationFactorsString}";
                cfRsd = $"{CurrentWorksheetLocal.PrimarySpeciesCalibrationResult.RecoveryOfStandardDeviationOfCalibrationFactorsString}";
            }

            viewModel.HeaderText1 = $"Method: {MethodFriendlyName} - " +
                                    $"Worksheet: {CurrentWorksheetLocal.SyrelorWorksheetName}";
            // For example, a non-imported, invalid calibration gives " Cal. Factor:   N/A   C.F.
            // SD: N/A   C.F. RSD%: N/A".
            viewModel.HeaderText2 = $"{importedString} Cal. Factor:   {cf}{PrintHeaderFooterSeparator}C.F. SD: {cfSd}{PrintHeaderFooterSeparator}C.F. RSD%: {cfRsd}";
            if (CurrentWorksheetLocal.IsGaseousMethod)
            {
                viewModel.HeaderText2 += $"{PrintHeaderFooterSeparator}Source Temp: {sourceTemp}°C{PrintHeaderFooterSeparator}Syringe Temp: {syringeTemp}°C";
            }
            viewModel.HeaderText3 = $"Instrument No.: {instrumentNumber}{PrintHeaderFooterSeparator}Operator: {operatorName}{PrintHeaderFooterSeparator}Description: {description}";

            // Fresh print settings are built on every call: landscape, all columns fitted to one
            // page, and headers repeated. The header and footer heights match the 60 and 20
            // computed above.
            sfDataGridWorksheetItems.PrintSettings = new PrintSettings()
            {
                PrintManagerBase = new CustomPrintManager(sfDataGridWorksheetItems),
                AllowRepeatHeaders = true,
                PrintPageOrientation = Syncfusion.UI.Xaml.Grid.PrintOrientation.Landscape,
                PrintScaleOption = Syncfusion.UI.Xaml.Grid.PrintScaleOptions.FitAllColumnsonOnePage,
                CanPrintStackedHeaders = true,
                PrintPageHeaderHeight = HeaderHeightWithDescriptionForPrinting,
                PrintPageHeaderTemplate = Resources["PageHeaderTemplate"] as DataTemplate,
                PrintPageFooterHeight = FooterHeightForPrinting,
                PrintPageFooterTemplate = Resources["PageFooterTemplate"] as DataTemplate
            };

            // When there is no main window, no preview is shown at all.
            Window? mainWindow = System.Windows.Application.Current.MainWindow;
            if (mainWindow != null)
            {
                // The current state and size are saved. The window is shown normal at 800×600
                // while the preview is up, then size and state are restored.
                WindowState windowState = mainWindow.WindowState;
                double mainWindowWidth = mainWindow.Width;
                double mainWindowHeight = mainWindow.Height;

                mainWindow.WindowState = WindowState.Normal;
                mainWindow.Width = 800;
                mainWindow.Height = 600;

                try
                {
                    // Any exception from the preview is reported in a message box. Because the
                    // catch does not return, the window's saved size and state are still restored
                    // afterwards.
                    sfDataGridWorksheetItems.ShowPrintPreview();
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show($"Failed to show print preview of the worksheet.\n\nInformation: {e.Message}", "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                // Width and height are restored while the window is still Normal, and the saved
                // state is applied last.
                mainWindow.Width = mainWindowWidth;
                mainWindow.Height = mainWindowHeight;
                mainWindow.WindowState = windowState;
            }
        }

        #endregion

        #region Copy and Paste
        
        private void DataGrid_QueryRowHeight(object sender, Syncfusion.UI.Xaml.Grid.QueryRowHeightEventArgs e)
        {
            // The auto height is measured with gridRowResizingOptions. It replaces the default
            // only when it exceeds 24, so a measured 40 gives a 40-high row while a measured 18
            // keeps the grid's default.
            if (sfDataGridWorksheetItems.GridColumnSizer.GetAutoRowHeight(e.RowIndex, gridRowResizingOptions, out double height, false) &&
                height > 24)
            {
                e.Height = height;
                e.Handled = true;
            }
        }
        /// <summary>
        /// A fixed token is written in place of a blank sample name when copying. Paste recognises
        /// it and turns it back into a blank name, and it keeps the name field from being dropped
        /// when the line is split.
        /// </summary>
        private static string PlaceHolderOfBlankSampleNameForCopyPaste => "c39fc706-aa6c-4148-9069-e43bb024ec86";

        /// <summary>
        /// Copy and output data to clipboard in form of single cell per row
        /// Note that it is only applicable for sample name and sample mass.
        /// </summary>
        private void CopySampleNameAndSampleMassOrVolumeToClipboardMenuItem()
        {
            // Copying needs a loaded worksheet with at least one item and a non-null selection.
            if (CurrentWorksheetLocal == null || sfDataGridWorksheetItems.SelectedItems == null || CurrentWorksheetLocal.Items.Count < 1)
            {
                return;
            }

            // Refreshes SortId so the sort below writes rows in table order, not in the order they
            // appear in SelectedItems.
            CurrentWorksheetLocal.SetSortId();

            List<SyrelorWorksheetItem> rows = sfDataGridWorksheetItems.SelectedItems.Where(a => a is SyrelorWorksheetItem).Cast<SyrelorWorksheetItem>().ToList();
            if (rows.Count < 1) return;

            rows.Sort((SyrelorWorksheetItem x, SyrelorWorksheetItem y) =>
            {
                // Nulls would sort first, though the Where filter above already removes non-row
                // items.
                if (x == null && y == null) return 0;
                if (x == null) return -1;
                if (y == null) return 1;
                return x.SortId.CompareTo(y.SortId);
            });

            StringBuilder newClipboardData = new StringBuilder();
            foreach (SyrelorWorksheetItem rowData in rows)
            {               
                // Each row becomes one line of "name<TAB>value". For example, a row named "Std 1"
                // with mass 0.5 becomes "Std 1\t0.5". Aqueous methods write the sample mass and
                // other methods the gaseous sample volume, using default number formatting.
                string sampleName = string.IsNullOrWhiteSpace(rowData.SampleName) ? PlaceHolderOfBlankSampleNameForCopyPaste : $"{rowData.SampleName.Trim()}";
                string sampleMass = IsAqueousMethod ? $"{rowData.SampleMass_Aqueous}" : $"{rowData.SampleVolume_Gaseous}";
                newClipboardData.AppendLine($"{sampleName}\t{sampleMass}");
            }
            
            if (newClipboardData.Length > 0)
            {
                try
                {
                    // Clipboard failures are caught and shown instead of propagating out of the
                    // handler.
                    System.Windows.Clipboard.SetText(newClipboardData.ToString());
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show($"Failed to copy sample name and sample mass/volume to clipboard.\n\nInformation: {e.Message}", "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void PasteSampleNameAndSampleMassOrVolumeFromClipboardMenuItem()
        {
            string newClipboardData = System.Windows.Clipboard.GetText();
            if (string.IsNullOrWhiteSpace(newClipboardData)) 
            {
                System.Windows.MessageBox.Show("There is no data in the clipboard.","No Data",MessageBoxButton.OK,MessageBoxImage.Warning);
                return; 
            }

            // Empty lines are removed, so blank lines in the clipboard do not take up a target
            // row.
            string[] lines = newClipboardData.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

            if (lines.Length < 1)
            {
                return;
            }

            ReadOnlyCollection<SyrelorWorksheetItem>? items = CurrentWorksheetLocal?.Items;

            // Nothing is pasted without a worksheet that has items and a non-null selection.
            if (CurrentWorksheetLocal == null || sfDataGridWorksheetItems.SelectedItems == null || items == null || items.Count < 1)
            {
                return;
            }

            // SortId must be current before it is used below to pick the target rows.
            CurrentWorksheetLocal.SetSortId();

            // The operator name is checked before any row is touched, because the audit records
            // written for finished rows use it. Focus moves to the operator box so the user can
            // fill it in.
            if (string.IsNullOrWhiteSpace(CurrentWorksheetLocal.Operator))
            {
                System.Windows.MessageBox.Show($"The name of the current operator is required for pasting sample name and sample mass/volume.\n\nPlease input the name of the current operator.", "Operator Name is Empty", MessageBoxButton.OK, MessageBoxImage.Warning);
                textBoxExtOperator.Focus();
                return;
            }

            // The grid's SelectedItem anchors the paste. The first clipboard line goes to that row
            // and the rest follow in SortId order.
            if (sfDataGridWorksheetItems.SelectedItem is not SyrelorWorksheetItem selectedRowData)
            {
                return;
            }

            int firstInsertSortId = selectedRowData.SortId;
            int maxSortId = items[items.Count - 1].SortId;

            // With the first row at 3 and the last at 10, 5 lines give a last target of 3+5-1=7.
            // 10 lines exceed 10-3=7, so the target is capped at 10 and the extra lines are
            // ignored.
            int lastInsertSortId = lines.Length > maxSortId - firstInsertSortId ? maxSortId : firstInsertSortId + lines.Length - 1;

            List<SyrelorWorksheetItem> targetRows = items.Where(a => a != null && a.SortId >= firstInsertSortId && a.SortId <= lastInsertSortId).ToList();

            // A single running row in the range cancels the whole paste before any row changes.
            if (targetRows.Exists(a => a.IsRunning))
            {
                System.Windows.MessageBox.Show($"There is at least one 'Running' sample row in the targeted sample rows.\n\nUpdating sample name and sample mass/volume for 'Running' sample row is not allowed.", "Cannot Proceed", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            for (int i = 0; i < Math.Min(targetRows.Count, lines.Length); i++)
            {
                // Tabs act as separators when the line has one, otherwise spaces do, and empty
                // fields are dropped. A blank
                // name would otherwise vanish and shift the mass or volume into the name field,
                // which is why copy writes a placeholder for it.
                string[] clipboardRow = lines[i].Split(lines[i].Contains('\t') ? new string[] { "\t" } : new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);

                // A line with fewer than two fields is skipped. It still uses up its row, because
                // i indexes both the lines and the target rows.
                if (clipboardRow.Length < 2) continue;

                string sampleName = clipboardRow[0];
                // The copy token and blank names both map back to a single space.
                if (string.IsNullOrWhiteSpace(sampleName) || sampleName.Equals(PlaceHolderOfBlankSampleNameForCopyPaste))
                {
                    sampleName = " ";//Note that it is not String.Empty.
                }
                else
                {
                    sampleName = sampleName.Trim();
                }

                // The value starts as the default mass or volume. It is replaced only by a
                // successful parse greater than zero, so "abc", "0" or "-2" all leave the default.
                double parsedDouble = IsAqueousMethod ? SyrelorWorksheetItem.DefaultSampleMass_Aqueous : SyrelorWorksheetItem.DefaultSampleVolume_Gaseous;
                if (StringTools.TryParseDoubleWithOrWithoutCulture(clipboardRow[1], out double perhapsParsedSampleMassOrSampleVolume)
                    && perhapsParsedSampleMassOrSampleVolume > 0.0)
                {
                    parsedDouble = perhapsParsedSampleMassOrSampleVolume;
                }
                SyrelorWorksheetItem targetRow = targetRows[i];
                // Only finished rows get audit records. Each record stores the old and new value,
                // so it must be written before the row is overwritten below.
                if (targetRow.IsFinished)
                {
                    CurrentWorksheetLocal.AddAnAuditRecord(targetRow.SyrelorWorksheetItemId, CurrentWorksheetLocal.Operator.ToString(), ColumnHeaderText_SampleName, targetRow.SampleName, sampleName);
                    if (IsAqueousMethod)
                    {
                        CurrentWorksheetLocal.AddAnAuditRecord(targetRow.SyrelorWorksheetItemId, CurrentWorksheetLocal.Operator.ToString(), ColumnHeaderText_SampleMass, targetRow.SampleMass_Aqueous.ToString(), parsedDouble.ToString());
                    }
                    else
                    {
                        CurrentWorksheetLocal.AddAnAuditRecord(targetRow.SyrelorWorksheetItemId, CurrentWorksheetLocal.Operator.ToString(), ColumnHeaderText_SampleVolume, targetRow.SampleVolume_Gaseous.ToString(), parsedDouble.ToString());
                    }
                }
                targetRows[i].SampleName = sampleName;
                if (IsAqueousMethod)
                {
                    targetRows[i].SampleMass_Aqueous = parsedDouble;
                }
                else
                {
                    targetRows[i].SampleVolume_Gaseous = parsedDouble;
                }
            }
            
            // Default ETF/ETFX assignment runs once over all target rows, and the editor refreshes
            // only after every row is updated.
            AssignDefaultETF_ETFX(targetRows);
            RefreshEditor();
        }

        private void CopyAllRowDataToClipboard()
        {
            // Uses the same selection rules and SortId ordering as the name and mass copy.
            if (CurrentWorksheetLocal == null || sfDataGridWorksheetItems.SelectedItems == null || CurrentWorksheetLocal.Items.Count < 1)
            {
                return;
            }

            CurrentWorksheetLocal.SetSortId();

            List<SyrelorWorksheetItem> rows = sfDataGridWorksheetItems.SelectedItems.Where(a => a is SyrelorWorksheetItem).Cast<SyrelorWorksheetItem>().ToList();
            if (rows.Count < 1) return;

            rows.Sort((SyrelorWorksheetItem x, SyrelorWorksheetItem y) =>
            {
                if (x == null && y == null) return 0;
                if (x == null) return -1;
                if (y == null) return 1;
                return x.SortId.CompareTo(y.SortId);
            });

            // The sorted rows are serialised as JSON, together with whether the method is aqueous.
            // PasteAllRowDataFromClipboard reads this same format back.
            CopyPasteAllRowDataForWorksheetEditor copyPasteData = new CopyPasteAllRowDataForWorksheetEditor(rows, IsAqueousMethod);
            System.Windows.Clipboard.SetText(copyPasteData.ToJson());
        }

        private void PasteAllRowDataFromClipboard()
        {
            #region Warning

            string featureName = EvteRia.Localization.lang.SpreadsheetPanel_Worksheet_ContextMenuItem_PasteOverwriteAllRowDataFromClipBoard;
            // The paste stops as soon as the license check returns continueOrNot as true.
            CheckLicenseStatus(false, featureName, false, string.Empty, true, out bool continueOrNot);
            if (continueOrNot) return;

            #endregion

            // Clipboard text that does not deserialise, or holds no rows, produces a warning.
            CopyPasteAllRowDataForWorksheetEditor? clipboardData = CopyPasteAllRowDataForWorksheetEditor.FromJson(System.Windows.Clipboard.GetText());
            if (clipboardData == null || clipboardData.Rows.Count < 1)
            {
                System.Windows.MessageBox.Show($"There is no valid data in the clipboard for pasting all row data.", "No Data", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ReadOnlyCollection<SyrelorWorksheetItem>? items = CurrentWorksheetLocal?.Items;
            // The grid's ItemsSource must be a List<SyrelorWorksheetItem>; otherwise the paste
            // returns without a message.
            var itemsSource = sfDataGridWorksheetItems.ItemsSource as List<SyrelorWorksheetItem>;

            if (CurrentWorksheetLocal == null || itemsSource == null || sfDataGridWorksheetItems.SelectedItems == null || items == null || items.Count < 1)
            {
                return;
            }

            CurrentWorksheetLocal.SetSortId();

            List<SyrelorWorksheetItem> targetRows = [];

            // When no rows are selected, every clipboard row is added as a new row and no existing
            // row is overwritten.
            bool isInsertingAfterLastRow = sfDataGridWorksheetItems.SelectedItems.Count == 0;

            int cloneDataRowCount = clipboardData.Rows.Count;

            bool requireToAddNewRows = false;
            int remainingRowCountToBeAddedTowardTheEndOfTable = 0;

            if (!isInsertingAfterLastRow)
            {
                SyrelorWorksheetItem? firstSelectedRow = sfDataGridWorksheetItems.SelectedItem as SyrelorWorksheetItem;
                if (firstSelectedRow != null)
                {
                    int rowCounter = 0;
                    int firstInsertSortId = firstSelectedRow.SortId;
                    int maxSortId = items[items.Count - 1].SortId;

                    // For example, starting at SortId 8 with a maximum of 10 and 5 clipboard rows:
                    // 5 > 10-8+1 = 3, so 2 rows remain to be added.
                    requireToAddNewRows = cloneDataRowCount > maxSortId - firstInsertSortId + 1;
                    if (requireToAddNewRows)
                    {
                        remainingRowCountToBeAddedTowardTheEndOfTable = cloneDataRowCount - (maxSortId - firstInsertSortId + 1);
                    }

                    for (int sortId = firstInsertSortId; sortId <= maxSortId; sortId++)
                    {
                        // Rows are looked up by SortId one at a time. A missing SortId is skipped
                        // without counting toward the clipboard row count.
                        SyrelorWorksheetItem? row = items.FirstOrDefault(a => a != null && a.SortId == sortId);
                        if (row != null)
                        {
                            targetRows.Add(row);
                            rowCounter++;
                        }

                        if (rowCounter >= cloneDataRowCount) break;
                    }
                }
                else
                {
                    // When there is a selection but SelectedItem is not a row, the paste falls
                    // back to adding every clipboard row as a new row.
                    isInsertingAfterLastRow = true;
                }
            }

            if (isInsertingAfterLastRow)
            {
                requireToAddNewRows = true;
                remainingRowCountToBeAddedTowardTheEndOfTable = cloneDataRowCount;
            }            

            // Overwriting all row data is refused for both running and finished rows, whereas the
            // name and mass paste allows finished rows with audit records. Rows about to be added
            // are not checked.
            if (targetRows.Exists(a => a.IsRunning || a.IsFinished))
            {
                System.Windows.MessageBox.Show($"There is a 'Running' or 'Finished' sample row in the targeted sample rows.\n\nUpdating row data for 'Running' or 'Finished' sample row is not allowed.", "Cannot Proceed", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            List<CopyPasteAllRowDataForWorksheetEditorEntry> remainingPastedItems = [];
            if (requireToAddNewRows)
            {
                for (int i = 0; i < remainingRowCountToBeAddedTowardTheEndOfTable; i++)
                {
                    // The extra entries are the tail of the clipboard rows. With 5 rows and 2
                    // remaining, indices 5-2+0=3 and 4 are taken.
                    CopyPasteAllRowDataForWorksheetEditorEntry entry = clipboardData.Rows[cloneDataRowCount - remainingRowCountToBeAddedTowardTheEndOfTable + i];
                    remainingPastedItems.Add(entry);
                }
            }

            int targetRowCounter = 0;
            foreach (SyrelorWorksheetItem row in targetRows)
            {
                // Clipboard rows are applied in order to the collected target rows, starting at
                // index 0.
                UpdateWorksheetItemFromCopyPasteAllRowDataForWorksheetEditorEntry(row, clipboardData.Rows[targetRowCounter]);
                
                targetRowCounter++;
                if (targetRowCounter == cloneDataRowCount) break;
            }

            foreach (CopyPasteAllRowDataForWorksheetEditorEntry entry in remainingPastedItems)
            {
                // Each leftover clipboard entry is passed to the insert method in clipboard order,
                // with the arguments -1 and false.
                InsertRowFromCopyPasteAllRowDataForWorksheetEditorEntry(entry, -1, false);
            }
            
            RefreshEditor();
        }

        #endregion

        #region Print Chart

        private async void PrintPeakChartForMultipleSelectedSampleRows_Click(object sender, RoutedEventArgs e)
        {
            #region Warning

            string featureName = EvteRia.Localization.lang.SpreadsheetPanel_Worksheet_ContextMenuItem_PrintPeakChartForMultipleSampleRows;
            CheckLicenseStatus(false, featureName, false, string.Empty, true, out bool continueOrNot);
            if (continueOrNot) return;

            #endregion

            // Selections larger than this count of 10 rows ask the user to confirm before
            // printing.
            const int batchNumber = 10;

            if (CurrentWorksheetLocal == null)
            {
                return;
            }
            if (sfDataGridWorksheetItems.SelectedItems.Count == 0) return;

            // Batch printing is refused while any worksheet is running.
            if (CurrentViewModel.IsAnyWorksheetRunning)
            {
                System.Windows.MessageBox.Show("Batch printing is not allowed when there is a running worksheet.", "A Worksheet is Currently Running", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }            

            if (sfDataGridWorksheetItems.SelectedItems.Count > batchNumber)
            {
                // The confirmation dialog defaults to Yes. Any answer other than Yes cancels the
                // print.
                MessageBoxResult result = System.Windows.MessageBox.Show(Window.GetWindow(this),
                    $"Printing peak chart of '{sfDataGridWorksheetItems.SelectedItems.Count}' sample rows " +
                    $"could take a couple of minutes to process depends on the complexity of particular sample." +
                    $"\n\n" +
                    $"Would you like to continue ?",
                    "Large Print Batch",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question, MessageBoxResult.Yes);

                if (result != MessageBoxResult.Yes) return;
            }

            BatchPrintingPeakOfMultipleSampleRowsView reviewAllPeakChartsDialogView = App.GetService<BatchPrintingPeakOfMultipleSampleRowsView>();
            // The selected rows are passed directly to the batch-printing view, and the handler
            // awaits its printing.
            await reviewAllPeakChartsDialogView.ShowAndPrintPeakChartOfMultipleSampleRows(CurrentTheme, CurrentWorksheetLocal, sfDataGridWorksheetItems.SelectedItems, CurrentViewModel);
        }
        #endregion

        #region Export

        private static string DescriptionOfXLSXFile => "Microsoft Excel Open XML Format Spreadsheet file";

        private static string ExtOfXLSXFile => "xlsx";

        /// <summary>
        /// Both export flags default to true. They are forwarded unchanged to the worksheet's own
        /// export, along with the sheet name "Summary".
        /// </summary>
        public void ExportWorksheetToExcel(bool isExportingHeaderOfQC_Cal = true,
            bool isExportingRowHeader = true)
        {
            if (CurrentWorksheetLocal == null)
            {
                return;
            }

            string worksheetName = CurrentWorksheetLocal.SyrelorWorksheetName;

            // The dialog proposes the worksheet name plus ".xlsx" (for example, "Run A.xlsx") and
            // shows only .xlsx files, starting in the user's Documents folder.
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog
            {
                AddExtension = true,
                FileName = worksheetName + "." + ExtOfXLSXFile,
                Title = "Export Method",
                Filter = $"{DescriptionOfXLSXFile}s (*.{ExtOfXLSXFile})" +
                         $"|*.{ExtOfXLSXFile}",
                DefaultExt = ExtOfXLSXFile,
                DefaultDirectory = SystemTools.GetPathOfMyDocuments()
            };

            // Cancelling the dialog or choosing a blank file name does nothing.
            if (dialog.ShowDialog() == true)
            {
                if (!string.IsNullOrWhiteSpace(dialog.FileName))
                {
                    // On success, the folder holding the new file is opened. On failure, the error
                    // text returned by the export is shown.
                    if (CurrentWorksheetLocal.ExportWorksheetToExcel(dialog.FileName, out string errorMsg,
                            isExportingHeaderOfQC_Cal, isExportingRowHeader, "Summary"))
                    {
                        SystemTools.OpenFolderInExplorer(Path.GetDirectoryName(dialog.FileName));
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(Window.GetWindow(this), $"Failed to export worksheet '{worksheetName}' to {DescriptionOfXLSXFile}." +
                                                        $"\n\n" +
                                                        $"Information: {errorMsg}",
                            "Failed",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }

            }
        }
        #endregion

        #region Show Standard Curve

        public void ShowStandardCurve()
        {
            // The view is resolved from the service container and given the theme, the current
            // worksheet and the reporting unit settings.
            ShowStandardCurveView standardCurveView = App.GetService<ShowStandardCurveView>();
            standardCurveView.ShowStandardCurve(CurrentTheme, CurrentWorksheetLocal, CurrentReportingUnitSettings);
        }
        #endregion
    }
}
