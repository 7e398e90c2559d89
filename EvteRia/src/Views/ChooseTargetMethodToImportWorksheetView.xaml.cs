/*
 * Shows a modal list of methods by their combined names and hands back the unique and friendly
 * name of the one the user picks. ShowAndChooseTargetMethod stores the list and applies the theme.
 * It raises change notices so the bindings reread MethodNameList and SelectedIndex, then blocks in
 * ShowDialog. OkClicked clears IsCanceled and closes. OnClosing cancels every close and hides
 * instead unless IsExitAppClosing is set, so one instance can be shown again.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using Syncfusion.Windows.Tools.Controls;
using Syncfusion.UI.Xaml.Grid;
using WelmeTia.Devices.EvteRia;

namespace EvteRia.Views;

public partial class ChooseTargetMethodToImportWorksheetView : BaseView
{
    public ChooseTargetMethodToImportWorksheetView()
    {
        this.InitializeComponent();
    }

    ObservableCollection<EPA_Method>? MethodList { get; set; }
    /// <summary>
    /// Builds a new collection on every read, one entry per method in list order, with an empty
    /// string for a null CombinedName, so positions line up with SelectedIndex.
    /// </summary>
    public ObservableCollection<string> MethodNameList
    {
        get
        {
            ObservableCollection<string> result = new();
            if (this.MethodList is not null)
            {
                foreach (EPA_Method method in this.MethodList)
                {
                    result.Add(method.CombinedName ?? "");
                }
            }
            return result;
        }
    }
    public int SelectedIndex { get; set; } = 0;

    public void ShowAndChooseTargetMethod(
        string currentTheme, 
        ObservableCollection<EPA_Method> methodList, 
        out string targetMethodUniqueName, 
        out string targetMethodFriendlyName)
    {
        targetMethodUniqueName = string.Empty;
        targetMethodFriendlyName = string.Empty;

        // A null list returns at once with both names empty, and the window is never shown.
        if (methodList is null)
        {
            return;
        }

        this.MethodList = methodList;
        //----------------------------------------------
        // Theme
        bool themeChanged = !this.CurrentTheme.Equals(currentTheme);
        this.CurrentTheme = currentTheme;
        // Before the first load the theme is only stored; OnLoaded applies it.
        if (this.IsLoaded && themeChanged)
        {
            this.SwitchTheme(this.CurrentTheme);
        }
        //----------------------------------------------
        // Populate method list
        this.OnPropertyChanged(nameof(this.MethodNameList));
        this.SelectedIndex = 0;
        this.OnPropertyChanged(nameof(this.SelectedIndex));
        //----------------------------------------------
        // Show and input information
        IsCanceled = true;
        // IsCanceled was set to true just before this call and only OkClicked clears it, so any
        // other way of closing counts as a cancel.
        this.ShowDialog();
        //----------------------------------------------
        // Handle input result: closing with the window's close button chooses nothing
        if (!IsCanceled && this.IsSelectedIndexValid())
        {
            EPA_Method? method = this.MethodList?[this.SelectedIndex];
            if(method is not null)
            {
                targetMethodUniqueName = method.UniqueName;
                targetMethodFriendlyName = method.FriendlyName;
            }
            
        }
    }

    private bool IsSelectedIndexValid()
    {
        // For a list of 3 methods, indexes 0 to 2 pass; -1 or 3 fail.
        return (this.SelectedIndex > -1) && 
                (this.MethodList is not null) && 
                (this.SelectedIndex < this.MethodList.Count);
    }

    private bool IsCanceled { get; set; }

    private void OkClicked(object sender, RoutedEventArgs e)
    {
        IsCanceled = false;
        this.Close();
    }

    private void OnClosing(object sender, CancelEventArgs e)
    {
        if (!this.IsExitAppClosing)
        {
            e.Cancel = true;
            this.Hide();
        }
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        this.SwitchTheme(this.CurrentTheme);
    }
}
