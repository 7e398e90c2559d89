using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using EvteRia.CustomEventArgs;
using EvteRia.Localization;
using EvteRia.Model;
using EvteRia.Utilities;
using EvteRia.ViewModel;
using WelmeTia;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Logging;
using WelmeTia.Utilities;
using Syncfusion.SfSkinManager;
using Syncfusion.Windows.Controls.Notification;
using Syncfusion.Windows.Shared;
using Syncfusion.Windows.Tools.Controls;
using static Syncfusion.Windows.Tools.Controls.DockingManager;
using ProgressBar = System.Windows.Controls.ProgressBar;
using SerialPort = WelmeTia.IO.Ports.SerialPort;

namespace EvteRia.Views
{
    public partial class MainWindow : BaseView
    {
        public MainWindow(MainWindowViewModel viewModel, WelmeTiaLogger logger)
            : base(logger)
        {
            DataContext = viewModel;
            
            InitializeLogger(Logger);
            InitBeforeInitializeComponent();
            SfSkinManager.ApplyStylesOnApplication = true;
            InitializeComponent();
            UseNativeChrome = true;
            InitAfterInitializeComponent();

            Logger.OnNewLogComing += MainWindow_OnNewLogComing;

            // this line of code must be placed after "Logger" has been logged.
            traceInformationPanelView.SetLogger(Logger);

            // sleep does not work, might because of background tasks and threads
            // disable the hibernation of the computer system
            // even the computer system goes in to sleep mode, the hibernation status can wake up the system and resume normal status
            // when there is a screen connection and keyboard connection the computer screen keeps on and the mouse and keyboard can control the computer system.
            // we disable the hibernation of the computer system
            SystemTools.PreventSleep();
        }
        
        private IDataContextEvteRia? DataContextEvteRia => (DataContext as MainWindowViewModel)?.CurrentEvteRiaDataContext;

        private static void InitBeforeInitializeComponent()
        {
        }

        #region Methods to process Before and After the instance of MainWindow.xaml.cs class - initializing components

        private void InitAfterInitializeComponent()
        {
            InitializeSwitchThemeAndLanguageMenu();
            SfSkinManager.ApplyStylesOnApplication = true;
            WindowState = WindowState.Maximized;
            ChangeControlAndIconSize(menuAdvTop, iconWidth: 19, iconHeight: 19);
            ChangeControlAndIconSize(stopRunDropDownMenu, iconWidth: 19, iconHeight: 19);
            ChangeControlAndIconSize(sendWorksheetToExcelDropDownMenu, iconWidth: 19, iconHeight: 19);
            ChangeControlAndIconSize(statusBarControl, iconWidth: 19, iconHeight: 19);
            toolBarAdvTopMainUI.Height = 28;
            ChangeControlAndIconSize(toolBarAdvTopMainUI, iconWidth: 19, iconHeight: 19);
            SwitchMainWindowTheme(BaseViewModel.SavedTheme);
            InitAutoSamplerNeedleDownSettings();
            AutoSelectLastConnectedCOMPorts();
        }

        private void AutoSelectLastConnectedCOMPorts()
        {
            if (DataContext is MainWindowViewModel viewModel)
            {
                // ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ Built-In AS ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ //
                var lastInstrumentAndBuiltInAS_COMPort = AppTools.GetLastConnectedInstrumentAndBuiltAS_COMPortFromRegistry();
                // get the current list of COM Ports full name that identified as Syrelor Instruments
                var listOfComPortsFullName = viewModel.ComPortsFullNameList.ToList();
                var indexOfFoundCOMPort = listOfComPortsFullName.FindIndex(a => a.StartsWith(lastInstrumentAndBuiltInAS_COMPort, StringComparison.OrdinalIgnoreCase));
                // if the found index of the Syrelor Instrument COM port is not positive nor zero, and there is at least one Syrelor COM port
                if (indexOfFoundCOMPort < 0 && listOfComPortsFullName.Count > 0)
                {
                    // refer to the first Syrelor COM port
                    indexOfFoundCOMPort = 0;
                }

                viewModel.SelectedInstrumentAndAS_COMPortsIndex = indexOfFoundCOMPort;

                // ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ External AS ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ //
                var lastExternalAS_COMPort = AppTools.GetLastConnectedExternalAS_COMPortFromRegistry();
                // get the current list of COM Ports full name that are not identified as Syrelor Instruments
                listOfComPortsFullName = viewModel.NonSyrelorInstrumentComPortsFullNameList.ToList();
                indexOfFoundCOMPort = listOfComPortsFullName.FindIndex(a => a.StartsWith(lastExternalAS_COMPort, StringComparison.OrdinalIgnoreCase));
                // if the found index of the external AS COM port is not positive nor zero, and there is at least one such COM port
                if (indexOfFoundCOMPort < 0 && listOfComPortsFullName.Count > 0)
                {
                    // refer to the first such COM port
                    indexOfFoundCOMPort = 0;
                }

                viewModel.SelectedExternalAS_COMPortsIndex = indexOfFoundCOMPort;
            }
        }

        private void InitializeSwitchThemeAndLanguageMenu()
        {
            // Initializing Themes for Menu
            foreach (var uiTheme in BaseViewModel.UIThemeList)
            {
                var menuItemAdv = new MenuItemAdv
                {
                    Header = uiTheme.ThemeName,
                    Tag = uiTheme.ThemeName
                };
                menuItemAdv.Click += OnSwitchTheme;
                SwitchThemeRootMenu.Items.Add(menuItemAdv);
            }

            foreach (var uiLanguage in BaseViewModel.UILanguageList)
            {
                var menuItemAdv = new MenuItemAdv
                {
                    Header = uiLanguage.LanguageFriendlyName,
                    Tag = uiLanguage.CultureName
                };
                menuItemAdv.Click += OnSwitchLanguage;
                SwitchLanguageRootMenu.Items.Add(menuItemAdv);
            }
        }

        #endregion

        #region Methods for Switching, Refreshing, and Creating UIThemes, Languages, worksheet files with the same name, etc.

        public void RefreshTheme()
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }

            Application.Current?.Dispatcher.Invoke(() => SwitchMainWindowTheme(viewModel.CurrentTheme));
        }

        // Helper method to switch themes
        private void SwitchMainWindowTheme(string themeName)
        {
            try
            {
                // 1. Save the Selected Theme
                if (DataContext is MainWindowViewModel viewModel)
                {
                    viewModel.CurrentTheme = themeName;

                    // 2. Switch the Theme
                    // 2.1. Remove a theme by clearing all the merged dictionares in the application
                    Application.Current.Resources.MergedDictionaries.Clear();

                    SfSkinManager.ApplyStylesOnApplication = true;
                    // Switch Theme for MainWondow:
                    SwitchTheme(themeName);
                    SetScrollBarForSwitchingTheme();

                    // Switch Theme for Special Controls that do not work using Syncfusien Skin Manager, and Customized Styles for Controls
                    SwitchThemeForCustomizedStyles(themeName);
                    SetScrollBarForSwitchingTheme();

                    // Notify all views to apply the theme
                    viewModel.NotifyThemeChanged();

                    // 3. Save the theme NAME to registry.
                    // So, when the user opens the EvteRia program for the next time, the UI theme will stay the same
                    AppTools.SaveUIThemeNameToRegistry(themeName);

                    // notify the UI to refresh LED status for connection status
                    viewModel.GlobalOnPropertyChanged(nameof(MainWindowViewModel.Icon_OnlineStatusIcon));
                    // notify the UI to refresh connection status information
                    viewModel.GlobalOnPropertyChanged(nameof(MainWindowViewModel.OnlineStatusInformation));
                }
            }
            catch (Exception ex)
            {
                Logger.GetLogger(typeof(MainWindow))?.ERROR($"Failed to switch theme to '{themeName}'." +
                                                            $"\n\n" +
                                                            $"Information: {ex.Message}");
            }
        }

        private void SwitchThemeForCustomizedStyles(string themeName)
        {
            // Switch all Icons for ToolBarAV Controls
            // must be in this kind of dictionary source: $"/Syncfusion.Themes.{themeName}.WPF;component/ToolBar/ToolBarResources.xaml"
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri($"/Syncfusion.Themes.{themeName}.WPF;component/ToolBarAdv/ToolBarResources.xaml", UriKind.RelativeOrAbsolute) });
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri($"/EvteRia;component/Styles/ToolBarButtonAdvStyle.xaml", UriKind.RelativeOrAbsolute) });

            // Switch Skin for ToolBarButtonAdvMainUIConnect
            toolBarButtonAdvMainUIConnect.Style = FindResource("CustomToolBarButtonAdvMainUIConnectStyle") as Style;
        }

        #endregion

        #region Methods for Handling the Settings for initializing AutoSampler/Instrument

        private void InitAutoSamplerNeedleDownSettings()
        {
            // get the NeedleDownHeight_BuiltInAS_For_3X5_4X6_IrregularRacks in Registry
            // if it is 0, it means there is no settings of it in the registry or the setting in the registry is abnormal 
            if (AppTools.GetNeedleDownHeight_BuiltInAS_For_3X5_4X6_IrregularRacksFromRegistry() == 0)
            {
                // save the actual default value 142 to the registry
                AppTools.SaveNeedleDownHeight_BuiltInAS_For_3X5_4X6_IrregularRackToRegistry(142);
            }

            // get the NeedleDownHeight_BuiltInAS_For_3X7_3X8_RegularRacks in Registry
            // if it is 0, it means there is no settings of it in the registry or the setting in the registry is abnormal 
            if (AppTools.GetNeedleDownHeight_BuiltInAS_For_3X7_3X8_RegularRacksFromRegistry() == 0)
            {
                // save the actual default value 150 to the registry
                AppTools.SaveNeedleDownHeight_BuiltInAS_For_3X7_3X8_RegularRacksToRegistry(150);
            }

            // get the NeedleDownHeight_ExternalAS_For_3X8_RegularRacks in Registry
            // if it is 0, it means there is no settings of it in the registry or the setting in the registry is abnormal 
            if (AppTools.GetNeedleDownHeight_ExternalAS_For_3X8_RegularRacksFromRegistry() == 0)
            {
                // save the actual default value 142 to the registry
                AppTools.SaveNeedleDownHeight_ExternalAS_For_3X8_RegularRacksToRegistry(142);
            }

            // get the NeedleDownHeight_ExternalAS_For_4X6_RegularRacks in Registry
            // if it is 0, it means there is no settings of it in the registry or the setting in the registry is abnormal 
            if (AppTools.GetNeedleDownHeight_ExternalAS_For_4X6_RegularRacksFromRegistry() == 0)
            {
                // save the actual default value 134 to the registry
                AppTools.SaveNeedleDownHeight_ExternalAS_For_4X6_RegularRacksToRegistry(134);
            }
        }

        #endregion

        #region Methods for Handling Language Switching and EvteRia Workstation Name Tag

        private void SwitchLanguage(string language)
        {
            var currentCulture = CultureInfo.CurrentCulture;

            var newCultureInfo = new CultureInfo(language);
            // ui culture is used for all control's that have ToLocalization flag as true
            Thread.CurrentThread.CurrentUICulture = newCultureInfo;

            LocalizationResources.ChangeCurrentThreadCulture(newCultureInfo);

            // Set the localization resources to Syncfusion GridComboBoxColumn
            ToolsLocalizationResourceAccessor
                   .Instance.SetResources(GetType().Assembly, "EvteRia");

            // save UI Language to registry
            AppTools.SaveUILanguageToRegistry(language);

            // re-assign all the old threads
            Thread.CurrentThread.CurrentCulture = currentCulture;
        }

        private void SetWorkstationNameTagForTheFirstTime()
        {
            if (DataContext is MainWindowViewModel viewModel)
            {
                // If the CDS Name from registry is empty, set it to the Computer name
                if (string.IsNullOrWhiteSpace(AppTools.GetCustomNameTagForWorkstationFromRegistry()))
                {
                    var composerName = SystemTools.GetComputerName();
                    viewModel.DefaultCustomNameTagOfWorkstation = composerName;
                    viewModel.EditingCustomNameTagOfWorkstation = composerName;
                }
            }
        }

        #endregion

        #region Methods Handling Computer Ports
        private void ToolBarAdv_ButtonAvd_MenuItemAdv_TopMainUI_Loaded(object sender, RoutedEventArgs e)
        {
            // this is for fixing a problem where the skin of ButtonAdv does not change proactively
            // Refresh the styles for each new loaded button
            // Connect Port
            try
            {
                var style = FindResource("CustomToolBarButtonAdvMainUIConnectStyle") as Style;
                if (style != null)
                {
                    toolBarButtonAdvMainUIConnect.Style = style;
                }

                // fix the status bar button color
                var style2 = FindResource("StatusBarButtonAdvConnectionStatusStyle") as Style;
                if (style2 != null)
                {
                    statusBarButtonAdvConnectionStatus.Style = style2;
                }

                // fix the status bar button color
                var style3 = FindResource("StatusBarButtonAdvTraceInformationStyle") as Style;
                if (style3 != null)
                {
                    ButtonAdvStatusBarTraceInformation.Style = style3;
                }
            }
            catch (Exception)
            {

            }
        }

        public void SafeRefreshRefreshComPortsList()
        {
            // call BeginInvoke here! NOT Assign, not Invoke
            Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
            {
                RefreshRefreshComPortsList();
            }));
        }

        private void RefreshRefreshComPortsList()
        {
            if (DataContext is MainWindowViewModel viewModel)
            {
                // reset the sources to null
                comboBoxAdvComPortsList.ItemsSource = null;

                // logger
                Logger.GetLogger(typeof(BaseViewModel))?.INFO("Refreshing COM Ports list...");

                // search all COM Port names
                SerialPort.SearchAllCOMPortNamesAndVidPid("Main Port");

                // Update the ItemsSource list
                // assign the COM FullName list to the ItemSource of the comboBoxAdvComPorts combo box
                var comPortsList = viewModel.ComPortsFullNameList;
                comboBoxAdvComPortsList.ItemsSource = comPortsList;
                // if there is at lease one COM Port, select the first one in the Index, otherwise, leave it at -1 which refers to null selection
                // Setting the Index to 0 triggers "ViewModel.SelectedComPortsIndex" will be assigned to 0, will be called "partial void OnSelectedComPortsIndexChanging(int value)"
                if (comPortsList is { Count: > 0 })
                {
                    comboBoxAdvComPortsList.SelectedIndex = 0;
                }

                // assign the COM FullName list to the ItemSource of the comboBoxAdvComPorts combo box
                comPortsList = viewModel.NonSyrelorInstrumentComPortsFullNameList;
                comboBoxAdvExternalASComPortsList.ItemsSource = comPortsList;
                // if there is at lease one COM Port, select the first one in the Index, otherwise, leave it at -1 which refers to null selection
                // Setting the Index to 0 triggers "ViewModel.SelectedComPortsIndex" will be assigned to 0, will be called "partial void OnSelectedComPortsIndexChanging(int value)"
                if (comPortsList is { Count: > 0 })
                {
                    comboBoxAdvExternalASComPortsList.SelectedIndex = 0;
                }

                // logger
                Logger.GetLogger(typeof(BaseViewModel))?.INFO($"Found {viewModel.ComPortsFullNameList.Count} COM Port(s).");
            }
        }

        // called from the XAML
        private void ButtonAdvRefreshComPortsList_Click(object sender, RoutedEventArgs e)
        {
            RefreshRefreshComPortsList();
        }

        #endregion

        #region Windows Main Window Events
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // 1. Assign Owner to All Reusable Views,
            // We need to assign owners before executing any dialog view
            AssignOwnerToAllReusableViews();

            // 2. Populate Worksheet List TabControl
            // Be sure that DataContext is assined before call the next method
            PopulateWorksheetListTabControl();

            // 3. Configure Settings
            SwitchLanguage(BaseViewModel.DefaultLanguage);
            // configure the customized name tag of this workstation
            SetWorkstationNameTagForTheFirstTime();
            var savedTheme = AppTools.GetUIThemeNameFromRegistry();
            
            // 3.+. Sync the tampered license files
            AppTools.SynchronizeLicensesInRegistryAndProgramDataPath();

            // 4. Initialize theme
            var viewModel = DataContext as MainWindowViewModel;
            var licenseStatusInformation = LicenseStatusInformation.CreateEmpty();
            if (viewModel != null)
            {
                licenseStatusInformation = viewModel.CurrentGeneralOfflineLicenseStatus;
                if (licenseStatusInformation.ExpiredAndOutOfGracePeriodWithoutConnectedInstrument ||
                    licenseStatusInformation.NoLicenseWithoutConnectedInstrument)
                {
                    savedTheme = BaseViewModel.FirstTimeTheme;
                }

                SwitchMainWindowTheme(savedTheme);
                MaxWidth = BaseViewModel.MaxWidth;
                MaxHeight = BaseViewModel.MaxHeight;
                sfBusyIndicator.MaxHeight = MaxHeight;
                sfBusyIndicator.MaxWidth = MaxWidth;

                // if there is no valid license, wait 2 seconds to show the "Register Dialog" automatically
                if (!licenseStatusInformation.ActiveLicenseWithoutConnectedInstrument)
                {
                    Task.Delay(TimeSpan.FromSeconds(2)).WaitAsync(TimeSpan.FromSeconds(2));
                    // ShowRegistrationDialogView
                    viewModel.RegisterSoftwareAndInstrumentCommand.Execute(null);
                }
            }

            // 5.
            // check for update automatically using task
            Task.Run(CheckNewerVersionForUpdate);
        }

        private static async Task CheckNewerVersionForUpdate()
        {
            using var cancellationTokenSource = new CancellationTokenSource();
            var autoCheckForUpdate = await AppTools.CheckForUpdateAsync(cancellationTokenSource.Token);
            if (autoCheckForUpdate is { IsUpdateAvailable: true })
            {
                Application.Current?.Dispatcher?.BeginInvoke(App.GetService<CheckForUpdateView>().ShowAndUpdateEvteRia,
                                                             BaseViewModel.SavedTheme, autoCheckForUpdate.LatestVersion,
                                                             autoCheckForUpdate.DownloadUrl);
            }
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            SavePinnedMethodTagPagesBeforeClosing();

            if (DataContext is MainWindowViewModel viewModel)
            {
                // check whether there is any running worksheet, 
                // not allow to close EvteRia app if yes
                if (viewModel.IsAnyWorksheetRunning)
                {
                    MessageBox.Show(this, $"Closing EvteRia is not allowed when there is a running or saving worksheet. " +
                                          $"\n\n" +
                                          $"1. please stop the running worksheet (if there is a running worksheet)" +
                                          $"\n\n" +
                                          $"  or" +
                                          $"\n\n" +
                                          $"2. wait until the saving worksheet has been saved (if there is a saving worksheet)",
                                    "Cannot Proceed", MessageBoxButton.OK, MessageBoxImage.Error);
                    e.Cancel = true;
                    return;
                }

                var counterOfOpenedWorksheets = tabControlWorksheet.Items.Count - 1;
                var numberOfCollectedTabItemsBeforeCallingClosingApp = viewModel.NumberOfCollectedReusableWorksheetEditorTabItemExts;
                if (counterOfOpenedWorksheets > 0 && counterOfOpenedWorksheets > numberOfCollectedTabItemsBeforeCallingClosingApp) //  "+" sign button is Constant one tab
                {
                    SetBusyIndicator(true, AnimationTypes.DotMovingDown, "Saving and Closing...");

                    var messageBoxResult = MessageBox.Show(
                        $"There are {counterOfOpenedWorksheets - numberOfCollectedTabItemsBeforeCallingClosingApp} opened worksheet(s), would you like to save them? " +
                        $"or would you like to Cancel the closing operation?" +
                        $"\n\n" +
                        $"It may take seconds to minutes to save all the opened worksheet(s).",
                        "Save Opened Worksheet", MessageBoxButton.YesNoCancel, MessageBoxImage.Question,
                        MessageBoxResult.Cancel);
                    if (messageBoxResult == MessageBoxResult.Yes)
                    {
                        // save all opened uncollected worksheets to the worksheet database
                        var dataContextEvteRia = DataContextEvteRia;
                        if (dataContextEvteRia != null)
                        {
                            var stringBuilder = new StringBuilder();
                            string message = null;
                            foreach (object item in tabControlWorksheet.Items)
                            {
                                if (item is TabItemExt tabItemExt)
                                {
                                    if (tabItemExt.Content is UC_WorksheetEditor uc_WorksheetEditor)
                                    {
                                        var tag = tabItemExt.Tag as string;
                                        if (tag != null
                                            // check if Uncollected
                                            && !viewModel.IsTheWorksheetEditorTabItemExtCollected(tabItemExt))
                                        {
                                            // logic to save opened worksheet
                                            var saveResult = dataContextEvteRia.UpdateWorksheet(tag, uc_WorksheetEditor.CurrentWorksheetLocal, out message);
                                            if (!saveResult.IsSuccess)
                                            {
                                                stringBuilder.AppendLine(message);
                                            }
                                        }
                                    }
                                }
                            }

                            if (stringBuilder.Length > 0)
                            {
                                MessageBox.Show(this, $"Failed to save opened worksheets.\n\n" +
                                                      $"Information: {stringBuilder}", "Failed",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        else
                        {
                            MessageBox.Show(this, "Failed to access database.", "Failed",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else if (messageBoxResult == MessageBoxResult.Cancel)
                    {
                        SetBusyIndicator(false);
                        e.Cancel = true;
                        return;
                    }
                }

                ExitAllReusableViews();
            }

            var dataContextTekMsLocal = DataContextEvteRia;

            // wait until all the saving operations are finished
            dataContextTekMsLocal?.WaitUntilAllSavingOperationsFinished();
            // close all databases
            dataContextTekMsLocal?.ForceCloseAllDatabases();
        }

        private void SavePinnedMethodTagPagesBeforeClosing()
        {
            // save pinned methods before the program is closing.
            var pinnedMethodUniqueNames = new List<string>();
            foreach (object item in tabControlWorksheetList.Items)
            {
                if (item is TabItemExt tabItemExt)
                {
                    if (tabItemExt.IsPinned)
                    {
                        var tag = tabItemExt.Tag as string;
                        if (tag != null && !string.IsNullOrWhiteSpace(tag))
                        {
                            pinnedMethodUniqueNames.Add(tag);
                        }
                    }
                }
            }

            if (DataContext is MainWindowViewModel viewModel)
            {
                // save pinned methods before the program is closing.
                // save pinned unique method names for loading when the program opens next time.
                viewModel.PinnedMethodUniqueNamesForWorksheetListtabItems = pinnedMethodUniqueNames;
            }
        }
        #endregion

        #region Events Handling for Docking Manager

        private void ButtonAdvStatusBarTraceInformation_Click(object sender, RoutedEventArgs e)
        {
            var state = GetDockingManagerState(TraceInformationPanel);
            if (state == DockState.AutoHidden)
            {
                _SwitchTraceInformationDockStatus(false);
            }
            else if (state == DockState.Dock)
            {
                _SwitchTraceInformationDockStatus(true);
            }
        }

        public bool IsShowingTraceInformationPanel =>
            GetDockingManagerState(TraceInformationPanel) == DockState.Dock;

        public void SwitchTraceInformationDockStatus(bool setToAutoHidden)
        {
            // must allow to call it through a seperate thread
            Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
            {
                _SwitchTraceInformationDockStatus(setToAutoHidden);
            }));
        }

        private void _SwitchTraceInformationDockStatus(bool setToAutoHidden)
        {
            SetDockingManagerState(TraceInformationPanel, setToAutoHidden);
        }

        public void SwitchSystemStatusPanelDockStatus(bool setToAutoHidden)
        {
            // must allow to call it through a seperate thread
            Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
            {
                _SwitchSystemStatusPanelDockStatus(setToAutoHidden);
            }));
        }

        private void _SwitchSystemStatusPanelDockStatus(bool setToAutoHidden)
        {
            SetDockingManagerState(SystemStatusPanel, setToAutoHidden);
        }

        private void SystemStatusPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // if it has been docked
            var isVisible = (GetDockingManagerState(SystemStatusPanel) == DockState.Dock)
                            && e.NewValue is bool && (bool)e.NewValue;

            // send the new state to the ViewModel
            if (DataContext is MainWindowViewModel viewModel)
            {
                viewModel.SwitchShowingDataOnStatusPanelView_CalledFromMainWindowEventHandlerOnly(isVisible);
            }
        }

        private static DockState GetDockingManagerState(DependencyObject target)
        {
            try
            {
                return DockingManager.GetState(target);
            }
            catch (Exception)
            {
            }

            // treat an unreadable state as auto hidden
            return DockState.AutoHidden;
        }

        private static void SetDockingManagerState(DependencyObject target, bool setToAutoHidden)
        {
            try
            {
                if (setToAutoHidden)
                {
                    DockingManager.SetState(target, DockState.AutoHidden);
                }
                else
                {
                    DockingManager.SetState(target, DockState.Dock);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Events Handling for Logging

        private void MainWindow_OnNewLogComing(object sender, LoggingEventArgs<WelmeTiaLogger> e)
        {
            // the log may come from any thread, process it on the UI thread
            statusBarLastTraceInformation.Dispatcher.BeginInvoke(new Action<LoggingEventArgs<WelmeTiaLogger>>(ProcessComingLog), e);
        }

        private void ProcessComingLog(LoggingEventArgs<WelmeTiaLogger> e)
        {
            var loggingEvent = e.LoggingEvent;
            if (loggingEvent != null)
            {
                // highlight warnings and errors in the status bar
                if (loggingEvent.Level == LogLevel.WARN)
                {
                    statusBarLastTraceInformation.FontStyle = FontStyles.Italic;
                    statusBarLastTraceInformation.FontWeight = FontWeights.Normal;
                }
                else if (loggingEvent.Level == LogLevel.ERROR || loggingEvent.Level == LogLevel.FATAL)
                {
                    statusBarLastTraceInformation.FontStyle = FontStyles.Italic;
                    statusBarLastTraceInformation.FontWeight = FontWeights.Bold;
                }
                else
                {
                    statusBarLastTraceInformation.FontStyle = FontStyles.Normal;
                    statusBarLastTraceInformation.FontWeight = FontWeights.Normal;
                }

                statusBarLastTraceInformation.Text = loggingEvent.ToString();
            }
        }

        #endregion

        #region Events Handling for Switching Language, Theme
        private void OnSwitchLanguage(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItemAdv menuItemAdv)
            {
                if (menuItemAdv.Tag is string tag)
                {
                    SwitchLanguage(tag);
                }
            }
        }

        private void OnSwitchTheme(object sender, RoutedEventArgs e)
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }

            var operationName = lang.Menu_SwitchTheme;
            viewModel.CheckLicenseStatus(false, operationName, false, "", true, out var cannotRunWorksheet);
            if (cannotRunWorksheet)
            {
                return;
            }

            if (sender is MenuItemAdv menuItemAdv)
            {
                if (menuItemAdv.Tag is string tag)
                {
                    SwitchMainWindowTheme(tag);
                    SafeSwitchThemeForPeakChartView(tag);
                }
            }
        }

        private void RefreshAllOpenedWorksheetEditors()
        {
            var counterOfOpenedWorksheets = tabControlWorksheet.Items.Count - 1;
            if (counterOfOpenedWorksheets > 0)
            {
                foreach (var tabItem in tabControlWorksheet.Items)
                {
                    if (tabItem is TabItemExt tabItemExt)
                    {
                        if (tabItemExt.Content is UC_WorksheetEditor uc_WorksheetEditor)
                        {
                            uc_WorksheetEditor.SafeRefreshEditor();
                        }
                    }
                }
            }
        }

        private void SafeSwitchThemeForPeakChartView(string theme)
        {
            var peakChartView = App.GetService<SampleRowPeaksWithEvteRiaChartForWPFView>();
            peakChartView?.SafeSwitchCurrentTheme(theme);
        }
        #endregion

        #region Events Handling for Click Menu from the Top Menu Bar

        private void CommandBindingNew_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MessageBox.Show("New Command", "New",
                            MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
            return;
        }

        private void CommandBindingNew_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            return;
        }

        private void CommandBindingExit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            return;
        }

        private void CommandBindingExit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Application.Current.Shutdown();
            return;
        }

        private void OnClickExit(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        #region Events Handling for Key Down Events
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.System && e.SystemKey == Key.F4)
            {
                e.Handled = true;
                Close();
                return;
            }

            return;
        }
        #endregion

        #region Methods for Handling Busy Indicators

        public void SetBusyIndicator(bool isBusy, AnimationTypes animationType = AnimationTypes.DotMovingDown,
            string message = "Loading...")
        {
            Application.Current.Dispatcher?.Invoke(() => _SetBusyIndicator(isBusy, animationType, message));
        }

        private void _SetBusyIndicator(bool isBusy, AnimationTypes animationType, string message)
        {
            sfBusyIndicator.ViewboxHeight = 150;
            sfBusyIndicator.ViewboxWidth = 150;
            sfBusyIndicator.AnimationType = animationType;
            sfBusyIndicator.Background = Brushes.Transparent;
            sfBusyIndicator.HorizontalAlignment = HorizontalAlignment.Center;
            sfBusyIndicator.HorizontalContentAlignment = HorizontalAlignment.Center;
            sfBusyIndicator.VerticalAlignment = VerticalAlignment.Center;
            sfBusyIndicator.VerticalContentAlignment = VerticalAlignment.Center;
            sfBusyIndicator.Header = message;
            sfBusyIndicator.FontSize = 30;
            sfBusyIndicator.Visibility = isBusy ? Visibility.Visible : Visibility.Hidden;
        }
        #endregion

        #region TabControl Handling
        public SyrelorWorksheet? GetFrontWorksheet()
        {
            if (tabControlWorksheet.SelectedItem is TabItemExt tabItemExt)
            {
                if (tabItemExt.Content is UC_WorksheetEditor uc_WorksheetEditor)
                {
                    return uc_WorksheetEditor.CurrentWorksheet;
                }
            }
            return null;
        }

        public UC_WorksheetEditor? GetFrontWorksheetEditor()
        {
            if (tabControlWorksheet.SelectedItem is TabItemExt tabItemExt)
            {
                if (tabItemExt.Content is UC_WorksheetEditor uc_WorksheetEditor)
                {
                    return uc_WorksheetEditor;
                }
            }
            return null;
        }

        public TabItemExt? GetFrontWorksheetEditorTabItemExt()
        {
            if (tabControlWorksheet.SelectedItem is TabItemExt result
                && result.Content is UC_WorksheetEditor)
            {
                return result;
            }

            return null;
        }

        public List<UC_WorksheetEditor> GetAllOpenedWorksheetEditors()
        {
            List<UC_WorksheetEditor> result = new List<UC_WorksheetEditor>();
            foreach (var item in tabControlWorksheet.Items)
            {
                if (item is TabItemExt tabItemExt)
                {
                    if (tabItemExt.Content is UC_WorksheetEditor uc_WorksheetEditor)
                    {
                        result.Add(uc_WorksheetEditor);
                    }
                }
            }   
            return result;
        }

        #endregion

        #region DataGrid Handling
        public void PopulateWorksheetListTabControl()
        {
            // Unsubscribe Events for all previos items
            foreach (var item in tabControlWorksheetList.Items)
            {
                if (item is TabItemExt tabItemExt)
                {
                    UnsubscribeEventsOfWorksheetListTabPage(tabItemExt);
                }
            }
            // clear all
            tabControlWorksheetList.Items.Clear();

            // the method unique name of the method page that should be placed at the first tab page
            var firstTabPageMethodUniqueName = BaseViewModel.CurrentChosenMethodUniqueNameForCreatingWorksheet;

            // The Key refers to the method unique name.
            var dicOfNewlyAddedPinnedMethodUniqueNamesTabItemExts = new Dictionary<string, TabItemExt>();

            // pinned method tabPages
            var pinnedMethodTagPages = new List<string>();
            TabItemExt firstTabItem = null;
            if (DataContext is MainWindowViewModel viewModel)
            {
                // this updated value will be applied in the parameter "argPinnedUniqueMethodNames" in the method "CreateMethodListTabControlItems(...)"
                pinnedMethodTagPages = viewModel.PinnedMethodUniqueNamesForWorksheetListtabItems;
                
                foreach (var item in viewModel.MethodListTabControlItems)
                {
                    var currentItem = PopulateUC_WorksheetListDataGrid(item);
                    if (currentItem != null)
                    {
                        // save the pinned methods
                        if (currentItem.Tag is string methodUniqueName)
                        {
                            if (methodUniqueName.Equals(firstTabPageMethodUniqueName))
                            {
                                firstTabItem = currentItem;
                            }

                            if (pinnedMethodTagPages.Contains(methodUniqueName))
                            {
                                dicOfNewlyAddedPinnedMethodUniqueNamesTabItemExts.Add(methodUniqueName, currentItem);
                            }
                        }
                    }
                }
            }

            // logic to restore precious pinned tabPages
            // for each, from the last one
            for (int i = pinnedMethodTagPages.Count - 1; i >= 0; i--)
            {
                var methodUniqueName = pinnedMethodTagPages[i];
                // find whether the MethodListTabControlItems do have the specific methods
                if (dicOfNewlyAddedPinnedMethodUniqueNamesTabItemExts.TryGetValue(methodUniqueName,
                        out var tabControlItem))
                {
                    tabControlItem.IsPinned = true;
                }
            }

            // show the firstTabItem at the begining
            if (firstTabItem != null)
            {
                // at least set this tabItem to the "Pinned" status
                if (!firstTabItem.IsPinned)
                {
                    firstTabItem.IsPinned = true;
                }

                tabControlWorksheetList.SelectedItem = firstTabItem;
            }
            else
            {
                tabControlWorksheetList.SelectedIndex = 0;
            }
            // there is no need to refresh the Pinned Tab Items, because it has been automatically maintained
        }
        #endregion

        #region Methods for Managing Tab Pages of tabControlWorksheetList (The tab List showing all worksheet list pages)

        /// <summary>
        /// refreshing a tab page with specific unique method name.
        /// The tab page will be searched in the Worksheet List Tab Control
        /// the tab page that does not have the specific unique method name will be ignored.
        /// </summary>
        /// <param name="uniqueMethodName"></param>
        public void RefreshWorksheetListTabPage(string uniqueMethodName)
        {
            var viewModel = DataContext as MainWindowViewModel;
            if (viewModel != null)
            {
                // if the tab item is found (similar content but have different unique method name)
                foreach (var item in tabControlWorksheetList.Items)
                {
                    if (item is TabItemExt tabItemExt)
                    {
                        // check Tag
                        if (tabItemExt.Tag is string tag && tag.Equals(uniqueMethodName))
                        {
                            // check content
                            if (tabItemExt.Content is UC_WorksheetListDataGrid uc_WorksheetListDataGrid)
                            {
                                // change ItemsCount, other items will be refreshed simutaneously due to the data binding feature.
                                uc_WorksheetListDataGrid.Worksheets = viewModel.GetWorksheetList(uniqueMethodName, DateTimeOffset.MinValue, DateTimeOffset.MaxValue);
                            }
                        }
                    }
                }
            }
        }

        public void ChangeWorksheetListTabPageHeader(string methodName, string newHeader)
        {
            foreach (var item in tabControlWorksheetList.Items)
            {
                if (item is TabItemExt tabItemExt)
                {
                    if (tabItemExt.Tag is string tag && tag.Equals(methodName))
                    {
                        tabItemExt.Header = newHeader;
                    }
                }
            }
        }

        public void RemoveWorksheetListTabPage(string methodName)
        {
            foreach (var item in tabControlWorksheetList.Items)
            {
                if (item is TabItemExt tabItemExt)
                {
                    if (tabItemExt.Tag is string tag && tag.Equals(methodName))
                    {
                        UnsubscribeEventsOfWorksheetListTabPage(tabItemExt);
                        tabControlWorksheetList.Items.Remove(tabItemExt);
                        tabControlWorksheetList.SelectedIndex = 0;
                        break;
                    }
                }
            }
        }

        public void SelectWorksheetListTabPage(string methodName)
        {
            foreach (var item in tabControlWorksheetList.Items)
            {
                if (item is TabItemExt tabItemExt)
                {
                    if (tabItemExt.Tag is string tag && tag.Equals(methodName))
                    {
                        tabControlWorksheetList.SelectedItem = tabItemExt;
                        break;
                    }
                }
            }
        }

        public void AddWorksheetListTabPage(EPA_Method method, string uniqueMethodName)
        {
            if (method != null)
            {
                // create a tab item
                MethodListTabControlItem item = new MethodListTabControlItem()
                {
                    Header = method.FriendlyName,
                    MethodUniqueName = uniqueMethodName,
                    Content = method.SyrelorWorksheetList
                };

                // Add It to the List Control 
                PopulateUC_WorksheetListDataGrid(item);
            }
        }

        private void UnsubscribeEventsOfWorksheetListTabPage(TabItemExt tabItem)
        {
            if (tabItem != null)
            {
                if (tabItem.Content is UC_WorksheetListDataGrid uc_WorksheetListDataGrid)
                {
                    Subscribe_UnsubscribeEventsForUC_WorksheetListDataGrid(uc_WorksheetListDataGrid, isSubscribing: false);
                }
            }
        }

        private void Subscribe_UnsubscribeEventsForUC_WorksheetListDataGrid(UC_WorksheetListDataGrid grid, bool isSubscribing)
        {
            if (grid != null)
            {
                // subscribe events
                if (isSubscribing)
                {
                    grid.OnDeleteWorksheet_Clicked += DataGrid_OnDeleteWorksheet_Clicked;
                    grid.OnOpenWorksheet_Clicked += DataGrid_OnOpenWorksheet_Clicked;
                    grid.OnRenameWorksheet_Clicked += DataGrid_OnRenameWorksheet_Clicked;
                    grid.OnExportWorksheet_Clicked += DataGrid_OnExportWorksheet_Clicked;
                    grid.OnImportWorksheet_Clicked += DataGrid_OnImportWorksheet_Clicked;

                    return;
                }
                
                if (grid.IsOnDeleteWorksheet_ClickedSubscribed)
                {
                    grid.OnDeleteWorksheet_Clicked -= DataGrid_OnDeleteWorksheet_Clicked;
                }

                if (grid.IsOnOpenWorksheet_ClickedSubscribed)
                {
                    grid.OnOpenWorksheet_Clicked -= DataGrid_OnOpenWorksheet_Clicked;
                }

                if (grid.IsOnRenameWorksheet_ClickedSubscribed)
                {
                    grid.OnRenameWorksheet_Clicked -= DataGrid_OnRenameWorksheet_Clicked;
                }

                if (grid.IsOnExportWorksheet_ClickedSubscribed)
                {
                    grid.OnExportWorksheet_Clicked -= DataGrid_OnExportWorksheet_Clicked;
                }

                if (grid.IsOnImportWorksheet_ClickedSubscribed)
                {
                    grid.OnImportWorksheet_Clicked -= DataGrid_OnImportWorksheet_Clicked;
                }
            }
        }

        private TabItemExt PopulateUC_WorksheetListDataGrid(MethodListTabControlItem item)
        {
            if (item != null && DataContextEvteRia != null)
            {
                UC_WorksheetListDataGrid uc_WorksheetList = new UC_WorksheetListDataGrid(DataContextEvteRia) { Worksheets = item.Content };
                // subscribe events
                Subscribe_UnsubscribeEventsForUC_WorksheetListDataGrid(uc_WorksheetList, isSubscribing: true);
                TabItemExt tabPageForOneUC_WorksheetList = new TabItemExt()
                {
                    AllowPin = true,
                    ShowPin = true,
                    Header = item.Header,
                    Content = uc_WorksheetList,
                    ItemToolTip = item.Header,
                    Tag = item.MethodUniqueName
                };
                tabControlWorksheetList.Items.Add(tabPageForOneUC_WorksheetList);

                return tabPageForOneUC_WorksheetList;
            }

            return null;
        }

        #endregion

        #region Event Callbacks for CloseTabEventHandler, closing each tab page and NewButtonClick of tabControlWorksheet

        // occur when any close button on UI is clicked
        private async void tabControlWorksheet_OnCloseButtonClick(object sender, CloseTabEventArgs e)
        {
            if (DataContext is MainWindowViewModel viewModel)
            {
                if (viewModel.CloseWorksheetByClickCloseButtonWithArgsCommand != null)
                {
                    if (e.TargetTabItem != null)
                    {
                        if (sender is TabControlExt tabControlOpenedWorksheets)
                        {
                            var filePath = e.TargetTabItem.Tag as string;
                            if (filePath != null)
                            {
                                if (e.TargetTabItem.Content is UC_WorksheetEditor uc_WorksheetEditor)
                                {
                                    var worksheet = uc_WorksheetEditor.CurrentWorksheet;
                                    if (worksheet != null)
                                    {
                                        // get the unique method name
                                        var uniqueMethodName = worksheet.MethodName;

                                        var workSheetCloseOperatingEventArgs = new Worksheet_Close_OperatingEventArgs()
                                        {
                                            TabControlWorksheetList = tabControlWorksheetList,
                                            CloseTabEventArgs = e,
                                            TabControlOpenedWorksheets = tabControlOpenedWorksheets,
                                            CurrentTabItemExt = e.TargetTabItem,
                                            FilePath = filePath,
                                            UniqueMethodName = uniqueMethodName,
                                            SelectedTabIndex = tabControlOpenedWorksheets.SelectedIndex
                                        };

                                        // Call the ViewModel's Command
                                        await viewModel.CloseWorksheetByClickCloseButtonWithArgsCommand.ExecuteAsync(
                                            workSheetCloseOperatingEventArgs);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // occur when the "+" sign of the button on the head of the TabControl
        private async void tabControlWorksheet_NewButtonClick(object sender, EventArgs e)
        {
            if (DataContext is MainWindowViewModel viewModel)
            {
                if (viewModel.CreateNewWorksheetCommand != null)
                {
                    await viewModel.CreateNewWorksheetCommand.ExecuteAsync(null);
                }
            }

            return;
        }
        #endregion

        #region Event Callbacks for OnOpenWorksheet_Clicked event handlers of each UC_WorksheetListDataGrid of the tabControlWorksheetList

        private async void DataGrid_OnExportWorksheet_Clicked(object sender, Worksheet_Export_OperatingEventArgs e)
        {
            // Get the ViewModel and call the procedure. Note: all the "Command" has already been properly set.
            if (DataContext is MainWindowViewModel viewModel)
            {
                if (viewModel.ExportWorksheetCommand != null)
                {
                    await viewModel.ExportWorksheetCommand.ExecuteAsync(e);
                }
            }
        }

        private async void DataGrid_OnImportWorksheet_Clicked(object sender, EventArgs e)
        {
            // Get the ViewModel and call the procedure. Note: all the "Command" has already been properly set.
            if (DataContext is MainWindowViewModel viewModel)
            {
                if (viewModel.ImportWorksheetFileCommand != null)
                {
                    await viewModel.ImportWorksheetFileCommand.ExecuteAsync(e);
                }
            }
        }

        private async void DataGrid_OnRenameWorksheet_Clicked(object sender, Worksheet_Rename_OperatingEventArgs e)
        {
            // Get the ViewModel and call the procedure. Note: all the "Command" has already been properly set.
            if (DataContext is MainWindowViewModel viewModel)
            {
                if (viewModel.RenameWorksheetCommand != null)
                {
                    await viewModel.RenameWorksheetCommand.ExecuteAsync(e);
                }
            }
        }

        private async void DataGrid_OnOpenWorksheet_Clicked(object sender, Worksheet_Open_OperatingEventArgs e)
        {
            // Get the ViewModel and call the procedure. Note: all the "Command" has already been properly set.
            if (DataContext is MainWindowViewModel viewModel)
            {
                if (viewModel.OpenWorksheetCommand != null)
                {
                    // "tabControlWorksheet" is used to open a worksheet in UC_WorksheetEditor
                    e.TabControlOpenedWorksheet = tabControlWorksheet;
                    await viewModel.OpenWorksheetCommand.ExecuteAsync(e);
                }
            }
        }

        private async void DataGrid_OnDeleteWorksheet_Clicked(object sender, Worksheet_Delete_OperatingEventArgs e)
        {
            // Get the ViewModel and call the procedure. Note: all the "Command" has already been properly set.
            if (DataContext is MainWindowViewModel viewModel)
            {
                if (viewModel.DeleteWorksheetCommand != null)
                {
                    await viewModel.DeleteWorksheetCommand.ExecuteAsync(e);
                }
            }
        }

        #endregion

        #region Functional Methods for Opening and Closing Methods and Worksheets

        public void CloseCurrentOpenedWorksheet()
        {
            if (tabControlWorksheet.SelectedItem is TabItemExt tabItem)
            {
                TabControlCommands.CloseCurrentTabItem.Execute(tabItem, tabControlWorksheet);
            }
        }

        #endregion

        #region Methods for Handling All Reusable Dialogs and Views
        // Assign reusable dialog's parent to be main window
        // So, they can be closed and stay still when main window is moved
        private void AssignOwnerToAllReusableViews()
        {
            foreach (var serviceType in App.ReusableViewList)
            {
                // this is to prevent wired scenario which has not been learnt yet
                // It worked before, but after I have reinstalled Windows11 on July 29, 2024 (dd-mm-yyyy), when opening the "hardwaresettingwithstatusview.xaml.cs" window,
                // I cannot display the file open dialog. It is stuck. Such unkown (which might be caused by libusbDotNet) will affact the "entire application".
                // thus we need to assign dialog owner to be main windown carefully.
                if (App.GetService(serviceType) is BaseView dialog)
                {
                    dialog.Owner = this;
                }
            }
        }

        private void ExitAllReusableViews()
        {
            foreach (var serviceType in App.ReusableViewList)
            {
                if (App.GetService(serviceType) is BaseView dialog)
                {
                    dialog.ExitAppClose();
                }
            }
        }
        #endregion
    }
}
