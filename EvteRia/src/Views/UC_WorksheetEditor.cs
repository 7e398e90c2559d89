/*
 * Edits the worksheet grid's sample rows in place and opens the chart and detail windows for them.
 * It inserts blank rows, rows built from a saved sample pattern, and rows from a copied row entry,
 * and it deletes, renames and invalidates or revalidates rows. It can also save the selected rows
 * as a new pattern and open peak-chart or row-detail windows. Each edit works directly on the
 * List<SyrelorWorksheetItem> that is the grid's ItemsSource, while CurrentWorksheetLocal supplies
 * the method, calibration and QC settings for new rows. After a change, RefreshEditor raises the
 * bindings' property notifications again through NotifyPropertyChangesForAll and its grouped
 * helpers, re-reads the item view and refreshes auto-complete; the Safe variants marshal this onto
 * the application dispatcher. Pattern insertion, pattern saving and multi-row peak charts first
 * ask the view model's license check, which reports through an out flag whether the feature must
 * be blocked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Syncfusion.UI.Xaml.Grid;
using EvteRia.Localization;
using EvteRia.Model;
using EvteRia.ViewModel;
using EvteRia.Views;
using WelmeTia.Data.DataProcess.Peak;
using WelmeTia.Devices;
using WelmeTia.Devices.AS;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.QC;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Devices.EvteRia.Worksheet;

namespace EvteRia.Views
{
    /// <summary>
    /// UC_WorksheetEditor.xaml 的互動邏輯
    /// </summary>
    public partial class UC_WorksheetEditor : BaseUserControl, IDisposable
    {
        /// <summary>
        /// Open the peak chart in the EvteRia Chart Window for the two overlapped sample rows (maximum two)
        /// </summary>
        public void OpenPeakChartForOverlappedTwoRows()
        {
            // Exactly two selected rows are required here, so a selection of 1 or 3 rows shows the
            // error and nothing opens.
            var selectedItemCount = sfDataGridWorksheetItems.SelectedItems.Count;
            if (selectedItemCount != 2)
            {
                MessageBox.Show(
                    Window.GetWindow(this),
                    $"The number of selected sample rows '{selectedItemCount}' " +
                    $"is not equal to 2." +
                    $"\n\n" +
                    $"Please select 2 sample rows.",
                    "Two Sample Rows Required",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            // The overlapped flag lets OpenPeakChart accept a running row among the two selected
            // rows, which it rejects for the non-overlapped multi-row view.
            OpenPeakChart(isForShowingOverlappedTwoRows: true);
        }


        /// <summary>
        /// Open the peak chart in the EvteRia Chart Window for the two non-overlapped sample rows (maximum two)
        /// </summary>
        public void OpenPeakChartForNonOverlappedTwoRows()
        {
            // No count check is made here, so OpenPeakChart's own
            // MaxSelectedSampleRowsForPeakChart limit and its running-row rule decide, with
            // overlapped mode off.
            OpenPeakChart();
        }

        /// <summary>
        /// Open the peak chart in the EvteRia Chart Window
        /// </summary>
        private void OpenPeakChart(bool isForShowingOverlappedTwoRows = false)
        {
            // The license check applies only to multi-row charts; a single selected row opens its
            // chart without consulting the license. Out of the grace period the feature is
            // refused, while within the grace period it is allowed.
            if (sfDataGridWorksheetItems.SelectedItems.Count > 1)
            {
                CheckLicenseStatus(
                    isForConnectedInstrument: false,
                    "Displaying multiple peak charts", 
                    allowOutOfGracePeriod: false, 
                    featureLimitationsInformationWhenOutOfGracePeriod: string.Empty, 
                    allowWithinGracePeriod: true, 
                    out bool needsToDisableFeature);

                // A blocked license ends the request before any count or running-row check.
                if (needsToDisableFeature)
                {
                    return;
                }
            }
            
            if (CurrentWorksheetLocal != null && sfDataGridWorksheetItems.SelectedItems != null)
            {
                var selectedItemCount = sfDataGridWorksheetItems.SelectedItems.Count;
                // With a limit of, say, 2 and three rows selected, the error names 3 and 2 and the
                // chart is not opened.
                if (selectedItemCount > MaxSelectedSampleRowsForPeakChart)
                {
                    MessageBox.Show(
                        Window.GetWindow(this),
                        $"The number of selected sample rows '{selectedItemCount}' " +
                        $"is above the limit '{MaxSelectedSampleRowsForPeakChart}'." +
                        $"\n\n" +
                        $"Please select less sample rows.",
                        "Too Many Sample Rows",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return;
                }

                // The running-row rule only matters when several rows are shown together; a single
                // running row can still be charted.
                if (sfDataGridWorksheetItems.SelectedItems.Count > 1)
                {
                    // Selected objects that are not SyrelorWorksheetItem count as not running, so
                    // they never block the chart.
                    if (sfDataGridWorksheetItems.SelectedItems.Any(a =>
                    {
                        var i = a as SyrelorWorksheetItem;
                        if (i != null)
                        {
                            return i.IsRunning;
                        }

                        return false;
                    }))
                    {
                        // In overlapped mode a running row is tolerated, so the check falls
                        // through to opening the chart.
                        if (!isForShowingOverlappedTwoRows)
                        {
                            MessageBox.Show(
                                Window.GetWindow(this),
                                "There is at least one running sample row has been chosen. Running sample row is not allowed to be displayed in multiple sample peaks view.\n\nPlease de-select the running sample row.",
                                "Running Sample Row is Not Allowed for Multi-Peak Chart",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            return;
                        }
                    }
                }

                // The chart window is resolved from the application's service container. It
                // receives this control, the worksheet, the current SelectedIndex and the whole
                // grid selection.
                var chartForm = App.GetService<SampleRowPeaksWithEvteRiaChartForWPFView>();
                chartForm.ShowPeaks(
                    BaseViewModel.StaticCurrentTheme,
                    this,
                    CurrentWorksheetLocal,
                    this.SelectedIndex,
                    sfDataGridWorksheetItems.SelectedItems,
                    isForShowingOverlappedTwoRows,
                    this.CurrentViewModel);

                // SafeRefreshEditor goes through the dispatcher, so the editor's notifications are
                // raised again once ShowPeaks returns.
                SafeRefreshEditor();
            }
        }

        /// <summary>
        /// Open the view for presenting details of selected sample row
        /// </summary>
        public void OpenSampleRowDetails()
        {
            // All three conditions must hold: a worksheet row is selected, a worksheet is loaded,
            // and the grid is bound to the worksheet list. The details view then gets the
            // worksheet and SelectedIndex rather than the row object.
            if (sfDataGridWorksheetItems.SelectedItem is SyrelorWorksheetItem &&
                CurrentWorksheetLocal != null &&
                sfDataGridWorksheetItems.ItemsSource is List<SyrelorWorksheetItem>)
            {
                App.GetService<SampleRowDetailsAndAD12View>().ShowSampleRowDetails(
                    BaseViewModel.StaticCurrentTheme,
                    CurrentWorksheetLocal,
                    this.SelectedIndex);
            }
        }

        /// <summary>
        /// Prompt sample pattern chooser and allow user to insert sample pattern items into worksheet.
        /// </summary>
        /// <param name="withPosition">The specified sample pattern insertion with sample position or without sample position</param>
        protected void InsertSamplePattern(bool withPosition)
        {
            // Without a loaded worksheet the method exits before showing any license prompt or
            // dialog.
            if (this.CurrentWorksheetLocal == null)
            {
                return;
            }

            var operationDescription = EvteRia.Localization.lang.SpreadsheetPanel_Worksheet_ContextMenuItem_InsertFromPattern;
            // The license check runs before the pattern list is read, so a blocked feature never
            // reaches the database.
            CheckLicenseStatus(
                isForConnectedInstrument: false,
                operationDescription,
                allowOutOfGracePeriod: false,
                string.Empty,
                allowWithinGracePeriod: true,
                out bool needsToDisableFeature);

            if (needsToDisableFeature)
            {
                return;
            }

            // Without a database context nothing happens and no message is shown.
            var dbContext = this.DataContextEvteRia;
            if (dbContext != null)
            {
                List<IDataContextEvteRia.SamplePatternRecord> samplePatterns =
                    dbContext.GetCustomListOfSamplePatterns();

                // These defaults seed the dialog and are passed by ref, so the dialog can
                // overwrite them. The BrCl level is not passed to the dialog and always stays the
                // worksheet's auto-fill default.
                double analysisVolume_Aqueous = DefaultAutoFillVolume;
                double aliquot_Aqueous = DefaultAutoFillVolume;
                double sample_mass_Aqueous = SyrelorWorksheetItem.DefaultSampleMass_Aqueous;
                double externalDilutionFactor_Aqueous = SyrelorWorksheetItem.DefaultExternalDilutionFactor;
                double digestVolume_Aqueous = SyrelorWorksheetItem.DefaultDigestVolume;
                double brClLevel_Aqueous = CurrentWorksheetLocal.DefaultAutoFillBrClLevelDoubleValue_Aqueous;

                // An empty custom pattern list leads to the warning below instead of the chooser.
                if (samplePatterns.Count > 0 && CurrentWorksheetLocal != null)
                {
                    #region Show and insert sample pattern, and return pattern

                    // The chosen pattern comes back through an out parameter. A null pattern or
                    // one with no items means no rows are inserted by the condition that follows.
                    App.GetService<InsertSamplePatternView>().ShowAndInsertSamplePattern(
                        BaseViewModel.StaticCurrentTheme,
                        CurrentWorksheetLocal.MethodType,
                        withPosition,
                        this.DataContextEvteRia,
                        out SamplePattern selectedPattern,
                        ref analysisVolume_Aqueous, 
                        ref aliquot_Aqueous, 
                        ref sample_mass_Aqueous, 
                        ref externalDilutionFactor_Aqueous, 
                        ref digestVolume_Aqueous);

                    #endregion

                    #region Create worksheet items from pattern and get ready for insertion

                    // Prepare worksheet items for insertion
                    var currentWorksheetItems = sfDataGridWorksheetItems.ItemsSource as List<SyrelorWorksheetItem>;
                    // At least one row must already exist, because the first row serves as the
                    // template for every new row; with an empty grid a pattern can be chosen but
                    // no rows are added.
                    if (CurrentWorksheetLocal != null &&
                        selectedPattern != null &&
                        selectedPattern.ItemsOfPattern.Count > 0 &&
                        currentWorksheetItems != null &&
                        currentWorksheetItems.Count > 0)
                    {
                        // From this first row the new rows take the device, method type and name,
                        // autosampler, calibration settings, retention peak areas, primary
                        // calibration result and old QC settings.
                        var syrelorWorksheetItem = currentWorksheetItems[0];
                        if (syrelorWorksheetItem != null)
                        {
                            var worksheetItemsFromPattern =
                                selectedPattern.CreateWorksheetItemsFromPattern(
                                    syrelorWorksheetItem.Device,
                                    syrelorWorksheetItem.MethodType,
                                    syrelorWorksheetItem.MethodName,
                                    syrelorWorksheetItem.AutoSampler,
                                    analysisVolume_Aqueous, 
                                    aliquot_Aqueous, 
                                    sample_mass_Aqueous, 
                                    externalDilutionFactor_Aqueous, 
                                    digestVolume_Aqueous,
                                    brClLevel_Aqueous, 
                                    syrelorWorksheetItem.CalibrationSettings, 
                                    syrelorWorksheetItem.OriginalReadings.RetentionPeakAreas, 
                                    syrelorWorksheetItem.PrimarySpeciesCalibrationResult, 
                                    syrelorWorksheetItem.SampleOldQcSettings, 
                                    this.CurrentWorksheetLocal.ETF_ETFX_Resources, 
                                    this.CurrentWorksheetLocal.CurrentReportingUnitSettings);

                            // The grid's selection is read after the dialog closes, so rows go in
                            // after whatever row is selected at that moment.
                            var selectedIndex = this.sfDataGridWorksheetItems.SelectedIndex;
                            
                            if (worksheetItemsFromPattern != null)
                            {
                                // A selected index of 2 puts the first new row at 3 and the rest
                                // at 4, 5 and so on. With no selection (-1) and 10 rows, they are
                                // appended from index 10.
                                var insertedIndex = (selectedIndex < 0) ?
                                    currentWorksheetItems.Count :
                                    selectedIndex + 1;

                                var sampleTypeSettings = this.CurrentSampleType_ETF_ETFX_Settings;

                                // Null entries are skipped without advancing insertedIndex, so the
                                // inserted rows stay contiguous and keep the pattern's order.
                                for (int i = 0; i < worksheetItemsFromPattern.Count; i++)
                                {
                                    var item = worksheetItemsFromPattern[i];
                                    if (item != null)
                                    {
                                        // The default ETF/ETFX file is set before insertion;
                                        // AssignDefaultETF_ETFX leaves rows that disallow editing
                                        // unchanged.
                                        this.AssignDefaultETF_ETFX(item, sampleTypeSettings);

                                        currentWorksheetItems.Insert(insertedIndex, item);
                                        insertedIndex++;
                                    }
                                }
                            }

                            // The refresh runs whenever a template row exists, even if the pattern
                            // produced no items.
                            RefreshEditor();
                        }
                    }

                    #endregion
                }
                else
                {
                    MessageBox.Show(
                        Window.GetWindow(this),
                        "There is no existing sample pattern. Please create one first.",
                        "No Existing Sample Pattern",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// 將選取的sample row加到pattern中
        /// </summary>
        protected async Task SaveToPatternAsync()
        {
            // The license gate uses the localized menu text as the feature description shown to
            // the user.
            var operationDescription = EvteRia.Localization.lang.SpreadsheetPanel_Worksheet_ContextMenuItem_SaveToPattern;
            CheckLicenseStatus(
                isForConnectedInstrument: false,
                operationDescription,
                allowOutOfGracePeriod: false,
                string.Empty,
                allowWithinGracePeriod: true,
                out bool needsToDisableFeature);

            if (needsToDisableFeature)
            {
                return;
            }

            var selectedItems = this.sfDataGridWorksheetItems.SelectedItems;
            // With nothing selected the method returns silently without asking for a pattern name.
            if (selectedItems.Count > 0)
            {
                List<SyrelorWorksheetItem> selectedRows = new List<SyrelorWorksheetItem>();
                //先存取選定的sample rows，複製一份出來不然會發生互相影響的問題

                foreach (SyrelorWorksheetItem newRow in selectedItems)
                    selectedRows.Add(newRow);

                //輸入Pattern名後 轉存一份sample rows到Pattern中
                App.GetService<NamingSamplePatternBeforeSavingView>().ShowAndNamingSamplePatter(CurrentTheme, out string patternName, out bool isCanceled);
                // Cancelling the naming dialog ends the operation before a pattern is created, so
                // nothing is written.
                if (isCanceled)
                    return;
                // The pattern is built from the copied list with an empty description, not from
                // the grid's live selection collection.
                var selectedSamplePattern = SamplePattern.Create(patternName, string.Empty, selectedRows);

                bool hasError;
                var dbContext = this.DataContextEvteRia;
                var message = string.Empty;
                var parent = Window.GetWindow(this);
                // If Create returns null or no database context exists, the method ends without a
                // message.
                if (selectedSamplePattern != null && dbContext != null)
                {
                    // The database call uses the shared BaseViewModel.DatabaseAccessTimeout.
                    Task<DbOpsReturnValue> taskObject = dbContext.AddASamplePatternAsync(selectedSamplePattern, BaseViewModel.DatabaseAccessTimeout);
                    try
                    {
                        // When this runs on the UI thread, await resumes on the WPF
                        // synchronization context, so the message boxes after it are shown on the
                        // UI thread with the editor's window as owner.
                        await taskObject;
                        // The task has already completed after await, so reading Result here does
                        // not block.
                        hasError = !taskObject.Result.IsSuccess;
                        if (hasError)
                        {
                            
                            message = "Failed to add a new sample pattern. Please check logs to get more details.";
                            MessageBox.Show(parent, message, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        else
                        {
                            message = $"Succeeded to add a new sample pattern '{selectedSamplePattern.SamplePatternName}'.";
                            MessageBox.Show(parent, message, "Succeeded", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from the add call, including faults raised by await, are
                        // reported with their message instead of propagating to the caller.
                        message = $"Failed to add a new sample pattern.\n\nInformation: {ex.Message}";
                        MessageBox.Show(parent, message, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Insert rows from Copy Paste all row data
        /// </summary>
        /// <param name="entry">Copy-Paste entry for worksheet item</param>
        /// <param name="insertedPositionIndex">The inserted position-index</param>
        /// <param name="refreshEditor">true to refresh tMLS worksheet items</param>
        protected void InsertRowFromCopyPasteAllRowDataForWorksheetEditorEntry(CopyPasteAllRowDataForWorksheetEditorEntry entry,
                                                                               int insertedPositionIndex,
                                                                               bool refreshEditor = true)
        {
            // Without a loaded worksheet no row can be built, so the paste is ignored.
            if (this.CurrentWorksheetLocal == null)
            {
                return;
            }

            var currentWorksheetItems = this.sfDataGridWorksheetItems.ItemsSource as List<SyrelorWorksheetItem>;

            if (entry == null || currentWorksheetItems == null)
            {
                return;
            }

            // The position rule matches InsertRows: a negative index appends at the end, while
            // index 4 inserts the pasted row at 5, just after the target row.
            var insertedIndex = (insertedPositionIndex < 0) ?
                currentWorksheetItems.Count :
                insertedPositionIndex + 1;

            // The row is built in two steps. First a fresh row gets the worksheet's calibration,
            // peak-area positions and QC settings; then the entry's values are copied over it. The
            // sample position is passed as null because the entry supplies its position as text.
            var worksheetItem = UpdateWorksheetItemFromCopyPasteAllRowDataForWorksheetEditorEntry(                
                this.CreateWorksheetItem(
                    entry.SampleName,
                    null, // Sample Position
                    entry.AnalysisVolume, 
                    entry.Aliquot,
                    entry.SampleMass, 
                    entry.ExternalDilutionFactor, 
                    entry.DigestVolume,
                    this.CurrentWorksheetLocal.DefaultAutoFillBrClLevelDoubleValue_Aqueous),
                entry);

            if (worksheetItem != null)
            {
                // Each new row receives the view model's current sample-name prefix list so its
                // name suggestions match the other rows.
                worksheetItem.SetCustomSampleNamePrefixList(this.CurrentViewModel.CurrentSampleNamePrefixList);

                // Only one row is inserted, and no default ETF/ETFX file is assigned because the
                // copied entry already carries its own file name.
                currentWorksheetItems.Insert(insertedIndex, worksheetItem);
            }

            // Passing false lets a caller paste several entries and refresh once at the end.
            if (refreshEditor)
            {
                this.RefreshEditor();
            }
        }

        /// <summary>
        /// Practically insert rows to sfDataGridWorksheetItems
        /// </summary>
        protected void InsertRows(int numberOfRows,
                                  string sampleName,
                                  SamplePosition samplePosition,
                                  int insertedPositionIndex,
                                  double analysisVolume_Aqueous,
                                  double aliquot_Aqueous,
                                  double sample_mass_Aqueous,
                                  double externalDilutionFactor_Aqueous,
                                  double digestVolume_Aqueous,
                                  double brClLevel_Aqueous,
                                  SampleType_ETF_ETFX_Settings sampleType_ETF_ETFX_Settings,
                                  bool refreshEditor = true)
        {
            if (this.CurrentWorksheetLocal == null)
            {
                return;
            }

            var currentWorksheetItems = this.sfDataGridWorksheetItems.ItemsSource as List<SyrelorWorksheetItem>;

            if (currentWorksheetItems != null)
            {
                // With insertedPositionIndex -1 and 5 existing rows, 3 new rows land at 5, 6 and
                // 7; with index 1 they land at 2, 3 and 4.
                var insertedIndex = (insertedPositionIndex < 0) ?
                    currentWorksheetItems.Count :
                    insertedPositionIndex + 1;

                // A count of zero or less inserts nothing, but the editor is still refreshed when
                // refreshEditor is true.
                for (int i = 0; i < numberOfRows; i++)
                {
                    // A separate item is created on each pass, so the rows share values but never
                    // share an instance.
                    var worksheetItem = this.CreateWorksheetItem(sampleName, 
                        samplePosition, 
                        analysisVolume_Aqueous, 
                        aliquot_Aqueous,
                        sample_mass_Aqueous, 
                        externalDilutionFactor_Aqueous, 
                        digestVolume_Aqueous, 
                        brClLevel_Aqueous);

                    // CreateWorksheetItem returns null when no worksheet is loaded; such rows are
                    // skipped and the position does not advance.
                    if (worksheetItem != null)
                    {
                        worksheetItem.SetCustomSampleNamePrefixList(this.CurrentViewModel.CurrentSampleNamePrefixList);

                        // The ETF/ETFX default is chosen per row from the method type and the
                        // row's sample type.
                        this.AssignDefaultETF_ETFX(worksheetItem, sampleType_ETF_ETFX_Settings);

                        currentWorksheetItems.Insert(insertedIndex, worksheetItem);
                        insertedIndex++;
                    }
                }
                
                if (refreshEditor)
                {
                    RefreshEditor();
                }
            }
        }

        /// <summary>
        /// Practically delete rows to sfDataGridWorksheetItems
        /// </summary>
        /// <param name="deletingItemList">List of selected items</param>
        /// <param name="eventArgs">Record Deleting event-args. It will be canceled if there is any error.</param>
        protected void DeletingSelectedRows(List<object> deletingItemList, RecordDeletingEventArgs eventArgs)
        {
            // A null list leaves eventArgs untouched and shows no message.
            if (deletingItemList != null)
            {
                // Only SyrelorWorksheetItem rows are checked; other objects never block deletion.
                var containsRunningOrFinishedSampleRow = deletingItemList.Exists(a =>
                {
                    var i = a as SyrelorWorksheetItem;
                    if (i != null)
                    {
                        return i.IsRunning || i.IsFinished;
                    }

                    return false;
                });

                if (containsRunningOrFinishedSampleRow)
                {
                    MessageBox.Show("There is at least one 'Running' or 'Finished' sample row in the selected sample rows.\n\nDeleting 'Running' or 'Finished' sample row is not allowed.",
                        "Cannot Proceed",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);

                    if (eventArgs != null)
                    {
                        // Setting Cancel stops the grid's own record deletion, so the rows stay
                        // both in the grid and in the list.
                        eventArgs.Cancel = true;
                    }
                }
                else
                {
                    // No is the default button, so the irreversible delete needs an explicit Yes.
                    var result = MessageBox.Show("Are you sure to delete selected sample rows?\n\nThis operation is NOT reversible.",
                                                 "Confirm to Delete",
                                                 MessageBoxButton.YesNo,
                                                 MessageBoxImage.Question,
                                                 MessageBoxResult.No);

                    if (result == MessageBoxResult.Yes)
                    {
                        // If ItemsSource is not the worksheet list, nothing is removed, but the
                        // editor is still refreshed.
                        var itemSource = sfDataGridWorksheetItems.ItemsSource as List<SyrelorWorksheetItem>;
                        if (itemSource != null)
                        {
                            // Update Ids
                            foreach (var item in deletingItemList.Cast<SyrelorWorksheetItem>())
                            {
                                // Rows with a positive SyrelorWorksheetItemId are first queued on
                                // the worksheet through AddPendingToDeleteUnfinishedAndSavedRow.
                                // Rows with an id of 0 or less are only removed from the list.
                                if (item.SyrelorWorksheetItemId > 0)
                                {
                                    CurrentWorksheetLocal?.AddPendingToDeleteUnfinishedAndSavedRow(item.SyrelorWorksheetItemId);
                                }

                                itemSource.Remove(item);
                            }
                        }

                        RefreshEditor();
                    }
                    else
                    {
                        // Answering No cancels the grid's deletion as well, so the selection is
                        // kept.
                        if (eventArgs != null)
                        {
                            eventArgs.Cancel = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Practically change sample names to preset sample name for selected rows
        /// </summary>
        /// <param name="selectedItemList">Selected rows</param>
        /// <param name="sampleName">Sample name.</param>
        protected void ChangeSampleNameOfSelectedRowsToPresetSampleName(List<SyrelorWorksheetItem> selectedItemList, string sampleName)
        {
            if (selectedItemList != null)
            {
                // One running row among the selection blocks the rename of every selected row.
                var containsRunningSampleRow = selectedItemList.Any(a => a.IsRunning);
                if (containsRunningSampleRow)
                {
                    MessageBox.Show("The current running sample row has been selected. The sample name of running sample row is not allowed to be changed.\n\nThis operation cannot proceed.",
                        "Invalid Operation",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return;
                }

                // The operator name is required even when no finished row is selected, because
                // finished-row changes are audited under that name.
                if (string.IsNullOrWhiteSpace(this.CurrentWorksheetLocal?.Operator))
                {
                    MessageBox.Show("The name of the current operator is required for updating sample name from preset sample name list.\n\nPlease input the name of the current operator.", 
                        "Operator Name is Empty", 
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);

                    // Focus moves to the operator box so the user can enter the missing name right
                    // away.
                    textBoxExtOperator.Focus();
                    return;
                }

                var originalSampleName = string.Empty;
                var newSampleName = string.Empty;
                var finishedRowChanged = false;
                foreach (var item in selectedItemList)
                {
                    originalSampleName = item.SampleName;
                    // Choosing the preset blank entry writes a single space instead of the preset
                    // text itself.
                    if (PresetSampleNameBlank == sampleName)
                    {
                        // A single space for blank sample name
                        newSampleName = " ";
                    }
                    else
                    {
                        newSampleName = sampleName;
                    }
                    //Send to internal service audit trail for finished row

                    item.SampleName = newSampleName;

                    // Only finished rows are audited, each with the field name "SampleName", the
                    // old and new names, and the row's SortId. Unfinished rows are renamed without
                    // a record.
                    if (item.IsFinished)
                    {
                        finishedRowChanged = true;
                        this.AddAuditRecord(
                            item,
                            this.CurrentWorksheetLocal.Operator.ToString(),
                            "SampleName",
                            originalSampleName,
                            newSampleName,
                            item.SortId);
                    }
                }

                // Call data kernels once to calculate all
                if (finishedRowChanged)
                {
                    // Recalculation runs once after the loop instead of once per row, and only
                    // when a finished row changed. The QC actions, conditions and restart flag it
                    // returns are not used here.
                    this.CurrentWorksheetLocal.ReCalculateAll(
                        out IQcActions qcActions,
                        out IQcConditions qcConditions,
                        out bool needsRestart);                    
                }                
                
                // The editor is refreshed whether or not any recalculation ran.
                RefreshEditor();
            }
        }

        /// <summary>
        /// Assign ETF-ETFX for specified items
        /// </summary>
        /// <param name="itemList">A list of items</param>
        private void AssignDefaultETF_ETFX(IEnumerable<SyrelorWorksheetItem> itemList)
        {
            // When there are no settings, no list or no worksheet, every item keeps its current
            // file name.
            var settings = this.CurrentSampleType_ETF_ETFX_Settings;
            if (itemList != null && settings != null && this.CurrentWorksheetLocal != null)
            {
                var sampleTypeSettings = this.CurrentSampleType_ETF_ETFX_Settings;

                foreach (var item in itemList)
                {
                    this.AssignDefaultETF_ETFX(item, sampleTypeSettings);
                }
            }
        }

        /// <summary>
        /// Assign ETF-ETFX for specified item
        /// </summary>
        /// <param name="item">Work sheet item</param>
        /// <param name="sampleType_ETF_ETFX_Settings">sample-type-settings</param>
        private void AssignDefaultETF_ETFX(SyrelorWorksheetItem item, SampleType_ETF_ETFX_Settings sampleType_ETF_ETFX_Settings)
        {
            // Rows that disallow editing keep their file name, so this only affects rows that can
            // still be edited.
            if (item != null && 
                item.AllowEditing &&
                sampleType_ETF_ETFX_Settings != null &&
                this.CurrentWorksheetLocal != null)
            {
                // The file name is looked up from the worksheet's method type together with the
                // row's own sample type.
                item.Current_ETF_ETFX_Filename_Of_Sequence = sampleType_ETF_ETFX_Settings.Get_ETF_ETFX_Filename(this.CurrentWorksheetLocal.MethodType, item.SampleType);
            }
        }

        /// <summary>
        /// Ignore(invalidate) or revalidate the selected finished- sample-rows.
        /// </summary>
        /// <param name="invalidateRevalidateItemList">A list of finished sample rows</param>
        private void InvalidateRevalidateRows(List<object> invalidateRevalidateItemList)
        {
            // Each finished row flips its state: invalidated rows are revalidated and the others
            // are invalidated, all in the same call. Rows that are not finished are skipped.
            foreach (var selectedRow in invalidateRevalidateItemList)
            {
                var finishedSyrelorWorksheetItem = selectedRow as SyrelorWorksheetItem;
                if (finishedSyrelorWorksheetItem != null && finishedSyrelorWorksheetItem.IsFinished)
                {                                        
                    // Invalidate or revalidate selected sample rows
                    finishedSyrelorWorksheetItem.SetInvalidatedStatus(!finishedSyrelorWorksheetItem.IsInvalidated);
                }
            }
        }

        /// <summary>
        /// Create a new SyrelorWorksheetItem
        /// </summary>
        /// <param name="sampleName">Sample name</param>
        /// <param name="samplePosition">Sample position</param>
        /// <param name="analysisVolume_Aqueous">Analysis volume(uL) for Aqueous</param>
        /// <param name="aliquot_Aqueous">Aliquot(uL) for Aqueous</param>
        /// <param name="sample_mass_Aqueous">Sample mass(g) for Aqueous</param>
        /// <param name="externalDilutionFactor_Aqueous">External dilution factor for Aqueous</param>
        /// <param name="digestVolume_Aqueous">Digest Volume(uL) for Aqueous</param>
        /// <param name="brClLevel_Aqueous">
        /// BrCl level for Aqueous
        /// </param>
        /// <returns>A new SyrelorWorksheetItem</returns>
        protected SyrelorWorksheetItem CreateWorksheetItem(
            string sampleName,
            SamplePosition samplePosition,
            double analysisVolume_Aqueous,
            double aliquot_Aqueous,
            double sample_mass_Aqueous,
            double externalDilutionFactor_Aqueous,
            double digestVolume_Aqueous,
            double brClLevel_Aqueous)
        {
            // The null-conditional call yields null when no worksheet is loaded, and callers skip
            // such items. The preset peak-area positions become null when the stored collection is
            // not an IList<PresetPeakAreaPosition>.
            var worksheetItem = CurrentWorksheetLocal?.CreateSyrelorWorksheetItem(
                CurrentWorksheetLocal.CalibrationSettings,
                CurrentWorksheetLocal.ParametersDetectPeak?.PresetPeakAreaPositions as IList<PresetPeakAreaPosition>,
                samplePosition,
                null,
                analysisVolume_Aqueous,
                aliquot_Aqueous,
                sample_mass_Aqueous,
                externalDilutionFactor_Aqueous,
                digestVolume_Aqueous,
                brClLevel_Aqueous,
                sampleName,
                CurrentWorksheetLocal.CustomizedQCSettingsPage?.RegularSample_QC_Settings); // custom qc-settings for sample

            return worksheetItem;
        }

        /// <summary>
        /// Update worksheet item from CopyPasteAllRowDataForWorksheetEditorEntry
        /// </summary>
        /// <param name="updateTarget">Target of updating</param>
        /// <param name="originalEntry">Original entry of updating</param>
        /// <returns>The worksheet item after updating</returns>
        protected static SyrelorWorksheetItem UpdateWorksheetItemFromCopyPasteAllRowDataForWorksheetEditorEntry(SyrelorWorksheetItem updateTarget, CopyPasteAllRowDataForWorksheetEditorEntry originalEntry)
        {
            // With either argument null, the target comes back unchanged, which may itself be
            // null.
            if (updateTarget == null || originalEntry == null)
            {
                return updateTarget;
            }

            // Every copied field is overwritten regardless of method type, so both the aqueous
            // values and the gaseous sample volume and trap id come from the entry.
            updateTarget.SampleName = originalEntry.SampleName;
            updateTarget.SamplePositionText = originalEntry.SamplePositionText;
            updateTarget.SampleGroupNumber = originalEntry.SampleGroupNumber;
            updateTarget.BrClConcentration_Aqueous = originalEntry.BrClConcentration;
            updateTarget.Aliquot_Aqueous = originalEntry.Aliquot;
            updateTarget.AnalysisVolume_Aqueous = originalEntry.AnalysisVolume;
            updateTarget.ExternalDilutionFactor_Aqueous = originalEntry.ExternalDilutionFactor;
            updateTarget.DigestVolume_Aqueous = originalEntry.DigestVolume;
            updateTarget.SampleMass_Aqueous = originalEntry.SampleMass;
            updateTarget.Current_ETF_ETFX_Filename_Of_Sequence = originalEntry.Current_ETF_ETFX_Filename_Of_Sequence;
            updateTarget.TrapId = originalEntry.TrapId;
            updateTarget.SampleVolume_Gaseous = originalEntry.SampleVolume;
            
            return updateTarget;
        }

        /// <summary>
        /// Whenever it receives notification from data-kernel according to the change of sequence count, 
        /// the data-kernel will call this method for recording stuffs through view-model to view
        /// </summary>
        /// <param name="e">WelmeTia.Devices.SequenceCountingEventArgs</param>
        public void SequenceCounting(WelmeTia.Devices.SequenceCountingEventArgs e)
        {
            // The latest counting event is only stored here;
            // NotifyPropertyChangesForSequenceCounting announces it again on the next refresh.
            SequenceCountingInformation = e;
        }

        /// <summary>
        /// Refresh Editor
        /// </summary>
        public void SafeRefreshEditor()
        {
            // Dispatcher.Invoke is synchronous, so the caller waits until the refresh has run on
            // the UI thread. With no current Application, nothing happens.
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                this.RefreshEditor();
            });
        }

        /// <summary>
        /// Refresh Editor
        /// </summary> 
        protected void RefreshEditor()
        {
            try
            {
                #region Notify property changes for all pages

                // Notifications are raised before the item view is re-read, so the bound settings
                // are current when the rows are shown again.
                this.NotifyPropertyChangesForAll();

                // the grid's rows are the worksheet's list itself: re-read it for inserted and deleted rows
                this.RefreshWorksheetItemsView();

                
                // refresh Auto-Complete
                this.RefreshAutoComplete();
              
                var appDispatcherObject = System.Windows.Application.Current;
                appDispatcherObject?.Dispatcher?.Invoke(() =>
                {
                });
                
                #endregion
            }
            catch (Exception ex)
            {
                // Refresh failures are reported through SendInformation and are not rethrown, so
                // callers always continue after a refresh.
                this.SendInformation($"Failed to Refresh DataGrid",
                                     $"An exception occurred when refreshing DataGrid.\n\nInformation:\n{ex.Message}",
                                     true,
                                     true);
            }
        }

        /// <summary>
        /// Refresh Auto-Complete
        /// </summary> 
        protected void RefreshAutoComplete()
        {
            // Raising AutoCompleteEntries makes the bindings fetch the suggestion list again.
            this.OnPropertyChanged("AutoCompleteEntries");
        }

        /// <summary>
        /// Check license status for available features
        /// </summary>
        /// <param name="isForConnectedInstrument">True for license of connected-instrument, false for no connected-instrument license</param>
        /// <param name="featureInformation">Feature information</param>
        /// <param name="allowOutOfGracePeriod">False for not allowing this feature if out of grace period</param>
        /// <param name="featureLimitationsInformationWhenOutOfGracePeriod">Specify feature limitations information (if needed only, if there are any) when out of grace period</param>
        /// <param name="allowWithinGracePeriod">False for not allowing this feature if within grace period</param>
        /// <param name="needsToDisableFeature">Need to disable feature</param>
        /// <returns>License status information of tMLS</returns>
        private LicenseStatusInformation CheckLicenseStatus(
            bool isForConnectedInstrument,
            string featureInformation, 
            bool allowOutOfGracePeriod,
            string featureLimitationsInformationWhenOutOfGracePeriod,
            bool allowWithinGracePeriod,
            out bool needsToDisableFeature)
        {
            // This delegates to the view model. The callers in this control ignore the returned
            // status and act only on needsToDisableFeature.
            return this.CurrentViewModel.CheckLicenseStatus(
                isForConnectedInstrument,
                featureInformation, 
                allowOutOfGracePeriod, 
                featureLimitationsInformationWhenOutOfGracePeriod, 
                allowWithinGracePeriod,
                out needsToDisableFeature);
        }

        /// <summary>
        /// If there is no license existing or out of grace period, EnableForActiveLicenseOrWithinGracePeriod = false
        /// </summary>
        public bool IsNoLicenseOrOutOfGracePeriod_WithoutConnectedInstrument
        {
            get
            {
                // This is the plain negation of the license flag below, for bindings that need the
                // inverted value.
                return !this.EnableForActiveLicenseOrWithinGracePeriod_WithoutConnectedInstrument;
            }
        }

        /// <summary>
        /// If there is no license existing or out of grace period, EnableForActiveLicenseOrWithinGracePeriod = false
        /// </summary>
        public bool EnableForActiveLicenseOrWithinGracePeriod_WithoutConnectedInstrument
        {
            get
            {
                // The value always comes from the view model, so this control holds no license
                // state of its own.
                return this.CurrentViewModel.EnableForActiveLicenseOrWithinGracePeriod_WithoutConnectedInstrument;
            }
        }

        /// <summary>
        /// If there is no license existing or out of grace period, EnableForActiveLicenseOrWithinGracePeriod = false
        /// </summary>
        public bool EnableForActiveLicenseOrWithinGracePeriod_OfConnectedInstrument
        {
            get
            {
                return this.CurrentViewModel.EnableForActiveLicenseOrWithinGracePeriod_OfConnectedInstrument;
            }
        }

        /// <summary>
        /// Safely notify property changed for ToolTip_SampleName
        /// </summary>
        public void SafeNotifyPropertyChangedForToolTip_SampleName()
        {
            // This marshals the tooltip notification onto the UI thread and waits for it, like
            // SafeRefreshEditor.
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                this.NotifyPropertyChangedForToolTip_SampleName();
            });
        }

        /// <summary>
        /// Notify property changes for ToolTip_SampleName
        /// </summary> 
        protected void NotifyPropertyChangedForToolTip_SampleName()
        {
            // Only ShowToolTip_SampleName is raised; no full refresh happens.
            this.OnPropertyChanged(nameof(ShowToolTip_SampleName));
        }

        /// <summary>
        /// Safely notify property changed for CustomPrefixListOfSampleName
        /// </summary>
        public void SafeNotifyPropertyChangedForCustomPrefixListOfSampleName()
        {
            // Callers on other threads use this to reach the UI thread, where the prefix list is
            // applied and a full refresh follows.
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                this.NotifyPropertyChangedForCustomPrefixListOfSampleName();
            });
        }

        /// <summary>
        /// Notify property changes for CustomPrefixListOfSampleName
        /// </summary> 
        protected void NotifyPropertyChangedForCustomPrefixListOfSampleName()
        {
            // This uses CurrentWorksheet rather than CurrentWorksheetLocal; when either it or the
            // view model is null, nothing is applied or refreshed.
            if (this.CurrentWorksheet != null && this.CurrentViewModel != null)
            {
                // The worksheet receives the view model's current prefix list before RefreshEditor
                // redraws the rows.
                this.CurrentWorksheet.SetCustomSampleNamePrefixList(this.CurrentViewModel.CurrentSampleNamePrefixList);

                this.RefreshEditor();
            }
        }

        /// <summary>
        /// Notify property changes for all pages
        /// </summary> 
        protected void NotifyPropertyChangesForAll()
        {
            #region Main 

            // Both the shared and the local worksheet and method are raised, so bindings to either
            // pair are updated.
            this.OnPropertyChanged(nameof(this.CurrentWorksheet));
            this.OnPropertyChanged(nameof(this.CurrentMethod));

            this.OnPropertyChanged(nameof(this.CurrentWorksheetLocal));
            this.OnPropertyChanged(nameof(this.CurrentMethodLocal));
            this.OnPropertyChanged(nameof(this.CurrentSampleType_ETF_ETFX_Settings));
            this.OnPropertyChanged(nameof(this.All_ETF_ETFX_Files));

            this.OnPropertyChanged(nameof(this.IsChoosing2600PeakDetectMethod));

            this.OnPropertyChanged(nameof(this.IsChoosing2600PeakDetectMethod));
            this.OnPropertyChanged(nameof(this.PeakAreaColumnName));
            this.OnPropertyChanged(nameof(this.DefaultAutoFillVolume));

            this.OnPropertyChanged(nameof(this.CurrentMethodType));
            this.OnPropertyChanged(nameof(this.IsAqueousMethod));
            this.OnPropertyChanged(nameof(this.IsGaseousMethod));

            this.OnPropertyChanged(nameof(this.VisibilityForAqueous));
            this.OnPropertyChanged(nameof(this.VisibilityForGaseous));
            this.OnPropertyChanged(nameof(this.VisibilityFor2600Aqueous));

            this.OnPropertyChanged(nameof(this.HasImportCalibrationResult));
            this.OnPropertyChanged(nameof(this.IsUsingImportedCalibration));

            this.OnPropertyChanged(nameof(this.VisibilityShowImportCalibrationArea));
            // The import-calibration area also has its Visibility set directly from the same
            // property, right after the notification.
            this.gridImportCalibration.Visibility = this.VisibilityShowImportCalibrationArea;

            this.OnPropertyChanged(nameof(this.VisibilityShowImportCalibrationCheckBox));
            // The show/hide check box is handled the same way: first notified, then assigned
            // directly.
            this.checkBoxShowHideImportCalibration.Visibility = this.VisibilityShowImportCalibrationCheckBox;                        

            // The grouped helpers follow, covering calibration and QC figures, menu items,
            // sequence counting, preset names, prefixes, column headers, reporting units and
            // license state.
            this.NotifyPropertyChangesForCalibrationAndQC();

            this.NotifyPropertyChangesForMenuItems();

            this.NotifyPropertyChangesForSequenceCounting();

            this.NotifyPropertyChangesForPresetSampleNames();

            this.NotifyPropertyChangesForSampleNamePrefixList();

            this.NotifyPropertyChangesForColumnHeadersAndHideShowSettings();

            this.NotifyPropertyChangesForReportingUnits();

            this.NotifyPropertyChangesForLicenseStatusCheck();

            #endregion
        }

        /// <summary>
        /// Notify property changes for ReportingUnits function (v4.67)
        /// </summary>
        protected void NotifyPropertyChangesForReportingUnits()
        {
            // These column headers carry the current reporting units, so they are raised again
            // whenever those units may have changed.
            this.OnPropertyChanged(nameof(this.ColumnHeaderText_RawResultGaseous));
            this.OnPropertyChanged(nameof(this.ColumnHeaderText_GrossConcentration));
            this.OnPropertyChanged(nameof(this.ColumnHeaderText_SolidConcentration_Per_Gram));
            this.OnPropertyChanged(nameof(this.ColumnHeaderText_FinalResult));
        }

        /// <summary>
        /// Notify property changes for MenuItems (v4.35)
        /// </summary>
        protected void NotifyPropertyChangesForMenuItems()
        {
            // Aqueous methods show the sample-mass copy and paste menu items; their Visibility is
            // set directly after the notification.
            this.OnPropertyChanged(nameof(this.VisibilityMenuItemForAqueousMethod));
            this.CopySampleNameAndSampleMassToClipboardMenuItem.Visibility = this.VisibilityMenuItemForAqueousMethod;
            this.PasteSampleNameAndSampleMassFromClipboardMenuItem.Visibility = this.VisibilityMenuItemForAqueousMethod;

            // Gaseous methods show the sample-volume copy and paste items instead, set the same
            // way.
            this.OnPropertyChanged(nameof(this.VisibilityMenuItemForGaseousMethod));
            this.CopySampleNameAndSampleVolumeToClipboardMenuItem.Visibility = this.VisibilityMenuItemForGaseousMethod;
            this.PasteSampleNameAndSampleVolumeFromClipboardMenuItem.Visibility = this.VisibilityMenuItemForGaseousMethod;
        }

        /// <summary>
        /// Notify property changes for SequenceCounting
        ///     1. FatRunnerGif
        ///     2. IsHidingExtraProgressBarWhenRunning
        ///     3. MarginForBlueWalkingManAboveWorksheet
        ///     4. MarginForBlueWalkingMan
        ///     5. HeightOfSequenceCountingArea
        ///     6. HeightOfSfDataGridArea
        ///     7. SequenceCountingStringInformation
        ///     8. SequenceCountingInformation
        ///     9. SequenceCountingProgressInteger
        ///     10. SequenceCountingProgressPercentString
        /// </summary> 
        protected void NotifyPropertyChangesForSequenceCounting()
        {
            // The runner animation, margins and area heights are raised together with the counting
            // text, so the progress layout and its figures change at the same time.
            this.OnPropertyChanged(nameof(this.FatRunnerGif));
            this.OnPropertyChanged(nameof(this.IsHidingExtraProgressBarWhenRunning));
            this.OnPropertyChanged(nameof(this.MarginForBlueWalkingManAboveWorksheet));
            this.OnPropertyChanged(nameof(this.MarginForBlueWalkingMan));
            this.OnPropertyChanged(nameof(this.HeightOfSequenceCountingArea));
            this.OnPropertyChanged(nameof(this.HeightOfSfDataGridArea));

            this.OnPropertyChanged(nameof(this.SequenceCountingStringInformation));
            this.OnPropertyChanged(nameof(this.SequenceCountingInformation));

            // The progress integer and its percent string are raised as a pair so the bar and its
            // label stay in step.
            this.OnPropertyChanged(nameof(this.SequenceCountingProgressInteger));
            this.OnPropertyChanged(nameof(this.SequenceCountingProgressPercentString));
        }

        /// <summary>
        /// Notify property changes for Calibration & QC
        /// </summary> 
        protected void NotifyPropertyChangesForCalibrationAndQC()
        {
            // The blank statistics, calibration fit values and calibration factors are raised
            // together, as they are refreshed as one group.
            this.OnPropertyChanged(nameof(this.BlankAverageString));
            this.OnPropertyChanged(nameof(this.BlankSDString));
            this.OnPropertyChanged(nameof(this.BlankRSDString));

            this.OnPropertyChanged(nameof(this.R2String));
            this.OnPropertyChanged(nameof(this.RString));
            this.OnPropertyChanged(nameof(this.CalibrationYInterceptString));
            this.OnPropertyChanged(nameof(this.CalibrationSlopeString));
            this.OnPropertyChanged(nameof(this.CalFactorString));
            this.OnPropertyChanged(nameof(this.CalFactorSDString));
            this.OnPropertyChanged(nameof(this.CalFactorRSDString));

            // Instrument
            this.OnPropertyChanged(nameof(this.InstrumentNumber));
            // The instrument number and the calibration method index are also raised in this
            // group.
            this.OnPropertyChanged(nameof(this.CalibrationMethodIndex));
        }       
    }
}
