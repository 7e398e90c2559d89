/*
 * Serial-number dialog whose editing and result live in the injected UpdateSerialNumberViewModel.
 * ShowAndUpdateSerialNumber opens it only for a connected device, through the application
 * dispatcher. Afterwards it reads the view model's Result to report confirmation. Closing hides
 * the window, so the instance is reused.
 */
using Syncfusion.Licensing;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using EvteRia.ViewModel;
using WelmeTia.Devices;
using WelmeTia.Devices.EvteRia;
using Screen = System.Windows.Forms.Screen;

namespace EvteRia.Views
{
    /// <summary>
    /// UpdateSerialNumberView.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateSerialNumberView : BaseView
    {
        public UpdateSerialNumberView(UpdateSerialNumberViewModel viewModel)
        {
            this.DataContext = viewModel;

            this.InitializeComponent();
        }

        private Device26002700 CurrentDevice { get; set; }
        public bool ShowAndUpdateSerialNumber(Device26002700 device26002700, string currentTheme, out string extraInformation)
        {
            bool confirmed = false;
            extraInformation = string.Empty;
            this.CurrentDevice = device26002700;
            // With no device or a disconnected one, no dialog is shown and the method returns
            // false.
            if (this.CurrentDevice != null && this.CurrentDevice.IsInstrumentConnected())
            {
                bool themeChanged = !this.CurrentTheme.Equals(currentTheme);
                this.CurrentTheme = currentTheme;
                if (this.IsLoaded && themeChanged)
                {
                    this.SwitchTheme(this.CurrentTheme);
                }
                // Dispatcher.Invoke is synchronous, so Result is read only after the dialog has
                // closed.
                Application.Current.Dispatcher.Invoke(() => this.ShowDialog());

                // A DataContext that is not an UpdateSerialNumberViewModel counts as not
                // confirmed.
                confirmed = (this.DataContext as UpdateSerialNumberViewModel)?.Result ?? false;
            }

            return confirmed;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.SwitchTheme(this.CurrentTheme);
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (!this.IsExitAppClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }
    }
}
