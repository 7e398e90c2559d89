/*
 * Asks the user for a time shift in a modal dialog and reports whether OK was pressed. Each call
 * resets the text box to "0", blocks in ShowDialog, and then returns ShiftedTime through the out
 * parameter. Closing is turned into hiding, so one instance serves every call.
 */
using System.ComponentModel;
using System.Windows;
using EvteRia.ViewModel;

namespace EvteRia.Views
{
    /// <summary>
    /// ETF_ETFX_ShiftTimeEditingView.xaml 的交互逻辑
    /// </summary>
    public partial class ETF_ETFX_ShiftTimeEditingView : BaseView
    {

        public ETF_ETFX_ShiftTimeEditingView(ETF_ETFX_EditorViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
        public int ShiftedTime { get; set;}
        bool IsChanged = false;
        public bool ShowAndEdit_ShiftTime(string currentTheme, 
                                                out int shiftedTime)
        {
            // This is reset on every call, so an OK from an earlier showing cannot leak into this
            // result; closing by the window button leaves it false.
            IsChanged = false;

            bool themeChanged = !this.CurrentTheme.Equals(currentTheme);

            this.CurrentTheme = currentTheme;

            //Load Content
            if (this.IsLoaded)
            {
                if (themeChanged)
                {
                    this.SwitchTheme(this.CurrentTheme);
                }
            }

            // Each opening starts at 0.
            this.TextBoxShiftedTime.Text = "0";
            this.ShowDialog();

            // shiftedTime is filled on every path, including Cancel, so only the return value
            // tells the caller whether the value was confirmed.
            shiftedTime= this.ShiftedTime;
            return IsChanged;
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

        private void OnOkClicked(object sender, RoutedEventArgs e)
        {
            IsChanged = true;
            DialogResult = true;
        }

        private void OnCancelClicked(object sender, RoutedEventArgs e)
        {
            IsChanged = false;
            DialogResult = false;
        }
    }
}
