/*
 * Runs a modal dialog that collects the options for starting a worksheet run and returns them as a
 * StartRunWorksheetParameters object. ShowAndSetStartRunWorksheetParameters resets the view
 * model's options and the row-range selectors, then blocks in ShowDialog. Afterwards it reads the
 * view model only if the OK handler set IsGoingToStarted. A close by other means becomes a hide
 * unless the application is exiting, so one instance serves repeated calls.
 */
using System.ComponentModel;
using System.Windows;
using WelmeTia.Devices.Sequence;
using WelmeTia.Devices.EvteRia;
using EvteRia.ViewModel;
using EvteRia.Model;
using EvteRia.Localization;

namespace EvteRia.Views;

/// <summary>
/// Interaction logic for StartRunWorksheetView.xaml
/// </summary>
public partial class StartRunWorksheetView : BaseView
{
    public StartRunWorksheetView(StartRunWorksheetViewModel viewModel)
    {
        DataContext = viewModel;
        InitializeComponent();
    }

    #region OnLoaded/OnClosed

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        SwitchTheme(CurrentTheme);
    }

    #endregion OnLoaded/OnClosed

    #region Property

    /// <summary>
    /// Set only by the OK and Cancel handlers and read after ShowDialog returns; it decides whether
    /// parameters are produced.
    /// </summary>
    private bool IsGoingToStarted { get; set; }

    #endregion Property

    #region Public Method

    /// <summary>
    /// Returns false, with parameters null, when the data context is not a
    /// StartRunWorksheetViewModel or the dialog is not confirmed with OK. Otherwise it returns true
    /// with a filled parameters object.
    /// </summary>
    public bool ShowAndSetStartRunWorksheetParameters(string currentTheme, out StartRunWorksheetParameters? parameters)
    {
        parameters = null;

        if (DataContext is not StartRunWorksheetViewModel viewModel)
            return false;

        // Cleared before each showing so that an OK from a previous call cannot carry over into
        // this one.
        IsGoingToStarted = false;

        // The theme is switched here only when the window is loaded and the theme differs; a
        // window that is not yet loaded applies it in OnLoaded.
        var themeChanged = !CurrentTheme.Equals(currentTheme);

        CurrentTheme = currentTheme;
        if (IsLoaded && themeChanged)
            SwitchTheme(CurrentTheme);

        viewModel.NotifyPropertyChangedFromView(nameof(viewModel.ListOfWorksheetItems));
        viewModel.NotifyPropertyChangedFromView(nameof(viewModel.ETF_ETFX_FileList));

        // Preselects the whole worksheet: with 5 items the range is 0 to 4. With an empty list the
        // last index becomes -1, which leaves that combo box with no selection.
        comboBoxFirstRow.SelectedIndex = 0;
        comboBoxLastRow.SelectedIndex = viewModel.ListOfWorksheetItems.Count - 1;

        // Each call resets the run options to the defaults: run from the first non-started row,
        // with no override of per-item ETF/ETFX settings. The notifications below make the bound
        // controls show these values.
        viewModel.IsOverriding_ETF_ETFX_Settings = false;
        viewModel.IsRunFromTheFirstNonStartedRow = true;
        viewModel.IsRunFromTheSelectedRow = false;
        viewModel.IsRunRowsInSelectedRange = false;

        viewModel.NotifyPropertyChangedFromView(nameof(viewModel.CleanETF));
        viewModel.NotifyPropertyChangedFromView(nameof(viewModel.SampleETF));

        viewModel.NotifyPropertyChangedFromView(nameof(viewModel.IsOverriding_ETF_ETFX_Settings));
        viewModel.NotifyPropertyChangedFromView(nameof(viewModel.IsRunFromTheFirstNonStartedRow));
        viewModel.NotifyPropertyChangedFromView(nameof(viewModel.IsRunFromTheSelectedRow));
        viewModel.NotifyPropertyChangedFromView(nameof(viewModel.IsRunRowsInSelectedRange));

        // Blocks until the dialog ends; IsGoingToStarted is true at this point only if OK was
        // clicked.
        ShowDialog();

        if (IsGoingToStarted)
        {
            parameters = new StartRunWorksheetParameters
            {
                SelectedRangeLow = viewModel.FirstIndexOfListOfWorksheetItems,
                SelectedRangeHigh = viewModel.LastIndexOfListOfWorksheetItems,
                Clean_ETF_ETFX_Filename = viewModel.CleanETF,
                Sample_ETF_ETFX_Filename = viewModel.SampleETF,
                OverrideWorksheetItem_ETF_ETFX_Settings = viewModel.IsOverriding_ETF_ETFX_Settings,
                IsFlushTriggerEnabled = viewModel.IsFlushTriggerEnabled,
                RunBehavior = viewModel.RunBehavior
            };
        }

        return IsGoingToStarted;
    }

    #endregion Public Method

    #region On Click

    /// <summary>
    /// The flag is set before DialogResult because assigning DialogResult ends the modal dialog,
    /// and ShowAndSetStartRunWorksheetParameters reads the flag after that.
    /// </summary>
    private void OnOk_Clicked(object? sender, RoutedEventArgs? e)
    {
        IsGoingToStarted = true;
        DialogResult = true;
    }

    private void OnCancel_Clicked(object? sender, RoutedEventArgs? e)
    {
        IsGoingToStarted = false;
        DialogResult = false;
    }

    #endregion On Click

    #region Cancel events

    private void OnClosing(object? sender, CancelEventArgs e)
    {
        if (!IsExitAppClosing)
        {
            e.Cancel = true;
            Hide();
        }
    }

    #endregion Cancel events
}
