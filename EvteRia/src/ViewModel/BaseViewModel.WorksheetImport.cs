/*
 * Adds the worksheet import command to the shared base view model. It passes a license check, lets
 * the user pick a file with the worksheet export extension, and opens it through the current data
 * context to validate it. It then chooses a target method among those matching the worksheet's
 * method type and imports the file there. Each outcome is shown in a message box and written to
 * the log with the same text. On success the main window's worksheet list for that method is
 * refreshed through the UI dispatcher.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Utilities;
using EvteRia.Localization;
using EvteRia.Views;

namespace EvteRia.ViewModel
{
    /// <summary>
    /// 所有ViewModel类的基类
    /// </summary>
    public partial class BaseViewModel : ObservableObject
    {

        /// <summary>
        /// 导入Worksheet文件
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private async Task ImportWorksheetFileAsync()
        {
            // The command stops here with no message when the license check sets cancelOperation.
            CheckLicenseStatus(false, lang.Menu_File_Maintenance_ImportWorksheet, false, "", true, out bool cancelOperation);
            if (cancelOperation)
                return;

            // One string feeds both the message box and the log entry, so the user and the log
            // always see identical text.
            string resultMessage = string.Empty;

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.AddExtension = true;
            openFileDialog.Title = $"Import Worksheet";
            // The filter is a single "description|pattern" pair, so only files with the export
            // extension can be chosen.
            openFileDialog.Filter = $"Worksheet files (*.{EvteRiaDbContextUtilities.ExtensionOfWorksheetToExport})" +
                                         $"|*.{EvteRiaDbContextUtilities.ExtensionOfWorksheetToExport}";
            openFileDialog.DefaultExt = EvteRiaDbContextUtilities.ExtensionOfWorksheetToExport;
            openFileDialog.DefaultDirectory = SystemTools.GetPathOfMyDocuments();

            // Captured once so the null check and every later call, including those after the
            // await, use the same context even if the property changes meanwhile.
            var currentEvteRiaDataContext = CurrentEvteRiaDataContext;
            // A cancelled dialog or a missing data context ends the command silently, without any
            // message.
            if (openFileDialog.ShowDialog() == true && currentEvteRiaDataContext != null)
            {
                try
                {
                    // Opening serves only as validation. The import below reads the file again by
                    // its path and does not reuse this object.
                    var openedWorksheetObject = await currentEvteRiaDataContext.OpenWorksheetAsync(openFileDialog.FileName, DatabaseAccessTimeout, true);
                    var newWorksheet = openedWorksheetObject?.Worksheet;
                    if (newWorksheet != null)
                    {
                        // Three cases follow. With more than one match the user chooses, with
                        // exactly one non-null match it is taken directly, and with none the id
                        // stays empty and the error branch runs.
                        var matchingMethods = GetMethodListByMethodType(newWorksheet.MethodType);
                        string worksheetFileName = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
                        string targetMethodId = string.Empty;
                        string targetMethodFriendlyName = string.Empty;
                        if (matchingMethods.Count > 1)
                        {
                            ChooseTargetMethodToImportWorksheetView chooseTargetMethodView = App.GetService<ChooseTargetMethodToImportWorksheetView>();
                            // Whatever id the view hands back goes through the same blank check
                            // below as the automatic choice.
                            chooseTargetMethodView.ShowAndChooseTargetMethod(this.CurrentTheme, matchingMethods, out targetMethodId, out targetMethodFriendlyName);
                        }
                        else if (matchingMethods.Count == 1 && matchingMethods[0] != null)
                        {
                            targetMethodId = matchingMethods[0].UniqueName;
                            targetMethodFriendlyName = matchingMethods[0].FriendlyName;
                        }

                        // An empty or whitespace-only id counts as no selection.
                        if (!string.IsNullOrWhiteSpace(targetMethodId))
                        {
                            // The import call is not awaited and runs on the calling thread.
                            var dbOpsReturnValue = currentEvteRiaDataContext.ImportWorksheet(openFileDialog.FileName, targetMethodId);
                            if (dbOpsReturnValue != null && dbOpsReturnValue.IsSuccess)
                            {
                                // With SameNameTargetExisted true and NewWorksheetFileName
                                // "D:\w\Plan(1).ext", the message ends with "with new name
                                // 'Plan(1)'"; otherwise it ends with ".".
                                string worksheetNameContent = dbOpsReturnValue.SameNameTargetExisted ? $"\n\nwith new name '{Path.GetFileNameWithoutExtension(dbOpsReturnValue.NewWorksheetFileName)}'" : ".";
                                resultMessage = $"Succeeded to import worksheet '{worksheetFileName}'" +
                                                $"\n\n" +
                                                $"into method '[{targetMethodId}]{targetMethodFriendlyName}'" +
                                                $"{worksheetNameContent}";
                                MessageBox.Show(this.CurrentMainWindow, resultMessage, "Succeeded", MessageBoxButton.OK, MessageBoxImage.Information);
                                this.CurrentLogger?.GetLogger(typeof(BaseViewModel))?.INFO(resultMessage);

                                // The list refresh happens only when the current main window is a
                                // MainWindow. For other window types the success message is still
                                // shown, but no list is refreshed.
                                Window preWindow = CurrentMainWindow;
                                if (preWindow is MainWindow mainWindow)
                                {
                                    // 确保在UI线程中执行
                                    await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        mainWindow.RefreshWorksheetListTabPage(targetMethodId);
                                    }));
                                }
                            }
                            else
                            {
                                // Reached when ImportWorksheet returns null or a result whose
                                // IsSuccess is false.
                                resultMessage = $"The target method has not been selected, the importation process cannot proceed." +
                                                $"\n\n" +
                                                $"Failed to import worksheet file '{Path.GetFileNameWithoutExtension(openFileDialog.FileName)}'. " +
                                                $"";
                                MessageBox.Show(this.CurrentMainWindow, resultMessage, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                                this.CurrentLogger?.GetLogger(typeof(BaseViewModel))?.ERROR(resultMessage);
                            }
                        }
                        else
                        {
                            // Reached when no matching method was found or the chooser returned a
                            // blank id.
                            resultMessage = $"The target method has not been selected, the importation process cannot proceed." +
                                            $"\n\n" +
                                            $"Failed to import worksheet file '{Path.GetFileNameWithoutExtension(openFileDialog.FileName)}'. " +
                                            $"";
                            MessageBox.Show(this.CurrentMainWindow, resultMessage, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                            this.CurrentLogger?.GetLogger(typeof(BaseViewModel))?.ERROR(resultMessage);
                        }
                    }
                    else
                    {
                        // Reached when opening returned null or an object without a Worksheet.
                        resultMessage = $"Failed to validate worksheet file '{Path.GetFileNameWithoutExtension(openFileDialog.FileName)}'. " +
                                        $"The importation process cannot proceed.";
                        MessageBox.Show(this.CurrentMainWindow, resultMessage, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                        this.CurrentLogger?.GetLogger(typeof(BaseViewModel))?.ERROR(resultMessage);
                    }
                }
                catch (Exception e)
                {
                    // The exception is caught here and its message is appended for the user. The
                    // command therefore completes normally, and nothing reaches the caller.
                    resultMessage = $"Failed to validate worksheet file '{Path.GetFileNameWithoutExtension(openFileDialog.FileName)}'. " +
                                    $"The importation process cannot proceed." +
                                    $"\n\n" +
                                    $"Information: {e.Message}";
                    MessageBox.Show(this.CurrentMainWindow, resultMessage, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.CurrentLogger?.GetLogger(typeof(BaseViewModel))?.ERROR(resultMessage);
                }
            }
        }
    }
}
