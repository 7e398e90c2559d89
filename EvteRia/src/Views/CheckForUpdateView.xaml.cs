/*
 * Offers to download and run a newer installer from a modal dialog. ShowAndUpdateEvteRia stores
 * the URL, shows the prompt state and builds the version message. Ok_Click swaps to the
 * downloading state, awaits the download with a fresh cancellation token, and launches the saved
 * installer if the file exists. CancelDownloading_Click cancels that token. ClosedByCloseButton
 * works with OnClosing so that only the Ok and Cancel handlers can end the dialog.
 */
using System.Diagnostics;
using System.IO;
using System.Windows;
using EvteRia.Utilities;

namespace EvteRia.Views;

#region Check For Update

/// <summary>
/// Interaction logic for CheckForUpdateView.xaml
/// </summary>
public partial class CheckForUpdateView : BaseView
{
    /// <summary>
    /// These bound properties have plain setters, so the code raises OnPropertyChanged itself after
    /// changing them.
    /// </summary>
    public string UpdateInformation { get; set; } = string.Empty;

    public string NotDownloadingVisibility { get; set; } = string.Empty;

    public string DownloadingVisibility { get; set; } = string.Empty;

    public string DownloadUrl { get; set; } = string.Empty;

    /// <summary>
    /// Indicates that whether current window is closed by close button.
    /// </summary>
    private bool ClosedByCloseButton = true;

    public CheckForUpdateView()
    {
        InitializeComponent();
    }

    #region Events

    /// <summary>
    /// OnLoaded
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Applies the stored theme when the window first loads, covering the case where
        // ShowAndUpdateEvteRia switched CurrentTheme before the window existed.
        SwitchTheme(CurrentTheme);
    }

    #endregion

    #region Show Check For Update Window

    /// <summary>
    /// Cancellation token source.
    /// </summary>
    private CancellationTokenSource? CurrentCancellationTokenSource { get; set; }

    /// <summary>
    /// Show check for update window.
    /// </summary>    
    public void ShowAndUpdateEvteRia(string currentTheme, string newerVersion, string downloadUrl)
    {
        // Reset to true on every showing, so any close not started by the Ok or Cancel handlers is
        // refused by OnClosing.
        ClosedByCloseButton = true;
        DownloadUrl = downloadUrl;

        // Each showing starts on the prompt, even if an earlier run ended while downloading.
        SwitchVisibility(isDownloading: false);

        //Switching theme & set UI if it has been loaded.
        bool themeChanged = CurrentTheme.Equals(currentTheme) == false;
        CurrentTheme = currentTheme;
        // The theme is switched here only if the window is loaded and the theme changed; otherwise
        // OnLoaded applies it.
        if (IsLoaded && themeChanged)
        {
            SwitchTheme(CurrentTheme);
        }

        // Composed from AppTools values and the passed version, for example current 1.2 and newer
        // 1.3.
        UpdateInformation = $"A newer version of {AppTools.AppNameForDisplay} is available. \n\n" +
                            $"Current Version: {AppTools.CurrentAppVersion} \n" +
                            $"Newer Version: {newerVersion} \n\n" +
                            $"Would you like to download and install the newer version now ?";
        OnPropertyChanged(nameof(UpdateInformation));

        ShowDialog();
    }

    /// <summary>
    /// Switch downloading or not downloading visibilities.
    /// </summary>
    /// <param name="isDownloading"></param>
    private void SwitchVisibility(bool isDownloading)
    {
        if (isDownloading)
        {
            NotDownloadingVisibility = UIConstants.VisibilityCollapsed;
            DownloadingVisibility = UIConstants.VisibilityVisible;
        }
        else
        {
            NotDownloadingVisibility = UIConstants.VisibilityVisible;
            DownloadingVisibility = UIConstants.VisibilityCollapsed;
        }
        OnPropertyChanged(nameof(NotDownloadingVisibility));
        OnPropertyChanged(nameof(DownloadingVisibility));
    }

    #endregion

    #region Ok & Cancel

    /// <summary>
    ///  Call back function from bottom CloseButton.
    /// </summary>    
    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        // Cleared before DialogResult is set so that the close goes on to Hide instead of being
        // refused.
        ClosedByCloseButton = false;

        DialogResult = false;
    }

    private async void Ok_Click(object sender, RoutedEventArgs e)
    {
        //Init cancellation token.
        CurrentCancellationTokenSource = new();

        // Hides the prompt buttons and shows the downloading view before the await, so the user
        // can only cancel the download.
        SwitchVisibility(isDownloading: true);

        // A cancel through CancelDownloading_Click ends up here as the awaited result.
        bool downloaded = await AppTools.DownloadNewerVersionAsync(DownloadUrl, CurrentCancellationTokenSource.Token);
        // A successful download alone is not enough; the installer file must also exist at the
        // saved path.
        if (downloaded && File.Exists(AppTools.DownloadedInstallationSaveFilePath))
        {
            //Run installation file.
            ProcessStartInfo psi = new(AppTools.DownloadedInstallationSaveFilePath)
            {
                UseShellExecute = true,
                Verb = "open",
            };
            // Shell execution with the open verb lets the system handler run the installer.
            Process.Start(psi);
        }
        else
        {
            MessageBox.Show("Failed to download the newer version of EvteRia", "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        // DialogResult becomes false when the download failed or was cancelled, and true when it
        // succeeded, even if the file check failed.
        ClosedByCloseButton = false;
        DialogResult = downloaded;
    }

    private async void CancelDownloading_Click(object sender, RoutedEventArgs e)
    {
        if (CurrentCancellationTokenSource != null)
        {
            // Does nothing when Ok was never clicked, because no token source exists yet.
            await CurrentCancellationTokenSource.CancelAsync();
        }
    }

    #endregion

    #region On Closing

    private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // Refuses every close attempt while the flag is still true, such as the title bar close
        // button.
        if (ClosedByCloseButton)
        {
            e.Cancel = true;
            return;
        }

        // Unless the application is exiting, an allowed close is turned into Hide so the instance
        // can be shown again.
        if (!IsExitAppClosing)
        {
            e.Cancel = true;
            Hide();
        }
    }

    #endregion
}

#endregion
