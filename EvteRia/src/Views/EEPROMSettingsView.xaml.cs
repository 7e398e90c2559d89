/*
 * Shows the EEPROM settings of a connected instrument in a modal dialog and reports whether the
 * user confirmed with OK. ShowAndChangeEEPROMSettings stores the device and applies the theme. It
 * asks the view model to raise change notices for both settings objects and the per-instrument
 * visibility flags, so the bindings reread them, then calls ShowDialog. The OK and Cancel handlers
 * set the result field that is returned.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using Syncfusion.Windows.PropertyGrid;
using Syncfusion.Windows.Tools.Controls;
using WelmeTia.Devices;
using EvteRia.ViewModel;

namespace EvteRia.Views;

public partial class EEPROMSettingsView : BaseView
{
    private WelmeTia.Devices.Device26002700? currentDevice;
    private bool result;

    public EEPROMSettingsView(EEPROMSettingsViewModel viewModel)
    {
        this.DataContext = viewModel;
        this.InitializeComponent();
    }

    public bool ShowAndChangeEEPROMSettings(
        WelmeTia.Devices.Device26002700? device26002700, 
        string currentTheme, 
        out string extraInformation)
    {
        // result is reset on each call. With a null or disconnected device the window is not shown
        // and false is returned. extraInformation is left empty on every path.
        this.result = false;
        extraInformation = string.Empty;
        this.currentDevice = device26002700;
        if(this.currentDevice is not null && this.currentDevice.IsInstrumentConnected())
        {
            //--------------------------------------------------------------- 
            // Theme
            bool themeChanged = !this.CurrentTheme.Equals(currentTheme);
            this.CurrentTheme = currentTheme;
            if (this.IsLoaded && themeChanged)
            {
                this.SwitchTheme(this.CurrentTheme);
            }
            //--------------------------------------------------------------- 
            // If using MVVM, notification can be done in this way
            // Get settings
            if (this.DataContext is EEPROMSettingsViewModel viewModel)
            {
                viewModel.NotifyPropertyChangedFromView(nameof(viewModel.CurrentLegacy2600Or2600HEEPROMSettings));
                viewModel.NotifyPropertyChangedFromView(nameof(viewModel.Current2700EEPROMSettings));
                viewModel.NotifyPropertyChangedFromView(nameof(viewModel.VisibilityForInstrumentLegacy2600));
                viewModel.NotifyPropertyChangedFromView(nameof(viewModel.VisibilityForInstrumentLegacy2600or2600HMI));
                viewModel.NotifyPropertyChangedFromView(nameof(viewModel.VisibilityForInstrument2600HMI));
                viewModel.NotifyPropertyChangedFromView(nameof(viewModel.VisibilityForInstrument2700));
            }
            //---------------------------------------------------------------
            // Show and get information
            this.ShowDialog();
        }
        return this.result;
        
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        this.SwitchTheme(this.CurrentTheme);
    }

    private void OnClosing(object sender, CancelEventArgs e)
    {
        // Closing is canceled and the window hidden unless IsExitAppClosing is set, so the same
        // window can be shown again.
        if (!this.IsExitAppClosing)
        {
            e.Cancel = true;
            this.Hide();
        }
    }

    private void ButtonOk_Click(object sender, RoutedEventArgs e)
    {
        // Setting DialogResult asks the modal window to close; the caller gets the result field,
        // not DialogResult, so both are set together.
        this.result = true;
        this.DialogResult = true;
    }

    private void ButtonCancel_Click(object sender, RoutedEventArgs e)
    {
        this.result = false;
        this.DialogResult = false;
    }
}
