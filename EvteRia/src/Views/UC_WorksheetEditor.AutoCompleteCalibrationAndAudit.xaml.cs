/*
 * Code-behind for the worksheet editor, split into several concerns. It pushes header and tip
 * values to the UI and refreshes license-dependent bindings on the dispatcher. It filters and
 * deletes sample-name auto-complete suggestions. It re-detects peaks and recalculates finished
 * rows after the user confirms. It imports or clears an imported calibration, with an operator
 * name required. It shows or resets audit records for modified rows. It also maintains a column
 * hide/show header menu whose check states are written back to shared settings when the menu
 * closes. Most paths work on CurrentWorksheetLocal and follow the same order: change the
 * worksheet, call ReCalculateAll, then RefreshEditor. License gating uses either
 * CheckLicenseStatus or the cached CurrentLicenseStatusInformation.
 */
using CommunityToolkit.Mvvm.Messaging;
using Syncfusion.Data.Extensions;
using Syncfusion.Windows.Controls;
using Syncfusion.Windows.Controls.Input;
using Syncfusion.Windows.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using EvteRia.Localization;
using EvteRia.Model;
using EvteRia.Utilities;
using EvteRia.ViewModel;
using WelmeTia;
using WelmeTia.Devices;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.QC;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Logging;

namespace EvteRia.Views
{
    public partial class UC_WorksheetEditor : BaseUserControl, IDisposable
    {
        #region For updating sample name tips
        /// <summary>
        /// Copies each of the nine preset sample name values into the Header of its matching insert
        /// menu item. The menu items only pick up new values when this runs, so it has to be called
        /// after the preset names change.
        /// </summary>
        protected void NotifyPropertyChangesForPresetSampleNames()
        {
            InsertPresetSamppleName0.Header = PresetSampleName0;

            InsertPresetSamppleName1.Header = PresetSampleName1;

            InsertPresetSamppleName2.Header = PresetSampleName2;

            InsertPresetSamppleName3.Header = PresetSampleName3;

            InsertPresetSamppleName4.Header = PresetSampleName4;

            InsertPresetSamppleName5.Header = PresetSampleName5;

            InsertPresetSamppleName6.Header = PresetSampleName6;

            InsertPresetSamppleName7.Header = PresetSampleName7;

            InsertPresetSamppleName8.Header = PresetSampleName8;
        }
        #endregion

        #region Sample Name Tips

        /// <summary>
        /// Raises PropertyChanged for every tips header and example property so their bindings read
        /// the getters again. Nothing is stored here; the displayed text comes entirely from those
        /// getters.
        /// </summary>
        protected void NotifyPropertyChangesForSampleNamePrefixList()
        {
            OnPropertyChanged(nameof(SampleName_Tips_Header));
            OnPropertyChanged(nameof(SampleName_Tips_HeaderExtra));
            OnPropertyChanged(nameof(SampleCalibrationUnit_Tips_HeadExtrar));

            OnPropertyChanged(nameof(Clean_Tips_Example));
            OnPropertyChanged(nameof(CalBlank_Tips_Example));
            OnPropertyChanged(nameof(PrepareBlank_Tips_Example));
            OnPropertyChanged(nameof(STD_Tips_Example));
            OnPropertyChanged(nameof(IPR_Tips_Example));
            OnPropertyChanged(nameof(OPR_Tips_Example));
            OnPropertyChanged(nameof(MD_Tips_Example));
            OnPropertyChanged(nameof(MS_Tips_Example));
            OnPropertyChanged(nameof(MSD_Tips_Example));
            OnPropertyChanged(nameof(LCS_CRM_Tips_Example));
            OnPropertyChanged(nameof(RegularSample_Tips_Example));
        }

        #endregion

        #region For Updating License Status Check UI

        /// <summary>
        /// Can be called from any thread: it runs the refresh synchronously on the UI dispatcher.
        /// When Application.Current is null, nothing happens.
        /// </summary>
        public void SafeNotifyPropertyChangesForForLicenseStatusCheck()
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                NotifyPropertyChangesForLicenseStatusCheck();
            });
        }

        protected void NotifyPropertyChangesForLicenseStatusCheck()
        {
            // The cached status is recomputed before the notifications go out.
            // CurrentWorksheetColumnHeaderHideShowSettings and HideShowAllColumns read this cached
            // value, so the order matters.
            CurrentLicenseStatusInformation = GetGeneralLicenseStatus();

            OnPropertyChanged(nameof(IsNoLicenseOrOutOfGracePeriod_WithoutConnectedInstrument));
            OnPropertyChanged(nameof(EnableForActiveLicenseOrWithinGracePeriod_WithoutConnectedInstrument));
            OnPropertyChanged(nameof(EnableForActiveLicenseOrWithinGracePeriod_OfConnectedInstrument));
            OnPropertyChanged(nameof(IsAllowingSwitchingReportingUnit));
        }

        #endregion
        #region auto-complete text box with filter and suggestion (moved from MLS)

        #region properties / command

        /// <summary>
        /// Run by sfTextBoxExtSampleName_PreviewTextInput with the raw event args; its handler
        /// replaces the suggestion list.
        /// </summary>
        public DelegateCommand<TextCompositionEventArgs> PreviewTextInputCommand { get; }

        public DelegateCommand<RoutedEventArgs> LoadedCommand { get; }
        #endregion

        #region command handler
        /// <summary>
        /// Only the text of this single input event is used as the filter, not the whole box
        /// content: typing "a" filters by "a" alone. Whitespace-only input, such as a space, leaves
        /// the current suggestions unchanged.
        /// </summary>
        private void PreviewTextInputExecute(TextCompositionEventArgs parameter)
        {
            string filter = parameter.Text.Trim();

            if (!string.IsNullOrWhiteSpace(filter))
            {
                AutoCompleteEntries = GetSampleNameByFilter(filter);
            }
        }

        /// <summary>
        /// Case-insensitive substring match over all stored entries, in their stored order: filter
        /// "ab" matches both "LAB-1" and "Tab". With no data context it returns null, and that null
        /// is assigned to AutoCompleteEntries.
        /// </summary>
        private ObservableCollection<AutoCompleteEntry> GetSampleNameByFilter(string filter)
        {
            var dataContext = DataContextEvteRia;

            if (dataContext == null) { return null; }

            return dataContext.AutocompleteEntries.Where(x => x.Entry.ToLowerInvariant().Contains(filter.ToLowerInvariant())).ToObservableCollection();
        }

        /// <summary>
        /// Selects all text when the editor appears, so the first keystroke replaces the existing
        /// sample name. The direct cast expects OriginalSource to be an SfTextBoxExt; any other
        /// source throws InvalidCastException.
        /// </summary>
        private void LoadedExecute(RoutedEventArgs parameter)
        {
            var textBox = (SfTextBoxExt)parameter.OriginalSource;
            textBox.SelectAll();
        }

        // The sample name editor of the grid raises these two events into the commands above.
        private void sfTextBoxExtSampleName_PreviewTextInput(object sender, TextCompositionEventArgs e) => PreviewTextInputCommand.Execute(e);

        private void sfTextBoxExtSampleName_Loaded(object sender, RoutedEventArgs e) => LoadedCommand.Execute(e);
        #endregion

        #region Update List of Sample Names

        /// <summary>
        /// Blank or whitespace-only names are ignored; all other names are stored trimmed, so "  S1
        /// " is added as "S1".
        /// </summary>
        protected void ProcessAutoCompleteSampleName(string sampleName)
        {
            if (string.IsNullOrWhiteSpace(sampleName)) { return; }

            AddAutoCompleteEntry(sampleName.Trim());
        }

        /// <summary>
        /// Backing store for AutoCompleteEntries. Assign through the public property so bindings
        /// are notified.
        /// </summary>
        ObservableCollection<AutoCompleteEntry> _AutoCompleteEntries { get; set; }

        /// <summary>
        /// The current filtered suggestions. Each filter replaces the whole collection and raises a
        /// change notification; the collection is not edited in place here.
        /// </summary>
        public ObservableCollection<AutoCompleteEntry> AutoCompleteEntries
        {
            get
            {
                return _AutoCompleteEntries;
            }

            set
            {
                _AutoCompleteEntries = value;
                OnPropertyChanged(nameof(AutoCompleteEntries));
            }
        }

        /// <summary>
        /// Does nothing when there is no data context.
        /// </summary>
        protected void AddAutoCompleteEntry(string entry)
        {
            DataContextEvteRia?.AddNewAutocompleteEntry(entry);
        }

        /// <summary>
        /// Returns false when there is no data context or when the data context reports no
        /// deletion. The key handler clears the box and closes the popup only on true.
        /// </summary>
        protected bool DeleteAutoCompleteEntry(string entry)
        {
            return DataContextEvteRia?.DeleteAutocompleteEntry(entry) ?? false;
        }

        /// <summary>
        /// Lets the Delete key remove the highlighted suggestion from the stored list while the
        /// popup is open. Any other key, or Delete with the popup closed, returns early and editing
        /// continues normally.
        /// </summary>
        private void sfTextBoxExtSampleName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Find the Popup in the Template (PART_Popup)
            if (sender is SfTextBoxExt textBox)
            {
                // we have to applyTemplate() to make sure template generates
                textBox.ApplyTemplate();

                // Looks the popup up in the control template by part name. If the template has no
                // Popup with that name, the key is ignored.
                var popupTemp = textBox.Template.FindName("PART_Popup", textBox);

                if (popupTemp is Popup autoCompletePopup)
                {
                    if (e.Key != Key.Delete || autoCompletePopup == null || !autoCompletePopup.IsOpen)
                        return;

                    // Perform your action to delete the sample name text or any logic
                    Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                    {
                        // retrieve the selected SampleNameInfo from SuggestionBox
                        var suggestionBox = FindChild<SuggestionBox>(autoCompletePopup.Child, "PART_SuggestionBox");

                        // Runs deferred at Input priority. Only a selected AutoCompleteEntry is
                        // deleted, so pressing Delete with no highlighted suggestion does nothing.
                        if (suggestionBox?.SelectedItem is AutoCompleteEntry entry)
                        {
                            // On a successful deletion, the typed text is cleared and the popup is
                            // closed.
                            if (DeleteAutoCompleteEntry(entry.Entry))
                            {
                                // after call back I can free last popup
                                textBox.Text = string.Empty;
                                autoCompletePopup.IsOpen = false;
                                e.Handled = true;
                            }
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree below parent that returns the first matching
        /// descendant; a null parent or no match returns null. The name is read through a
        /// SuggestionBox cast, so only a child that is a SuggestionBox can match childName.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null) return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (child is T foundChild)
                {
                    if ((child as SuggestionBox)?.Name == childName)
                    {
                        return foundChild;
                    }
                }

                // Searches this child's whole subtree before moving on to the next sibling; the
                // first hit found is returned.
                var result = FindChild<T>(child, childName);
                if (result != null) return result;
            }
            return null;
        }

        #endregion

        #endregion
        #region Handling Re-Detecting Peaks and Re-Calculating All Finished Sample Rows
        /// <summary>
        /// Asks the user to confirm; the prompt warns that customized peaks will be removed. On Yes
        /// with a worksheet loaded, it copies the current calibration settings and retention peak
        /// areas into every item, recalculates the finished rows, reports the outcome and refreshes
        /// both the grid and the chart. Answering No, or having no worksheet, changes nothing.
        /// </summary>
        private void ReDetectPeaks_And_ReCalculate_AllFinishedSampleRows()
        {
            var result = MessageBox.Show("You just changed peak detect parameters.\n\nDo you want to re-detect all the peaks?\n(all customized peaks will be removed)",
                "Confirm to Re-Detect Peaks",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question,
                MessageBoxResult.Yes);

            // Yes is the default button of the prompt above.
            if (result == MessageBoxResult.Yes)
            {
                var worksheet = CurrentWorksheetLocal;
                if (worksheet != null)
                {
                    // if user have not yet selected the peak detect method, record the current peak detect method
                    // this will help us to know which peak detect method we are currently in use.
                    if (!IsChoosing2600PeakDetectMethod && !IsChoosing2700PeakDetectMethod)
                    {
                        // The flags are seeded from the worksheet only while neither is set, so a
                        // method the user already chose is kept. Example: a 2700 worksheet with no
                        // prior choice gives 2600 = false and 2700 = true.
                        IsChoosing2600PeakDetectMethod = worksheet.Is2600Method;
                        IsChoosing2700PeakDetectMethod = worksheet.Is2700Method;
                    }

                    // These two run before the calculation, so CalculateAllFinishedItems works on
                    // settings already copied into every item.
                    worksheet.SetCalibrationSettingToAllItems();
                    worksheet.SetRetentionPeakAreasToAllItems();

                    // Only the 2600 flag is passed to the calculation. A false result selects the
                    // warning variant below.
                    var isGoodForAll = worksheet.CalculateAllFinishedItems(IsChoosing2600PeakDetectMethod);

                    string infoMessage = "Re-detected and re-calculated peaks for all finished sampler rows.";

                    if (isGoodForAll)
                    {
                        // Success is logged at INFO level only, with no Windows notification.
                        SendInformation(
                            "Re-Detected/Calculated Peaks",
                            infoMessage,
                            false,
                            false);
                    }
                    else
                    {
                        // Partial failure is logged as WARN and also sent as a Windows
                        // notification.
                        SendInformation(
                            "Re-Detected/Calculated Peaks",
                            infoMessage + " But failed to re-detect and re-calculate some sample rows.",
                            true,
                            true);
                    }

                    //Worksheet tab's table "ResultsList"
                    RefreshEditor();
                    
                    //Chart (graph/table) view
                    RefreshPeakChartView();
                }
            }
        }

        /// <summary>
        /// Refreshes the peak chart view.
        /// 
        /// Calls the safe refresh method on the SampleRowPeaksWithEvteRiaChartForWPFView service, if available.
        /// </summary>
        private void RefreshPeakChartView()
        {
            // If the service lookup returns no view, the chart is simply not refreshed.
            var view = App.GetService<SampleRowPeaksWithEvteRiaChartForWPFView>();
            view?.SafeRefreshView();
        }
        #endregion

        #region Generate Information
        /// <summary>
        /// This method will also log a message.
        /// </summary>
        /// <param name="warningTitle"></param>
        /// <param name="warningMessage"></param>
        protected void SendInformation(string warningTitle, string warningMessage, bool isWarningMessage, bool sendingWindowsNotification = true)
        {
            // A null or whitespace message becomes an empty string before it is logged or sent.
            warningMessage = string.IsNullOrWhiteSpace(warningMessage) ? string.Empty : warningMessage;

            if (isWarningMessage)
            {
                // Both the logger and the per-type logger may be null; then nothing is logged, but
                // the notification below is still sent.
                Logger?.GetLogger(typeof(UC_WorksheetEditor))?.WARN(warningMessage);
            }
            else
            {
                Logger?.GetLogger(typeof(UC_WorksheetEditor))?.INFO(warningMessage);
            }

            if (sendingWindowsNotification)
            {
                BaseViewModel.SendToNotification(warningTitle, warningMessage);
            }
        }
        #endregion

        #region Import Calibration

        /// <summary>
        /// Visible only when the show/hide checkbox is checked and at least one holds: there is no
        /// worksheet, the method is not aqueous, or the method is not built-in. Example: an aqueous
        /// built-in method stays Collapsed even with the box checked. The value is computed on each
        /// read and raises no change notification of its own.
        /// </summary>
        public Visibility VisibilityShowImportCalibrationArea { get => 
                checkBoxShowHideImportCalibration.IsChecked.GetValueOrDefault() 
            && (CurrentWorksheetLocal == null
                || Types.IsAqueousMethod(CurrentWorksheetLocal.MethodType) == false
                || (CurrentMethod?.IsBuiltinMethod != true)) ? Visibility.Visible : Visibility.Collapsed; }

        /// <summary>
        /// Nested conditional: no worksheet gives Collapsed; an aqueous worksheet with a built-in
        /// method gives Collapsed; every other case gives Visible. With no worksheet, the checkbox
        /// is hidden even though the area property above can still be Visible.
        /// </summary>
        public Visibility VisibilityShowImportCalibrationCheckBox
        {
            get => CurrentWorksheetLocal == null
                ? Visibility.Collapsed
                : Types.IsAqueousMethod(CurrentWorksheetLocal.MethodType)
                ? CurrentMethod?.IsBuiltinMethod == true
                ? Visibility.Collapsed : Visibility.Visible : Visibility.Visible;
        }

        /// <summary>
        /// False when there is no worksheet.
        /// </summary>
        public bool HasImportCalibrationResult => CurrentWorksheetLocal?.HasImportedCalibration == true;

        /// <summary>
        /// The setter does nothing without a worksheet. Otherwise it stores the flag, recalculates
        /// all rows (discarding the outputs) and refreshes the grid, so toggling changes results
        /// immediately. No PropertyChanged is raised here.
        /// </summary>
        public bool IsUsingImportedCalibration
        {
            get => CurrentWorksheetLocal?.IsUsingImportedCalibration == true;
            set
            {
                 if (CurrentWorksheetLocal != null)
                {
                    CurrentWorksheetLocal.SetIsUsingImportedCalibration(value);
                    CurrentWorksheetLocal.ReCalculateAll(out var _, out var _, out var _);
                    RefreshEditor();
                }
            }
        }

        /// <summary>
        /// Runs the import synchronously on the UI thread, because the import shows dialogs and
        /// touches controls.
        /// </summary>
        public void SafeImportCalibrationProcess()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                ImportCalibrationProcess();
            });
        }

        /// <summary>
        /// The steps run in order: license gate, operator name check, import dialog, validity
        /// check, age warning, then running log, switch to imported, store result, recalculate and
        /// refresh. Any step that stops returns before the worksheet is changed.
        /// </summary>
        private void ImportCalibrationProcess()
        {
            // check license status
            CheckLicenseStatus(
                false,
                EvteRia.Localization.lang.Menu_Tools_ImportCalibration,
                false,
                "",
                true,
                out var noLicense);

            // Without a license, the method stops before any dialog is opened.
            if (noLicense)
            {
                // no license; can't use this functionality
                return;
            }

            // check if there is operator name provided
            if (string.IsNullOrWhiteSpace(CurrentWorksheetLocal?.Operator))
            {
                // A missing worksheet also ends up here, because Operator then reads as null.
                MessageBox.Show(
                    "The name of the current operator is required for importing calibration.\n\n" +
                    $"Please input the name of the current operator.",
                    "Operator Name is Empty",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);

                return;
            }

            // start importing
            if (CurrentWorksheetLocal == null) return;

            // The dialog receives the worksheet's method name and returns the calibration, the
            // chosen file path and whether the user cancelled.
            var result = App.GetService<ImportCalibrationView>()
                .ShowAndImportCalibration(CurrentTheme, CurrentWorksheetLocal.MethodName, out var worksheetFullPath, out var cancelImport);

            // check if the import calibration is cancelled
            if (cancelImport || result?.HasImportedCalibrationResult == false)
            {
                // A cancelled dialog and a result without an imported calibration both end here
                // with the same message.
                MessageBox.Show(
                    $"There is no valid calibration result to import from the worksheet '{Path.GetFileNameWithoutExtension(worksheetFullPath)}'.\n\n" +
                    $"Please choose a different worksheet.",
                    "No Valid Calibration Result",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            // if the import calibration has surpassed the time range
            if (result?.IsWarningTimeRangeSurpassed == true && CurrentWorksheetLocal.IsAqueousMethod)
            {
                // Applies to aqueous worksheets only: when the calibration is older than the
                // result's warning window, the user must confirm. The default answer, No, aborts
                // the import.
                if (MessageBox.Show(
                    $"The time range of the imported calibration result from the worksheet '{Path.GetFileNameWithoutExtension(worksheetFullPath)}' " +
                    $"has surpassed the time range {result.WarningTimeRangeInHours} hours.\n\n" +
                    $"The imported calibration may not be reliable.\n\n" +
                    $"Do you still want to continue?",
                    $"Warning: Calibration was finished over {result.WarningTimeRangeInHours} hours ago",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning,
                    MessageBoxResult.No) == MessageBoxResult.No)
                {
                    return;
                }
            }

            // A null path becomes empty for both the running log and the stored source.
            worksheetFullPath ??= string.Empty;

            // Record this import calibration action
            CurrentWorksheetLocal.AddARunningLog(
                DateTimeOffset.Now,
                $"Imported calibration result from '{worksheetFullPath}'");

            // switch to imported calibration
            IsUsingImportedCalibration = true;

            // set imported calibration result to worksheet
            CurrentWorksheetLocal.SetImportedCalibrationResult(
                result,
                worksheetFullPath,
                CurrentWorksheetLocal.Operator,
                DateTimeOffset.Now);

            // re-calculate all results to update using imported calibration results
            CurrentWorksheetLocal.ReCalculateAll(out var _, out var _, out var _);

            // Setting IsUsingImportedCalibration above already recalculated and refreshed once,
            // before the result was stored. This second recalculation and refresh use the newly
            // stored calibration.
            RefreshEditor();
        }

        /// <summary>
        /// Asks for confirmation first (default No) and then checks the operator name; stopping at
        /// either step leaves the worksheet untouched.
        /// </summary>
        private void ClearImportedCalibrationProcess()
        {
            if (MessageBox.Show(
                "Are you sure to clear the current imported calibration?",
                "Clear Imported Calibration",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question,
                MessageBoxResult.No) == MessageBoxResult.No)
            {
                return;
            }

            // check if there is operator name provided
            if (string.IsNullOrWhiteSpace(CurrentWorksheetLocal?.Operator))
            {
                MessageBox.Show(
                    "The name of the current operator is required for clearing imported calibration.\n\n" +
                    $"Please input the name of the current operator.",
                    "Operator Name is Empty",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);

                return;
            }

            if (CurrentWorksheetLocal != null) 
            {
                // The clear is recorded in the running log before the imported result is removed.
                CurrentWorksheetLocal.AddARunningLog(
                    DateTimeOffset.Now,
                    "Cleared imported calibration result");

                CurrentWorksheetLocal.ClearImportedCalibrationResult(
                    CurrentWorksheetLocal.Operator,
                    DateTimeOffset.Now,
                    true);

                // Unchecks the checkbox in the UI. The worksheet flag is then cleared directly
                // rather than through IsUsingImportedCalibration, followed by one recalculation
                // and refresh.
                checkBoxUseImportCalibration.IsChecked = false;

                CurrentWorksheetLocal.SetIsUsingImportedCalibration(false);
                CurrentWorksheetLocal.ReCalculateAll(out var _, out var _, out var _);
                RefreshEditor();
            }
        }

        private void SwitchImportedAndBuiltinCalibration(bool useImportedCalibration)
        {
            // do nothing; switching by property setter
        }


        #endregion Import Calibration

        #region Context Menu: Sample Row Audit

        /// <summary>
        /// Keeps only the selected rows flagged as modified. If none remain, an information box is
        /// shown instead of the viewer.
        /// </summary>
        private void ShowAuditRecordsForSelectedRows(List<object> itemList)
        {
            var modifiedWorksheetAuditRows = _FindModifiedWorksheetAuditRows(itemList);
                
            if (modifiedWorksheetAuditRows != null && modifiedWorksheetAuditRows.Count > 0)
            {
                _ProcessShowAuditRecordsForModifiedRows(modifiedWorksheetAuditRows);
            }
            else
            {
                MessageBox.Show(
                    "There is no audit record in current selected rows.",
                    "No Modified Row",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
        }

        private void ShowAllAuditRecordsForCurrentWorksheet()
        {
            // With no worksheet, or a worksheet without audit records, the information box below
            // is shown instead.
            if (CurrentWorksheetLocal != null && CurrentWorksheetLocal.HasAuditRecord)
            {
                // Called without a row list, so the viewer receives null for the selected rows.
                _ProcessShowAuditRecordsForModifiedRows();
            }
            else
            {
                MessageBox.Show(
                    "There is no audit record in current worksheet.",
                    "No Modified Row",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
        }
        
        /// <summary>
        /// Having no worksheet and having no modified rows in the selection both fall through to
        /// the same message at the end. A missing operator name shows a warning and moves focus to
        /// the operator box.
        /// </summary>
        private void ResetSelectedModifiedRowsToOriginal(List<object> itemList)
        {
            if (CurrentWorksheetLocal != null)
            {
                var modifiedWorksheetAuditRows = _FindModifiedWorksheetAuditRows(itemList);

                if (modifiedWorksheetAuditRows != null && modifiedWorksheetAuditRows.Count > 0)
                {
                    if (string.IsNullOrWhiteSpace(CurrentWorksheetLocal.Operator))
                    {
                        MessageBox.Show(
                          "The name of the current operator is required for resetting modified sample rows.\n\n" +
                          $"Please input the name of the current operator.",
                          "Operator Name is Empty",
                          MessageBoxButton.OK,
                          MessageBoxImage.Warning);

                        textBoxExtOperator.Focus();
                        return;
                    }

                    // The default answer is No, because the reset cannot be undone.
                    var confirmToReset = MessageBox.Show(
                        $"Are you sure to reset selected rows to original?\n\n" +
                        $"This operation is not reversible.",
                        $"Reset Selected Rows",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question,
                        MessageBoxResult.No);

                    if (confirmToReset == MessageBoxResult.Yes)
                    {
                        _ProcessResetSelectedModifiedRowsToOriginal(modifiedWorksheetAuditRows);
                    }
                    // Returns whether or not the reset was confirmed, so the message below appears
                    // only when there was nothing to reset.
                    return;
                }
            }

            MessageBox.Show(
                "There is no modified row in current selected rows.",
                "No Modified Row",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }

        /// <summary>
        /// Records one field change on a finished row through the worksheet; there is no record
        /// when no worksheet is loaded. A created record is logged as a warning without a Windows
        /// notification; rowIndex is used only in that message.
        /// </summary>
        private void AddAuditRecord(
            SyrelorWorksheetItem updatedItem,
            string operatorName,
            string modifiedFieldName,
            string originalValue,
            string updatedValue,
            int rowIndex)
        {
            var record = CurrentWorksheetLocal?.AddAnAuditRecord(
                updatedItem.SyrelorWorksheetItemId,
                operatorName,
                modifiedFieldName,
                originalValue,
                updatedValue);

            if (record != null)
            {
                SendInformation(
                    $"A finished sample row has been modified",
                    $"Finished Sample Row '{rowIndex} - {modifiedFieldName}' has been modified: {record}",
                    true,
                    false);
            }
        }

        /// <summary>
        /// Never returns null: a null list or a list with no matches gives an empty list, and items
        /// that are not worksheet rows are skipped.
        /// </summary>
        private static List<SyrelorWorksheetItem> _FindModifiedWorksheetAuditRows(List<object> itemList)
        {
            var rows = new List<SyrelorWorksheetItem>();

            if (itemList != null)
            {
                foreach (var i in itemList)
                {
                    if (i is SyrelorWorksheetItem item && item.HadBeenModifiedForWorksheetAudit)
                    {
                        rows.Add(item);
                    }
                }
            }

            return rows;
        }

        /// <summary>
        /// ShowAllAuditRecordsForCurrentWorksheet calls this without a list, so the viewer then
        /// receives null. The call passes the license gate before the viewer opens.
        /// </summary>
        private void _ProcessShowAuditRecordsForModifiedRows(List<SyrelorWorksheetItem> selectedModifiedRows = null)
        {
            // check license status
            CheckLicenseStatus(
                false,
                "Show Audit Records",
                false,
                "",
                true,
                out var noLicense);

            if (noLicense)
            {
                // no license; can't use this functionality
                return;
            }

            App.GetService<ShowAuditRecordsView>().ShowAuditRecords(CurrentTheme, CurrentWorksheetLocal, selectedModifiedRows);
        }

        /// <summary>
        /// Restores the rows from backup one at a time, then recalculates the whole worksheet once.
        /// The editor is refreshed even when there is no worksheet.
        /// </summary>
        private void _ProcessResetSelectedModifiedRowsToOriginal(List<SyrelorWorksheetItem> selectedModifiedRows)
        {
            if (CurrentWorksheetLocal != null)
            {
                foreach (var i in selectedModifiedRows)
                {
                    CurrentWorksheetLocal.ResetFinishedSampleRowFromBackup(i);
                }

                // once reset the selected rows, we need to update the calibration settings result
                CurrentWorksheetLocal.ReCalculateAll(out var _, out var _, out var _);
            }

            RefreshEditor();
        }
        #endregion

        #region HeaderContextMenu for Hiding/Showing Column Headers

        /// <summary>
        /// When unlicensed, the getter returns a fresh default object on each read, so changes made
        /// through it are not kept and the shared settings on BaseViewModel are left untouched. The
        /// setter always writes to the shared settings.
        /// </summary>
        private WorksheetColumnHeaderHideShowSettings CurrentWorksheetColumnHeaderHideShowSettings
        {
            get
            {
                if (CurrentLicenseStatusInformation.NoLicenseWithoutConnectedInstrument ||
                    CurrentLicenseStatusInformation.ExpiredAndOutOfGracePeriodWithoutConnectedInstrument)
                {
                    // no license; always use default
                    return new WorksheetColumnHeaderHideShowSettings();
                }

                return BaseViewModel.CurrentWorksheetColumnHeaderHideShowSettings;
            }
            set
            {
                BaseViewModel.CurrentWorksheetColumnHeaderHideShowSettings = value;
            }
        }

        /// <summary>
        /// These header strings also act as identifiers: the menu loops tell fixed commands apart
        /// from column items by comparing Header text.
        /// </summary>
        private static string ShowAllColumnsHeaderString => "Show All Columns";

        private static string HideAllColumnsHeaderString => "Hide All Columns";

        private static string CloseHideShowColumnsMenuHeaderString => "Close";

        private void ShowAllColumnsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            HideShowAllColumns(true);
        }

        private void HideAllColumnsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            HideShowAllColumns(false);
        }

        /// <summary>
        /// Checks or unchecks the checkable column items only. Settings are not written here;
        /// HeaderContextMenuControl_Closed saves them when the menu closes. The action is gated by
        /// the cached license status.
        /// </summary>
        private void HideShowAllColumns(bool showAll)
        {
            if (CurrentLicenseStatusInformation.NoLicenseWithoutConnectedInstrument ||
                CurrentLicenseStatusInformation.ExpiredAndOutOfGracePeriodWithoutConnectedInstrument)
            {
                // no license; can't use this functionality
                return;
            }

            foreach (var item in headerContextMenuControl.Items)
            {
                if (item is MenuItem menuItem)
                {
                    var contextMenuControlHeader = menuItem.Header as string;

                    if (contextMenuControlHeader != null
                        && contextMenuControlHeader != ShowAllColumnsHeaderString
                        && contextMenuControlHeader != HideAllColumnsHeaderString
                        && contextMenuControlHeader != CloseHideShowColumnsMenuHeaderString
                        && menuItem.IsCheckable)
                    {
                        menuItem.IsChecked = showAll;
                    }
                }
            }
        }
        private void InitHeaderContextMenus()
        {
            // The guard makes the Closed handler get attached once and the full build run once.
            if (!initializedHeaderContextMenus)
            {
                initializedHeaderContextMenus = true;
                headerContextMenuControl.Closed += HeaderContextMenuControl_Closed;

                InitHeaderContextMenuItems(true);
            }
        }

        /// <summary>
        /// Has two modes. The full build clears the menu and adds the two fixed commands. The
        /// rebuild keeps Show All and Hide All but removes every other string-headed item (the
        /// columns and Close) and every separator. Both end with the layout: Show All, Hide All,
        /// separator, one item per column, separator, Close.
        /// </summary>
        private void InitHeaderContextMenuItems(bool initShowAllHideAll = false)
        {
            MenuItem item;

            // init the context MenuControl
            if (initShowAllHideAll)
            {
                headerContextMenuControl.Items.Clear();

                // Show All Columns
                item = new MenuItem()
                {
                    Header = ShowAllColumnsHeaderString,
                    IsCheckable = false,
                    IsChecked = false,
                    StaysOpenOnClick = true,
                    Margin = new Thickness(0, 0, 0, 0)
                };

                item.Click += ShowAllColumnsMenuItem_Click;
                headerContextMenuControl.Items.Add(item);

                // Hide All Columns
                item = new MenuItem()
                {
                    Header = HideAllColumnsHeaderString,
                    IsCheckable = false,
                    IsChecked = false,
                    StaysOpenOnClick = true,
                    Margin = new Thickness(0, 0, 0, 0)
                };

                item.Click += HideAllColumnsMenuItem_Click;
                headerContextMenuControl.Items.Add(item);
            }
            else
            {
                var itemsToBeRemoved = new List<object>();

                foreach (var i in headerContextMenuControl.Items)
                {
                    if (i is MenuItem mi)
                    {
                        var header = mi.Header as string;

                        if (header != null && header != ShowAllColumnsHeaderString && header != HideAllColumnsHeaderString)
                        {
                            itemsToBeRemoved.Add(mi);
                            continue;
                        }
                    }

                    if (i is Separator sep)
                    {
                        itemsToBeRemoved.Add(sep);
                    }
                }

                // remove existing
                foreach (var i in itemsToBeRemoved)
                {
                    headerContextMenuControl.Items.Remove(i);
                }
            }

            headerContextMenuControl.Items.Add(new Separator());

            // The column list depends on whether the method is aqueous.
            var columnHeaders = IsAqueousMethod ? AqueousColumnHeaderList : GaseousColumnHeaderList;

            var settings = CurrentWorksheetColumnHeaderHideShowSettings;

            for (int i = 0; i < columnHeaders.Count; i++)
            {
                // The BrCl column is skipped for 2700 methods, so it cannot be toggled from the
                // menu.
                if (Is2700Method && columnHeaders[i].Equals("BrCl"))
                {
                    // this column will be ignored for 2700 methods; hide it
                    continue;
                }

                // The settings store "hidden" while the menu shows "visible", so the value is
                // inverted: a column whose hidden flag is true appears unchecked.
                bool on = IsAqueousMethod ?
                    !settings.GetAqueousHideShowSettingByColumnName(columnHeaders[i]) :
                    !settings.GetGaseousHideShowSettingByColumnName(columnHeaders[i]);

                // each column header
                item = new MenuItem()
                {
                    Header = columnHeaders[i],
                    IsCheckable = true,
                    IsChecked = on,
                    StaysOpenOnClick = true,
                    Margin = new Thickness(0, 0, 0, 0)
                };

                headerContextMenuControl.Items.Add(item);
            }

            headerContextMenuControl.Items.Add(new Separator());

            // the last Close command
            item = new MenuItem()
            {
                Header = CloseHideShowColumnsMenuHeaderString,
                IsCheckable = false,
                IsChecked = false,
                StaysOpenOnClick = false,
                Margin = new Thickness(0, 0, 0, 0)
            };

            // Close has StaysOpenOnClick false, so clicking it closes the menu and runs the Closed
            // handler that saves the choices.
            headerContextMenuControl.Items.Add(item);
        }

        /// <summary>
        /// Saves the check states on every close. Only checkable items are read, so the fixed
        /// commands and Close are skipped. Each checked state is stored inverted as the hidden
        /// flag, under the aqueous or gaseous settings depending on the current method.
        /// </summary>
        private void HeaderContextMenuControl_Closed(object sender, RoutedEventArgs e)
        {
            // check license status
            CheckLicenseStatus(
                false,
                "Hide/Show Columns",
                false,
                "",
                true,
                out var noLicense);

            // Without a license, the settings are reset to default and the column bindings
            // refreshed; the menu choices are discarded.
            if (noLicense)
            {
                // no license; use default settings and return
                CurrentWorksheetColumnHeaderHideShowSettings.SetToDefault();
                NotifyPropertyChangesForColumnHeadersAndHideShowSettings();
                return;
            }

            var settings = CurrentWorksheetColumnHeaderHideShowSettings;

            foreach (var item in headerContextMenuControl.Items)
            {
                if (item is MenuItem menuItem)
                {
                    if (menuItem.IsCheckable)
                    {
                        var contextMenuControlHeader = menuItem.Header as string;

                        if (contextMenuControlHeader != null)
                        {
                            if (IsAqueousMethod)
                            {
                                settings.SetAqueousSettingByColumnName(contextMenuControlHeader, !(menuItem.IsChecked));
                            }
                            else
                            {
                                settings.SetGaseousSettingByColumnName(contextMenuControlHeader, !(menuItem.IsChecked));
                            }
                        }
                    }
                }
            }

            // Reassigning writes the settings back to BaseViewModel. The notification then makes
            // the Hide* column properties below read them again.
            CurrentWorksheetColumnHeaderHideShowSettings = settings;
            NotifyPropertyChangesForColumnHeadersAndHideShowSettings();
        }

        // Setting for column: Location
        public bool HideAqueousLocation
        {
            // The column is hidden when the user hid it or when the worksheet is not aqueous.
            get => CurrentWorksheetColumnHeaderHideShowSettings.GetAqueousHideShowSettingByColumnName("Location")
                   || HiddenIfNotAqueous;
        }

        // Setting for column: Sample Group
        public bool HideAqueousSampleGroup
        {
            // Follows the same rule as Location: hidden when the user hid it or when the worksheet
            // is not aqueous.
            get => CurrentWorksheetColumnHeaderHideShowSettings.GetAqueousHideShowSettingByColumnName("Sample Group")
                   || HiddenIfNotAqueous;
        }

        // Setting for column: BrCl
        public bool HideAqueousBrCl
        {
            // BrCl is also hidden for 2700 methods, matching its omission from the header menu.
            get => CurrentWorksheetColumnHeaderHideShowSettings.GetAqueousHideShowSettingByColumnName("BrCl")
                   || HiddenIfNotAqueous
                   || HiddenIfIs2700Method;
        }
        #endregion // new table header on-off UI (HeaderContextMenu)
    }
}
