/*
 * Modal dialog for editing flush settings. ShowAndUpdateFlushParameters clones the given settings
 * into UpdatingParameters for the bindings and shows the window. On return it hands back a clone
 * of the edited copy and reports whether OK was pressed. Closing is turned into hiding, so the
 * same instance is reused across calls.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using EvteRia.ViewModel;
using WelmeTia.Devices.EvteRia;


namespace EvteRia.Views
{
    /// <summary>
    /// Logic for UpdateFlushParametersForWorksheetView.xaml
    /// </summary>
    public partial class UpdateFlushParametersForWorksheetView : BaseView
    {

        public UpdateFlushParametersForWorksheetView()
        {
            InitializeComponent();
        }
        private bool isCanceled { get; set; }
        public OldQC_SystemFlushSettings UpdatingParameters { get; set; }
        public bool ShowAndUpdateFlushParameters(
            string currentTheme, 
            OldQC_SystemFlushSettings currentPara,
            out OldQC_SystemFlushSettings updatedPara)
        {
            updatedPara = null;
            if (currentPara==null)
            {
                currentPara = new OldQC_SystemFlushSettings();
            }
            // The dialog edits a clone, so the caller's object stays unchanged on cancel; a null
            // input is first replaced with default settings.
            this.UpdatingParameters = (OldQC_SystemFlushSettings)currentPara.Clone();

            bool themeChanged = !this.CurrentTheme.Equals(currentTheme);
            this.CurrentTheme = currentTheme;
            if (this.IsLoaded && themeChanged)
            {
                this.SwitchTheme(this.CurrentTheme);
            }
            // Starts out as cancelled; only OkClicked clears it, so any other way of closing
            // returns false.
            isCanceled = true;


            this.OnPropertyChanged("UpdatingParameters");

            this.ShowDialog();

			// updatedPara is filled even after a cancel, so callers use the return value to tell
			// OK from cancel.
			if(this.UpdatingParameters!=null)
			{
                updatedPara = (OldQC_SystemFlushSettings)this.UpdatingParameters.Clone();
			}

            return !isCanceled;
        }

        /// <summary>
        /// Unless the app is exiting, the close is cancelled and the window hidden, which ends
        /// ShowDialog and keeps the instance for the next call.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (!this.IsExitAppClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        private void OkClicked(object sender, RoutedEventArgs e)
        {
            if (this.UpdatingParameters != null)
            {
                isCanceled = false;
            }

            this.Close();
        }

        private void CancelClicked(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.SwitchTheme(this.CurrentTheme);
        }

    }
}
