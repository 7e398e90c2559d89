/*
 * Drives the main window's commands: connecting to and disconnecting from the instrument over
 * serial ports, and creating, opening, renaming, deleting, closing, printing, recalculating and
 * running worksheets, plus the setup dialogs. Each command is a RelayCommand method that does its
 * database work through the data context and reports back through the main window's tab controls
 * and message boxes. Worksheet editor tabs that are closed go into a queue, and the next open
 * takes one from there before building a new editor, so the open and close paths share that pool.
 * The constructor subscribes to the single run-control page once, and that page's events go out to
 * the running editor, the sequence details view and notifications. Connecting must pass the
 * device-type and serial-number checks before the auto sampler is set up.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Input;
using Syncfusion.Windows.Tools.Controls;
using EvteRia.CustomEventArgs;
using EvteRia.Localization;
using EvteRia.Model;
using EvteRia.Utilities;
using EvteRia.Views;
using WelmeTia.Devices;
using WelmeTia.Devices.AS;
using WelmeTia.Devices.Sequence;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.QC;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Devices.EvteRia.Worksheet;
using static WelmeTia.Devices.Types;
using WelmeTia.IO.Ports;
using WelmeTia.Logging;
using WelmeTia.Utilities;
using SampleTypeOf2600 = WelmeTia.Devices.Types.SampleTypeOf26002700;

namespace EvteRia.ViewModel
{
    public partial class MainWindowViewModel : BaseViewModel
    {
        /// <summary>
        /// Null until a culture is chosen. While it is null, CurrentChoosingCulture returns
        /// DefaultCulture.
        /// </summary>
        private CultureInfo? _currentChoosingCulture;
        public readonly CultureInfo DefaultCulture = new("en-CA");

        /// <summary>
        /// Guards RegisterEventHandlersForRunningWorksheetControlPage so the run-control page's
        /// events are subscribed only once per view model. A second subscription would make every
        /// handler run twice for each event.
        /// </summary>
        private bool IsRegisteredEventHandlersForRunningWorksheetControlPage;

        /// <summary>
        /// Pool of worksheet tab items whose editors were cleared on close.
        /// CloseWorksheetByClickCloseButtonWithArgsAsync enqueues them, and OpenWorksheetAsync
        /// dequeues one before it creates a new editor and tab. Because the queue is concurrent,
        /// enqueue and dequeue can happen on different threads.
        /// </summary>
        private ConcurrentQueue<TabItemExt> ReusableWorksheetEditorTabItemExtQueue { get; } = new();

        public MainWindowViewModel(IDataContextEvteRia dataContextEvteRia,
            WelmeTiaLogger logger,
            Device26002700? device26002700) :
            base(dataContextEvteRia: dataContextEvteRia, logger: logger, device26002700: device26002700)
        {
            // The instance is registered as the current main-window view model before the
            // run-control page events are hooked. The hook is guarded, so calling it again does
            // nothing.
            InitMainWindowViewCommands();
            SetCurrentMainWindowViewModel(this);
            RegisterEventHandlersForRunningWorksheetControlPage();
        }

        public CultureInfo CurrentChoosingCulture
        {
            // Reading never gives null. An unset or null choice returns DefaultCulture, so
            // assigning null resets to the default.
            get => _currentChoosingCulture ?? DefaultCulture;
            set => _currentChoosingCulture = value;
        }

        /// <summary>
        /// Index into ComPortsFullNameList for the instrument and its built-in auto sampler.
        /// ProcessOnMainUIConnectToDeviceAsync returns early if the index is negative or past the
        /// end of the list.
        /// </summary>
        public int SelectedInstrumentAndAS_COMPortsIndex { get; set; }
        /// <summary>
        /// Index into NonSyrelorInstrumentComPortsFullNameList, not into the full list. It is
        /// checked against the filtered list's count before it is used.
        /// </summary>
        public int SelectedExternalAS_COMPortsIndex { get; set; }
        public int SelectedInstrumentTypeIndex { get; set; }

        /// <summary>
        /// Full COM ports list with VID and PID full names
        /// </summary>
        public ObservableCollection<string> ComPortsFullNameList
        {
            // Builds a new collection on every read, so each binding refresh gets its own
            // snapshot. The shared sorted list is searched only when it is empty, so later reads
            // reuse the ports already found.
            get
            {
                ObservableCollection<string> list = new ObservableCollection<string>();

                if (WelmeTia.IO.Ports.SerialPort.CurrentSortedFullCOMPortNameList.Count < 1)
                {
                    WelmeTia.IO.Ports.SerialPort.SearchAllCOMPortNamesAndVidPid("Main Port");
                }

                // Blank or whitespace entries are dropped. For example, a shared list of three
                // names where one is empty gives two items.
                foreach (string item in WelmeTia.IO.Ports.SerialPort.CurrentSortedFullCOMPortNameList.Where(a => !string.IsNullOrWhiteSpace(a)))
                {
                    list.Add(item);
                }

                return list;
            }
        }

        /// <summary>
        /// Non-Syrelor instrument type COM port VID and PID full names (Used for external Auto Sampler)
        /// </summary>
        public ObservableCollection<string> NonSyrelorInstrumentComPortsFullNameList
        {
            // Built from ComPortsFullNameList, so reading it can also start the port search. It
            // then removes every name that contains the instrument port prefix, which leaves the
            // ports an external auto sampler could use.
            get
            {
                ObservableCollection<string> list = new ObservableCollection<string>();

                foreach (string item in ComPortsFullNameList.Where(a => !string.IsNullOrWhiteSpace(a)
                                                                        && !a.Contains(AppTools.SyrelorInstrumentPortPrefix)))
                {
                    list.Add(item);
                }

                return list;
            }
        }

        private void InitMainWindowViewCommands()
        {
        }

        /// <summary>
        /// Toggles the connection: ProcessOnMainUIConnectToDeviceAsync disconnects when already
        /// connected and connects otherwise. The command is refused while a worksheet is running.
        /// </summary>
        [RelayCommand]
        private async Task MainUIConnectToDeviceAsync()
        {
            // The serial-number view is fetched first so the connect path can show it if the
            // serial number is invalid. It is closed afterwards whether or not it was shown.
            UpdateSerialNumberView updateSerialNumberView = App.GetService<UpdateSerialNumberView>();

            if (IsWorksheetNotRunning)
            {
                if (CurrentMainWindow is MainWindow)
                {
                    await ProcessOnMainUIConnectToDeviceAsync(updateSerialNumberView);
                }

                // These steps run even when the main window is not a MainWindow. Early returns
                // inside ProcessOnMainUIConnectToDeviceAsync leave IsCurrentDeviceConnecting true,
                // so resetting it below is what clears it.
                UpdateWaterAlarmStatusProperties();
                updateSerialNumberView.Close();
                IsCurrentDeviceConnecting = false;
            }
            else
            {
                MessageBox.Show(FindWindowByViewModel(this),
                    "Disconnecting instrument is not allowed when worksheet is running, please stop the running worksheet first.",
                    "Cannot Proceed", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Creates a worksheet from the dialog's name, method, operator and description. It then
        /// refreshes and selects that method's list tab and opens the new file through
        /// OpenWorksheetCommand, so a new worksheet goes through the same open path as any other.
        /// </summary>
        [RelayCommand]
        private async Task CreateNewWorksheetAsync()
        {
            // A cancelled dialog or a missing data context ends the command with no message.
            if (App.GetService<CreateNewWorksheetView>().ShowAndInputWorksheetName(CurrentTheme, out string worksheetName, out string methodName, out string operatorName, out string description))
            {
                string message = string.Empty;

                if (CurrentEvteRiaDataContext is { } dataContext)
                {
                    // The task starts before the try block but is awaited inside it, so a fault
                    // during creation still reaches the catch clauses below.
                    Task<OpenedWorksheetObject> createTask = dataContext.CreateWorksheetAsync(methodName, worksheetName, operatorName, description, CurrentDevice.AutoSamplerDevice, CurrentDevice, DatabaseAccessTimeout);

                    try
                    {
                        await createTask;
                        // Result is read after the await, so it does not block. A null result
                        // falls through to the generic failure message.
                        OpenedWorksheetObject openedWorksheet = createTask.Result;

                        if (openedWorksheet != null)
                        {
                            TabControlExt? tabControl = null;

                            if (CurrentMainWindow is MainWindow mainWindow)
                            {
                                mainWindow.RefreshWorksheetListTabPage(methodName);
                                // When the main window is not a MainWindow, tabControl stays null
                                // and OpenWorksheetAsync returns at its first check. The worksheet
                                // is then created but no tab is opened for it.
                                tabControl = mainWindow.tabControlWorksheet;
                                mainWindow.SelectWorksheetListTabPage(methodName);
                            }

                            Worksheet_Open_OperatingEventArgs openArgs = new Worksheet_Open_OperatingEventArgs
                            {
                                TabControlOpenedWorksheet = tabControl,
                                MethodName = methodName,
                                WorksheetFilePath = openedWorksheet.WorksheetUriPath
                            };

                            // Returning here means the failure message below is reached only when
                            // creation gave null.
                            await OpenWorksheetCommand.ExecuteAsync(openArgs);
                            return;
                        }

                        message = "Failed to create worksheet. Please check logs to get more details.";
                        MessageBox.Show(CurrentMainWindow, message, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    catch (ArgumentException ex)
                    {
                        // ArgumentException is caught before the general handler, and its message
                        // tells the user the worksheet was created but not opened. It advises
                        // restarting the application and reopening the new worksheet rather than
                        // creating it again.
                        message = $"An UI exception occurred during creating/opening worksheet." +
                                  $"\n\n" +
                                  $"Information: {ex.Message}\n\n" +
                                  $"It would be strongly recommended to take the following actions:" +
                                  $"\n\n" +
                                  $"  1. Close and re-open {ApplicationTools.EvteRiaAppNameForDisplay} if it is possible." +
                                  $"\n" +
                                  $"  2. Re-open the newly created worksheet.";
                        CurrentLogger?.GetLogger(typeof(MainWindowViewModel))?.ERROR(message);
                        MessageBox.Show(CurrentMainWindow, message, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    catch (Exception ex)
                    {
                        // Any other exception from creating or opening is logged and shown with
                        // its message.
                        message = "Failed to create worksheet.\n\nInformation: " + ex.Message;
                        CurrentLogger?.GetLogger(typeof(MainWindowViewModel))?.ERROR(message);
                        MessageBox.Show(CurrentMainWindow, message, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Renames the worksheet record through the data context. On success, the row in the
        /// calling data grid is updated in place, the action is logged and shown, and the method's
        /// list tab is refreshed. On failure, the data context's error message is logged and shown.
        /// </summary>
        [RelayCommand]
        private async Task RenameWorksheetAsync(Worksheet_Rename_OperatingEventArgs args)
        {
            // The owner window is looked up before the null check, and both result message boxes
            // use it.
            Window owner = FindWindowByViewModel(this);
            string originPath = args.OriginWorksheetFilePath;
            string newPath = args.NewWorksheetFilePath;

            if (CurrentEvteRiaDataContext == null)
            {
                return;
            }

            // The rename call is synchronous; nothing in this command is awaited.
            DbOpsReturnValue result = CurrentEvteRiaDataContext.RenameWorksheet(originPath, newPath);

            if (result.IsSuccess)
            {
                // The grid update is skipped when the caller passed no selected item or grid, but
                // the list tab refresh below still runs.
                if (args.SelectedItem is { } selectedItem && args.DataGrid is { } dataGrid)
                {
                    selectedItem.WorksheetUri = args.NewWorksheetFilePath;
                    dataGrid.RefreshDataGrid();
                }

                CurrentLogger?.GetLogger(typeof(MainWindowViewModel))?.INFO($"Succeeded to rename worksheet " +
                                                                            $"'{originPath}' " +
                                                                            $"to '{newPath}'");
                MessageBox.Show(owner,
                    $"Succeeded to rename worksheet" +
                    $"\n\n{Path.GetFileNameWithoutExtension(originPath)}\n\n" +
                    $"to" +
                    $"\n\n{Path.GetFileNameWithoutExtension(newPath)}",
                    "Succeeded", MessageBoxButton.OK, MessageBoxImage.Information);

                if (CurrentMainWindow is MainWindow mainWindow)
                {
                    mainWindow.RefreshWorksheetListTabPage(args.MethodName);
                }
            }
            else
            {
                CurrentLogger?.GetLogger(typeof(MainWindowViewModel))?.ERROR($"Failed to rename worksheet " +
                                                                             $"'{originPath}' " +
                                                                             $"to '{newPath}'" +
                                                                             $"\n\n" +
                                                                             $"Information: {result.ErrorMessage}");
                MessageBox.Show(owner,
                    $"Failed to rename worksheet" +
                    $"\n\n'{Path.GetFileNameWithoutExtension(originPath)}'" +
                    $"\n\n" +
                    $"to" +
                    $"\n\n{Path.GetFileNameWithoutExtension(newPath)}\n\n" +
                    $"Information: {result.ErrorMessage}",
                    "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Asks for confirmation with No as the default. The database record is removed first, and
        /// the file on disk is deleted only if that succeeds, so a failed database delete leaves
        /// the file in place.
        /// </summary>
        [RelayCommand]
        private async Task DeleteWorksheetAsync(Worksheet_Delete_OperatingEventArgs args)
        {
            if (CurrentEvteRiaDataContext == null)
            {
                return;
            }

            // The owner is kept for the failure message. The confirmation looks the window up
            // again.
            Window owner = FindWindowByViewModel(this);

            if (MessageBox.Show(FindWindowByViewModel(this),
                    $"Are you sure to delete worksheet:" +
                    $"\n\n" +
                    $"'{Path.GetFileNameWithoutExtension(args.WorksheetFilePath)}' ?" +
                    $"\n\n" +
                    $"This operation is NOT reversible !",
                    "Delete Worksheet", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                DbOpsReturnValue result = CurrentEvteRiaDataContext.DeleteWorksheet(args.WorksheetFilePath);

                if (result.IsSuccess)
                {
                    // Runs only after the database delete succeeds. File.Delete does not throw
                    // when the file is already missing.
                    File.Delete(args.WorksheetFilePath);
                    CurrentLogger?.GetLogger(typeof(MainWindowViewModel))?.INFO("Succeeded to delete worksheet  '" + args.WorksheetFilePath + "'");

                    if (CurrentMainWindow is MainWindow mainWindow)
                    {
                        // The list tab for the worksheet's method is refreshed so the deleted row
                        // disappears from it.
                        mainWindow.RefreshWorksheetListTabPage(args.MethodName);
                    }
                }
                else
                {
                    // The failure is logged and shown together with the data context's error
                    // message.
                    CurrentLogger?.GetLogger(typeof(MainWindowViewModel))?.INFO($"Failed to delete worksheet " +
                                                                                $" '{args.WorksheetFilePath}'" +
                                                                                $"\n\n" +
                                                                                $"Information: {result.ErrorMessage}");
                    MessageBox.Show(owner,
                        $"Failed to delete worksheet " +
                        $"'{args.WorksheetFilePath}'" +
                        $"\n\n" +
                        $"Information: {result.ErrorMessage}",
                        "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Opens a worksheet file into a tab of the given tab control. If a tab's Tag already holds
        /// the path, that tab is selected instead. Otherwise a pooled tab is reused, or a new
        /// editor and tab are built. The busy indicator covers the database open and is turned off
        /// in finally.
        /// </summary>
        [RelayCommand]
        private async Task OpenWorksheetAsync(Worksheet_Open_OperatingEventArgs args)
        {
            // Trim runs before the blank check, so a path of only spaces ends the command. The
            // trimmed path is also what the tab Tags are compared with below.
            string worksheetFilePath = args.WorksheetFilePath.Trim();

            if (string.IsNullOrWhiteSpace(worksheetFilePath) || args.TabControlOpenedWorksheet == null)
            {
                return;
            }

            IDataContextEvteRia dataContext = CurrentEvteRiaDataContext;

            if (dataContext == null)
            {
                return;
            }

            try
            {
                // An AutoComplete reload failure is only logged, and opening continues with
                // whatever AutoComplete data is already loaded.
                await dataContext.ReloadAutoCompleteAsync(DatabaseAccessTimeout);
            }
            catch (Exception ex)
            {
                CurrentLogger?.GetLogger(typeof(MainWindowViewModel))?.ERROR("Failed to reload AutoComplete from database: " + ex.Message);
            }

            // The open task starts before the busy indicator is shown and outside the try block.
            // Because it is awaited inside try, its exceptions are still caught there.
            Task<OpenedWorksheetObject> openTask = dataContext.OpenWorksheetAsync(worksheetFilePath, DatabaseAccessTimeout, false);

            string message;

            try
            {
                SetWorksheetLoadingBusyIndicator(true);

                await openTask;
                OpenedWorksheetObject result = openTask.Result;

                // A null result and a result with a null Worksheet both take the failure branch.
                if (result?.Worksheet != null)
                {
                    // A new wrapper is built from the trimmed path instead of using the returned
                    // object's path, so the tab header and Tag come from the path the caller gave.
                    OpenedWorksheetObject openedWorksheet = new OpenedWorksheetObject
                    {
                        WorksheetNameWithoutExtension = Path.GetFileNameWithoutExtension(worksheetFilePath),
                        Worksheet = result.Worksheet,
                        WorksheetUriPath = worksheetFilePath
                    };

                    // The worksheet is bound to the current device and its auto sampler, and given
                    // its display name, before the duplicate-tab check.
                    result.Worksheet.SetDevice26002700(CurrentDevice);
                    result.Worksheet.SetAutoSampler(CurrentDevice.AutoSamplerDevice);
                    result.Worksheet.SyrelorWorksheetName = openedWorksheet.WorksheetNameWithoutExtension;

                    // Tabs are matched on a Tag equal to the path. Pooled tabs have a null Tag, so
                    // they never match. A hidden tab that still carries the path ends the open
                    // without being selected.
                    foreach (TabItemExt tabItem in args.TabControlOpenedWorksheet.Items)
                    {
                        if (tabItem.Tag is string tag && tag.Equals(openedWorksheet.WorksheetUriPath))
                        {
                            if (tabItem.Visibility == Visibility.Visible)
                            {
                                args.TabControlOpenedWorksheet.SelectedItem = tabItem;
                            }

                            return;
                        }
                    }

                    string methodName = openedWorksheet.Worksheet.MethodName;
                    EPA_Method? method = null;
                    dataContext.GetMethodByMethodName(methodName);
                    // The method definition for the editor is fetched asynchronously by the
                    // worksheet's method name and may be null.
                    method = await dataContext.GetMethodByMethodNameAsync(methodName, DatabaseAccessTimeout);

                    // When the offline license status reports no license, or an expired license
                    // past its grace period, the stored reporting unit settings are replaced by a
                    // new ReportingUnitSettings and prepared blanks are turned off.
                    ReportingUnitSettings reportingUnitSettings = dataContext.GetReportingUnitSettings();
                    LicenseStatusInformation licenseStatus = GetGeneralOfflineLicenseStatus();
                    bool isUnlicensed = licenseStatus.NoLicenseWithoutConnectedInstrument || licenseStatus.ExpiredAndOutOfGracePeriodWithoutConnectedInstrument;

                    if (isUnlicensed)
                    {
                        reportingUnitSettings = new ReportingUnitSettings();
                    }

                    // The same settings object goes to the worksheet here and to the editor below,
                    // so both use the defaults when unlicensed.
                    openedWorksheet.Worksheet.SetReportingUnitSettings(reportingUnitSettings);

                    if (isUnlicensed)
                    {
                        openedWorksheet.Worksheet.IsUsingPreparedBlanks = false;
                    }

                    // A pooled tab is tried first. Only when the queue is empty is a new
                    // UC_WorksheetEditor and TabItemExt created and added.
                    TabItemExt? reusableTabItem = GetReusableWorksheetEditorTabItemExt();

                    if (reusableTabItem != null)
                    {
                        // If the pooled tab's content is not an editor, its header and Tag are
                        // still replaced and it is shown, but no worksheet is loaded into it.
                        if (reusableTabItem.Content is UC_WorksheetEditor reusableEditor)
                        {
                            reusableEditor.SafeReuseUC_WorksheetEditor(method, openedWorksheet, dataContext, reportingUnitSettings, UIConstants.MaxHeight, UIConstants.MaxWidth);
                        }

                        reusableTabItem.Header = openedWorksheet.WorksheetNameWithoutExtension;
                        reusableTabItem.Tag = openedWorksheet.WorksheetUriPath;
                        reusableTabItem.MaxHeight = UIConstants.MaxHeight;
                        reusableTabItem.MaxWidth = UIConstants.MaxWidth;
                        reusableTabItem.Visibility = Visibility.Visible;
                        // The pooled tab is made visible and selected, but unlike a new tab it is
                        // not added to Items.
                        args.TabControlOpenedWorksheet.SelectedItem = reusableTabItem;
                    }
                    else
                    {
                        // A new editor gets the data context's AutoComplete instance along with
                        // the method and worksheet. The new tab is added below but, unlike the
                        // reuse path, is not selected here.
                        UC_WorksheetEditor editor = new UC_WorksheetEditor(CurrentEvteRiaDataContext, CurrentLogger, CurrentDevice, this, reportingUnitSettings)
                        {
                            CurrentMethod = method,
                            CurrentWorksheet = openedWorksheet.Worksheet,
                            CurrentAutoComplete = dataContext.AutoCompleteInstance,
                            MaxHeight = UIConstants.MaxHeight,
                            MaxWidth = UIConstants.MaxWidth
                        };

                        TabItemExt tabItem = new TabItemExt
                        {
                            Header = openedWorksheet.WorksheetNameWithoutExtension,
                            Tag = openedWorksheet.WorksheetUriPath,
                            Content = editor,
                            MaxHeight = UIConstants.MaxHeight,
                            MaxWidth = UIConstants.MaxWidth
                        };

                        args.TabControlOpenedWorksheet.Items.Add(tabItem);
                    }
                }
                else
                {
                    message = "Failed to open worksheet: '" + Path.GetFileNameWithoutExtension(worksheetFilePath) +
                              "'. It may have been being opened or deleted by other process.";
                    MessageBox.Show(FindWindowByViewModel(this), message, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                    CurrentLogger?.GetLogger(typeof(BaseViewModel))?.ERROR(message);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the open, the method lookup or the editor setup lands here.
                // The finally clause still hides the busy indicator.
                message = $"Failed to open worksheet: '{Path.GetFileNameWithoutExtension(worksheetFilePath)}'. " +
                          $"It may have been being used or been deleted by other process." +
                          $"\n\n" +
                          $"Information: {ex.Message}";
                MessageBox.Show(FindWindowByViewModel(this), message, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                CurrentLogger?.GetLogger(typeof(BaseViewModel))?.ERROR(message);
            }
            finally
            {
                SetWorksheetLoadingBusyIndicator(false);
            }
        }

        [RelayCommand]
        private async Task CloseWorksheetAsync()
        {
            // Closing through this command is handed to the main window, which closes its current
            // opened worksheet.
            if (CurrentMainWindow is MainWindow mainWindow)
            {
                mainWindow.CloseCurrentOpenedWorksheet();
            }
        }

        /// <summary>
        /// Handles a tab close. If the tab belongs to the running worksheet, the close is refused.
        /// Otherwise the user chooses Yes to save, No to discard, or Cancel. On Yes or No, the
        /// worksheet may be saved, is closed in the data context, and its list row's date is
        /// refreshed. The editor is then cleared and the tab pooled for reuse. Cancel shows the tab
        /// again and restores the selected index.
        /// </summary>
        [RelayCommand]
        public async Task CloseWorksheetByClickCloseButtonWithArgsAsync(Worksheet_Close_OperatingEventArgs args)
        {
            if (args == null)
            {
                return;
            }

            string message;

            // Setting Cancel on the close event args stops the tab control from closing a running
            // worksheet's tab.
            if (args.CloseTabEventArgs?.TargetTabItem == CurrentControlPageOfRunningWorksheet.RunningWorksheetTabPage
                && CurrentControlPageOfRunningWorksheet.IsRunning)
            {
                MessageBox.Show(FindWindowByViewModel(this),
                    $"The current worksheet '{args.CloseTabEventArgs?.TargetTabItem.Header}' is being run." + "\n\nPlease stop it first before close.",
                    "Cannot Close a Running Worksheet", MessageBoxButton.OK, MessageBoxImage.Error);

                if (args.CloseTabEventArgs != null)
                {
                    args.CloseTabEventArgs.Cancel = true;
                }

                return;
            }

            // A missing tab control or missing close args ends the command without closing
            // anything in the data context.
            if (args.TabControlOpenedWorksheets == null || args.CloseTabEventArgs == null)
            {
                return;
            }

            message = $"Do you want to save all the changes" +
                      $"\n\n" +
                      $"on worksheet '{args.CloseTabEventArgs.TargetTabItem.Header}'" +
                      $"\n\n" +
                      $" before close it? or Cancel close operation";

            MessageBoxResult answer = MessageBox.Show(FindWindowByViewModel(this), message, "Close Worksheet",
                MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes);

            // AutoComplete is written back before the answer is checked, so AutoComplete changes
            // are saved even on Cancel. A failure here is only logged.
            IDataContextEvteRia dataContext = CurrentEvteRiaDataContext;

            try
            {
                if (dataContext != null)
                {
                    await dataContext.UpdateAutoCompleteAsync(DatabaseAccessTimeout);
                }
            }
            catch (Exception ex)
            {
                CurrentLogger?.GetLogger(typeof(MainWindowViewModel))?.ERROR("Failed to update AutoComplete to database: " + ex.Message);
            }

            // Cancel makes the tab visible again, cancels the close and reselects the index the
            // caller recorded. For example, if tab 2 was selected before the click, SelectedIndex
            // goes back to 2.
            if (answer == MessageBoxResult.Cancel)
            {
                if (args.CurrentTabItemExt != null)
                {
                    args.CurrentTabItemExt.Visibility = Visibility.Visible;
                }

                args.CloseTabEventArgs.Cancel = true;
                args.TabControlOpenedWorksheets.SelectedIndex = args.SelectedTabIndex;
                return;
            }

            if (dataContext != null)
            {
                try
                {
                    SyrelorWorksheet? worksheet = null;

                    // The worksheet to save comes from the closing tab's editor, not from the
                    // front worksheet, so closing a background tab saves that tab's content.
                    if (args.CloseTabEventArgs.TargetTabItem?.Content is UC_WorksheetEditor editor)
                    {
                        worksheet = editor.CurrentWorksheet;
                    }

                    DbOpsReturnValue? updateResult = null;

                    // Only Yes saves. No goes straight to closing the worksheet in the data
                    // context.
                    if (answer == MessageBoxResult.Yes && worksheet != null)
                    {
                        updateResult = await dataContext.UpdateWorksheetAsync(args.FilePath, worksheet, DatabaseAccessTimeout);
                    }

                    // The worksheet is closed in the data context even when the save failed. The
                    // save failure message is shown after the close.
                    await dataContext.CloseOpenedWorksheetAsync(args.FilePath, DatabaseAccessTimeout);

                    if (updateResult != null && !updateResult.IsSuccess && answer == MessageBoxResult.Yes)
                    {
                        message = "Failed to update worksheet '" + Path.GetFileNameWithoutExtension(args.FilePath) + "'.";
                        MessageBox.Show(FindWindowByViewModel(this), message, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    // The list row's UpdatedDate is read again from the file's last write time, so
                    // the list shows when the file was last written.
                    RefreshWorksheetListItem(args.TabControlWorksheetList, args.UniqueMethodName, args.FilePath);
                }
                catch (Exception ex)
                {
                    // An exception from saving, closing or refreshing the list is shown and
                    // logged. The editor cleanup and pooling below still run.
                    message = $"Failed to update and close worksheet '{Path.GetFileNameWithoutExtension(args.FilePath)}'." +
                              $"\n\n" +
                              $"Information: {ex.Message}";
                    MessageBox.Show(FindWindowByViewModel(this), message, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                    CurrentLogger?.GetLogger(typeof(MainWindowViewModel))?.ERROR(message);
                }
            }

            // This also runs when there is no data context or when the work above threw. The chart
            // view is told which editor is closing, then the Tag is cleared and the editor emptied
            // before the tab is pooled.
            if (args.CloseTabEventArgs.TargetTabItem is { } targetTabItem && targetTabItem.Content is UC_WorksheetEditor closingEditor)
            {
                App.GetService<SampleRowPeaksWithEvteRiaChartForWPFView>().CheckIfRelatedWorksheetEditorIsClosed(closingEditor);
                targetTabItem.Tag = null;
                closingEditor.SafeClearWorksheet();
            }

            // Any target tab is pooled, whether or not its content is an editor.
            if (args.CloseTabEventArgs.TargetTabItem is { } closedTabItem)
            {
                CollectReusableWorksheetEditorTabItemExt(closedTabItem);
            }
        }

        public bool IsTheWorksheetEditorTabItemExtCollected(TabItemExt tabItem)
        {
            // Contains walks the queue from start to end, so the cost grows with the pool size. A
            // null tab gives false.
            return tabItem != null && ReusableWorksheetEditorTabItemExtQueue.Contains(tabItem);
        }

        public int NumberOfCollectedReusableWorksheetEditorTabItemExts => ReusableWorksheetEditorTabItemExtQueue.Count;

        /// <summary>
        /// Clearing Tag keeps a pooled tab from matching any path in OpenWorksheetAsync's duplicate
        /// check. The queue keeps duplicates, so a tab collected twice is enqueued twice.
        /// </summary>
        private void CollectReusableWorksheetEditorTabItemExt(TabItemExt tabItem)
        {
            if (tabItem != null)
            {
                tabItem.Tag = null;
                ReusableWorksheetEditorTabItemExtQueue.Enqueue(tabItem);
            }
        }

        private TabItemExt? GetReusableWorksheetEditorTabItemExt()
        {
            // TryDequeue returns the tab pooled first. When the pool is empty, this returns null.
            if (ReusableWorksheetEditorTabItemExtQueue.TryDequeue(out TabItemExt? tabItem))
            {
                return tabItem;
            }

            return null;
        }

        /// <summary>
        /// Finds the worksheet-list tab whose Tag equals the unique method name and updates the
        /// matching rows with the file's current last write time. The search ends at the first such
        /// tab, and also ends when that tab's Worksheets collection is null.
        /// </summary>
        private void RefreshWorksheetListItem(TabControlExt tabControl, string uniqueMethodName, string filePath)
        {
            if (tabControl == null)
            {
                return;
            }

            foreach (TabItemExt tabItem in tabControl.Items)
            {
                if (tabItem.Tag is string tag && tag.Equals(uniqueMethodName) && tabItem.Content is UC_WorksheetListDataGrid dataGrid)
                {
                    ObservableCollection<SyrelorWorksheetIndex> worksheets = dataGrid.Worksheets;

                    if (worksheets == null)
                    {
                        break;
                    }

                    foreach (SyrelorWorksheetIndex item in worksheets.Where(a => a.WorksheetUri.Equals(filePath)))
                    {
                        // File.GetLastWriteTime returns a fixed default time instead of throwing
                        // when the file is missing. The grid is refreshed once for each matching
                        // row.
                        item.UpdatedDate = File.GetLastWriteTime(filePath);
                        dataGrid.RefreshDataGrid();
                    }

                    return;
                }
            }
        }

        [RelayCommand]
        private async Task PrintWorksheetAsync()
        {
            // Prints only when the selected worksheet tab holds an editor; otherwise nothing
            // happens.
            if (CurrentMainWindow is MainWindow mainWindow
                && mainWindow.tabControlWorksheet.SelectedItem is TabItemExt tabItem
                && tabItem.Content is UC_WorksheetEditor editor)
            {
                editor.PrintWorksheet();
            }
        }

        /// <summary>
        /// Runs the front worksheet after a series of checks, and each one can stop the run. The
        /// device must exist and be online. A worksheet must be chosen and have an unprocessed row.
        /// Missing ETF/ETFX files or ignored auto-sampler commands need confirmation. The method
        /// type must match the device, no other run may be active, and the license must not block.
        /// Start-of-run QC must pass or be overridden. Only then does the start dialog collect
        /// parameters and the run-control page start.
        /// </summary>
        [RelayCommand]
        private async Task StartRunWorksheetAsync()
        {
            if (CurrentDevice == null)
            {
                return;
            }

            string message;

            if (!CurrentDevice.IsInstrumentConnected())
            {
                message = "The current instrument is offline, please connect it first.";
                MessageBox.Show(FindWindowByViewModel(this), message, "Device is Offline", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (CurrentFrontWorksheet == null)
            {
                message = "There is no chosen worksheet to be run.\n\nPlease choose a worksheet first.";
                MessageBox.Show(FindWindowByViewModel(this), message, "No Chosen Worksheet", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // A worksheet with no unprocessed item is treated as finished.
            if (CurrentFrontWorksheet.GetTheNextUnprocessedItem() == null)
            {
                message = "The current chosen worksheet has already been finished.";
                MessageBox.Show(FindWindowByViewModel(this), message, "Finished Worksheet", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // IgnoreAutoSampler is passed as the flag for checking auto-sampler commands, so
            // commands are only looked for when the auto sampler is ignored. hasAutoSamplerCommand
            // can only be set when that flag is true, so a false return always adds at least one
            // warning below.
            if (!CheckETF_ETFX_File_For_Worksheet_BeforeStartRun(CurrentFrontWorksheet, IgnoreAutoSampler, out bool etfEtfxNoLongerExists, out bool hasAutoSamplerCommand, true))
            {
                StringBuilder warning = new StringBuilder();

                // Both operands are plain bools, so & gives the same result as && here.
                if (IgnoreAutoSampler & hasAutoSamplerCommand)
                {
                    warning.Append($"Warning! Currently '{lang.Menu_System_IgnoreAutoSampler}' has been switched ON, " +
                                   $"but there are Auto Sampler commands in the current worksheet." +
                                   $"\n\n");
                }

                if (etfEtfxNoLongerExists)
                {
                    warning.Append("Warning! Some ETF/ETFX files in the current worksheet no longer exist, and will be replaced by default ETF/ETFX files if continue to proceed.\n\n");
                }

                if (warning.Length > 0)
                {
                    warning.Append("Do you still want to proceed?");

                    if (MessageBox.Show(CurrentMainWindow, warning.ToString(), "Continue to Proceed?",
                            MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel) == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                }
            }

            // If the worksheet's method type does not match the connected device type, the run is
            // stopped.
            if (!Types.IsMatchingDeviceTypeIdentity(CurrentFrontWorksheet.MethodType, CurrentDeviceTypeIdentity))
            {
                message = "The type of current instrument does not match method type of the current worksheet.\n\nPlease re-connect EvteRia to a correct device.";
                MessageBox.Show(FindWindowByViewModel(this), message, "Incorrect Device Type", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Only one worksheet can run at a time. The running tab is brought to the front so the
            // user can find it and stop it.
            if (CurrentControlPageOfRunningWorksheet.IsRunning)
            {
                message = "There has already been a worksheet that is being run.\n\nPlease stop the running worksheet first.";
                MessageBox.Show(FindWindowByViewModel(this), message, "Device is busy", MessageBoxButton.OK, MessageBoxImage.Error);

                if (CurrentControlPageOfRunningWorksheet.RunningWorksheetTabPage != null)
                {
                    CurrentControlPageOfRunningWorksheet.RunningWorksheetTabPage.IsSelected = true;
                }

                return;
            }

            // Message for the license check, telling the user about the sample-row limit that
            // applies when the license is out of its grace period.
            string licenseMessage = $"There will only up to {MaxSampleRowsToBeRunForOutOfGracePeriod} sample rows can be processed in this worksheet.";

            // The license check reports through isBlocked; when it is set, the command ends before
            // any auto sampler or QC work.
            CheckLicenseStatus(true,
                $"{lang.Menu_File_RunWorksheet} on {Types.GetFriendlyName(CurrentDevice.CurrentDeviceTypeIdentity)}(S/N: {CurrentDevice.SerialNumber})",
                true, licenseMessage, true, out bool isBlocked);

            if (isBlocked)
            {
                return;
            }

            // Auto sampler setup runs only for aqueous methods and only when the auto sampler is
            // not ignored. The busy indicator is shown around the setup.
            if (!IgnoreAutoSampler && Types.IsAqueousMethod(CurrentFrontWorksheet.MethodType))
            {
                SetAutosamplerSettingBusyIndicator(true);
                await ProcessSetupAutoSamplerAsync();
                SetAutosamplerSettingBusyIndicator(false);

                // Only the first rack of the current mat is checked for the 4 by 6 oversize type.
                // On that rack, A1 shares its position with the wash station.
                Rack? firstRack = CurrentDevice.AutoSamplerDevice?.CurrentMat?.SampleRacks?.FirstOrDefault();

                if (firstRack != null && firstRack.RackType == Rack.AutoSamplerRackType.Syrelor_4_By_6_OverSize_3X)
                {
                    MessageBox.Show(FindWindowByViewModel(this),
                        $"The current sample rack type is '{Rack.GetRackName(Rack.AutoSamplerRackType.Syrelor_4_By_6_OverSize_3X)}'." +
                        $"\n\n" +
                        $"There in NO dedicated Wash Station (WS) on 4 X6 Rack." +
                        $"\n\n" +
                        $"Please be aware that the A1 and WS will share the same position, " +
                        $"and extra caution will be needed when loading samples and standards.",
                        "Warning: A1 and WS Share the Same Position", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

            // The running tab page is set here, before QC and the start dialog, and set again once
            // parameters are accepted.
            CurrentControlPageOfRunningWorksheet.SetRunningWorksheetTabPage(CurrentFrontWorksheetEditorTabItemExt);

            // If the method cannot be found or has no QC conditions, the command ends with no
            // message. From this command, a worksheet can only start if its method has QC
            // conditions.
            EPA_Method? method = CurrentEvteRiaDataContext?.GetMethodByMethodName(CurrentFrontWorksheet.MethodName);
            IQcConditions? qcConditions = method?.QcConditions;

            if (qcConditions == null)
            {
                return;
            }

            IQcActions qcActions = default;
            IQcConditions failedQcConditions = default;

            // Start-of-run QC is checked for whole-worksheet and single-row targets, at the
            // start-running checkpoint, across every SampleTypeOf2600 value, with no row passed.
            bool passedQc = qcConditions.CheckIfPassedQcConditions(
                [QC_Target_Type.MultipleSampleRowsOrTheWholeWorksheet, QC_Target_Type.SingleSampleRow],
                [QC_Checkpoint_Type.CheckWhenStartRunningAWorksheet],
                Enum.GetValues(typeof(SampleTypeOf2600)).Cast<SampleTypeOf2600>(),
                CurrentFrontWorksheet,
                null,
                out qcActions,
                out failedQcConditions);

            // The suspend flag is read here, but it is only acted on inside the failed-QC branch.
            bool needsToSuspendRun = qcActions.NeedsToSuspendRun;

            if (!passedQc)
            {
                IEnumerable<string> descriptions = failedQcConditions.GetDescriptions(true);
                message = "QC Check Failed:";
                CurrentLogger?.GetLogger(typeof(MainWindowViewModel))?.WARN(message);

                int index = 1;

                foreach (string description in descriptions)
                {
                    CurrentLogger?.GetLogger(typeof(MainWindowViewModel))?.WARN($" {index++}. {description}");
                }

                bool continueToRun = false;

                // The popup appears when the actions ask for a warning or a suspension. When
                // suspension is requested, the user's answer decides whether to continue. A failed
                // QC that asks for neither is logged, and the run goes ahead.
                if (qcActions.NeedsToShowWarningInPopupWindow | needsToSuspendRun)
                {
                    App.GetService<ShowQcWarningWithPopupWindowView>().ShowQcWarningWithPopupWindow(CurrentTheme, "", descriptions, needsToSuspendRun, true, out continueToRun);
                }

                if (needsToSuspendRun && !continueToRun)
                {
                    return;
                }
            }

            // The start dialog must be accepted with parameters, and the front tab must host an
            // editor. Otherwise the command ends with nothing started.
            if (App.GetService<StartRunWorksheetView>().ShowAndSetStartRunWorksheetParameters(CurrentTheme, out StartRunWorksheetParameters parameters)
                && parameters != null
                && CurrentFrontWorksheetEditorTabItemExt != null
                && CurrentFrontWorksheetEditorTabItemExt.Content is UC_WorksheetEditor editor)
            {
                // The editor's selected row is passed to the run page as its zero-based selected
                // index, and the run-from-selected-row log text below also uses it.
                int selectedIndex = editor.SelectedIndex;

                CurrentControlPageOfRunningWorksheet.StartRunParameters = parameters;
                CurrentControlPageOfRunningWorksheet.SetRunningWorksheetTabPage(CurrentFrontWorksheetEditorTabItemExt);
                CurrentControlPageOfRunningWorksheet.SelectedWorksheetItemZeroBasedIndex = selectedIndex;

                // The run sequence is created once and reused by later runs; only its device and
                // device type are updated.
                if (CurrentControlPageOfRunningWorksheet.RunningSequence == null)
                {
                    CurrentControlPageOfRunningWorksheet.SetRunningSequence(RunSequence.Create(CurrentDevice, CurrentDeviceTypeIdentity, IgnoreAutoSampler, CurrentDevice.AutoSamplerDevice, null, null));
                }
                else
                {
                    CurrentControlPageOfRunningWorksheet.RunningSequence.SetCurrentDevice(CurrentDevice);
                    CurrentControlPageOfRunningWorksheet.RunningSequence.CurrentDeviceTypeIdentity = CurrentDeviceTypeIdentity;
                }

                // When overriding ETF/ETFX files, a range run applies the override to the rows
                // from low to high, and other behaviours pass 0 and 0. The editor's
                // per-sample-type ETF/ETFX settings are overridden as well.
                if (parameters.OverrideWorksheetItem_ETF_ETFX_Settings)
                {
                    if (parameters.RunBehavior == SequenceRunModelTypes.RunBehavior.RunRowsInSelectedRange)
                    {
                        int low = parameters.SelectedRangeLow;
                        int high = parameters.SelectedRangeHigh;
                        CurrentFrontWorksheet.OverrideClean_ETF_ETFX_File(parameters.Clean_ETF_ETFX_Filename, low, high);
                        CurrentFrontWorksheet.OverrideNotClean_ETF_ETFX_File(parameters.Sample_ETF_ETFX_Filename, low, high);
                    }
                    else
                    {
                        CurrentFrontWorksheet.OverrideClean_ETF_ETFX_File(parameters.Clean_ETF_ETFX_Filename, 0, 0);
                        CurrentFrontWorksheet.OverrideNotClean_ETF_ETFX_File(parameters.Sample_ETF_ETFX_Filename, 0, 0);
                    }

                    editor.OverrideCurrentSampleType_ETF_ETFX_Settings(parameters.Clean_ETF_ETFX_Filename, parameters.Sample_ETF_ETFX_Filename);
                }

                CurrentFrontWorksheet.IsFlushTriggerEnabled = parameters.IsFlushTriggerEnabled;

                message = "Starting Worksheet - " + SequenceRunModelTypes.FriendlyName(parameters.RunBehavior);

                if (parameters.RunBehavior == SequenceRunModelTypes.RunBehavior.RunRowsInSelectedRange)
                {
                    // An out-of-range bound is replaced by row 0, but only in the log text. For
                    // example, with 10 items and a range of 3 to 12, the message reads from row 4
                    // to row 1.
                    int fromIndex = parameters.SelectedRangeLow >= CurrentFrontWorksheet.Items.Count ? 0 : parameters.SelectedRangeLow;
                    int toIndex = parameters.SelectedRangeHigh >= CurrentFrontWorksheet.Items.Count ? 0 : parameters.SelectedRangeHigh;

                    message = $"{message} - " +
                              $" From '{fromIndex + 1}: {CurrentFrontWorksheet.Items[fromIndex]?.SampleName}'" +
                              $" to '{toIndex + 1}': {CurrentFrontWorksheet.Items[toIndex]?.SampleName}";
                }
                else if (parameters.RunBehavior == SequenceRunModelTypes.RunBehavior.RunFromTheSelectedRow)
                {
                    // Items is indexed with the editor's selected row, so that row must exist in
                    // the worksheet.
                    message = $"{message} - From '{selectedIndex + 1}: {CurrentFrontWorksheet.Items[selectedIndex]?.SampleName}'";
                }
                else if (parameters.RunBehavior == SequenceRunModelTypes.RunBehavior.RunFromTheFirstNotStartedRowAndWaitForConfirmationToContinue)
                {
                    message = message + " and wait for the confirmation once finished a sample row";
                }

                CurrentLogger?.GetLogger(typeof(MainWindowViewModel))?.INFO(message);

                // This license test uses the connected instrument's flags, not the
                // without-connected-instrument flags used in OpenWorksheetAsync. The result is
                // passed to Start as isUnlicensed.
                LicenseStatusInformation licenseStatus = GetGeneralOfflineLicenseStatus();
                bool isUnlicensed = licenseStatus != null
                                    && (licenseStatus.ExpiredAndOutOfGracePeriodOfConnectedInstrument || licenseStatus.NoLicenseOfConnectedInstrument);
                // Gaseous methods skip the auto sampler even when it is not being ignored.
                bool skipAutoSampler = IgnoreAutoSampler || Types.IsGaseousMethod(CurrentFrontWorksheet.MethodType);

                // The serial number assignment and editor refresh below run whether or not Start
                // succeeded.
                if (!CurrentControlPageOfRunningWorksheet.Start(isUnlicensed, skipAutoSampler, CurrentFrontWorksheet.MethodType, out string errorMessage))
                {
                    message = $"Failed to start running worksheet '{CurrentControlPageOfRunningWorksheet.RunningWorksheetTabPage?.Header}'." +
                              $"\n\n" +
                              $"{errorMessage}";
                    CurrentLogger?.GetLogger(typeof(MainWindowViewModel))?.ERROR(message);
                    MessageBox.Show(FindWindowByViewModel(this), message, "Failed to Run Worksheet", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                // The worksheet records the serial number of the instrument it was started on.
                CurrentFrontWorksheet.SerialNumberOfInstrument = CurrentDevice.SerialNumber;
                CurrentFrontWorksheetEditor?.SafeRefreshEditor();
            }
        }

        [RelayCommand]
        private async Task StopRunWorksheetAsync()
        {
            // Stops without waiting for the current row to finish. The null-conditional call does
            // nothing when there is no run-control page.
            CurrentControlPageOfRunningWorksheet?.StopImmediately();
        }

        [RelayCommand]
        private async Task StopRunWorksheetFinishCurrentRowAsync()
        {
            string message = "Worksheet will stop after the current sample row finished.";
            // The page is asked to stop once the current row finishes, and the user is told
            // through a notification as well as the log.
            CurrentControlPageOfRunningWorksheet?.StopUntilCurrentRowFinished();
            CurrentLogger?.GetLogger(typeof(MainWindowViewModel))?.INFO(message);
            SendToNotification("Stop Worksheet", message);
        }

        [RelayCommand]
        private async Task ReCalculateWorksheetAsync()
        {
            // Recalculation is queued on the application dispatcher and awaited, so it runs on the
            // UI thread. If there is no application or dispatcher, nothing runs.
            DispatcherOperation? operation = Application.Current?.Dispatcher?.BeginInvoke(new Action(OnReCalculateWorksheetSync));

            if (operation != null)
            {
                await operation;
            }
        }

        /// <summary>
        /// Returns with no message if there is no front worksheet, editor or tab. Otherwise it
        /// recalculates every row, logs the failed QC descriptions, and refreshes the editor.
        /// </summary>
        private void OnReCalculateWorksheetSync()
        {
            SyrelorWorksheet worksheet = CurrentFrontWorksheet;

            if (worksheet == null)
            {
                return;
            }

            UC_WorksheetEditor editor = CurrentFrontWorksheetEditor;

            if (editor == null)
            {
                return;
            }

            TabItemExt tabItem = CurrentFrontWorksheetEditorTabItemExt;

            if (tabItem == null)
            {
                return;
            }

            // Only the failed conditions and the pass flag are used. The QC actions are discarded,
            // so a recalculation never shows a popup or suspends anything.
            worksheet.ReCalculateAll(out IQcActions _, out IQcConditions failedQcConditions, out bool passedQc);

            string message = $"Re-calculated worksheet '{tabItem.Header}'";
            CurrentLogger?.GetLogger(typeof(MainWindowViewModel))?.INFO(message);

            // Descriptions are fetched even when QC passed, but they are only logged when it
            // failed.
            IEnumerable<string> descriptions = failedQcConditions.GetDescriptions(true);
            message = "QC Check Failed:";
            int index = 1;

            if (!passedQc)
            {
                CurrentLogger?.GetLogger(typeof(MainWindowViewModel))?.WARN(message);

                foreach (string description in descriptions)
                {
                    CurrentLogger?.GetLogger(typeof(MainWindowViewModel))?.WARN($" {index++}. {description}");
                }
            }

            editor.SafeRefreshEditor();
        }

        [RelayCommand]
        private async Task OpenPeakChartAsync()
        {
            // The editor is checked before queuing. The lambda reads CurrentFrontWorksheetEditor
            // again when the dispatcher runs it.
            if (CurrentFrontWorksheetEditor != null)
            {
                DispatcherOperation? operation = Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    CurrentFrontWorksheetEditor.OpenPeakChartForNonOverlappedTwoRows();
                }));

                if (operation != null)
                {
                    await operation;
                }
            }
        }

        [RelayCommand]
        private async Task OpenSampleRowDetailsAsync()
        {
            // Same dispatcher pattern as the peak chart command: checked first, read again inside
            // the queued action, and awaited.
            if (CurrentFrontWorksheetEditor != null)
            {
                DispatcherOperation? operation = Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    CurrentFrontWorksheetEditor.OpenSampleRowDetails();
                }));

                if (operation != null)
                {
                    await operation;
                }
            }
        }

        [RelayCommand]
        private async Task ShowRowsOnQCChartAsync()
        {
            // QC charting depends on the license. If the check blocks, the command ends before the
            // chart view opens.
            string featureName = lang.Menu_View_QCCharting;
            CheckLicenseStatus(false, featureName, false, "", true, out bool isBlocked);

            if (isBlocked)
            {
                return;
            }

            App.GetService<ShowQC_QA_ChartView>().ShowAndProcessQCChart(CurrentTheme);
        }

        [RelayCommand]
        private async Task ShowStandardCurveAsync()
        {
            // The standard curve is shown through the dispatcher, using the editor that is at the
            // front when the queued action runs.
            if (CurrentFrontWorksheetEditor != null)
            {
                DispatcherOperation? operation = Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    CurrentFrontWorksheetEditor.ShowStandardCurve();
                }));

                if (operation != null)
                {
                    await operation;
                }
            }
        }

        [RelayCommand]
        private async Task AutoSamplerNeedleDownHeightSettingAsync()
        {
            // The dialog runs on the dispatcher first. After it closes, the four static
            // needle-down values are written to the current auto sampler, if there is one.
            DispatcherOperation? operation = Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
            {
                App.GetService<AutoSamplerNeedleDownHeightSettingView>().ShowAndSetNeedleDownHeight(CurrentTheme);
            }));

            if (operation != null)
            {
                await operation;
            }

            if (CurrentDevice?.AutoSamplerDevice is { } autoSampler)
            {
                autoSampler.SetNeedleDownHeight(CurrentNeedleDownPosition_BuiltInAS_For_3X7_3X8_RegularRacks_Static,
                    CurrentNeedleDownPosition_BuiltInAS_For_3X5_4X6_IrregularRacks_Static,
                    CurrentNeedleDownPosition_ExternalAS_For_3X8_RegularRacks_Static,
                    CurrentNeedleDownPosition_ExternalAS_For_4X6_RegularRacks_Static);
            }
        }

        [RelayCommand]
        private async Task Calibrate4X6RackForAIM3300Async()
        {
            // After the calibration dialog, the A1, A4, A21 and A24 positions are written to the
            // auto sampler only when it is an AS_AIM3000SeriesOrIEHSeries. Other auto samplers are
            // left as they are.
            DispatcherOperation? operation = Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
            {
                App.GetService<Calibrate4X6RackForAIM3300View>().ShowAndCalibrate4X6RackForAIM3300(CurrentTheme);
            }));

            if (operation != null)
            {
                await operation;
            }

            if (CurrentDevice?.AutoSamplerDevice is AS_AIM3000SeriesOrIEHSeries aimAutoSampler)
            {
                aimAutoSampler.SetXY_A1Position_4X6_RackForAIM3300(CurrentX_Position_A1_For4X6_AIM, CurrentY_Position_A1_For4X6_AIM);
                aimAutoSampler.SetXY_A4Position_4X6_RackForAIM3300(CurrentX_Position_A4_For4X6_AIM, CurrentY_Position_A4_For4X6_AIM);
                aimAutoSampler.SetXY_A21Position_4X6_RackForAIM3300(CurrentX_Position_A21_For4X6_AIM, CurrentY_Position_A21_For4X6_AIM);
                aimAutoSampler.SetXY_A24Position_4X6_RackForAIM3300(CurrentX_Position_A24_For4X6_AIM, CurrentY_Position_A24_For4X6_AIM);
            }
        }

        [RelayCommand]
        private async Task LampWizard2600Async()
        {
            // The wizard is given InstrumentAccessLockForProcessFunctions, the same lock passed to
            // the lamp and detector setup views.
            App.GetService<LampWizard2600View>().ShowAndRunLampWizard(CurrentTheme, CurrentDevice, InstrumentAccessLockForProcessFunctions);
        }

        [RelayCommand]
        private async Task LampAndDetectorSetup2700or2600HAsync()
        {
            // The view is chosen by instrument: 2700 is checked first, then 2600 HMI. Any other
            // type opens nothing.
            if (IsCurrentInstrument2700)
            {
                App.GetService<LampAndDetectorSetup2700View>().ShowAndSetupDetectorAndLamp(CurrentTheme, CurrentDevice, InstrumentAccessLockForProcessFunctions);
            }
            else if (IsCurrentInstrument2600HMI)
            {
                App.GetService<LampAndDetectorSetup2600HmiView>().ShowAndSetupDetectorAndLamp(CurrentTheme, CurrentDevice, InstrumentAccessLockForProcessFunctions);
            }
        }

        [RelayCommand]
        private async Task OpenCustomSampleNamePrefixEditorAsync()
        {
            App.GetService<CustomSampleNamePrefixEditorView>().ShowAndEditCustomSampleNamePrefixes(CurrentTheme, out bool isChanged);

            // Open worksheet editors are notified only when the prefixes were changed.
            if (isChanged)
            {
                SafeNotifyAllOpenedWorksheetEditors(false, true, false);
            }
        }

        /// <summary>
        /// Disconnects when connected and connects otherwise. To connect, it resolves the COM ports
        /// from the selected indices and saves them, opens the instrument, detects its type, and
        /// keeps the connection only for the three listed types. It then reads and validates the
        /// serial number, offering the update dialog if needed, and sets up the auto sampler unless
        /// it is ignored. Paths that reach the end clear the connecting flag and refresh bound
        /// properties and the log path.
        /// </summary>
        private async Task ProcessOnMainUIConnectToDeviceAsync(UpdateSerialNumberView updateSerialNumberView)
        {
            string? serialNumber = null;
            string? fmRevision = null;

            IsCurrentDeviceConnecting = true;

            // An empty list or an out-of-range index returns with IsCurrentDeviceConnecting still
            // true; MainUIConnectToDeviceAsync clears it afterwards.
            if (ComPortsFullNameList.Count < 1
                || SelectedInstrumentAndAS_COMPortsIndex >= ComPortsFullNameList.Count
                || SelectedInstrumentAndAS_COMPortsIndex < 0)
            {
                return;
            }

            if (CurrentDevice == null)
            {
                return;
            }

            if (IsCurrentDeviceConnected)
            {
                DisconnectFromInstrument();
            }
            else
            {
                string instrumentComPort = WelmeTia.IO.Ports.SerialPort.GetCOMPortFromFullName(ComPortsFullNameList[SelectedInstrumentAndAS_COMPortsIndex]);
                // The instrument port is saved before any connection attempt, so a failed
                // connection still remembers the chosen port.
                AppTools.SaveLastConnectedInstrumentAndBuiltAS_COMPortToRegistry(instrumentComPort);

                string externalASComPort = string.Empty;

                // The external port is resolved only when that option is on and the index is valid
                // in the filtered list. Otherwise it stays empty, and the check below catches
                // that.
                if (IsChosenToUseExternalAS)
                {
                    int count = NonSyrelorInstrumentComPortsFullNameList.Count;

                    if (count > 0 && SelectedExternalAS_COMPortsIndex > -1 && SelectedExternalAS_COMPortsIndex < count)
                    {
                        externalASComPort = WelmeTia.IO.Ports.SerialPort.GetCOMPortFromFullName(NonSyrelorInstrumentComPortsFullNameList[SelectedExternalAS_COMPortsIndex]);
                        AppTools.SaveLastConnectedExternalAS_COMPortToRegistry(externalASComPort);
                    }
                }

                CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO("Connecting...");

                if (IsChosenToUseExternalAS && string.IsNullOrWhiteSpace(externalASComPort))
                {
                    string invalidPortMessage = "External Autosampler is currently selected to be used, but no valid COM port for External Autosampler has been chosen.\n\nPlease choose a valid COM port for External Autosampler or switch off the option of using External Auto Sampler.";
                    MessageBox.Show(FindWindowByViewModel(this), invalidPortMessage, "Invalid External Autosampler COM Port", MessageBoxButton.OK, MessageBoxImage.Warning);
                    IsCurrentDeviceConnecting = false;
                    CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO("Disconnected from the instrument.");
                    return;
                }

                // Both ports are passed together; the external one is empty when no external auto
                // sampler is used.
                CurrentDevice.ConnectToInstrument(instrumentComPort, externalASComPort, IsChosenToUseExternalAS, 0, Constants.InstrumentBaudRate, Parity.None, StopBits.One, Handshake.None, 8, 10);
                ThreadingTools.TakeADelay(100);

                // If the connection or instrument type cannot be detected, the device is
                // disconnected and the method returns before the flag reset and property refreshes
                // at the end.
                if (!await CurrentDevice.AutoCheckConnectionAndSetInstrumentTypeAsync())
                {
                    CurrentDevice?.Disconnect();
                    CurrentLogger?.GetLogger(typeof(Device26002700))?.ERROR("Failed to connect to the instrument.");
                    return;
                }

                // Types other than the three listed are disconnected. The serial-number and
                // auto-sampler steps that follow check IsCurrentDeviceConnected before they run.
                switch (CurrentDeviceTypeIdentity)
                {
                    case DeviceTypeIdentity.Instrument2600Legacy:
                    case DeviceTypeIdentity.Instrument2600HMI:
                    case DeviceTypeIdentity.Instrument2700Legacy:
                        CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO("Succeeded to connect to a " + Types.GetFriendlyName(CurrentDeviceTypeIdentity) + ".");
                        break;
                    default:
                        CurrentDevice.Disconnect();
                        CurrentLogger?.GetLogger(typeof(Device26002700))?.ERROR("Failed to connect to the instrument.");
                        break;
                }

                // Starts true, so skipping the serial-number read does not by itself block auto
                // sampler setup; that setup still needs the connected check.
                bool isSerialNumberValid = true;

                if (IsCurrentDeviceConnected)
                {
                    CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO("Reading serial number...");
                    ThreadingTools.TakeADelay(100);

                    // A failed read and an invalid serial number both open the update dialog. If
                    // the user does not update, that dialog disconnects the instrument.
                    if (CurrentDevice.ReadSerialNumberAndFMRevision(out serialNumber, out fmRevision, true))
                    {
                        if (CurrentDevice.ValidateSerialNumber(serialNumber))
                        {
                            // The log path comes from the current device and is refreshed as soon
                            // as the serial number is validated, before the next log line is
                            // written.
                            SetCurrentLoggerLogPath();
                            CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO("Serial number: " + serialNumber);
                        }
                        else
                        {
                            isSerialNumberValid = OpenUpdateSerialNumberDialog(updateSerialNumberView);
                        }
                    }
                    else
                    {
                        isSerialNumberValid = OpenUpdateSerialNumberDialog(updateSerialNumberView);
                    }
                }

                SetCurrentLoggerLogPath();
                CurrentDevice.SetUsingExternalAutoSampler(IsChosenToUseExternalAS);

                // Auto sampler setup runs only when the auto sampler is not ignored, the serial
                // number is valid, and the device is still connected.
                if (IgnoreAutoSampler)
                {
                    CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN("Auto Sampler is currently being ignored.");
                }
                else if (isSerialNumberValid && IsCurrentDeviceConnected)
                {
                    await ProcessSetupAutoSamplerAsync();

                    // When the mat could not be set, the user chooses. Yes turns on
                    // IgnoreAutoSampler and keeps the connection. No keeps both as they are.
                    // Cancel, the default, disconnects and refreshes the port list.
                    if (FailedToSetAutoSamplerMat)
                    {
                        string notRespondingMessage = $"{lang.Menu_System_AutoSampler} is not responding. This can be caused by" +
                                                      $"\n" +
                                                      $"\n 1. No autosampler connected or autosampler is not powered on." +
                                                      $"\n 2. If you are using an external autosampler, the COM port of autosampler may not be correctly selected.";
                        string question = $"{notRespondingMessage} " +
                                          $"\n\n" +
                                          $"You can choose:" +
                                          $"\n" +
                                          $"\n Yes - Continue and {lang.Menu_System_IgnoreAutoSampler} \n(Recommended if there is No auto sampler)" +
                                          $"\n\n No - Continue and Not {lang.Menu_System_IgnoreAutoSampler} \n(Not recommended)" +
                                          $"\n\n Cancel - Disconnect and {lang.ToolBar_Button_RefreshComPortsList} \n(Recommended if there is An auto sampler)";

                        CurrentLogger?.GetLogger(typeof(MainWindowViewModel))?.ERROR(notRespondingMessage);

                        MessageBoxResult answer = MessageBox.Show(CurrentMainWindow, question, "Auto Sampler is not responding",
                            MessageBoxButton.YesNoCancel, MessageBoxImage.Error, MessageBoxResult.Cancel);

                        if (answer == MessageBoxResult.Yes)
                        {
                            IgnoreAutoSampler = true;
                            CurrentLogger?.GetLogger(typeof(MainWindowViewModel))?.WARN("'" + lang.Menu_System_IgnoreAutoSampler + "' has been switched ON.");
                        }
                        else if (answer == MessageBoxResult.Cancel)
                        {
                            DisconnectFromInstrument();

                            if (CurrentMainWindow is MainWindow mainWindow)
                            {
                                mainWindow.SafeRefreshRefreshComPortsList();
                            }
                        }
                    }
                }
            }

            // Reached at the normal end of either branch; the early returns above skip these
            // steps.
            IsCurrentDeviceConnecting = false;
            NotifyPropertiesChanged();
            CurrentTasksPanelViewModel?.NotifyPropertiesChanged();
            CurrentStatusPanelViewModel?.NotifyPropertiesChanged();
            SetCurrentLoggerLogPath();
        }

        /// <summary>
        /// Shows the update dialog only while connected. It returns true when the serial number was
        /// updated. On refusal or failure, it logs any result message and disconnects. When not
        /// connected, it returns false without showing a dialog.
        /// </summary>
        private bool OpenUpdateSerialNumberDialog(UpdateSerialNumberView updateSerialNumberView)
        {
            bool isUpdated = false;

            if (IsCurrentDeviceConnected)
            {
                CurrentLogger?.GetLogger(typeof(BaseViewModel))?.INFO("No valid serial number.");

                if (updateSerialNumberView.ShowAndUpdateSerialNumber(CurrentDevice, CurrentTheme, out string resultMessage))
                {
                    if (!string.IsNullOrWhiteSpace(resultMessage))
                    {
                        CurrentLogger?.GetLogger(typeof(BaseViewModel))?.INFO(resultMessage);
                    }

                    if (CurrentDevice != null)
                    {
                        CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO("Succeeded to update the serial number to " + CurrentDevice.SerialNumber + " .");
                    }

                    isUpdated = true;
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(resultMessage))
                    {
                        CurrentLogger?.GetLogger(typeof(BaseViewModel))?.WARN(resultMessage);
                    }

                    CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN("Failed to update the serial number. The connection must be disconnected.");
                    DisconnectFromInstrument();
                }
            }

            return isUpdated;
        }

        private void DisconnectFromInstrument()
        {
            CurrentLogger?.GetLogger(typeof(BaseViewModel))?.INFO("Disconnecting...");
            // Disconnect goes through the null-conditional operator, and both log lines are
            // written even when there is no device.
            CurrentDevice?.Disconnect();
            CurrentLogger?.GetLogger(typeof(BaseViewModel))?.INFO("Disconnected from the instrument.");
        }

        /// <summary>
        /// Checks the worksheet's rows (only runnable ones by default) for ETF/ETFX names missing
        /// from the file list or the text map. When asked, it also checks whether a present file
        /// contains auto-sampler commands by importing its text into a temporary sequence. It
        /// returns true only when nothing is missing and no command was found. For example, one
        /// missing file and no commands gives false, with etf_etfx_no_longer_exists set to true.
        /// </summary>
        public bool CheckETF_ETFX_File_For_Worksheet_BeforeStartRun(SyrelorWorksheet syrelorWorksheet,
            bool checkAutoSamplerCommand,
            out bool etf_etfx_no_longer_exists,
            out bool hasAutoSamplerCommand,
            bool onlyCheckUnfinishedSampleRows = true)
        {
            etf_etfx_no_longer_exists = false;
            hasAutoSamplerCommand = false;

            // A null worksheet or no device leaves both outputs false and returns true.
            if (syrelorWorksheet != null && CurrentDevice != null)
            {
                ReadOnlyCollection<SyrelorWorksheetItem> items = onlyCheckUnfinishedSampleRows ? syrelorWorksheet.CanBeRunItems : syrelorWorksheet.Items;
                List<string> files = syrelorWorksheet.ETF_ETFX_Resources.GetListOf_ETF_ETFX_Files(syrelorWorksheet.MethodType, syrelorWorksheet.MethodName);
                Dictionary<string, string> texts = syrelorWorksheet.ETF_ETFX_Resources.GetListOfAll_ETF_ETFX_Text(syrelorWorksheet.MethodType, syrelorWorksheet.MethodName);

                foreach (string filename in items.Select(a => a.Current_ETF_ETFX_Filename_Of_Sequence))
                {
                    // A name counts as present only if it appears in both the file list and the
                    // text map.
                    bool isMissing = !files.Contains(filename) || !texts.ContainsKey(filename);
                    etf_etfx_no_longer_exists |= isMissing;

                    // After one file is found to contain a command, later files are not imported.
                    if (!isMissing && !hasAutoSamplerCommand && checkAutoSamplerCommand)
                    {
                        string text = texts[filename];
                        // The temporary sequence gets no auto sampler. It is only used to parse
                        // the text and read HasAutoSamplerCommand.
                        RunSequence sequence = RunSequence.Create(CurrentDevice, CurrentDeviceTypeIdentity, IgnoreAutoSampler, null, null, null);
                        sequence?.Import_ETF_ETFX_File(text, CurrentDeviceTypeIdentity);
                        hasAutoSamplerCommand = sequence != null && sequence.HasAutoSamplerCommand;
                    }

                    // The loop stops early only when both flags are set, because no later row can
                    // change the result.
                    if (etf_etfx_no_longer_exists & hasAutoSamplerCommand)
                    {
                        break;
                    }
                }
            }

            return !etf_etfx_no_longer_exists && !hasAutoSamplerCommand;
        }

        private void SetCurrentLoggerLogPath()
        {
            // The log write path is taken from the current device, so it follows whichever
            // instrument is connected.
            CurrentLogger?.SetLogWritePathBase(AppTools.GetLogPathForInstrument(CurrentDevice));
        }

        private void RegisterEventHandlersForRunningWorksheetControlPage()
        {
            // The flag is set before subscribing, so a repeated call returns at once and no
            // handler is added twice.
            if (IsRegisteredEventHandlersForRunningWorksheetControlPage)
            {
                return;
            }

            IsRegisteredEventHandlersForRunningWorksheetControlPage = true;
            CurrentControlPageOfRunningWorksheet.OnSequenceCounting += CurrentControlPageOfRunningWorksheet_OnSequenceCounting;
            CurrentControlPageOfRunningWorksheet.OnRefreshingWorksheetEditorAndMainUI += CurrentControlPageOfRunningWorksheet_OnRefreshingWorksheetEditor;
            CurrentControlPageOfRunningWorksheet.OnSendingNotification += CurrentControlPageOfRunningWorksheet_OnSendingNotification;
            CurrentControlPageOfRunningWorksheet.OnSequenceStarted += CurrentControlPageOfRunningWorksheet_OnSequenceStarted;
            CurrentControlPageOfRunningWorksheet.OnSequenceStringOut += CurrentControlPageOfRunningWorksheet_OnSequenceStringOut;
        }

        private void CurrentControlPageOfRunningWorksheet_OnSequenceStringOut(object? sender, SequenceStringOutEventArgs e)
        {
            // Each output string from the running sequence is shown in its own view.
            App.GetService<ShowSequenceStringOutView>().ShowSequenceStringOut(CurrentTheme, e.OutputString, 5);
        }

        /// <summary>
        /// When a sequence starts, the details view is switched to the running row's name, index
        /// and sequence through the main window's dispatcher. The running editor is told that the
        /// estimated end time changed.
        /// </summary>
        private void CurrentControlPageOfRunningWorksheet_OnSequenceStarted(object? sender, EventArgs e)
        {
            RunSequence runningSequence = CurrentControlPageOfRunningWorksheet.RunningSequence;

            if (runningSequence != null
                && CurrentControlPageOfRunningWorksheet.RunningWorksheetItem is { } runningItem
                && CurrentControlPageOfRunningWorksheet.RunningWorksheet is { } runningWorksheet)
            {
                // BeginInvoke queues the switch without waiting for the UI; the row name, index
                // and sequence are captured at the time of the call.
                CurrentMainWindow?.Dispatcher.BeginInvoke(
                    new Action<string, int, RunSequence>(App.GetService<SequenceRunningDetailsView>().ChangeRunningSequence),
                    runningItem.SampleName, runningWorksheet.RunningItemZeroBasedIndex, runningSequence);
            }

            if (CurrentControlPageOfRunningWorksheet.RunningWorksheetTabPage?.Content is UC_WorksheetEditor editor)
            {
                editor.SafeNotifyEstimatedWorksheetEndTimeChange();
            }
        }

        private void CurrentControlPageOfRunningWorksheet_OnSendingNotification(object? sender, SendingNotificationEventArgs e)
        {
            // Messages that are not normal are logged as warnings and normal ones as info; both
            // kinds are forwarded to notifications.
            if (!e.IsNormalMessage)
            {
                CurrentLogger?.GetLogger(typeof(MainWindowViewModel))?.WARN(e.Message);
            }
            else
            {
                CurrentLogger?.GetLogger(typeof(MainWindowViewModel))?.INFO(e.Message);
            }

            SendToNotification(e.MessageHeader, e.Message);
        }

        private void CurrentControlPageOfRunningWorksheet_OnRefreshingWorksheetEditor(object? sender, EventArgs e)
        {
            // Refreshes the running editor and raises change notifications for the run-state and
            // task-panel availability properties, so bound controls check them again. Nothing is
            // raised when the running tab has no editor.
            if (CurrentControlPageOfRunningWorksheet.RunningWorksheetTabPage?.Content is UC_WorksheetEditor editor)
            {
                editor.SafeRefreshEditor();
                GlobalOnPropertyChanged("IsAnyWorksheetRunning");
                GlobalOnPropertyChanged("IsWorksheetNotRunning");
                GlobalOnPropertyChanged("IsAbleToDoTasksPanelNow");
                GlobalOnPropertyChanged("IsAbleToDoTasksPanelNowForCommandRunningCheck");
                GlobalOnPropertyChanged("IsAbleToDoTasksPanelNowLegacy2600");
                GlobalOnPropertyChanged("IsAbleToDoTasksPanelNow2600H");
                GlobalOnPropertyChanged("IsAbleToDoTasksPanelNow2700");
                GlobalOnPropertyChanged("IsAbleToDoTasksPanelNow2700or2600H");
            }
        }

        private void CurrentControlPageOfRunningWorksheet_OnSequenceCounting(object? sender, SequenceCountingEventArgs e)
        {
            if (CurrentControlPageOfRunningWorksheet.RunningWorksheetTabPage?.Content is UC_WorksheetEditor editor)
            {
                // Counting updates are queued to the editor's own dispatcher and to the main
                // window's dispatcher for the details view; neither call waits.
                editor.Dispatcher.BeginInvoke(new Action<SequenceCountingEventArgs>(editor.SequenceCounting), e);
            }

            CurrentMainWindow?.Dispatcher.BeginInvoke(
                new Action<SequenceCountingEventArgs>(App.GetService<SequenceRunningDetailsView>().Counting), e);
        }

        /// <summary>
        /// These three front accessors read through the main window each time and are null when the
        /// main window is not a MainWindow.
        /// </summary>
        public SyrelorWorksheet? CurrentFrontWorksheet =>
            CurrentMainWindow is MainWindow mainWindow ? mainWindow.GetFrontWorksheet() : null;

        public UC_WorksheetEditor? CurrentFrontWorksheetEditor =>
            CurrentMainWindow is MainWindow mainWindow ? mainWindow.GetFrontWorksheetEditor() : null;

        public TabItemExt? CurrentFrontWorksheetEditorTabItemExt =>
            CurrentMainWindow is MainWindow mainWindow ? mainWindow.GetFrontWorksheetEditorTabItemExt() : null;

        public ObservableCollection<SyrelorWorksheetIndex> GetWorksheetList(string methodName, DateTimeOffset startCreatedDateTime, DateTimeOffset endModifiedDateTime)
        {
            // Looks the method up by name and lists its worksheets by unique name within the date
            // range. An unknown method or a missing data context gives an empty collection, not
            // null.
            if (CurrentEvteRiaDataContext is { } dataContext
                && dataContext.GetMethodByMethodName(methodName) is { } method)
            {
                return dataContext.GetSyrelorWorksheetListByUniqueMethodName(method.UniqueName, method.FriendlyName, startCreatedDateTime, endModifiedDateTime);
            }

            return new ObservableCollection<SyrelorWorksheetIndex>();
        }

        public MethodListTabControlItem? GetMethodListTabControlItem(string methodName)
        {
            // Returns null, not an empty item, when the data context is missing or the method is
            // unknown.
            if (CurrentEvteRiaDataContext is { } dataContext
                && dataContext.GetMethodByMethodName(methodName) is { } method)
            {
                return new MethodListTabControlItem
                {
                    Header = method.FriendlyName,
                    Content = method.SyrelorWorksheetList,
                    MethodUniqueName = method.UniqueName
                };
            }

            return null;
        }

        public ObservableCollection<MethodListTabControlItem> MethodListTabControlItems
        {
            // Rebuilt on every read from all methods in the data context, skipping null entries.
            // Each item's content is the method's own worksheet list.
            get
            {
                ObservableCollection<MethodListTabControlItem> list = new ObservableCollection<MethodListTabControlItem>();

                if (CurrentEvteRiaDataContext is { } dataContext)
                {
                    foreach (EPA_Method method in dataContext.GetAllMethods().Select(a => a.Value).Where(a => a != null))
                    {
                        list.Add(new MethodListTabControlItem
                        {
                            Header = method.FriendlyName,
                            Content = method.SyrelorWorksheetList,
                            MethodUniqueName = method.UniqueName
                        });
                    }
                }

                return list;
            }
        }
    }
}
