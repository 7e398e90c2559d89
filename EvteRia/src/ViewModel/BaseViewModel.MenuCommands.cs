/*
 * Handles the application's menu commands; CommunityToolkit.Mvvm generates a bindable command from
 * each [RelayCommand] method. Worksheet export needs either an open editor tab, saved after a
 * Yes/No prompt, or an unlocked row in the worksheet list. The data context then writes an export
 * file, which is copied to where the user picks. The tool and help commands open views resolved
 * through App.GetService, most of them queued on the WPF dispatcher. The auto sampler, reset and
 * argon commands run blocking device calls on the thread pool via Task.Run, and every auto sampler
 * command first checks IgnoreAutoSampler.
 */
using System.IO;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.Windows.Tools.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Syncfusion.Windows.Shared;
using EvteRia.CustomEventArgs;
using EvteRia.Localization;
using EvteRia.Model;
using EvteRia.Utilities;
using EvteRia.Views;
using WelmeTia.Devices;
using WelmeTia.Devices.AS;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Devices.EvteRia.Worksheet;
using static WelmeTia.Devices.Types;
using WelmeTia.Logging;
using WelmeTia.Utilities;
using MessageDialog = System.Windows.MessageBox;
using Microsoft.Win32;

namespace EvteRia.ViewModel;

public partial class BaseViewModel : ObservableObject
{

    #region File

    /// <summary>
    /// Returns true only when the user answers Yes and UpdateWorksheetAsync reports success. It
    /// writes to the path stored as a string in the selected tab's Tag. Every other path returns
    /// false, and only a failed update shows a message. The question is asked before the data
    /// context and Tag are checked, so a Yes can still end in false with no message when either is
    /// missing.
    /// </summary>
    private async Task<bool> _OnSaveWorksheetAsync()
    {
        if (CurrentMainWindow is MainWindow mainWindow)
        {
            if (mainWindow.tabControlWorksheet.SelectedItem is TabItemExt tabItem)
            {
                if (tabItem.Content is UC_WorksheetEditor worksheetEditor)
                {
                    if (worksheetEditor.CurrentWorksheet?.SyrelorWorksheetName is string worksheetName)
                    {
                        MessageBoxResult messageBoxResult = MessageDialog.Show($"Are you sure to save worksheet '{worksheetName}' ?", "Confirm to Save", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

                        IDataContextEvteRia? dbContext = CurrentEvteRiaDataContext;
                        SyrelorWorksheet? worksheet = worksheetEditor.CurrentWorksheet;
                        if (messageBoxResult == MessageBoxResult.Yes && worksheet is not null && dbContext is not null)
                        {
                            if (tabItem.Tag is string filePath)
                            {
                                Task<DbOpsReturnValue> waiterUpdate = dbContext.UpdateWorksheetAsync(filePath, worksheet, DatabaseAccessTimeout);
                                // The task is awaited first, so reading Result on the next line
                                // returns the finished value without blocking the UI thread.
                                await waiterUpdate;

                                if (waiterUpdate.Result.IsSuccess)
                                {
                                    return true;
                                }
                                else
                                {
                                    MessageDialog.Show($"Failed to save worksheet '{worksheetName}'.", "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                        }
                    }

                }
            }
        }

        return false;
    }

    /// <summary>
    /// The generated command is named ExportWorksheetCommand, because the toolkit drops the Async
    /// suffix.
    /// </summary>
    [RelayCommand]
    private async Task ExportWorksheetAsync()
    {
        string cmdShortName = lang.Menu_File_Maintenance_ExportWorksheet;
        // The license check can cancel the export through its out flag, in which case nothing else
        // runs.
        this.CheckLicenseStatus(false, cmdShortName, false, "", true, out var isCancelOperation);
        if (isCancelOperation) return;

        if (CurrentMainWindow is not MainWindow mainWindow) return;

        var dbContext = CurrentEvteRiaDataContext;

        if (dbContext is null) return;

        var editorTabItem = mainWindow.tabControlWorksheet.SelectedItem as TabItemExt;

        Worksheet_Export_OperatingEventArgs? exportArgs = null;

        bool isReadyToExport = false;

        // An open worksheet editor tab takes precedence. The worksheet list tab is used only when
        // the selected editor tab has no editor with a worksheet and a string Tag.
        if (editorTabItem?.Content is UC_WorksheetEditor worksheetEditor && worksheetEditor.CurrentWorksheet is SyrelorWorksheet worksheet && editorTabItem.Tag is string filePath)
        {
            // A worksheet that is running or being saved is refused before the save prompt, so an
            // export never starts mid-run.
            if (worksheet.IsRunningOrSaving)
            {
                MessageDialog.Show(CurrentMainWindow, "The current worksheet is running, it is not allowed to export a running worksheet.", "Cannot Proceed", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The export reads the stored file, so unsaved edits would be lost from it. Declining
            // the prompt or a failed save leads to the warning below.
            bool isSaved = await _OnSaveWorksheetAsync();
            if (isSaved)
            {
                isReadyToExport = true;
                // An index record is built from the editor's method name and Tag path. This lets
                // the export arguments come from the same index type that list rows supply in the
                // branch below.
                SyrelorWorksheetIndex worksheetIndexData = new () { MethodUniqueName = worksheet.MethodName, MethodFriendlyName = "", WorksheetUri = filePath, UpdatedDate = DateTimeOffset.Now, CreatedDate = DateTimeOffset.Now };

                exportArgs = new Worksheet_Export_OperatingEventArgs()
                {
                    MethodName = worksheetIndexData.MethodUniqueName,
                    WorksheetFilePath = worksheetIndexData.WorksheetUri,
                    WorksheetFileNameWithoutExtension = worksheetIndexData.WorksheetFileNameWithoutExtension,
                };
            }
            else
            {
                MessageDialog.Show(CurrentMainWindow, "The current worksheet must be saved before being exported.", "Cannot Proceed", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        else if (mainWindow.tabControlWorksheetList.SelectedItem is TabItemExt tabListItem)
        {
            if (tabListItem.Content is UC_WorksheetListDataGrid worksheetListControl)
            {
                var selectedItem = worksheetListControl.SelectedItem as SyrelorWorksheetIndex;
                if (selectedItem is not null)
                {
                    exportArgs = new Worksheet_Export_OperatingEventArgs()
                    {
                        MethodName = selectedItem.MethodUniqueName,
                        WorksheetFilePath = selectedItem.WorksheetUri,
                        WorksheetFileNameWithoutExtension = selectedItem.WorksheetFileNameWithoutExtension,
                    };

                    // A list row is exported only when this data context doesn't report it as
                    // opened and no process holds a read lock on the file. Either condition stops
                    // the export with the message below.
                    var isTaskOpen = dbContext.IsWorksheetBeingOpened(exportArgs.WorksheetFilePath);

                    bool isFileLockedByExternalApp = WelmeTia.Utilities.FileSystemTools.IsFileReadLocked(exportArgs.WorksheetFilePath);

                    if (isTaskOpen || isFileLockedByExternalApp)
                    {
                        MessageDialog.Show(CurrentMainWindow, $"Worksheet '{exportArgs.WorksheetFileNameWithoutExtension}' is being opened or locked by current/other EvteRia instance or other apps." +
                                                              $"\n\n" +
                                                              $"If it has been opened by EvteRia, please switch to the opening page of the worksheet and export it again." +
                                                              $"\n\n" +
                                                              $"If it has been opened/locked by other apps, please close/unlock it first and export it again in EvteRia.",
                                                                "Cannot Proceed", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        isReadyToExport = true;
                    }
                }
            }
        }

        // isReadyToExport is set only in the branches that also assign exportArgs, so exportArgs
        // is non-null here.
        if (isReadyToExport)
        {
            // The data context writes the export file and returns its location in ExportedUri. On
            // failure the command ends with no message to the user.
            DbOpsReturnValueExportWorksheet exportResult = dbContext.ExportWorksheet(exportArgs.WorksheetFileNameWithoutExtension, exportArgs.MethodName);
            if (!exportResult.IsSuccess) return;

            var temporarySourceFilePath = exportResult.ExportedUri;
            var worksheetFileName = exportArgs.WorksheetFileNameWithoutExtension;

            // The dialog starts in My Documents, proposes the worksheet's file name and restricts
            // the choice to the export extension.
            var saveFileDialog = new SaveFileDialog
            {
                AddExtension = true,
                FileName = worksheetFileName, // Default file name
                Title = $"Export Worksheet",
                Filter = $"Worksheet files (*.{EvteRiaDbContextUtilities.ExtensionOfWorksheetToExport})" + $"|*.{EvteRiaDbContextUtilities.ExtensionOfWorksheetToExport}", // Filter files by extension
                DefaultExt = $"{EvteRiaDbContextUtilities.ExtensionOfWorksheetToExport}",
                DefaultDirectory = WelmeTia.Utilities.SystemTools.GetPathOfMyDocuments(),
            };

            // ShowDialog returns a nullable bool; only an explicit true copies the file, so Cancel
            // or closing the dialog does nothing.
            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    // Overwrite is allowed because SaveFileDialog already asks before replacing an
                    // existing file by default.
                    File.Copy(temporarySourceFilePath, saveFileDialog.FileName, true);
                    // File.Copy keeps the source's last-write time on Windows, so the copy is
                    // stamped with the export time instead.
                    File.SetLastWriteTime(saveFileDialog.FileName, DateTime.Now);
                }
                catch (Exception ex)
                {
                    // Any copy or timestamp error, such as an access or path error, is reported
                    // with the exception text and ends the command.
                    MessageDialog.Show(CurrentMainWindow, $"Failed to export worksheet: '{worksheetFileName}'." +
                                                          $"\n\n" +
                                                          $"Information: {ex.Message}", "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
    }

    #endregion

    #region Tools

    [RelayCommand]
    private async Task EditETF_ETFX_EditorAsync()
    {
        // The editor works only on files of a custom method, so an empty custom-method name list
        // stops here with an explanation.
        if (this.CustomEPA_Method_FriendlyNameList_ForETF_ETFX_Editor.Count < 1)
        {
            var strMessage = $"Only ETF/ETFX files of a custom method can be edited, please create a custom method in '{lang.Menu_Tools_ConfigureMethod}' first.";
            MessageDialog.Show(CurrentMainWindow, strMessage, "Need a custom method", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }
		
        // BeginInvoke queues the view on the UI thread. Awaiting the operation resumes once the
        // queued delegate has returned. If there is no Application or Dispatcher, the operation is
        // null and the command ends at once.
        var dispatcherOperation = Application.Current?.Dispatcher?.BeginInvoke((Action)(() =>
        {
            var etfEditor = App.GetService<ETF_ETFX_EditorView>();
            // The file name returned by the editor is not used by this command.
            etfEditor.ShowAndEdit_ETF_ETFX(this.CurrentDevice, CurrentTheme, out var fileName); 
		}));

        if (dispatcherOperation is not null)
        {
            await dispatcherOperation;
        }

    }

    [RelayCommand]
    private async Task EditEPA_MethodSettingsAsync()
    {
        // Opens the method settings view only when the current main window is a MainWindow; the
        // method info it returns is discarded.
        if (CurrentMainWindow is MainWindow)
        {
            var dispatcherOperation = Application.Current?.Dispatcher?.BeginInvoke((Action)(() =>
            {
                var epaMethodSettings = App.GetService<EPA_MethodSettingsView>();
                epaMethodSettings.ShowAndEditMethod(CurrentTheme, out var methodInfo);
            }));

            if (dispatcherOperation is not null)
            {
                await dispatcherOperation;
            }
        }
    }

    [RelayCommand]
    private async Task EditCustomWorkstationNameAsync()
    {
        // Follows the same dispatcher-queue-and-await pattern as the editors above; nothing is
        // read back from the rename view.
        var dispatcherOperation = Application.Current?.Dispatcher?.BeginInvoke((Action)(() =>
        {
            var renameWorkstation = App.GetService<ChangeCustomNameTagView>();
            renameWorkstation.ShowAndChangeWorkStationName(CurrentTheme);
        }));

        if (dispatcherOperation is not null)
        {
            await dispatcherOperation;
        }
    }

    /// <summary>
    /// The three Excel commands share the same guard chain and differ only in the two flags. They
    /// pass (true, true), (false, true) and (false, false) in that order.
    /// </summary>
    [RelayCommand]
    private async Task SendWorksheetToExcelAsync()
    {
        if (CurrentMainWindow is MainWindow mainWindow)
        {
            //Only export when this case, tab item is the opened worksheet tab
            if (mainWindow.tabControlWorksheet.SelectedItem is TabItemExt tabItem) 
            {
                if (tabItem.Content is UC_WorksheetEditor worksheetEditor)
                {
                    // Only an editor with a loaded worksheet that has a name is exported; the name
                    // itself is not used further.
                    if (worksheetEditor.CurrentWorksheet?.SyrelorWorksheetName is string worksheetName)
                    {
                        worksheetEditor.ExportWorksheetToExcel(true, true);
                    }
                }
            }
        }
    }

    [RelayCommand]
    private async Task SendWorksheetToExcelWithoutHeaderAsync()
    {
        if (CurrentMainWindow is MainWindow mainWindow)
        {
            //Only export when this case, tab item is the opened worksheet tab
            if (mainWindow.tabControlWorksheet.SelectedItem is TabItemExt tabItem)
            {
                if (tabItem.Content is UC_WorksheetEditor worksheetEditor)
                {
                    if (worksheetEditor.CurrentWorksheet?.SyrelorWorksheetName is string worksheetName)
                    {
                        worksheetEditor.ExportWorksheetToExcel(false, true);
                    }
                }
            }
        }
    }

    [RelayCommand]
    private async Task SendWorksheetToExcelWithoutHeaderAndRowHeaderAsync()
    {
        if (CurrentMainWindow is MainWindow mainWindow)
        {
            //Only export when this case, tab item is the opened worksheet tab
            if (mainWindow.tabControlWorksheet.SelectedItem is TabItemExt tabItem)
            {
                if (tabItem.Content is UC_WorksheetEditor worksheetEditor)
                {
                    if (worksheetEditor.CurrentWorksheet?.SyrelorWorksheetName is string worksheetName)
                    {
                        worksheetEditor.ExportWorksheetToExcel(false, false);
                    }
                }
            }
        }
    }
    #endregion

    #region System

    [RelayCommand]
    private async Task AutoSamplerSettingsAsync()
    {
        // When the auto sampler is disabled, the reason in IgnoreAutoSamplerInformation is logged
        // and no device call is made. The other auto sampler commands follow the same rule.
        if (IgnoreAutoSampler)
        {
            CurrentLogger?.GetLogger(typeof(BaseViewModel))?.ERROR("Cannot proceed " + lang.Menu_System_AutoSampler_Settings + ". " + IgnoreAutoSamplerInformation);
            return;
        }

        // InvokeAsync is given a lambda that returns a Task, so awaiting it yields when the lambda
        // has returned that Task. Setup that is still running goes on without this command waiting
        // for it.
        await Application.Current.Dispatcher.InvokeAsync(() =>
        {
            return ProcessSetupAutoSamplerAsync();
        });
    }

    [RelayCommand]
    private async Task AutoSamplerResetAsync()
    {
        if (IgnoreAutoSampler)
        {
            CurrentLogger?.GetLogger(typeof(BaseViewModel))?.ERROR("Cannot proceed  " + lang.Menu_System_AutoSampler_Reset + ". " + IgnoreAutoSamplerInformation);
            return;
        }

        // The prompt defaults to No, so only an explicit Yes sends the reset.
        if (MessageDialog.Show(CurrentMainWindow, "Reset Auto Sampler is normally not recommended." +
                                                  "\n\n" +
                                                  "Are you sure you need to reset Auto Sampler?" +
                                                  "\n\n" +
                                                  "This is usually only necessary after a serious fault, such as when the motion of the Auto Sampler has been obstructed.", "Reset Auto Sampler", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) is MessageBoxResult.Yes)
        {
            // The command call blocks while it talks to the device, so it runs on the thread pool
            // to keep the menu and window responsive. Its out result is discarded.
            await Task.Run(() =>
            {
                ProcessAutoSamplerTestCommand(CommandTypeOf26002700.AS_ResetCommand, null, out _);
            });
        }
    }

    [RelayCommand]
    private async Task AutoSamplerMoveToWashStationAsync()
    {
        if (IgnoreAutoSampler)
        {
            CurrentLogger?.GetLogger(typeof(BaseViewModel))?.ERROR("Cannot proceed  " + lang.Menu_System_AutoSampler_MoveToWashStation + ". " + IgnoreAutoSamplerInformation);
            return;
        }

        // The wash station, down and up commands follow the same pattern: a thread-pool call with
        // the result ignored and no confirmation.
        await Task.Run(() =>
        {
            ProcessAutoSamplerTestCommand(CommandTypeOf26002700.AS_WashStationCommand, null, out _);
        });
    }

    [RelayCommand]
    private async Task AutoSamplerDownAsync()
    {
        if (IgnoreAutoSampler)
        {
            CurrentLogger?.GetLogger(typeof(BaseViewModel))?.ERROR("Cannot proceed  " + lang.Menu_System_AutoSampler_Down + ". " + IgnoreAutoSamplerInformation);
            return;
        }

        await Task.Run(() =>
        {
            ProcessAutoSamplerTestCommand(CommandTypeOf26002700.AS_DownCommand, null, out _);
        });
    }

    [RelayCommand]
    private async Task AutoSamplerUpAsync()
    {
        if (IgnoreAutoSampler)
        {
            CurrentLogger?.GetLogger(typeof(BaseViewModel))?.ERROR("Cannot proceed  " + lang.Menu_System_AutoSampler_Up + ". " + IgnoreAutoSamplerInformation);
            return;
        }

        await Task.Run(() =>
        {
            ProcessAutoSamplerTestCommand(CommandTypeOf26002700.AS_UpCommand, null, out _);
        });
    }


    [RelayCommand]
    private async Task AutoSamplerMoveAsync()
    {
        if (IgnoreAutoSampler)
        {
            CurrentLogger?.GetLogger(typeof(BaseViewModel))?.ERROR("Cannot proceed  " + lang.Menu_System_AutoSampler_Move + ". " + IgnoreAutoSamplerInformation);
            return;
        }

        // Moving needs a connected instrument; otherwise only a warning is logged.
        if (CurrentDevice is not null && IsCurrentDeviceConnected)
        {
            if (CurrentDevice.AutoSamplerDevice is null)
            {
                // The setup task is not awaited, so picking starts at once.
                // ProcessPickSamplePosition checks AutoSamplerDevice again and logs a warning when
                // it is still null.
                ProcessSetupAutoSamplerAsync(); // Auto scan for Auto Sampler for connected instrument
            }

            var additionalInfo = string.Empty;
            // The picked positions and the extra information are discarded here; true tells the
            // picker that the call comes from the move command.
            ProcessPickSamplePosition(out _, true, out additionalInfo);
        }
        else
        {
            CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN("The current instrument is NOT online.");
        }
    }
    #endregion

    #region Maintenance

    /// <summary>
    /// With no await, this handler and the EEPROM one run their settings command synchronously on
    /// the UI thread.
    /// </summary>
    [RelayCommand]
    private async Task IdleSettingsAsync()
    {
        ProcessIdleSettingsCommand();
    }


    [RelayCommand]
    private async Task EEPROMSettingsAsync()
    {
        ProcessEEPROMSettingsCommand();
    }


    [RelayCommand]
    private async Task ResetInstrumentAsync()
    {
        // The reset call is moved to the thread pool so the UI stays usable while it blocks.
        await Task.Run(() =>
        {
            ProcessResetInstrumentCommand();
        });
    }


    [RelayCommand]
    private async Task ArgonOffAsync()
    {
        await Task.Run(() =>
        {
            // The argon commands differ only in the argument: 0 for the off command, and 5, 15 or
            // 45 for the timed ones.
            ProcessArgonCommandSync(0);
        });
    }

    [RelayCommand]
    private async Task ArgonOn5MinAsync()
    {

        await Task.Run(() =>
        {
            ProcessArgonCommandSync(5);
        });
    }

    [RelayCommand]
    private async Task ArgonOn15MinAsync()
    {

        await Task.Run(() =>
        {
            ProcessArgonCommandSync(15);
        });
    }

    [RelayCommand]
    private async Task ArgonOn45MinAsync()
    {

        await Task.Run(() =>
        {
            ProcessArgonCommandSync(45);
        });
    }


    /// <summary>
    /// Calibration is imported only into an open worksheet editor whose worksheet has a name; the
    /// list tab is not considered.
    /// </summary>
    [RelayCommand]
    private async Task ImportCalibrationAsync()
    {
        if (CurrentMainWindow is MainWindow mainWindow)
        {
            //Only import when this case, tab item is the opened worksheet tab
            if (mainWindow.tabControlWorksheet.SelectedItem is TabItemExt tabItem)
            {
                if (tabItem.Content is UC_WorksheetEditor worksheetEditor)
                {
                    if (worksheetEditor.CurrentWorksheet?.SyrelorWorksheetName is string worksheetName)
                    {
                        worksheetEditor.SafeImportCalibrationProcess();
                    }
                }
            }
        }
    }


    #endregion

    #region Help

    [RelayCommand]
    private async Task EvteRiaHelpUserManualAsync()
    {
        // The manual path is built from the executable's folder, UserManualRelativePath and
        // UserManualName, in that order.
        var basePath = WelmeTia.Utilities.SystemTools.GetAppExecutablePath();
        var path = System.IO.Path.Combine(basePath, UserManualRelativePath);
        var resultFilePath = System.IO.Path.Combine(path, UserManualName);

        if (File.Exists(resultFilePath))
        {
            // Any failure to start the shell handler is taken to mean that no PDF reader is
            // installed.
            try
            {
                new System.Diagnostics.Process
                {
                    // UseShellExecute must be true to open a document through its associated
                    // application, because .NET defaults it to false.
                    StartInfo = new System.Diagnostics.ProcessStartInfo(resultFilePath)
                    {
                        UseShellExecute = true, //For MLS, it should be 'true'!!
                        Verb = "open", // add verb here
                    }
                }.Start();
            }
            catch
            {
                // This prompt defaults to Yes; accepting opens the download address in the default
                // handler, again through the shell.
                if (MessageDialog.Show(@$"There is no PDF reader installed on this computer.

Click 'Yes' to download and install {AdobeReaderName}.", "No PDF file reader", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.Yes)
                    == MessageBoxResult.Yes)
                {
                    new System.Diagnostics.Process
                    {
                         StartInfo = new System.Diagnostics.ProcessStartInfo(AdobeReaderDownloadURL)
                        {
                            UseShellExecute = true, //For MLS, it should be 'true'!!
                            Verb = "open", // add verb here
                        }
                    }.Start();
                }
            }
        }
        else
        {
            // A missing manual file is reported as an installation problem; nothing is started.
            MessageDialog.Show($"Couldn't find help file: {UserManualName}" +
                               $"\n\n" +
                               $"Please re-install {AppTools.AppNameForDisplay}.", "Missing Files", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    [RelayCommand]
    private async Task EvteRiaHelpAboutAsync()
    {

        // The dialog text joins the product information and the system information, separated by a
        // blank line.
        string strMessageBoxText = ProductInformation.ProductInformationString + "\n\n" + SystemSpecsInformation.SystemInformation;
        string caption = "About " + AppTools.AppNameForDisplay;
        MessageDialog.Show(strMessageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.Information);
    }

    [RelayCommand]
    private async Task EvteRiaHelpTechnicalSupportAsync()
    {
        // The same license check as export can cancel the request before the instrument
        // information is gathered for the support email.
        this.CheckLicenseStatus(false, "Technical Support", false, "", true, out var isCancelOperation);
        if (isCancelOperation) return;

        AppTools.SendEmailToTechSupport(GetInstrumentInformation());
    }

    [RelayCommand]
    private async Task EvteRiaHelpChangelogAsync()
    {
        // The changelog view comes from the service container and is shown with the current theme.
        var changeLogView = App.GetService<ChangelogView>();
        changeLogView.ShowChangelog(CurrentTheme);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Returns true only when the rack picker hands back at least one position. results and
    /// additionalInfo are always assigned, starting as empty values. Any exception is logged and
    /// gives false.
    /// </summary>
    private bool ProcessPickSamplePosition(out List<string> results, bool isCalledByASSMoveCommand, out string additionalInfo)
    {
        bool isSampleValid = false;
        results = new List<string>();
        additionalInfo = string.Empty;

        try
        {
            if (CurrentDevice is not null && CurrentDevice.AutoSamplerDevice is not null && IsCurrentDeviceConnected)
            {
                if (CurrentDevice.AutoSamplerDevice.CurrentMat is null)
                {
                    // The setup task is discarded rather than awaited; the CurrentMat check below
                    // decides whether the picker opens.
                    _ = ProcessSetupAutoSamplerAsync(); // Auto scan for Auto Sampler for connected instrument
                }

                if (CurrentDevice.AutoSamplerDevice.CurrentMat is not null)
                {
                    var rackPickerView = App.GetService<AutoSamplerRackPickerWPFView>();
                    // The mat, and the flag telling whether its definition must be sent, are
                    // ignored by this method.
                    rackPickerView.ShowAndPickSamplePosition(CurrentTheme, isCalledByASSMoveCommand, out results, out additionalInfo, out var currentMat, out var isNeedToSendMatDefinition, null, false);

                    isSampleValid = results.Count > 0;
                }
            }
            else
            {
                CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN("The current instrument is NOT online.");

            }

        }
        catch (Exception ex)
        {
            CurrentLogger?.GetLogger(typeof(Device26002700))?.ERROR("Failed to pick sample position: " + ex.Message);
        }

        return isSampleValid;
    }

    /// <summary>
    /// Queues the synchronous ProcessSetupAutoSampler on the main window's dispatcher. The returned
    /// task completes after that call has run. When the current main window is not a MainWindow,
    /// the task completes without doing anything.
    /// </summary>
    public async Task ProcessSetupAutoSamplerAsync()
    {
        if (CurrentMainWindow is MainWindow mainWindow)
        {
            await mainWindow.Dispatcher.BeginInvoke(ProcessSetupAutoSampler);
        }
    }

    #endregion
}
