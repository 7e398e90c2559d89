/*
 * Lets the user rename the workstation's custom name tag in a modal dialog. OnLoaded fills the
 * text box from ChangeCustomNameTagViewModel. OkClicked checks the text, stores it trimmed back in
 * the view model and logs the change, while CancelClicked only logs. Both end the dialog through
 * DialogResult, and OnClosing then hides the window instead of closing it, unless the application
 * is exiting.
 */
using System.Windows;
using System.Windows.Controls;
using EvteRia.ViewModel;
using WelmeTia.Logging;

namespace EvteRia.Views;

#region Change Current Custom Name Tag

/// <summary>
/// Interaction logic for ChangeCustomNameTagView.xaml
/// </summary>
public partial class ChangeCustomNameTagView : BaseView
{
    /// <summary>
    /// DataContext is assigned before InitializeComponent, so the view model is already set when
    /// the XAML is built.
    /// </summary>
    public ChangeCustomNameTagView(ChangeCustomNameTagViewModel viewModel)
    {
        DataContext = viewModel;
        InitializeComponent();
    }

    #region Show Change Work Station Name Window

    /// <summary>
    /// Show window for changing work station name.
    /// </summary>
    public void ShowAndChangeWorkStationName(string currentTheme)
    {
        //Switching theme & set UI if it has been loaded.
        bool themeChanged = !CurrentTheme.Equals(currentTheme);
        CurrentTheme = currentTheme;
        if (IsLoaded && themeChanged)
        {
            SwitchTheme(CurrentTheme);
        }

        //We can change current work station name only.
        ShowDialog();
    }

    #endregion

    #region Events

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // The text box is filled from the view model directly, and the theme is switched only when
        // the expected view model is present.
        if (DataContext is ChangeCustomNameTagViewModel chooseMethodVM)
        {
            CustomNameTag.Text = chooseMethodVM.DefaultCustomNameTagOfWorkstation;
            SwitchTheme(CurrentTheme);
        }
    }

    private void OkClicked(object sender, RoutedEventArgs e)
    {
        if (DataContext is ChangeCustomNameTagViewModel viewModel)
        {
            // Empty or whitespace-only text is rejected and the dialog stays open, so the stored
            // name is never blank.
            if (string.IsNullOrWhiteSpace(CustomNameTag.Text))
            {
                MessageBox.Show(this, "Workstation Name cannot be empty or whitespaces.", "Empty Name", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            //Change current workstation name.
            viewModel.DefaultCustomNameTagOfWorkstation = CustomNameTag.Text.Trim();

            //Log changes.
            Logger?.GetLogger(typeof(ChangeCustomNameTagViewModel))?.INFO($"Changed current workstation name to: '{viewModel.DefaultCustomNameTagOfWorkstation}'.");

            // Reached only after a valid name was stored, for example "  Lab 2  " stored as "Lab
            // 2". Setting DialogResult ends ShowDialog.
            DialogResult = true;
        }
    }

    private void CancelClicked(object sender, RoutedEventArgs e)
    {
        if (DataContext is ChangeCustomNameTagViewModel viewModel)
        {
            //Log changes.
            Logger?.GetLogger(typeof(ChangeCustomNameTagViewModel))?.INFO($"Canceled change of the current workstation name: '{viewModel.DefaultCustomNameTagOfWorkstation}'.");
        }

        // The result is false even when the DataContext check failed and nothing was logged.
        DialogResult = false;
    }

    private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (!IsExitAppClosing)
        {
            e.Cancel = true;
            Hide();
        }
    }

    #endregion
}

#endregion
