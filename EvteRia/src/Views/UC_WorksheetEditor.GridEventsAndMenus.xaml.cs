/*
 * Handles the worksheet editor's grid events and context-menu commands for sample rows.
 * CurrentCellBeginEdit decides whether a cell may be edited: rows that allow editing and the
 * Comment column pass, running rows are blocked, and finished rows may only change audit columns
 * once an operator name is set. For those rows it stores the value before the edit in
 * originalValueOfWorksheetAudit, which CurrentCellEndEdit compares with the new value to add an
 * audit record and recalculate the worksheet. KeyDown sets KeyDownForInputTyping around BeginEdit
 * so the begin-edit check can tell typing apart from other edit triggers. The menu handlers insert
 * rows, export peak data, and fill or clear sample positions, and most end with RefreshEditor so
 * the grid shows the change.
 */
using Microsoft.Win32;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Controls.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Input;
using EvteRia.ViewModel;
using WelmeTia.Devices;
using WelmeTia.Devices.AS;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.QC;
using WelmeTia.Devices.EvteRia.Worksheet;
using static WelmeTia.Devices.Types;
using WelmeTia.Utilities;

namespace EvteRia.Views
{
    public partial class UC_WorksheetEditor : BaseUserControl, IDisposable
    {
        #region SfDataGrid Event Handlers

        private void sfDataGridWorksheetItems_AutoGeneratingColumn(object sender, AutoGeneratingColumnArgs e)
        {
            e.Cancel = true;

            sfDataGridWorksheetItems.SelectedIndex = 0;
        }

        /// <summary>
        /// Any new items source rebuilds the editor through RefreshEditor.
        /// </summary>
        private void sfDataGridWorksheetItems_ItemsSourceChanged(object sender, GridItemsSourceChangedEventArgs e)
        {
            RefreshEditor();
        }

        private void sfDataGridWorksheetItems_RecordDeleting(object sender, RecordDeletingEventArgs e)
        {
            // The grid's event args are passed on so DeletingSelectedRows can act on the pending
            // delete; the Delete menu item calls the same method with null instead.
            DeletingSelectedRows((List<object>)e.Items, e);
        }

        private void sfDataGridWorksheetItems_RecordDeleted(object sender, RecordDeletedEventArgs e)
        {
        }

        private void sfDataGridWorksheetItems_ResizingColumns(object sender, ResizingColumnsEventArgs e)
        {
        }

        /// <summary>
        /// Editing is denied by default: every path that does not return early reaches the final
        /// e.Cancel = true. Only the worksheet grid with a loaded worksheet can ever start an edit.
        /// </summary>
        private void sfDataGridWorksheetItems_CurrentCellBeginEdit(object sender, CurrentCellBeginEditEventArgs e)
        {
            if (sender is SfDataGrid grid)
            {
                if (grid.Equals(sfDataGridWorksheetItems) && CurrentWorksheetLocal != null)
                {
                    if (grid.CurrentItem is SyrelorWorksheetItem worksheetItem)
                    {

                        // This test comes before the running check, so the Comment column stays
                        // editable even on a running or finished row, and so does any column of a
                        // row whose AllowEditing is true.
                        if (worksheetItem.AllowEditing || e.Column.MappingName.Equals(nameof(SyrelorWorksheetItem.Comment)))
                            return;

                        if (worksheetItem.IsRunning)
                        {
                            e.Cancel = true;
                            return;
                        }
                        else if (worksheetItem.IsFinished)
                        {
                            // For a finished row, only audit columns go on; any other column drops
                            // through to the final cancel.
                            if (SyrelorWorksheet.IsWorksheetAuditColumn(e.Column.MappingName))
                            {
                                // A blank or whitespace operator name stops the edit, because
                                // CurrentCellEndEdit records this name as the author of the audit
                                // entry.
                                if (string.IsNullOrWhiteSpace(CurrentWorksheetLocal.Operator))
                                {
                                    MessageBox.Show("The name of the current operator is required for making change of a finished sample row.\n\nPlease input the name of the current operator.", "Operator Name is Empty", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    e.Cancel = true;
                                    return;
                                }

                                #region Save Original Value for Audit Criteria

                                // The grid's column index is one higher than the position in
                                // Columns, so index 3 reads Columns[2]; index 0 has no matching
                                // column and leads to a cancel.
                                if (e.RowColumnIndex.ColumnIndex > 0)
                                {
                                    if (sfDataGridWorksheetItems.Columns.Count > (e.RowColumnIndex.ColumnIndex - 1))
                                    {
                                        string columnMappingName = sfDataGridWorksheetItems.Columns[e.RowColumnIndex.ColumnIndex - 1].MappingName;
                                        int rowIndex = e.RowColumnIndex.RowIndex;
                                        // ResolveToRecordIndex turns the visual row index into the
                                        // index of the record in View.Records, which is what
                                        // GetItemAt expects.
                                        int recordIndex = sfDataGridWorksheetItems.ResolveToRecordIndex(rowIndex);
                                        object record = sfDataGridWorksheetItems.View.Records.GetItemAt(recordIndex);
                                        if (record is SyrelorWorksheetItem)
                                        {
                                            // The cell's value is read by reflection through the
                                            // property named by the column's MappingName, and its
                                            // text is kept in originalValueOfWorksheetAudit until
                                            // CurrentCellEndEdit compares against it.
                                            PropertyInfo propertyInfo = record.GetType().GetProperty(columnMappingName);
                                            if (propertyInfo != null)
                                            {
                                                object value = propertyInfo.GetValue(record);
                                                // A null property value also ends at the cancel
                                                // below, so an audit column with no value cannot be
                                                // edited on a finished row.
                                                if (value != null)
                                                {
                                                    originalValueOfWorksheetAudit = value.ToString();
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                }

                                // Reached whenever the column, record or property cannot be
                                // resolved or the value is null; the edit is refused rather than
                                // allowed without an original value.
                                e.Cancel = true;
                                return;

                                #endregion
                            }
                        }
                    }
                    else
                    {
                        // Above is not matched, then check new added row 

                        if (KeyDownForInputTyping)
                        {
                            // The current item is not a worksheet row here; editing is allowed
                            // only when KeyDown started it by typing and nothing is selected,
                            // otherwise the final cancel applies.
                            if (grid.SelectedItem == null)
                            {
                                return;
                            }
                        }
                    }
                }
            }

            e.Cancel = true;
            return;
        }

        /// <summary>
        /// Runs after every cell edit and always ends with RefreshEditor, even when no worksheet is
        /// loaded. It first resolves the edited column's mapping name, then applies the SampleName
        /// follow-ups and the audit step for finished rows.
        /// </summary>
        private void sfDataGridWorksheetItems_CurrentCellEndEdit(object sender, CurrentCellEndEditEventArgs e)
        {
            if (CurrentWorksheetLocal != null)
            {
                if (sender is SfDataGrid grid)
                {
                    if (grid.CurrentItem is SyrelorWorksheetItem worksheetItem)
                    {
                        // Stays empty when the column index cannot be mapped, so it then never
                        // equals SampleName.
                        string columnMappingName = string.Empty;

                        if (e.RowColumnIndex.ColumnIndex > 0)
                        {
                            if (sfDataGridWorksheetItems.Columns.Count > (e.RowColumnIndex.ColumnIndex - 1))
                            {
                                columnMappingName = sfDataGridWorksheetItems.Columns[e.RowColumnIndex.ColumnIndex - 1].MappingName;
                            }
                        }

                        #region Auto Fill ETF and ETFX

                        if (columnMappingName == nameof(SyrelorWorksheetItem.SampleName))
                        {
                            SampleType_ETF_ETFX_Settings settings = CurrentSampleType_ETF_ETFX_Settings; //It is OK but not GetSampleType_ETF_ETFX_SettingsGeneric(), because reset CurrentSampleType_ETF_ETFX_Settings is not needed. 
                            AssignDefaultETF_ETFX(worksheetItem, settings);
                            // a renamed MD/MS/MSD row is checked against the worksheet (an invalid name gets marked)
                            ProcessCheckMD_MS_MSD_SampleRow(worksheetItem);

                            //No need to call RefreshEditor(); , calling it in the end of this function.
                        }

                        #endregion

                        #region Add Audit Record

                        // The audit step depends on the value CurrentCellBeginEdit stored in
                        // originalValueOfWorksheetAudit; that method only lets finished rows edit
                        // audit columns after storing it.
                        if (worksheetItem.IsFinished)
                        {
                            if (SyrelorWorksheet.IsWorksheetAuditColumn(columnMappingName))
                            {
                                if (e.RowColumnIndex.ColumnIndex > 0)
                                {
                                    if (sfDataGridWorksheetItems.Columns.Count > (e.RowColumnIndex.ColumnIndex - 1))
                                    {
                                        // Spaces are removed from the header text to form the
                                        // audited field name, so a header "Sample Name" is logged
                                        // as "SampleName".
                                        string columnHeaderText = sfDataGridWorksheetItems.Columns[e.RowColumnIndex.ColumnIndex - 1].HeaderText.Replace(" ", "");
                                        string columnMappingName_ = sfDataGridWorksheetItems.Columns[e.RowColumnIndex.ColumnIndex - 1].MappingName;
                                        int rowIndex = e.RowColumnIndex.RowIndex;
                                        int recordIndex = sfDataGridWorksheetItems.ResolveToRecordIndex(rowIndex);
                                        object record = sfDataGridWorksheetItems.View.Records.GetItemAt(recordIndex);
                                        if (record is SyrelorWorksheetItem)
                                        {
                                            PropertyInfo propertyInfo = record.GetType().GetProperty(columnMappingName_);
                                            if (propertyInfo != null)
                                            {
                                                object value = propertyInfo.GetValue(record);
                                                // A null new value skips auditing altogether, even
                                                // when the original value was not blank.
                                                if (value != null)
                                                {
                                                    string newValue = value.ToString();
                                                    bool needAudit = false;
                                                    // Both blank means no audit. Exactly one blank means
                                                    // an audit, for example "" to "5". Otherwise the
                                                    // audit depends on an ordinal, case-sensitive text
                                                    // compare, so "10" to "10.0" is audited as a change.
                                                    if (string.IsNullOrWhiteSpace(newValue) && string.IsNullOrWhiteSpace(originalValueOfWorksheetAudit))
                                                    {
                                                        needAudit = false;
                                                    }
                                                    else if (string.IsNullOrWhiteSpace(newValue) || string.IsNullOrWhiteSpace(originalValueOfWorksheetAudit))
                                                    {
                                                        needAudit = true;
                                                    }
                                                    else
                                                    {
                                                        needAudit = newValue.Equals(originalValueOfWorksheetAudit) ? false : true;
                                                    }
                                                    if (needAudit)
                                                    {
                                                        // The audit entry carries the operator name, the
                                                        // header-based field name, the old and new text, and
                                                        // the visual row index.
                                                        AddAuditRecord(worksheetItem, CurrentWorksheetLocal.Operator.ToString(), columnHeaderText, originalValueOfWorksheetAudit, newValue, e.RowColumnIndex.RowIndex);

                                                        // The whole worksheet is recalculated after each
                                                        // audited change; the QC actions and conditions
                                                        // returned are not used here.
                                                        CurrentWorksheetLocal.ReCalculateAll(out IQcActions qcActions, out IQcConditions qcCondition, out _);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                        #endregion

                }
            }

            RefreshEditor();
        }

        /// <summary>
        /// Replaces the grid's blank new-row object with one built by CreateWorksheetItem using the
        /// editor's default volumes, mass, dilution, digest volume and BrCl level, keeping only the
        /// sample name typed so far. If CreateWorksheetItem returns null, the grid keeps its own
        /// object.
        /// </summary>
        private void sfDataGridWorksheetItems_AddNewRowInitiating(object sender, AddNewRowInitiatingEventArgs e)
        {
            if (CurrentWorksheetLocal == null)
                return;

            if (e.NewObject is SyrelorWorksheetItem currentWorksheetItem)
            {
                string SampleName = currentWorksheetItem.SampleName;
                SyrelorWorksheetItem newWorksheetItem = CreateWorksheetItem(SampleName, null, this.DefaultAutoFillVolume, this.DefaultAutoFillVolume, SyrelorWorksheetItem.DefaultSampleMass_Aqueous, SyrelorWorksheetItem.DefaultExternalDilutionFactor, SyrelorWorksheetItem.DefaultDigestVolume, CurrentWorksheetLocal.DefaultAutoFillBrClLevelDoubleValue_Aqueous);
                if (newWorksheetItem != null)
                {
                    // The new row gets the view model's current custom sample-name prefix list
                    // before ETF and ETFX are assigned.
                    newWorksheetItem.SetCustomSampleNamePrefixList(CurrentViewModel.CurrentSampleNamePrefixList);

                    AssignDefaultETF_ETFX(newWorksheetItem, CurrentSampleType_ETF_ETFX_Settings); //Not GetSampleType_ETF_ETFX_SettingsGeneric(), because reset CurrentSampleType_ETF_ETFX_Settings is not needed.

                    // This aboe is to prevent assigning equal ETF, ETFX for multiple sample.

                    e.NewObject = newWorksheetItem;
                }
            }
        }

        /// <summary>
        /// Once a row passes validation, its sample name is handed to
        /// ProcessAutoCompleteSampleName.
        /// </summary>
        private void sfDataGridWorksheetItems_RowValidated(object sender, RowValidatedEventArgs e)
        {
            if (e.RowData is SyrelorWorksheetItem validatedWorksheetItem)
            {
                ProcessAutoCompleteSampleName(validatedWorksheetItem.SampleName);
            }
        }

        /// <summary>
        /// True only while KeyDown is calling BeginEdit, so CurrentCellBeginEdit can tell an edit
        /// started by typing from other edit triggers.
        /// </summary>
        private bool KeyDownForInputTyping { get; set; } = false;

        /// <summary>
        /// Any key except Enter starts editing the current cell when it is not already in edit
        /// mode, so typing goes straight into the cell; Enter is left to the grid's own handling.
        /// </summary>
        private void sfDataGridWorksheetItems_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is SfDataGrid sfDataGrid)
            {
                if (e.Key == Key.Enter)
                    return;

                try
                {
                    if ((sfDataGrid.SelectionController != null) //make sure that selection is controlled by SelectionController
                        && (sfDataGrid.SelectionController.CurrentCellManager != null) //check that the current cell manager() is not null
                        && (sfDataGrid.SelectionController.CurrentCellManager.CurrentCell != null) //check if current cell is not null
                        && (!sfDataGrid.SelectionController.CurrentCellManager.CurrentCell.IsEditing)) // check if the datagrid in not edit mode
                    {
                        // The flag is set only for the length of the BeginEdit call, so a
                        // begin-edit raised during that call sees it as true.
                        KeyDownForInputTyping = true;
                        sfDataGrid.SelectionController.CurrentCellManager.BeginEdit();
                        KeyDownForInputTyping = false;
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        #endregion

        #region SfTextBoxExt Event Handlers

        /// <summary>
        /// Selecting all text on focus lets a newly typed position replace the old one instead of
        /// being appended to it.
        /// </summary>
        private void SfTextBoxExt_SamplePosition_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is SfTextBoxExt sfTextBoxExt)
            {
                sfTextBoxExt.SelectAll(); //auto select all text when press Enter to input selected postion directly
            }
        }

        #endregion

        #region Menu Items

        private void OpenRowDetailsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            OpenSampleRowDetails();
        }

        private void PeakChartMenuItem_Click(object sender, RoutedEventArgs e)
        {
            OpenPeakChartForNonOverlappedTwoRows();
        }

        private void PeakChartOverlapTwoRowsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            OpenPeakChartForOverlappedTwoRows();
        }

        /// <summary>
        /// Exports the selected row's peak data as text and opens the saved file in Notepad. It
        /// only runs when the grid's items source is a List&lt;SyrelorWorksheetItem&gt;, and stops
        /// with a warning when the export text is blank.
        /// </summary>
        private void PeakDataMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (sfDataGridWorksheetItems.SelectedItem is SyrelorWorksheetItem worksheetItem)
            {
                if (CurrentWorksheetLocal is SyrelorWorksheet wsl)
                {
                    if (sfDataGridWorksheetItems.ItemsSource is List<SyrelorWorksheetItem> itemsSource)
                    {
                        // The row number uses reference equality; if the row is not found the
                        // index is -1 and the name shows 000.
                        int indexItem = itemsSource.FindIndex(a => a == worksheetItem);

                        string content = worksheetItem.ExportToSyrelorRAW();

                        if (string.IsNullOrWhiteSpace(content))
                        {
                            MessageBox.Show("There is no peak data in the selected sample row.", "No Data", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }

                        // D3 pads the one-based row number, so worksheet "WS1", third row, sample
                        // "A" gives "WS1 - 003 - A".
                        string exportPeakDataDefaultFileName = $"{wsl.SyrelorWorksheetName} - {indexItem + 1:D3} - {worksheetItem.SampleName}"; //SampleName could be blank
                        string exportPeakDataDefaultFullFileName = exportPeakDataDefaultFileName + "." + worksheetItem.DefaultFileNameExtensionOfData;
                        // Characters that are invalid in a file name are replaced with '_' after
                        // the extension is added, so a sample name containing '/' still yields a
                        // usable default name.
                        exportPeakDataDefaultFullFileName = SystemTools.ReplaceInvalidCharsForPathAndFilename(exportPeakDataDefaultFullFileName, '_');

                        SaveFileDialog saveFileDialog = new SaveFileDialog
                        {
                            AddExtension = true,
                            FileName = exportPeakDataDefaultFullFileName,
                            Title = $"Export Readings",
                            Filter = $"RAW files (*.{worksheetItem.DefaultFileNameExtensionOfData})" +
                                     $"|*.{worksheetItem.DefaultFileNameExtensionOfData}",
                            DefaultExt = worksheetItem.DefaultFileNameExtensionOfData, //this overrides file type for saving
                            DefaultDirectory = SystemTools.GetPathOfMyDocuments() //Keep last directory, and it will default to my documents when restarts
                        };

                        if (saveFileDialog.ShowDialog() == true)
                        {
                            try
                            {
                                // WriteAllText overwrites any existing file; a failure here or
                                // while launching Notepad is reported in the message box below.
                                System.IO.File.WriteAllText(saveFileDialog.FileName, content);

                                var psi = new ProcessStartInfo
                                {
                                    UseShellExecute = true,
                                    FileName = "notepad",
                                    Arguments = saveFileDialog.FileName,
                                    WindowStyle = ProcessWindowStyle.Normal
                                };

                                Process.Start(psi);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show($"Failed to export readings for sample: '{exportPeakDataDefaultFileName}'." + $"\n\n" +
                                                $"Information: {ex.Message}", "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                    }
                }
            }
        }

        private void StandardCurveMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ShowStandardCurve();
        }

        /// <summary>
        /// Inserts one row at the selected index with the editor's default values. The final
        /// argument is true here, while the clipboard import passes false and calls RefreshEditor
        /// once after its loop.
        /// </summary>
        private void InsertRowMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentWorksheetLocal == null)
                return;

            InsertRows(numberOfRows: 1, null, null, sfDataGridWorksheetItems.SelectedIndex, this.DefaultAutoFillVolume, this.DefaultAutoFillVolume, SyrelorWorksheetItem.DefaultSampleMass_Aqueous,
                                            SyrelorWorksheetItem.DefaultExternalDilutionFactor, SyrelorWorksheetItem.DefaultDigestVolume, CurrentWorksheetLocal.DefaultAutoFillBrClLevelDoubleValue_Aqueous, CurrentSampleType_ETF_ETFX_Settings, true);
        }

        /// <summary>
        /// Checks the license and stops if aborted. It then lets the insert dialog set the row
        /// count and edit the defaults by reference, and inserts that many rows at the selected
        /// index.
        /// </summary>
        private void InsertMultipleRowsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentWorksheetLocal == null)
                return;

            string notSupportingFeatureName = EvteRia.Localization.lang.SpreadsheetPanel_Worksheet_ContextMenuItem_InsertRows;
            CheckLicenseStatus(false, notSupportingFeatureName, false, "", true, out bool aborted);

            if (aborted)
                return;

            // The digest volume also starts from DefaultAutoFillVolume, the same value as the
            // injection volume.
            double autoFillInjectionVolume = this.DefaultAutoFillVolume;
            double autoFillDigestVolume = this.DefaultAutoFillVolume;
            double sampleMass = SyrelorWorksheetItem.DefaultSampleMass_Aqueous;
            double sampleExternalDilutionFactor = SyrelorWorksheetItem.DefaultExternalDilutionFactor;
            double sampleDigestVolume = SyrelorWorksheetItem.DefaultDigestVolume;
            double brClLevelPercentValue = CurrentWorksheetLocal.DefaultAutoFillBrClLevelPercentValue_Aqueous;

            InsertSampleRowsView insertSampleRowsView = App.GetService<InsertSampleRowsView>();
            insertSampleRowsView.ShowAndInsertSampleRows(BaseViewModel.StaticCurrentTheme, CurrentMethodType, out int numberOfNewRows, ref autoFillInjectionVolume, ref autoFillDigestVolume, ref sampleMass,
                                        ref sampleExternalDilutionFactor, ref sampleDigestVolume, ref brClLevelPercentValue);
            // The dialog's BrCl percent is written back to the worksheet before InsertRows reads
            // CurrentWorksheetLocal.DefaultAutoFillBrClLevelDoubleValue_Aqueous, so the new rows
            // use the value the dialog returned.
            CurrentWorksheetLocal.DefaultAutoFillBrClLevelPercentValue_Aqueous = brClLevelPercentValue;

            InsertRows(numberOfNewRows, null, null, sfDataGridWorksheetItems.SelectedIndex, autoFillInjectionVolume, autoFillDigestVolume, sampleMass,
                                            sampleExternalDilutionFactor, sampleDigestVolume, CurrentWorksheetLocal.DefaultAutoFillBrClLevelDoubleValue_Aqueous, CurrentSampleType_ETF_ETFX_Settings, true);
        }

        /// <summary>
        /// Builds one sample row per clipboard line, after a license check and a Yes/No
        /// confirmation. Each line gives a sample name and an optional position.
        /// </summary>
        private void InsertRowsFromClipboardMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentWorksheetLocal == null)
                return;

            string notSupportingFeatureName = EvteRia.Localization.lang.SpreadsheetPanel_Worksheet_ContextMenuItem_InsertRowsFromClipboard;
            CheckLicenseStatus(false, notSupportingFeatureName, false, "", true, out bool aborted);

            if (aborted)
                return;

            double autoFillInjectionVolume = this.DefaultAutoFillVolume;
            double autoFillDigestVolume = this.DefaultAutoFillVolume;
            double sampleMass = SyrelorWorksheetItem.DefaultSampleMass_Aqueous;
            double sampleExternalDilutionFactor = SyrelorWorksheetItem.DefaultExternalDilutionFactor;
            double sampleDigestVolume = SyrelorWorksheetItem.DefaultDigestVolume;

            string clipboardText = Clipboard.GetText();
            if (!string.IsNullOrWhiteSpace(clipboardText))
            {
                // Empty lines from CRLF or LF splits are dropped. Whitespace-only lines are still
                // counted in the confirmation message, but yield no fields below and are skipped.
                string[] lines = clipboardText.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                if (lines.Length > 0)
                {
                    if (MessageBox.Show($"There are {lines.Length} lines of sample rows in the Clipboard that can be inserted." + $"\n\n" +
                                        $"Do you want to continue?", "Continue to Proceed?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                    {
                        if (sfDataGridWorksheetItems.ItemsSource is not List<SyrelorWorksheetItem> itemsSource)
                            return;

                        // With no selection, insertion starts at the last index, so 5 existing
                        // rows give index 4; the index then grows by one per inserted row so the
                        // lines keep their clipboard order.
                        int indexOfNewRow = sfDataGridWorksheetItems.SelectedIndex < 0 ? itemsSource.Count - 1 : sfDataGridWorksheetItems.SelectedIndex;

                        SampleType_ETF_ETFX_Settings settings = CurrentSampleType_ETF_ETFX_Settings;

                        for (int i = 0; i < lines.Length; i++)
                        {
                            // Tabs separate fields when the line has one, otherwise spaces do, so a
                            // tab-separated sample name may contain a space.
                            string[] cols = lines[i].Split(lines[i].Contains('\t') ? new[] { "\t" } : new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                            if (cols.Length > 0)
                            {
                                string sampleName = cols[0] ?? " ";
                                string sampleNewPositionName = string.Empty;
                                // With P and Q valid position names and X not one, "P" alone or "P
                                // X" makes P the position with a blank name; "Name P" gives name
                                // Name at P; "P Q" gives name P at Q; "Name X" gives position
                                // "WS".
                                if ((SamplePosition.IsValidPosName(sampleName) && cols.Length == 1) ||
                                    (SamplePosition.IsValidPosName(sampleName) && cols.Length > 1 && !SamplePosition.IsValidPosName(cols[1])))
                                {
                                    sampleNewPositionName = sampleName;
                                    sampleName = " ";
                                }
                                else if (cols.Length > 1)
                                {
                                    sampleNewPositionName = cols[1];
                                    sampleNewPositionName = SamplePosition.IsValidPosName(sampleNewPositionName) ? sampleNewPositionName : "WS";
                                }

                                // A single field that is not a position leaves the position name
                                // empty when it is looked up. Rows are inserted one by one with
                                // the settings read once before the loop.
                                InsertRows(1, sampleName, SamplePosition.GetSamplePositionByPositionName(sampleNewPositionName), indexOfNewRow, autoFillInjectionVolume, autoFillDigestVolume, sampleMass,
                                            sampleExternalDilutionFactor, sampleDigestVolume, this.CurrentWorksheetLocal.DefaultAutoFillBrClLevelDoubleValue_Aqueous, settings, false);
                                indexOfNewRow++;
                            }
                        }
                        // One refresh after all rows, because each InsertRows call above was
                        // passed false.
                        RefreshEditor();
                    }
                }
            }
            else
            {
                // Only an empty or whitespace clipboard shows this warning; answering No to the
                // confirmation returns silently.
                MessageBox.Show("There is no data in the clipboard.", "No Data", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        #region Copy/Paste

        private void CopySampleNameAndSampleMassOrVolumeToClipboardMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CopySampleNameAndSampleMassOrVolumeToClipboardMenuItem();
        }

        private void PasteSampleNameAndSampleMassOrVolumeFromClipboardMenuItem_Click(object sender, RoutedEventArgs e)
        {
            PasteSampleNameAndSampleMassOrVolumeFromClipboardMenuItem();
        }

        private void CopyAllRowDataToClipboardSeparatorMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CopyAllRowDataToClipboard();
        }

        private void PasteAllRowDataFromClipboardMenuItem_Click(object sender, RoutedEventArgs e)
        {
            PasteAllRowDataFromClipboard();
        }

        #endregion

        private void InvalidateRevalidateRowsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // A copy of the selection is passed, so changes to SelectedItems during the call do
            // not alter the list being processed.
            List<object> list = new List<object>();
            list.AddRange(sfDataGridWorksheetItems.SelectedItems);

            InvalidateRevalidateRows(list);

            RefreshEditor();
        }

        private void DeleteRowsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Null in place of event args marks a delete started from the menu rather than from
            // the grid's RecordDeleting event.
            DeletingSelectedRows(new List<object>(sfDataGridWorksheetItems.SelectedItems), null);
        }

        private void InsertFromPatternWithPosMenuItem_Click(object sender, RoutedEventArgs e)
        {
            InsertSamplePattern(true);
        }

        private void InsertFromPatternWithoutPosMenuItem_Click(object sender, RoutedEventArgs e)
        {
            InsertSamplePattern(false);
        }

        /// <summary>
        /// As an async void handler, an exception from SaveToPatternAsync is raised on the UI
        /// dispatcher rather than returned to a caller.
        /// </summary>
        private async void SaveToPatternMenuItem_Click(object sender, RoutedEventArgs e)
        {
            await SaveToPatternAsync();
        }

        #region Update Samles Position

        /// <summary>
        /// Returns false without a message for a null or empty selection, and false with an error
        /// message if any selected worksheet row is running or finished. Entries that are not
        /// worksheet rows are ignored by the check.
        /// </summary>
        private bool CheckAvailableOfSampleRowsForAutoFillSamplePosition(ObservableCollection<object> list)
        {
            if (list != null && list.Count > 0)
            {
                if (list.Any(a =>
                            a is SyrelorWorksheetItem item &&
                            (item.IsRunning || item.IsFinished)))
                {
                    MessageBox.Show($"There is at least one 'Running' or 'Finished' sample row in the selected sample rows.\n\nUpdating sample position for 'Running' or 'Finished' sample row is not allowed.",
                                    "Cannot Proceed",
                                    MessageBoxButton.OK, MessageBoxImage.Error);

                    return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The row at list index i gets positions[i] when there is one; past the end of positions,
        /// each row gets currentMat.GetNextSamplePosition of the previous one. With positions {P}
        /// and three rows, the rows get P, next(P) and next(next(P)).
        /// </summary>
        private void AutoFillSamplePositions(List<string> positions, ObservableCollection<object> list, Mat currentMat)
        {
            if (!CheckAvailableOfSampleRowsForAutoFillSamplePosition(list))
                return;

            if (currentMat == null)
                return;

            SamplePosition lastSamplePosition = null;
            for (int i = 0; i < list.Count; i++)
            {
                // The loop index counts every list entry, so an entry that is not a worksheet row
                // still uses up its positions slot.
                if (list[i] is SyrelorWorksheetItem item)
                {
                    if (positions.Count > i)
                    {
                        lastSamplePosition = SamplePosition.GetSamplePositionByPositionName(positions[i]);

                        // A name that does not resolve leaves the row's position unchanged and
                        // makes lastSamplePosition null, which is what the next
                        // GetNextSamplePosition call then receives.
                        if (lastSamplePosition != null)
                        {
                            item.SamplePosition = lastSamplePosition;
                        }
                    }
                    else
                    {
                        lastSamplePosition = currentMat.GetNextSamplePosition(lastSamplePosition);
                        if (lastSamplePosition != null)
                            item.SamplePosition = lastSamplePosition;
                    }
                }
            }
        }

        /// <summary>
        /// Seeds the fill with the first selected row's position and numbers the following selected
        /// rows from it on the current autosampler mat. It stops after a license abort, an invalid
        /// selection, or a first row that has no position or sits on the wash station.
        /// </summary>
        private void AutoFillSamplePositionFollowTheFirstPositionMenuItem_Click(object sender, RoutedEventArgs e)
        {
            string notSupportingFeatureName = EvteRia.Localization.lang.SpreadsheetPanel_Worksheet_ContextMenuItem_AutoFillSamplePosFollowTheFirstPosition;
            CheckLicenseStatus(false, notSupportingFeatureName, false, "", true, out bool aborted);

            if (aborted)
                return;

            ObservableCollection<object> list = sfDataGridWorksheetItems.SelectedItems;

            if (!CheckAvailableOfSampleRowsForAutoFillSamplePosition(list))
                return;

            SyrelorWorksheetItem firstItem = list[0] as SyrelorWorksheetItem;
            if (firstItem != null)
            {
                if (firstItem.SamplePosition == null || firstItem.SamplePosition.IsWashStation)
                {
                    MessageBox.Show($"The first position must be a position of standard or sample.\n\nPlease choose a correct first position.",
                                    "The first position cannot be Wash Station", MessageBoxButton.OK, MessageBoxImage.Warning);

                    return;
                }

                // With no device mat available, a new Mat is created, flagged by whether the
                // autosampler is an IEH type, defaulting to false when there is no device.
                Mat currentMat = CurrentDevice?.AutoSamplerDevice?.CurrentMat;
                bool isIndexEmbedded = CurrentDevice?.AutoSamplerDevice?.IsIEH_AutoSampler ?? false;
                if (currentMat == null)
                    currentMat = Mat.Create(isIndexEmbedded);

                // Only the seed position is given, so every row after the first is derived through
                // GetNextSamplePosition.
                List<string> positions = new List<string>() { firstItem.SamplePosition.ToString() };
                AutoFillSamplePositions(positions, list, currentMat);

                RefreshEditor();
            }
        }

        /// <summary>
        /// After a license check, opens the rack picker. On confirmation, the selected rows take
        /// the picked positions in order, and any rows beyond the picked count continue from the
        /// last one on the picker's mat.
        /// </summary>
        private void AutoFillSamplePositionByPickingPositionMenuItem_Click(object sender, RoutedEventArgs e)
        {
            string notSupportingFeatureName = EvteRia.Localization.lang.SpreadsheetPanel_Worksheet_ContextMenuItem_AutoFillSamplePosByPickingPosition;
            CheckLicenseStatus(false, notSupportingFeatureName, false, "", true, out bool aborted);

            if (aborted)
                return;

            ObservableCollection<object> list = sfDataGridWorksheetItems.SelectedItems;

            if (!CheckAvailableOfSampleRowsForAutoFillSamplePosition(list))
                return;

            AutoSamplerRackPickerWPFView autoSamplerRackPickerWPFView = App.GetService<AutoSamplerRackPickerWPFView>();
            autoSamplerRackPickerWPFView.ShowAndPickSamplePosition(BaseViewModel.StaticCurrentTheme, false,
                                                                   out List<string> sampleRackPositions,
                                                                   out string selectedItemIDString,
                                                                   out Mat samplerMat, out bool userConfirmed, null, true);

            if (userConfirmed)
            {
                // If the picker returns no mat, AutoFillSamplePositions returns without changing
                // any row, but the editor is still refreshed.
                AutoFillSamplePositions(sampleRackPositions, list, samplerMat);

                RefreshEditor();
            }
        }

        /// <summary>
        /// Uses the same running and finished check as the auto-fill commands, and an empty
        /// selection returns without any message.
        /// </summary>
        private void RemoveSamplePositionMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ObservableCollection<object> list = sfDataGridWorksheetItems.SelectedItems;

            if (list == null || list.Count <= 0)
                return;

            if (list.Any(a =>
                            a is SyrelorWorksheetItem item &&
                            (item.IsRunning || item.IsFinished)))
            {
                MessageBox.Show($"There is at least one 'Running' or 'Finished' sample row in the selected sample rows.\n\nUpdating sample position for 'Running' or 'Finished' sample row is not allowed.",
                                                "Cannot Proceed",
                                                MessageBoxButton.OK, MessageBoxImage.Error);

                return;
            }

            // Removing a position means setting it to the wash station, never to null. Cast throws
            // if a selected item is not a SyrelorWorksheetItem.
            foreach (SyrelorWorksheetItem item in list.Cast<SyrelorWorksheetItem>())
            {
                item.SamplePosition = SamplePosition.CreateWashStationPosition();
            }
            RefreshEditor();
        }

        #endregion

        #endregion
    }
}
