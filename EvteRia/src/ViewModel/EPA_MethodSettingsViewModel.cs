/*
 * Handles the method-settings dialog's actions on methods and sample patterns: updating a method,
 * saving it as a new method and deleting it, plus adding, updating, saving as and deleting sample
 * patterns in the data context. Each write command reads the current data context and finds its
 * window through FindWindowByViewModel. It disables the dialog's buttons through
 * SetEPA_MethodSettingsBusyStatus while the database call runs, reports the outcome in a message
 * box owned by that window, and then re-enables the buttons. The method commands act on the
 * instance registered by the constructor through SetCurrentEPA_MethodSettingsViewModel, while the
 * sample pattern commands act on this instance. After a successful write, change notifications for
 * the bound lists are raised and a selection index is reassigned, so the combo boxes re-read the
 * data.
 */
using CommunityToolkit.Mvvm.Input;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WelmeTia.Devices;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Repository;

namespace EvteRia.ViewModel
{
    public partial class EPA_MethodSettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// Private auto-property backing EnableStatus_OfEPA_MethodSettingsButtons. It starts true,
        /// so the dialog's buttons are enabled until a command marks the view model busy.
        /// </summary>
        private bool _EnableStatus_OfEPA_MethodSettingsButtons { get; set; } = true;


        #region Constructor
        /// <summary>
        /// Passes the data context, logger and device to the base class, then registers this
        /// instance as the current method-settings view model. The method commands read it back
        /// through CurrentEPA_MethodSettingsViewModel rather than using this.
        /// </summary>
        public EPA_MethodSettingsViewModel(
            IDataContextEvteRia dataContextEvteRia,
            WelmeTia.Logging.WelmeTiaLogger logger,
            Device26002700 device26002700) : base(dataContextEvteRia, logger, device26002700)
        {
            SetCurrentEPA_MethodSettingsViewModel(this);
        }
        #endregion





        #region APIs
        /// <summary>
        /// Inverts the busy flag into the enable flag: passing true disables the dialog's buttons
        /// and false re-enables them. Commands call it with true before a database call and with
        /// false after their try/catch, so the buttons come back whether the call succeeded, failed
        /// or threw.
        /// </summary>
        public void SetEPA_MethodSettingsBusyStatus(bool isBusy)
        {
            EnableStatus_OfEPA_MethodSettingsButtons = !isBusy;
        }

        /// <summary>
        /// Re-reads the method name list and reselects an entry after a method was added, updated
        /// or deleted. The list notification goes first so bindings fetch the current names before
        /// the index is applied. The index is then clamped, and the editor properties that depend
        /// on the selected method are notified.
        /// </summary>
        public void RefreshEPA_MethodSettingsComboBox(int newIndex = 0)
        {
            OnPropertyChanged(nameof(EPA_MethodFriendlyNameList));
            // Out-of-range indexes fall back to the first entry. With three names, 2 stays 2,
            // while 5 or -1 become 0. An empty list also yields 0.
            newIndex = (newIndex > -1 && newIndex < EPA_MethodFriendlyNameList.Count) ? newIndex : 0;
            CurrentChosenEPA_Method_Index = newIndex;

            // Raised explicitly after the assignment, so a selector bound to the index re-reads it
            // after the list notification above.
            OnPropertyChanged(nameof(CurrentChosenEPA_Method_Index));

            // Update others.
            GlobalOnPropertyChanged(nameof(PeakNamesListOfTheCurrentMethodInEPA_MethodEditor));
            GlobalOnPropertyChanged(nameof(SelectedPeakIndexOfTheCurrentMethod_MethodEditor));
            GlobalOnPropertyChanged(nameof(SelectedCalibrationTypeIndexOfTheCurrentMethod_MethodEditor));
        }
        #endregion






        #region Properties
        /// <summary>
        /// Bound enable state of the dialog's buttons. The setter raises a change notification on
        /// every assignment, including one with an unchanged value.
        /// </summary>
        public bool EnableStatus_OfEPA_MethodSettingsButtons
        {
            get { return _EnableStatus_OfEPA_MethodSettingsButtons; }
            set
            {
                _EnableStatus_OfEPA_MethodSettingsButtons = value;
                OnPropertyChanged(nameof(EnableStatus_OfEPA_MethodSettingsButtons));
            }
        }
        #endregion








        #region Commands
        /// <summary>
        /// Writes the chosen method's current settings back to the database under its existing
        /// unique name; the RelayCommand attribute generates the bound command for it. Built-in
        /// methods are refused. For a custom method, the release date is refreshed and the update
        /// is awaited. On success the combo box is refreshed at the same index and the main
        /// window's worksheet tab is given the method's friendly name.
        /// </summary>
        [RelayCommand] private async Task UpdateEPA_MethodSettings()
        {
            string activityProceeding = "Update Method";
            // The activity text is passed to the license check. When the check reports not
            // activated, the command stops before touching the database or the busy state.
            CheckLicenseStatus(false, activityProceeding, false, "", true, out bool isNotActivated);
            if (isNotActivated) return;

            // The view model registered through SetCurrentEPA_MethodSettingsViewModel is used
            // rather than this, and the chosen method and owner window come from it.
            var epaSettingsViewModel = CurrentEPA_MethodSettingsViewModel;
            var method = epaSettingsViewModel?.CurrentChosenEPA_Method;
            var epaSettingsWindow = FindWindowByViewModel(epaSettingsViewModel);
            string content;
            var evteRiaDataContext = CurrentEvteRiaDataContext;

            // All three are required. When only the view model or the method is missing, nothing
            // is shown; the database error below appears only when the data context is missing.
            if (epaSettingsViewModel != null && method != null && evteRiaDataContext != null)
            {
                epaSettingsViewModel.SetEPA_MethodSettingsBusyStatus(true);

                // A method counts as built-in when its trimmed unique name equals the name
                // Types.GetMethodName returns for its method type. Such a method can't be
                // overwritten and must first be saved as a custom method.
                if (method.UniqueName.Trim() == Types.GetMethodName(method.MethodType))
                {
#pragma warning disable CS8604 // Possible null reference argument.
                    content = $"Method ID:'" + method.FriendlyAndUniqueName + "' " +
                                       $"is system built-in method, the update operation cannot be proceeded." + "\n\n" +
                                       $"Please save it as a custom method first.";
#pragma warning restore CS8604 // Possible null reference argument.

                    MessageBox.Show(epaSettingsWindow, content, "Cannot Proceed", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    // Update method release date.
                    method.MethodReleaseDate = DateTimeOffset.Now;

                    // Logged before the call. The logger lookup is null-conditional, so a missing
                    // logger or a missing per-type logger skips logging without stopping the
                    // update.
                    CurrentLogger?
                           .GetLogger(typeof(EPA_MethodSettingsViewModel))?.
                           INFO($"Updating and saving method '{method.FriendlyAndUniqueName}' ...");

                    // The method's unique name keys the row to overwrite, and the method object
                    // itself, carrying its new release date, is what gets written.
                    // DatabaseAccessTimeout is passed along as the timeout.
                    var updateTask = evteRiaDataContext.UpdateMethodByMethodNameAsync(method.UniqueName, method, DatabaseAccessTimeout);
                    try
                    {
                        // Awaiting inside the try sends an exception from the update to the catch,
                        // where it is logged and shown as a warning. A result with IsSuccess false
                        // is instead shown as an error with its ErrorMessage.
                        await updateTask;
                        var updateResult = updateTask.Result;
                        if (updateResult.IsSuccess)
                        {
                            // Reapplying the same index keeps the just-updated method selected
                            // after the list is re-read.
                            int selectedIndex = epaSettingsViewModel.CurrentChosenEPA_Method_Index;
                            epaSettingsViewModel.RefreshEPA_MethodSettingsComboBox(selectedIndex);

                            // Done only when the current main window is the application's
                            // MainWindow; otherwise the tab header is left alone, but the success
                            // message is still shown.
                            if (CurrentMainWindow is Views.MainWindow mainWindow)
                            {
                                mainWindow.ChangeWorksheetListTabPageHeader(method.UniqueName, method.FriendlyName);
                            }

                            content = $"Succeeded to update method ID: '" + method.FriendlyAndUniqueName + "'.";
                            MessageBox.Show(epaSettingsWindow, content, "Succeeded", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
#pragma warning disable CS8604 // Possible null reference argument.
                            content = $"Failed to update method ID: '{method.FriendlyAndUniqueName}'." + "\n\n" +
                                         $"Information: {updateResult.ErrorMessage}";
#pragma warning restore CS8604 // Possible null reference argument.
                            MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    catch (Exception ex)
                    {
#pragma warning disable CS8604 // Possible null reference argument.
                        content = $"Failed to update '{method.FriendlyAndUniqueName}'." + "\n\n" +
                                  $"Information: {ex.Message}";
#pragma warning restore CS8604 // Possible null reference argument.

                        CurrentLogger?
                        .GetLogger(typeof(EPA_MethodSettingsViewModel))?.
                        ERROR(content);

                        MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }

                // Reached after every branch inside the outer if, including the built-in refusal
                // and the caught exception, so the buttons are always re-enabled there.
                epaSettingsViewModel.SetEPA_MethodSettingsBusyStatus(false);
            }
            else if (evteRiaDataContext == null)
            {
                content = "Failed to access database.";
                MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Stores the chosen method as a new custom method under a freshly generated unique name,
        /// after a Yes/No confirmation whose default is No. The same method object is renamed in
        /// place before the create call. The old name is kept so that custom ETF/ETFX files can be
        /// copied from the old method to the new one once creation succeeds.
        /// </summary>
        [RelayCommand]
        private async Task SaveAsEPA_MethodSettings()
        {

            string activityProceeding = "Save Method as a New Method";
            CheckLicenseStatus(false, activityProceeding, false, "", true, out bool isNotActivated);
            if (isNotActivated) return;

            // As in the update command, the registered view model is used; without one the command
            // returns silently.
            var epaSettingsViewModel = CurrentEPA_MethodSettingsViewModel;

            if (epaSettingsViewModel == null)
            {
                return;
            }

            var method = epaSettingsViewModel.CurrentChosenEPA_Method;
            string content;
            Window? epaSettingsWindow = FindWindowByViewModel(epaSettingsViewModel);

            var context = CurrentEvteRiaDataContext;

            if (method != null && context != null)
            {
                content = $"Are sure to save method " + "\n\n" +
                          $"ID:{method.FriendlyAndUniqueName} - {method.FriendlyName}" + "\n\n" +
                          $" as a new custom method?";
                var answer = MessageBox.Show(epaSettingsWindow, content, "Save As Method", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                // Answering No returns before the buttons are disabled and before the method is
                // renamed, so nothing has to be undone.
                if (answer == MessageBoxResult.No)
                {
                    return;
                }

                epaSettingsViewModel?.SetEPA_MethodSettingsBusyStatus(true);

                // Captured before SetUniqueMethodName below, because the file copy needs the old
                // name as its source.
                string oldUniqueMethodName = method.UniqueName;
                // The new name is derived from the method's type by
                // GetNewUniqueMethodNameFromMethodType, called here with null.
                string newUniqueMethodName = method.GetNewUniqueMethodNameFromMethodType(null);

                // Save as a new custom method.
                method.SetUniqueMethodName(newUniqueMethodName);//Save as a new unique method name

                // Update method release date to now.
                method.MethodReleaseDate = DateTimeOffset.Now;

                // Create method.
                var createTask = context.CreateConfigurationAsync(method.MethodType, method, DatabaseAccessTimeout);
                // Creation is keyed by the method type. Files are copied only after creation
                // reports success, so a failed create copies no files to the new name.
                try
                {
                    await createTask;
                    if (createTask.Result.IsSuccess)
                    {
                        // Copy Files from old method to new method.
                        var copyFilesTask = context.Copy_CustomETF_ETFX_Files_BetweenMethodsAsync(oldUniqueMethodName, newUniqueMethodName, DatabaseAccessTimeout);
                        // A copy failure is caught on its own. The method has already been created
                        // at this point, but the combo box refresh, the new worksheet tab and the
                        // success message are skipped, and only the copy failure is shown.
                        try
                        {
                            await copyFilesTask;
                            // The selection index is read after the create and reapplied, so the
                            // combo box keeps the same position once the list is re-read.
                            int selectedIndex = epaSettingsViewModel.CurrentChosenEPA_Method_Index;
                            epaSettingsViewModel.RefreshEPA_MethodSettingsComboBox(selectedIndex);

                            if (CurrentMainWindow is Views.MainWindow mainWindow)
                            {
                                // A worksheet list tab page for the new method is added in the
                                // main window, passing the new unique name.
                                mainWindow.AddWorksheetListTabPage(method, newUniqueMethodName);
                            }

                            content = $"Succeeded to create method ID:'" + method.FriendlyAndUniqueName + "'.";
                            MessageBox.Show(epaSettingsWindow, content, "Succeeded", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        catch (Exception ex)
                        {
                            content = $"Failed to retrieve custom ETF/ETFX files from method '{newUniqueMethodName}'." + "\n\n" +
                                      $"Information: {ex.Message}";
                            MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                    else
                    {
#pragma warning disable CS8604 // Possible null reference argument.
                        // An unsuccessful create result is reported without its error text.
                        content = $"Failed to create method ID:'" + method.FriendlyAndUniqueName + "'.";
#pragma warning restore CS8604 // Possible null reference argument.
                        MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch (Exception ex)
                {
#pragma warning disable CS8604 // Possible null reference argument.
                    content = $"Failed to create method '{newUniqueMethodName}'." + "\n\n" +
                              $"Information: {ex.Message}";
#pragma warning restore CS8604 // Possible null reference argument.
                    MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                }



                // Runs after the create attempt in every outcome inside the outer if, re-enabling
                // the buttons.
                epaSettingsViewModel?.SetEPA_MethodSettingsBusyStatus(false);
            }
            else if (context == null)
            {
                content = "Failed to access database.";
                MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

        }

        /// <summary>
        /// Deletes the chosen custom method after moving its worksheet files to a destination
        /// method chosen in the dialog; no license check runs here. The steps are strictly ordered:
        /// a destination must be chosen, the user must confirm, and the worksheets are moved. Only
        /// if the move succeeds is the method's configuration deleted, so a failed move leaves the
        /// method in place with its worksheets.
        /// </summary>
        [RelayCommand]
        private async Task DeleteEPA_MethodSettings()
        {
            var epaSettingsViewModel = CurrentEPA_MethodSettingsViewModel;
            if (epaSettingsViewModel == null)
            {
                return;
            }
            var method = epaSettingsViewModel.CurrentChosenEPA_Method;
            var epaSettingsWindow = FindWindowByViewModel(epaSettingsViewModel);
            var context = CurrentEvteRiaDataContext;
            string content;

            if (method != null && context != null)
            {
                // The buttons are disabled before the built-in check, so even the refusal path
                // reaches the re-enable call at the end.
                epaSettingsViewModel?.SetEPA_MethodSettingsBusyStatus(true);

                // Same built-in test as in the update command; built-in methods can't be deleted.
                if (method.UniqueName.Trim() == Types.GetMethodName(method.MethodType))
                {
                    content = $"Method ID:'" + method.FriendlyAndUniqueName + "' " +
                                       $"is system built-in method, the delete operation cannot be proceeded.";

#pragma warning disable CS8604 // Possible null reference argument.
                    MessageBox.Show(epaSettingsWindow, content, "Cannot Proceed", MessageBoxButton.OK, MessageBoxImage.Error);
#pragma warning restore CS8604 // Possible null reference argument.
                }
                else
                {
                    // Copied now because it serves as the source of the move, the key of the
                    // delete and the tab page to remove.
                    string deletedMethodName = method.UniqueName;
                    // A null, empty or whitespace destination stops the delete with a prompt to
                    // choose one.
                    string? targetMethodName = epaSettingsViewModel.CurrentChosenTargetMoveEPA_MethodName;

                    // Delete.
                    if (!string.IsNullOrWhiteSpace(targetMethodName))
                    {
                        content = $"Are you sure to delete " + "\n\n" +
                                  $"method ID:'{method.FriendlyAndUniqueName} - {method.FriendlyName}' ?" +
                                  "\n\n" +
                                  $"This operation is NOT reversible !";
                        // The default button is No, and any answer other than Yes leaves both the
                        // worksheets and the method untouched.
                        var answer = MessageBox.Show(epaSettingsWindow, content, "Delete Method", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                        if (answer == MessageBoxResult.Yes && !string.IsNullOrWhiteSpace(targetMethodName))
                        {
                            var waiterMoveWorksheets = context.MoveWorksheetsFilesOfMethodAsync(deletedMethodName, targetMethodName, DatabaseAccessTimeout);
                            try
                            {
                                // A failed move, whether a result with IsSuccess false or an
                                // exception, is reported, and the delete is not attempted.
                                await waiterMoveWorksheets;
                                var moveResult = waiterMoveWorksheets.Result;
                                if (moveResult.IsSuccess)
                                {
                                    // The configuration delete starts only after the move has
                                    // succeeded.
                                    var waiterDeleteConfig = context.DeleteConfigurationDbAsync(deletedMethodName, DatabaseAccessTimeout);
                                    try
                                    {
                                        await waiterDeleteConfig;
                                        var deleteResult = waiterDeleteConfig.Result;
                                        if (deleteResult.IsSuccess)
                                        {
                                            // Tab removal, the success message and the refresh of
                                            // the destination's tab all depend on the main window
                                            // being MainWindow; otherwise a successful delete
                                            // shows no message.
                                            if (CurrentMainWindow is Views.MainWindow mainWindow)
                                            {
                                                mainWindow.RemoveWorksheetListTabPage(deletedMethodName);

                                                MessageBox.Show(epaSettingsWindow,
                                                "Succeeded to delete method ID:" + deletedMethodName + " and " +
                                                $"moved all the worksheet files " + "\n\n" +
                                                $"from method ID: {deletedMethodName} " + "\n\n" +
                                                $"to method ID: {targetMethodName}.",
                                                "Succeeded", MessageBoxButton.OK, MessageBoxImage.Information);

                                                // The destination's worksheet tab is refreshed after
                                                // the message so it lists the files that were moved
                                                // into it.
                                                mainWindow.RefreshWorksheetListTabPage(targetMethodName);
                                            }

                                        }
                                        else
                                        {
                                            content = $"Failed to delete method ID: {deletedMethodName}. Please check logs for more details." + "\n\n" +
                                                      $"Information: {deleteResult.ErrorMessage}";
                                            MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        content = $"Failed to delete method ID: {deletedMethodName}. Please check logs for more details." + "\n\n" +
                                                  $"Information: {ex.Message}";
                                        MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    }
                                }
                                else
                                {
                                    content = $"Failed to move worksheets from method ID: {deletedMethodName} to method ID: {targetMethodName}. " +
#pragma warning disable CS8604 // Possible null reference argument.
                                              $"Please check logs for more details." + "\n\n" +
                                              $"Information: {moveResult.ErrorMessage}";
#pragma warning restore CS8604 // Possible null reference argument.
                                    MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                            }
                            catch (Exception ex)
                            {
                                content = $"Failed to move worksheets from method ID: {deletedMethodName} to method ID: {targetMethodName}. " +
                                          $"Please check logs for more details." + "\n\n" +
                                          $"Information: {ex.Message}";
                                MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }

                            // Runs after any confirmed attempt, whether it succeeded or not, and
                            // selects the first method, since the deleted one may no longer be in
                            // the list.
                            epaSettingsViewModel.RefreshEPA_MethodSettingsComboBox(0);
                        }
                    }
                    else
                    {
                        content = $"Please choose a method as the destination to move worksheets from the deleting method ID:{deletedMethodName}.";
                        MessageBox.Show(epaSettingsWindow, content, "Choose a method to move worksheets", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }

                // Re-enables the buttons on every path inside the outer if: the refusal, a missing
                // destination, a No answer, success and failures.
                epaSettingsViewModel?.SetEPA_MethodSettingsBusyStatus(false);
            }
            else if (context == null)
            {
                content = "Failed to access database.";
                MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }















        /// <summary>
        /// Writes the edited sample pattern back to the database after checking its name. A blank
        /// name is rejected before the buttons are disabled, and focus moves to the name text box
        /// when the window is the EPA_MethodSettingsView.
        /// </summary>
        [RelayCommand]
        private async Task UpdateSamplePattern()
        {
            Window? epaSettingsWindow = FindWindowByViewModel(this);
            string content;
            var context = CurrentEvteRiaDataContext;

            // If the window can't be found or no pattern is being edited, nothing happens; only a
            // missing data context produces a message.
            if (context != null && epaSettingsWindow != null && CurrentEditingSamplePattern != null)
            {
                if (string.IsNullOrWhiteSpace(CurrentEditingSamplePattern.SamplePatternName))
                {
                    content = $"Sample Pattern name cannot be empty or whitespaces.";
                    MessageBox.Show(epaSettingsWindow, content, "Empty Sample Pattern Name", MessageBoxButton.OK, MessageBoxImage.Error);

                    if (epaSettingsWindow is Views.EPA_MethodSettingsView epaSettingsView)
                    {
                        epaSettingsView.TextBox_CurrentSamplePatternName.Focus();
                    }
                    return;
                }

                SetEPA_MethodSettingsBusyStatus(true);

                // Name and description are trimmed in place on the edited pattern before saving,
                // and a null description is stored as an empty string. For example, "  A1 " is
                // saved as "A1".
                CurrentEditingSamplePattern.SamplePatternName = CurrentEditingSamplePattern.SamplePatternName.Trim();
                CurrentEditingSamplePattern.Description = CurrentEditingSamplePattern.Description != null ? CurrentEditingSamplePattern.Description.Trim() : string.Empty;

                var waiter = context.UpdateSamplePatternsAsync(CurrentEditingSamplePattern, DatabaseAccessTimeout);
                try
                {
                    await waiter;
                    if (waiter.Result.IsSuccess)
                    {
                        // Re-trigger.
                        int selectedIndex = CurrentChosenSamplePattern_Index;
                        // The chosen index is saved before this notification and reassigned after
                        // it, so the same position stays selected: an index of 2 before the update
                        // is 2 afterwards.
                        OnPropertyChanged(nameof(CurrentCustomSamplePatternList));
                        CurrentChosenSamplePattern_Index = selectedIndex;

                        content = $"Succeeded to update sample pattern.";
                        MessageBox.Show(epaSettingsWindow, content, "Succeeded", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        content = $"Failed to update sample pattern. Please check logs to get more details.";
                        MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch (Exception ex)
                {
                    content = $"Failed to update sample pattern." + "\n\n" +
                                                  $"Information: {ex.Message}";
                    MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                SetEPA_MethodSettingsBusyStatus(false);
            }
            else if (context == null)
            {
                content = "Failed to access database.";
                MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Deletes the pattern being edited after a Yes/No confirmation. The question is asked
        /// before the data context and window are checked, and its default button is Yes. On
        /// success the list is re-read and the first pattern is selected.
        /// </summary>
        [RelayCommand]
        private async Task DeleteSamplePattern()
        {
            Window? epaSettingsWindow = FindWindowByViewModel(this);
            string content;
            var context = CurrentEvteRiaDataContext;

            content = $"Are you sure to delete the current sample pattern?" + "\n\n" +
                       $"This operation is not reversible.";

            var answer = MessageBox.Show(epaSettingsWindow, content, "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
            // Deletion needs a data context, an owner window and a Yes answer.
            if (context != null && epaSettingsWindow != null && answer == MessageBoxResult.Yes)
            {
                SetEPA_MethodSettingsBusyStatus(true);

                var waiter = context.DeleteSamplePatternsAsync(CurrentEditingSamplePattern, DatabaseAccessTimeout);
                try
                {
                    await waiter;
                    if (waiter.Result.IsSuccess)
                    {
                        // Re-trigger.
                        OnPropertyChanged(nameof(CurrentCustomSamplePatternList));
                        // Selection moves to the first pattern because the deleted one no longer
                        // has a position in the list.
                        CurrentChosenSamplePattern_Index = 0;

                        content = $"Succeeded to delete sample pattern.";
                        MessageBox.Show(epaSettingsWindow, content, "Succeeded", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        content = $"Failed to delete sample pattern. Please check logs to get more details.";
                        MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch (Exception ex)
                {
                    content = $"Failed to delete sample pattern." + "\n\n" +
                                                  $"Information: {ex.Message}";
                    MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                SetEPA_MethodSettingsBusyStatus(false);
            }
            else if (answer != MessageBoxResult.No && context == null)
            {
                // Reached only when the answer was not No and the data context is missing. A Yes
                // with a missing window but a working context shows nothing.
                content = "Failed to access database.";
                MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Adds a blank pattern produced by SamplePattern.Create to the database, then re-reads the
        /// list and selects its last entry.
        /// </summary>
        [RelayCommand]
        private async Task NewSamplePattern()
        {
            Window? epaSettingsWindow = FindWindowByViewModel(this);
            string content;
            var context = CurrentEvteRiaDataContext;

            if (context != null && epaSettingsWindow != null)
            {
                SetEPA_MethodSettingsBusyStatus(true);

                var newSamplePattern = SamplePattern.Create();

                var waiter = context.AddASamplePatternAsync(newSamplePattern, DatabaseAccessTimeout);
                try
                {
                    await waiter;
                    if (waiter.Result.IsSuccess)
                    {
                        // Re-trigger.
                        OnPropertyChanged(nameof(CurrentCustomSamplePatternList));
                        // The last entry's index is the id list count minus one: with four ids,
                        // index 3 is selected.
                        CurrentChosenSamplePattern_Index = CurrentCustomSamplePatternIdList.Count - 1;

                        content = $"Succeeded to add a new sample pattern.";
                        MessageBox.Show(epaSettingsWindow, content, "Succeeded", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        content = $"Failed to add a new sample pattern. Please check logs to get more details.";
                        MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch (Exception ex)
                {
                    content = $"Failed to add a new sample pattern." + "\n\n" +
                                                  $"Information: {ex.Message}";
                    MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                SetEPA_MethodSettingsBusyStatus(false);
            }
            else if (context == null)
            {
                content = "Failed to access database.";
                MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Stores the edited pattern as a new pattern under the name typed into the save-as text
        /// box, not under its current name. A blank save-as name is rejected before the buttons are
        /// disabled, and focus moves to that text box. Here the window must be the
        /// EPA_MethodSettingsView itself; otherwise nothing happens unless the data context is
        /// missing.
        /// </summary>
        [RelayCommand]
        private async Task SaveAsSamplePattern()
        {
            Window? epaSettingsWindow = FindWindowByViewModel(this);
            string content;
            var context = CurrentEvteRiaDataContext;

            if (context != null && epaSettingsWindow is Views.EPA_MethodSettingsView epaSettingsView && CurrentEditingSamplePattern != null)
            {
                if (string.IsNullOrWhiteSpace(CurrentSaveAsSamplePatternName))
                {
                    content = $"Sample Pattern name to save as cannot be empty or whitespaces.";
                    MessageBox.Show(epaSettingsView, content, "Empty Sample Pattern Name to Save As", MessageBoxButton.OK, MessageBoxImage.Error);

                    epaSettingsView.TextBox_SaveAsSamplePatternName.Focus();

                    return;
                }

                SetEPA_MethodSettingsBusyStatus(true);

                // The edited object itself is renamed and trimmed, not a copy, so the pattern in
                // the editor now carries the save-as name.
                CurrentEditingSamplePattern.SamplePatternName = CurrentSaveAsSamplePatternName.Trim();
                CurrentEditingSamplePattern.Description = CurrentEditingSamplePattern.Description != null ? CurrentEditingSamplePattern.Description.Trim() : string.Empty;
                // Clearing Id to 0 submits the edited pattern to AddASamplePatternAsync as an
                // addition, instead of carrying the id of the pattern it was loaded from.
                CurrentEditingSamplePattern.Id = 0;

                var waiter = context.AddASamplePatternAsync(CurrentEditingSamplePattern, DatabaseAccessTimeout);
                try
                {
                    await waiter;
                    if (waiter.Result.IsSuccess)
                    {
                        // The count is read before the list notification, and the index is set to
                        // that count minus one; with three patterns read, index 2 is selected.
                        int patternCount = CurrentCustomSamplePatternList.Count;
                        OnPropertyChanged(nameof(CurrentCustomSamplePatternList));
                        CurrentChosenSamplePattern_Index = patternCount - 1;

                        content = $"Succeeded to save as sample pattern.";
                        MessageBox.Show(epaSettingsWindow, content, "Succeeded", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        content = $"Failed to save as sample pattern. Please check logs to get more details.";
                        MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch (Exception ex)
                {
                    content = $"Failed to save as sample pattern." + "\n\n" +
                                                  $"Information: {ex.Message}";
                    MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                SetEPA_MethodSettingsBusyStatus(false);
            }
            else if (context == null)
            {
                content = "Failed to access database.";
                MessageBox.Show(epaSettingsWindow, content, "Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Re-reads the pattern list and selects the first entry. It is public, so other code can
        /// call it directly as well as through the generated command.
        /// </summary>
        [RelayCommand]
        public async Task RefreshSamplePatternList()
        {
            // Re-trigger.
            OnPropertyChanged(nameof(CurrentCustomSamplePatternList));
            CurrentChosenSamplePattern_Index = 0;
        }
        #endregion
    }
}
