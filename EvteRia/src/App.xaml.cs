/*
 * Starts the WPF application. The constructor calls the mutex helper, hooks the dispatcher's
 * unhandled-exception handler, sets up Syncfusion licensing and builds a dependency-injection
 * container from ConfigureServices. Views, view models, the device object, the logger and the
 * local data context are all registered as singletons, so every lookup through the static
 * GetService helpers returns the same instance. Application_Startup resolves MainWindow from that
 * container and shows it. When an exception reaches the dispatcher, the handler logs it to the
 * data context if one is available, copies it to the clipboard, emails it through AppTools and
 * shows it in a message box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using EvteRia.Utilities;
using EvteRia.ViewModel;
using EvteRia.Views;
using Syncfusion.Licensing;
using Microsoft.Extensions.DependencyInjection;
using System.Windows.Threading;
using WelmeTia.Logging;
using WelmeTia.Devices;
using WelmeTia.Devices.AS;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Utilities;

namespace EvteRia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Constant name passed to SystemTools.CreateMutexWrapper, so every launch passes the same
        /// value.
        /// </summary>
        private const string GlobalMutexName = "{2DCA020D-0986-4FFA-B19D-C8C827A62CE0}";
        /// <summary>
        /// The provider is built last and stored in a static property, and until that assignment
        /// the GetService helpers return null, so Application_Startup depends on this constructor
        /// having finished.
        /// </summary>
        public App()
        {
            SystemTools.CreateMutexWrapper(GlobalMutexName);

            // Hooked before the container is built, so the fatal handler is in place before any
            // window is created.
            DispatcherUnhandledException += Application_DispatcherUnhandledException;

            //register syncfusion license.
            AppTools.SyncfusionInitialization();

            // Create a new service collection
            ServiceCollection services = new ServiceCollection();
            // Configure services
            services.ConfigureServices();
            // Build the service provider
            EvteRiaServiceProvider = services.BuildServiceProvider();
        }

        #region ioc
        /// <summary>
        /// get/set the service provider.
        /// </summary>
        private static ServiceProvider? EvteRiaServiceProvider { get; set; }

        /// <summary>
        /// Gets a service of the specified type from the service provider.
        /// </summary>
        /// <typeparam name="T">Type for the service.</typeparam>
        /// <returns>The service instace.</returns>
        public static T? GetService<T>()
            where T : class
            => EvteRiaServiceProvider?.GetService(typeof(T)) as T;

        /// <summary>
        /// Gets a service of the specified type from the service provider.
        /// </summary>
        /// <param name="type">Type for the service.</param>
        /// <returns>The service instace.</returns>
        public static object? GetService(Type type)
            => EvteRiaServiceProvider?.GetService(type);
        #endregion

        #region App Events
        /// <summary>
        /// Resolving MainWindow also constructs whatever the container injects into it; if the
        /// provider is null, nothing is shown and the null-conditional call skips the theme
        /// refresh.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Get the MainWindow instance with the injected ViewModel.
            MainWindow? mainWindow = EvteRiaServiceProvider?.GetService<MainWindow>();
            if (mainWindow != null)
                mainWindow.Show();

            mainWindow?.RefreshTheme(); //must be placed after mainWindow.Show();
        }


        /// <summary>
        /// Runs the database log, clipboard copy and email before the message box, so those steps
        /// are done before the user is asked to acknowledge. The log is written only when the
        /// registered IDataContextEvteRia is the concrete DataContextEvteRiaForLocal; when no data
        /// context was registered, the pattern match fails and that step is skipped.
        /// </summary>
        private static void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            //record the exception into database
            if (GetService<IDataContextEvteRia>() is DataContextEvteRiaForLocal dbContextLocal)
                dbContextLocal?.RecordFatalExceptionLog(e.Exception);

            // Exception.ToString includes the type, message, stack trace and inner exceptions, and
            // this full text goes to the clipboard, the email and the end of the dialog.
            string strFullErrorMsg = e.Exception.ToString();

            // Null when the view model cannot be resolved, and that null is passed on to the email
            // call as it is.
            string? instrumentInformation = GetService<MainWindowViewModel>()?.GetInstrumentInformation();

            // The banner text is used only for the dialog; the clipboard and the email receive the
            // bare exception text without it.
            string message = "===================================\n" +
                             "A fatal exception just occurred:\n" +
                             $"{AppTools.AppNameForDisplay} is not able/stable to continue.\n\n" +
                             $"The following information is helpful for Syrelor Support and your IT helpdesk to locate the reason of this issue.\n" +
                             "===================================\n\n" +
                             $"Detailed Information: (This information has been also sent to system clipboard and {AppTools.AppNameForDisplay} log)\n\n"
                             + strFullErrorMsg;

            //send the exception's error message for future trouble-shooting.
            Clipboard.SetText(strFullErrorMsg);
            AppTools.SendEmailToTechSupport(instrumentInformation, strFullErrorMsg);

            MessageBox.Show(message, "Fatal Exception", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        #endregion

        #region Reusable view and view model types.
        /// <summary>
        /// Types of the reusable views.
        /// </summary>
        internal static List<Type> ReusableViewList
        {
            // Builds a new list on every read. ConfigureServices enumerates it once and registers
            // each type as a singleton, so each dialog view is created once per provider and then
            // reused. Adding a view here is enough to make it resolvable, but the type must have a
            // constructor the container can satisfy, or resolution fails when the view is first
            // requested.
            get
            {
                List<Type> viewTypeList =
                [
                    typeof(EPA_MethodSettingsView),
                    typeof(ChangeCustomNameTagView),
                    typeof(ETF_ETFX_EditorView),
                    typeof(ETF_ETFX_ShiftTimeEditingView),
                    typeof(CreateNewWorksheetView),
                    typeof(StartRunWorksheetView),
                    typeof(EEPROMSettingsView),
                    typeof(IdleSettingsView),
                    typeof(RenameWorksheetView),
                    typeof(FlushProcessView),
                    typeof(SampleRowDetailsAndAD12View),
                    typeof(SampleRowPeaksWithEvteRiaChartForWPFView),
                    typeof(SequenceRunningDetailsView),
                    typeof(InsertSamplePatternView),
                    typeof(ShowStandardCurveView),
                    typeof(AutoSamplerNeedleDownHeightSettingView),
                    typeof(InsertSampleRowsView),
                    typeof(ShowSequenceStringOutView),
                    typeof(AutoSamplerRackTypeSettingsView),
                    typeof(NamingSamplePatternBeforeSavingView),
                    typeof(UpdatePeakDetectingParametersForWorksheetView),
                    typeof(ChooseTargetMethodToImportWorksheetView),
                    typeof(AutoSamplerRackPickerWPFView),
                    typeof(ChooseTargetMethodToExportView),
                    typeof(LampWizard2600View),
                    typeof(LampAndDetectorSetup2700View),
                    typeof(LampAndDetectorSetup2600HmiView),
                    typeof(ShowQC_QA_ChartView),
                    typeof(UpdateFlushParametersForWorksheetView),
                    typeof(ShowAuditRecordsView),
                    typeof(CheckForUpdateView),
                    typeof(ChangelogView),
                    typeof(BatchPrintingPeakOfMultipleSampleRowsView),
                    typeof(UpdateSerialNumberView),
                    typeof(HardwareTestingView),
                    typeof(CustomSampleNamePrefixEditorView),
                    typeof(ImportCalibrationView),
                    typeof(ShowQcWarningWithPopupWindowView),
                    typeof(RegisterSoftwareAndInstrumentView),
                    typeof(ShowWaterAlarmView),
                    typeof(Calibrate4X6RackForAIM3300View),
                ];

                return viewTypeList;
            }
        }

        /// <summary>
        /// View models are registered the same way as the views above, so, for example,
        /// GetService&lt;MainWindowViewModel&gt;() in the fatal-exception handler returns the one
        /// shared instance held by the container. A view model missing from this list cannot be
        /// resolved through GetService.
        /// </summary>
        internal static List<Type> ReusableViewModelList
        {
            get
            {
                List<Type> viewModelTypeList =
                [
                    typeof(MainWindowViewModel),
                    typeof(AutoSamplerRackPickerWPFViewModel),
                    typeof(EPA_MethodSettingsViewModel),
                    typeof(ChangeCustomNameTagViewModel),
                    typeof(ETF_ETFX_EditorViewModel),
                    typeof(CreateNewWorksheetViewModel),
                    typeof(StartRunWorksheetViewModel),
                    typeof(EEPROMSettingsViewModel),
                    typeof(IdleSettingsViewModel),
                    typeof(UpdateSerialNumberViewModel),
                    typeof(HardwareTestingViewModel),
                    typeof(UC_TasksPanelViewModel),
                    typeof(Calibrate4X6RackForAIM3300ViewModel),
                ];

                return viewModelTypeList;
            }
        }


        #endregion
    }

    /// <summary>
    /// Class for configuring services.
    /// </summary>
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Extension method: Configures services for the application.
        /// </summary>
        /// <param name="services">The service collection.</param>
        public static void ConfigureServices(this IServiceCollection services)
        {
            // MainWindow is also a singleton, so Application_Startup and any later lookup get the
            // same window object.
            services.AddSingleton<Views.MainWindow>();

            //add reusable dialog views.
            foreach (Type viewType in App.ReusableViewList)
                services.AddSingleton(viewType, viewType);

            //add reusable dialog view models.
            foreach (Type viewModelType in App.ReusableViewModelList)
                services.AddSingleton(viewModelType, viewModelType);

            // Created eagerly and registered as an existing instance, so the container hands out
            // this object instead of constructing its own.
            Device26002700 device26002700 = new Device26002700();
            services.AddSingleton(device26002700);

            // The logger is created before the data context because the context receives a logger
            // obtained from it for its own type.
            WelmeTia.Logging.WelmeTiaLogger welmeTiaLogger =
                WelmeTia.Logging.WelmeTiaLogger.Create(AppTools.LogsRootPath);
            // Create signals failure by returning null, with the reason in errMsg, which is read
            // only in the null branch below.
            DataContextEvteRiaForLocal? dbContext = DataContextEvteRiaForLocal.Create(AppTools.RootPathOfSavingDataOfEvteRia, welmeTiaLogger.GetLogger(typeof(DataContextEvteRiaForLocal)), out string errMsg);
            // Registered whether or not the data context opened.
            services.AddSingleton(welmeTiaLogger);

            // Shutdown only requests that the application end and does not return from this
            // method, so the rest of ConfigureServices and the provider build still run; the null
            // check below keeps a null instance out of the container.
            if (dbContext is null)
            {
                //show error message
                MessageBox.Show(errMsg, "Fatal Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                //exit app
                Application.Current.Shutdown();
            }

            // When the store could not be opened, nothing is registered, and
            // GetService<IDataContextEvteRia>() returns null.
            if (dbContext is not null)
                services.AddSingleton<IDataContextEvteRia>(dbContext);
        }
    }
}
