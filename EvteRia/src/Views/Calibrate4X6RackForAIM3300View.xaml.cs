/*
 * Shows a modal dialog for calibrating the corner positions of a 4X6 rack for AIM3300, working on
 * the Calibrate4X6RackForAIM3300ViewModel passed to the constructor. Before each showing it copies
 * the current A1, A4, A21 and A24 coordinates into the editable positions and clears their saved
 * flags. Closing only hides the window, so later calls reuse the same instance.
 */
using System.Windows;
using System.Windows.Controls;
using EvteRia.ViewModel;

namespace EvteRia.Views;

#region Calibrate 4X6 Rack For AIM 3300

/// <summary>
/// Interaction logic for Calibrate4X6RackForAIM3300View.xaml
/// </summary>
public partial class Calibrate4X6RackForAIM3300View : BaseView
{
    public Calibrate4X6RackForAIM3300View(Calibrate4X6RackForAIM3300ViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }

    #region Show Calibrate 4X6 Rack for AIM 3300 Window

    /// <summary>
    /// Show window for calibrating 4X6 rack position for AIM3300.
    /// </summary>
    public void ShowAndCalibrate4X6RackForAIM3300(string currentTheme)
    {
        // Without the expected view model the dialog is not shown at all.
        if (DataContext is not Calibrate4X6RackForAIM3300ViewModel viewModel)
        {
            return;
        }

        //Init recorded positions using default record for 4X6 rack position for AIM3300.
        viewModel.A1Position.X = viewModel.CurrentX_Position_A1_For4X6_AIM;
        // The same X and Y copying is repeated for the other three corners, so every showing
        // starts from the current values rather than from earlier unsaved edits.
        viewModel.A1Position.Y = viewModel.CurrentY_Position_A1_For4X6_AIM;

        viewModel.A4Position.X = viewModel.CurrentX_Position_A4_For4X6_AIM;
        viewModel.A4Position.Y = viewModel.CurrentY_Position_A4_For4X6_AIM;

        viewModel.A21Position.X = viewModel.CurrentX_Position_A21_For4X6_AIM;
        viewModel.A21Position.Y = viewModel.CurrentY_Position_A21_For4X6_AIM;

        viewModel.A24Position.X = viewModel.CurrentX_Position_A24_For4X6_AIM;
        viewModel.A24Position.Y = viewModel.CurrentY_Position_A24_For4X6_AIM;

        // No corner counts as saved when the dialog opens.
        viewModel.IsA1PositionSaved = false;
        viewModel.IsA4PositionSaved = false;
        viewModel.IsA21PositionSaved = false;
        viewModel.IsA24PositionSaved = false;

        // The move step is reset to 1 mm on every showing.
        viewModel.IsMoveStep_1_mm = true;

        //Switching theme & set UI if it has been loaded.
        bool themeChanged = !CurrentTheme.Equals(currentTheme);
        CurrentTheme = currentTheme;
        // The theme is applied here only if the window is already loaded and the theme changed;
        // otherwise OnLoaded applies CurrentTheme.
        if (IsLoaded && themeChanged)
        {
            SwitchTheme(CurrentTheme);
        }

        // Blocks until the dialog is hidden or closed.
        ShowDialog();
    }

    #endregion

    #region Events

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        SwitchTheme(CurrentTheme);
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
