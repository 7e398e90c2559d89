/*
 * Shows a topmost, modeless window with a water-alarm message and keeps the same window instance
 * for later alarms. ShowWaterAlarm stores the theme, fills in the message and shows the window.
 * The theme is applied at once if the window is already loaded, and by OnLoaded otherwise.
 * OnClosing turns a user close into a hide unless the application is exiting.
 */
using System.ComponentModel;
using System.Windows;

namespace EvteRia.Views;

/// <summary>
/// Interaction logic for ShowWaterAlarmView.xaml
/// </summary>
public partial class ShowWaterAlarmView : BaseView
{
    public ShowWaterAlarmView()
    {
        InitializeComponent();
    }

    #region Property

    /// <summary>
    /// Static font size (pixels)
    /// </summary>
    public int CurrentFontSize { get; } = 50;

    /// <summary>
    /// Current display water alarm information
    /// </summary>
    public string WaterAlarmInformation { get; set; } = string.Empty;

    #endregion Property

    #region OnLoaded/OnClosed

    /// <summary>
    /// Returns without showing anything when the theme is null or blank. A null or empty message is
    /// replaced by the default text, and the message is trimmed, so "  Leak  " is displayed as
    /// "Leak".
    /// </summary>
    public void ShowWaterAlarm(string currentTheme, string waterAlarmInformation)
    {
        if (string.IsNullOrWhiteSpace(currentTheme))
            return;

        var themeChanged = !CurrentTheme.Equals(currentTheme);

        CurrentTheme = currentTheme;
        if (IsLoaded && themeChanged)
            SwitchTheme(CurrentTheme);

        if (string.IsNullOrEmpty(waterAlarmInformation))
            waterAlarmInformation = "Water detected in the system, the system has halted!";

        WaterAlarmInformation = waterAlarmInformation.Trim();
        OnPropertyChanged(nameof(WaterAlarmInformation));
        OnPropertyChanged(nameof(CurrentFontSize));

        Topmost = true;
        Show();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        SwitchTheme(CurrentTheme);
    }

    /// <summary>
    /// Cancelling the close and hiding the window keeps it reusable for the next ShowWaterAlarm
    /// call; the window really closes only when the application is exiting.
    /// </summary>
    private void OnClosing(object? sender, CancelEventArgs e)
    {
        if (!IsExitAppClosing)
        {
            e.Cancel = true;
            Hide();
        }
    }

    #endregion OnLoaded/OnClosed
}
