/*
 * Shows a modal dialog that asks for a sample pattern name and returns the trimmed text and
 * whether the user cancelled. The caller uses ShowAndNamingSamplePatter, which clears the text
 * box, re-themes if needed, assumes a cancel, then blocks in ShowDialog. The OK and Cancel
 * handlers close the window and set the flag. OnClosing hides the window instead of destroying it,
 * so the same instance can be shown again.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvteRia.Views
{
    /// <summary>
    /// Interaction logic for NamingSamplePatternBeforeSavingView.xaml
    /// </summary>
    public partial class NamingSamplePatternBeforeSavingView : BaseView
    {
        private bool IsCancelling { get; set; } = false;
        public string SamplePatterName { get; set; } = string.Empty;

        public NamingSamplePatternBeforeSavingView()
        {
            InitializeComponent();
        }

        public void ShowAndNamingSamplePatter(string currentTheme,
                                              out string samplePatterName, out bool isCancelling)
        {
            sfTextBoxSamplePatterName.Text = string.Empty;

            var themeChanged = !CurrentTheme.Equals(currentTheme);
            CurrentTheme = currentTheme;
            if (this.IsLoaded && themeChanged)
            {
                this.SwitchTheme(CurrentTheme);
            }

            // Starts as true so that closing by any route other than the OK button, such as the
            // title bar, is reported as a cancel.
            IsCancelling = true;
            this.ShowDialog();

            samplePatterName = sfTextBoxSamplePatterName.Text.Trim();
            isCancelling = IsCancelling;
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.SwitchTheme(CurrentTheme);
        }

        private void OkClicked(object sender, RoutedEventArgs e)
        {
            this.Close();
            IsCancelling = false;
        }

        private void CancelClicked(object sender, RoutedEventArgs e)
        {
            this.Close();
            IsCancelling = true;
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // When close the form, hide it instead of disposing it
            if (!this.IsExitAppClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }
    }
}
