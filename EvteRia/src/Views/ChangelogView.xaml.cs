/*
 * Shows release notes in a modal window, building a flow document from
 * Changelog.CurrentChangeLogs. Each release becomes two paragraphs: a bold underlined heading with
 * version and release date, and an indented block of its change entries. The document is built
 * once per window instance. Later calls to ShowChangelog only switch the theme and show it again,
 * because closing just hides the window.
 */
using System.Windows;
using System.Windows.Documents;
using System.Text;
using EvteRia.Model;
using EvteRia.ViewModel;
using WelmeTia.Utilities;
using System.Windows.Controls;

namespace EvteRia.Views;

#region Release Notes

/// <summary>
/// Interaction logic for ChangelogView.xaml
/// </summary>
public partial class ChangelogView : BaseView
{
    /// <summary>
    /// Two points larger than the trace information font, for example 12 becomes 14.
    /// </summary>
    public int ChangelogFontSize => BaseViewModel.TraceInformationFontSize + 2;

    public string ChangelogFontFamily => BaseViewModel.TraceInformationFontFamily;

    public int ChangelogParagraphMargin => BaseViewModel.TraceInformationParagraphMargin;

    /// <summary>
    /// Margin as a comma-separated string, intended for a XAML binding.
    /// </summary>
    public string ChangelogMargin { get; } = "5, 5, 5, 5";

    public ChangelogView()
    {
        InitializeComponent();
    }

    #region Show Release Notes

    public void ShowChangelog(string currentTheme)
    {
        //Switching theme & set UI if it has been loaded.
        bool themeChanged = !CurrentTheme.Equals(currentTheme);
        CurrentTheme = currentTheme;
        if (IsLoaded && themeChanged)
        {
            SwitchTheme(CurrentTheme);
        }

        //Init change logs.
        InitChangeLogs();

        //Show window
        ShowDialog();
    }

    /// <summary>
	/// Has the Change Log Initialized on the Flow Document.
	/// </summary>
	private bool initializedChangeLogs { get; set; }

	/// <summary>
	/// Initialize log list for the Changelog flow document.
	/// </summary>
	private void InitChangeLogs()
    {
        Changelog? changelog = Changelog.CurrentChangeLogs;
        // The flag stops reopening from appending duplicate paragraphs. A null or empty list
        // returns before the flag is set, so a later showing tries again.
        if (initializedChangeLogs || changelog == null || changelog.ReleaseList == null || changelog.ReleaseList.Count < 1)
        {
            return;
        }

        for (int i = 0; i < changelog.ReleaseList.Count; i++)
        {
            ChangeLogItem? item = changelog.ReleaseList[i];
            // Null entries in the release list are skipped without adding anything.
            if (item != null)
            {
                string changeLogVersion = item.Version.ToString();
                string changeLogDate = SystemTools.LogDate_DT(item.ReleaseDate.DateTime);
                List<string> changeLogContent = item.ChangeList;

                // The heading has zero margin so it sits directly above its content paragraph.
                Paragraph versionParagraph = new(new Run($"Version: {changeLogVersion} ({changeLogDate})"))
                {
                    FontWeight = FontWeights.Bold,
                    TextDecorations = System.Windows.TextDecorations.Underline,
                    Margin = new(0)
                };
                flowDocChangelog.Blocks.Add(versionParagraph);

                StringBuilder sb = new();
                // A null ChangeList leaves the content paragraph empty instead of throwing.
                for (int j = 0; changeLogContent != null && j < changeLogContent.Count; j++)
                {
                    // Each entry is indented by four spaces on its own line, for example entries A
                    // and B give "    A" and "    B" followed by line breaks.
                    sb.AppendLine($"    {changeLogContent[j]}");
                }

                Paragraph contentOfParagraph = new(new Run(sb.ToString()))
                {
                    Margin = new(ChangelogParagraphMargin)
                };
                flowDocChangelog.Blocks.Add(contentOfParagraph);
            }
        }

        // Set only after every release has been added.
        initializedChangeLogs = true;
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
