/*
 * Root binding source for localized UI text: one instance holds a localization object per panel,
 * view and menu and tracks the current language. Setting Language, or calling
 * ChangeCurrentThreadCulture, switches the culture of the calling thread only and then raises
 * PropertyChanged with an empty name, which WPF treats as all properties changed, so bindings read
 * every text again.
 */
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;


namespace EvteRia.Localization
{
    public class LocalizationResources : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as the constructing thread's culture name, so setting the language already active
        /// does nothing.
        /// </summary>
        private string _language = Thread.CurrentThread.CurrentCulture.Name;

        public event PropertyChangedEventHandler? PropertyChanged;


        public string Language
        {
            get
            {
                return this._language;
            }

            set
            {
                // The comparison is ordinal and case-sensitive, so setting "en-us" after "en-US"
                // still rebuilds the culture and raises the event.
                if (this._language != value)
                {
                    this._language = value;
                    CultureInfo ci = new CultureInfo(value);

                    // Setting both makes resource lookup and number and date formatting follow the
                    // same language.
                    Thread.CurrentThread.CurrentUICulture = ci;
                    Thread.CurrentThread.CurrentCulture = ci;

                    this.RaisePropertyChanged();
                }
            }
        }


        /// <summary>
        /// Null until an instance is built; while null, ChangeCurrentThreadCulture switches the
        /// culture but notifies nobody.
        /// </summary>
        public static LocalizationResources? Current { get; private set; }///Make the current instance available globally


        /// <summary>
        /// Unlike the Language setter it notifies even when the culture is unchanged, and it leaves
        /// _language as it was, so Language can then report a different name from the thread's
        /// culture.
        /// </summary>
        public static void ChangeCurrentThreadCulture(CultureInfo cultureInfo)
        {
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
            Thread.CurrentThread.CurrentCulture = cultureInfo;

            Current?.RaisePropertyChanged();
        }


        public LocalizationResources() 
        {
            // Each new instance replaces the previous one, so only the last one built gets
            // notified by ChangeCurrentThreadCulture.
            Current = this;
        }


        public void RaisePropertyChanged() 
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    
    
        /// <summary>
        /// Each of these is created once with the instance and never replaced; classes such as
        /// LocalizationSpreadsheetPanel read lang on every get, so the refresh lets bindings pick
        /// up new text.
        /// </summary>
        public LocalizationSpreadsheetPanel SpreadsheetPanel { get; }= new LocalizationSpreadsheetPanel();

        public LocalizationStatusPanel StatusPanel { get; } = new LocalizationStatusPanel();

        public LocalizationTasksPanel TasksPanel { get; } = new LocalizationTasksPanel();

        public LocalizationMenu Menu { get; } = new LocalizationMenu();

        public LocalizationToolBar ToolBar { get; } = new LocalizationToolBar();

        public LocalizationStatusBar StatusBar { get; } = new LocalizationStatusBar();

        public LocalizationDockingManager DockingManager { get; } = new LocalizationDockingManager();

        public LocalizationDebug Debug { get; } = new LocalizationDebug();

        public LocalizationCheckForUpdateView CheckForUpdate {  get; } = new LocalizationCheckForUpdateView();

        public LocalizationChangelogView Changelog { get; } = new LocalizationChangelogView();

        public LocalizationWorksheetPrintPreviewView WorksheetPrintPreviewView { get; } = new LocalizationWorksheetPrintPreviewView();

        public LocalizationConstant Constant { get; } = new LocalizationConstant();

        public LocalizationUpdateSerialNumberView UpdateSerialNumberView { get; } = new LocalizationUpdateSerialNumberView();

        public LocalizationAutoSamplerSettingsView AutoSamplerSettingsView { get; } = new LocalizationAutoSamplerSettingsView();

        public LocalizationAutoSamplerRackPickerView AutoSamplerRackPickerView { get; } = new LocalizationAutoSamplerRackPickerView();

        public LocalizationIdleSettingsView IdleSettingsView { get; } = new LocalizationIdleSettingsView();

        public LocalizationEEPROMSettingsView EEPROMSettingsView { get; } = new LocalizationEEPROMSettingsView();

        public LocalizationEPA_MethodSettingsView EPA_MethodSettingsView { get; } = new LocalizationEPA_MethodSettingsView();

        public LocalizationETF_ETFX_EditorView ETF_ETFX_EditorView { get; } = new LocalizationETF_ETFX_EditorView();

        public LocalizationChangeCustomNameTagView ChangeCustomNameTagView { get; } = new LocalizationChangeCustomNameTagView();

        public LocalizationStartRunWorksheetView StartRunWorksheetView { get; } = new LocalizationStartRunWorksheetView();

        public LocalizationFlushProcessView FlushProcessView { get; } = new LocalizationFlushProcessView();

        public LocalizationSampleRowPeakAndAD12View SampleRowPeakAndAD12View { get; } = new LocalizationSampleRowPeakAndAD12View();

        public LocalizationShowSequenceStringOutView ShowSequenceStringOutView { get; } = new LocalizationShowSequenceStringOutView();
    }
}
