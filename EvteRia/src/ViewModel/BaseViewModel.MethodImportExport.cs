/*
 * Lets the user move stored methods between the data context and files on disk through two
 * commands. Export asks the user to pick a method, has the data context write it to its own export
 * location, then copies that file to the path chosen in a save dialog. Import takes a file from an
 * open dialog and hands it to the data context. It then opens the new method in a worksheet tab of
 * the main window and raises property-change notifications so the method-editor lists and
 * selections reload. Outcomes are shown in message boxes, and errors and successful imports are
 * also written to the logger when one is present.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Security;
using System.Security.Policy;
using System.Security.RightsManagement;
using System.Threading.Tasks;
using WelmeTia.Devices;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Repository;
using static WelmeTia.Devices.Types;
using WelmeTia.Utilities;
using WelmeTia.WPFUI;
using EvteRia.Views;
using System.Windows;
using Syncfusion.Windows.Tools.Controls;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Charts;
using System.Windows.Media.TextFormatting;
using WelmeTia.Logging;
using System.Windows.Forms;
using CommunityToolkit.Mvvm.Input;


namespace EvteRia.ViewModel
{
    /// <summary>
    /// Handles the events of XAML UI Objects.
    /// </summary>
    public partial class BaseViewModel
    {
        #region EPA_Method Editor

        /// <summary>
        /// Exports one stored method to a file the user picks. Does nothing when there is no data
        /// context. With no methods, no picker is shown and nothing is exported, since the
        /// whole flow sits inside the count check.
        /// </summary>
        [RelayCommand]
        private async Task ExportMethodAsync()
        {
            IDataContextEvteRia dataContext = CurrentEvteRiaDataContext;
            if (dataContext == null)
                return;

            ObservableCollection<EPA_Method> methodList = GetAllMethodList();
            if (methodList.Count > 0)
            {
                // The chooser returns its results through out parameters; when isCanceled is true
                // the unique and friendly names are not used.
                App.GetService<ChooseTargetMethodToExportView>().ShowAndChooseTargetMethod(CurrentTheme, methodList, out string methodUniqueName, out string methodFriendlyName, out bool isCanceled);
                if (isCanceled)
                    return;

                string extension = EvteRiaDbContextUtilities.ExtensionOfConfigurationToExport;
                // For a unique name M1 the suggested file name is "M1 - Exported." followed by the
                // export extension, and the filter below offers only files with that same
                // extension.
                string defaultFileName = string.Concat(methodUniqueName, " - Exported.", extension);
                Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    AddExtension = true,
                    FileName = defaultFileName,
                    Title = "Export Method",
                    Filter = $"Method files (*.{extension})" + $"|*.{extension}",
                    DefaultExt = extension,
                    DefaultDirectory = SystemTools.GetPathOfMyDocuments()
                };

                string message;
                // The data context writes the export before the save dialog opens, so cancelling
                // that dialog still leaves the export at ExportedUri; a failed export ends the
                // command with no message.
                DbOpsReturnValueExportMethod exportResult = dataContext.ExportMethod(methodUniqueName);
                if (!exportResult.IsSuccess)
                    return;

                string exportedUri = exportResult.ExportedUri;
                // A null dialog result counts as a cancel. If no file is found at ExportedUri,
                // nothing is copied and no message is shown.
                if (saveFileDialog.ShowDialog().GetValueOrDefault() && Path.Exists(exportedUri))
                {
                    try
                    {
                        // Overwrite is true, so an existing file at the chosen path is replaced.
                        File.Copy(exportedUri, saveFileDialog.FileName, true);
                        message = $"Succeeded to export Method '[{methodUniqueName}]{methodFriendlyName}'" + "\n\n" + "to" + "\n\n" + $"'{saveFileDialog.FileName}'";
                        System.Windows.MessageBox.Show(CurrentMainWindow, message, "Succeeded", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    catch (Exception ex)
                    {
                        message = $"Failed to export Method '[{methodUniqueName}]{methodFriendlyName}'" + "\n\n" + $"to '{saveFileDialog.FileName}'" + "\n\n" + $"Information: {ex.Message}";
                        System.Windows.MessageBox.Show(CurrentMainWindow, message, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                        // Only failures are logged; a successful export is reported in the message
                        // box alone.
                        CurrentLogger?.GetLogger(typeof(BaseViewModel))?.ERROR(message);
                    }
                }
            }
        }

        /// <summary>
        /// Imports a method file picked by the user. The file dialog opens before the data context
        /// is checked, so with no data context the user still picks a file and then sees the
        /// generic failure message.
        /// </summary>
        [RelayCommand]
        private async Task ImportMethodAsync()
        {
            string extension = EvteRiaDbContextUtilities.ExtensionOfConfigurationToExport;
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                AddExtension = true,
                Title = "Import Method",
                Filter = $"Worksheet files (*.{extension})" + $"|*.{extension}",
                DefaultExt = extension,
                DefaultDirectory = SystemTools.GetPathOfMyDocuments(),
                Multiselect = false
            };

            if (!openFileDialog.ShowDialog().GetValueOrDefault())
                return;

            IDataContextEvteRia dataContext = CurrentEvteRiaDataContext;
            string message;
            try
            {
                if (dataContext != null)
                {
                    DbOpsReturnValueImportMethod importResult = dataContext.ImportMethod(openFileDialog.FileName);
                    // A null result, a failed import or a null NewMethod all fall through to the
                    // generic failure message after this block.
                    if (importResult != null && importResult.IsSuccess)
                    {
                        EPA_Method newMethod = importResult.NewMethod;
                        if (newMethod != null)
                        {
                            // If the main window is not a MainWindow, the method has already been
                            // imported, but no tab, message or notification follows.
                            if (!(CurrentMainWindow is MainWindow mainWindow))
                                return;

                            mainWindow.AddWorksheetListTabPage(newMethod, importResult.NewMethodUniqueName);
                            message = $"Succeeded to import method file '{openFileDialog.FileName}' to" + "\n\n" + $"method '[{importResult.NewMethodUniqueName}]{newMethod.FriendlyName}'.";
                            System.Windows.MessageBox.Show(CurrentMainWindow, message, "Succeeded", MessageBoxButton.OK, MessageBoxImage.Information);
                            CurrentLogger?.GetLogger(typeof(BaseViewModel))?.INFO(message);

                            // The method lists are refreshed first. Then the chosen index is reset
                            // to 0 and announced, and only after that are the peak and calibration
                            // properties raised, so they are read again with the new index in
                            // place.
                            GlobalOnPropertyChanged("EPA_MethodFriendlyNameList");
                            GlobalOnPropertyChanged("EPA_MethodNameList");
                            CurrentChosenEPA_Method_Index = 0;
                            GlobalOnPropertyChanged("CurrentChosenEPA_Method_Index");
                            GlobalOnPropertyChanged("PeakNamesListOfTheCurrentMethodInEPA_MethodEditor");
                            GlobalOnPropertyChanged("SelectedPeakIndexOfTheCurrentMethod_MethodEditor");
                            GlobalOnPropertyChanged("SelectedCalibrationTypeIndexOfTheCurrentMethod_MethodEditor");
                            return;
                        }
                    }
                }

                message = string.Concat("Failed to import method file '", openFileDialog.FileName, "'.");
                System.Windows.MessageBox.Show(CurrentMainWindow, message, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                CurrentLogger?.GetLogger(typeof(BaseViewModel))?.ERROR(message);
            }
            catch (Exception ex)
            {
                // Exceptions from the import or from opening the tab end up here, and the message
                // adds the exception text to the file name.
                message = $"Failed to import method file '{openFileDialog.FileName}'." + "\n\n" + $"Information: {ex.Message}";
                System.Windows.MessageBox.Show(CurrentMainWindow, message, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                CurrentLogger?.GetLogger(typeof(BaseViewModel))?.ERROR(message);
            }
        }

        #endregion




    }
}
