/*
 * Shows a modal dialog prefilled with a worksheet's file name minus its extension, then builds a
 * new full path from whatever name the user leaves in the box. ShowAndRenameWorksheet applies the
 * theme, fills the text box and blocks on ShowDialog; Ok_Click or Cancel_Click set IsChangedName,
 * which the method returns once the dialog ends. Closing is turned into Hide unless the app is
 * exiting, so one window instance serves repeated calls.
 */
using System.IO;
using System.Windows;
using System.ComponentModel;
using WelmeTia.Utilities;
using EvteRia.Utilities;

namespace EvteRia.Views;

public partial class RenameWorksheetView
{
    public RenameWorksheetView()
    {
        InitializeComponent();
    }
    
    #region Properties

    private bool IsChangedName { get; set; }

    #endregion
    
    #region Private methods
    
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        SwitchTheme(CurrentTheme);
        fileNameTextBox.MaxLength = AppTools.MaxLengthOfWorksheetName;
    }

    #endregion
    
    #region Public methods

    public bool ShowAndRenameWorksheet(string currentTheme, string oldFilePath, out string newFilePath)
    {
        // Reset on every call because the window is reused, so an earlier OK cannot leak into this
        // result.
        IsChangedName = false;

        var themeChanged = !CurrentTheme.Equals(currentTheme);
        CurrentTheme = currentTheme;

        // When the window is not loaded yet, OnLoaded applies the theme instead.
        if (IsLoaded && themeChanged)
        {
            SwitchTheme(CurrentTheme);
        }

        var fileName = Path.GetFileName(oldFilePath);
        var oldFilenameWithoutExt = Path.GetFileNameWithoutExtension(oldFilePath);
        // Strips the file name to leave the directory with its trailing separator, e.g.
        // "C:\ws\a.x" becomes "C:\ws\".
        var path = oldFilePath.Replace(fileName, "");
        fileNameTextBox.Text = oldFilenameWithoutExt;

        ShowDialog();

        //new file name
        var newFileName = SystemTools.ReplaceInvalidCharsForPathAndFilename(fileNameTextBox.Text.Trim(), '_');
        // Computed even after Cancel, so callers must check the return value; the trimmed text has
        // invalid characters replaced with '_' and the worksheet extension appended.
        newFilePath = Path.Combine(path, newFileName + "." + AppTools.ExtensionOfWorksheet);

        return IsChangedName;
    }
    
    #endregion

    #region Events
    
    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        IsChangedName = false;
        DialogResult = false;
    }

    private void Ok_Click(object sender, RoutedEventArgs e)
    {
        // Blank or whitespace-only input keeps the dialog open and returns focus to the box.
        if (string.IsNullOrWhiteSpace(fileNameTextBox.Text.Trim()))
        {
            MessageBox.Show(
                this, 
                "Worksheet name cannot be empty, please input it again.",
                "Empty Worksheet Name",
                MessageBoxButton.OK, 
                MessageBoxImage.Warning);
            
            fileNameTextBox.Focus();
            return;
        }
        
        IsChangedName = true;
        DialogResult = true;
    }
    
    private void OnClosing(object sender, CancelEventArgs e)
    {
        if (!IsExitAppClosing)
        {
            // Cancelling the close and hiding keeps the instance alive for the next call; a
            // title-bar close leaves IsChangedName false.
            e.Cancel = true;

            Hide();
        }
    }
    #endregion
}
