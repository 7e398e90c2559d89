/*
 * Shows a modal editor bound to ETF_ETFX_EditorViewModel for a given device. On repeat showings,
 * ShowAndEdit_ETF_ETFX reapplies the theme and refreshes the method list itself; on the first
 * showing, OnLoaded does this. Closing stops any test run and, unless the app is exiting, hides
 * the window so the same instance can be shown again.
 */
using System.ComponentModel;
using System.Windows;
using EvteRia.ViewModel;
using WelmeTia.Devices;

namespace EvteRia.Views
{
    /// <summary>
    /// Interaction logic for ETF_ETFX_EditorView.xaml
    /// </summary>
    public partial class ETF_ETFX_EditorView : BaseView
    {
        public ETF_ETFX_EditorView(ETF_ETFX_EditorViewModel viewModel)
        {
            // DataContext is set before InitializeComponent so the bindings created from the XAML
            // already see the view model.
            DataContext = viewModel;
            InitializeComponent();
        }
        private Device26002700 currentDevice;
        public void ShowAndEdit_ETF_ETFX(Device26002700 device26002700, string currentTheme, out string extraInformation)
        {
            extraInformation = string.Empty;

            currentDevice =   device26002700;

            // The comparison must run before CurrentTheme is overwritten; otherwise the theme
            // would never count as changed.
            bool themeChanged = !this.CurrentTheme.Equals(currentTheme);

            this.CurrentTheme = currentTheme;

            // On the first showing IsLoaded is false, so OnLoaded handles theme and list setup
            // instead of this branch.
            if (this.IsLoaded)
            {
                //Load Content
                if (themeChanged)
                {
                    this.SwitchTheme(this.CurrentTheme);
                }

                if (this.DataContext is ETF_ETFX_EditorViewModel vm)
                {
                    vm.NotifyPropertyChangedFromView("CustomEPA_Method_FriendlyNameList_ForETF_ETFX_Editor");

                    comboBoxAdvEPA_MethodList.SelectedIndex = 0;
                }
            }

            this.ShowDialog();
        }


        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.SwitchTheme(this.CurrentTheme);

            if (this.DataContext is ETF_ETFX_EditorViewModel viewModel)
            {
                viewModel.CurrentChosenEPA_MethodForEditingETF_Index = 0;
                viewModel.NotifyPropertyChangedFromView("CustomEPA_Method_FriendlyNameList_ForETF_ETFX_Editor");

                comboBoxAdvEPA_MethodList.SelectedIndex = 0;
            }
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (DataContext is ETF_ETFX_EditorViewModel vm)
            {
                // The test run is stopped whether the window will be hidden or really closed.
                vm.SafeStopTestRun();
            }

            if (!this.IsExitAppClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }
    }
}
