using System.Collections.ObjectModel;
using System.Windows;
using WelmeTia.Devices.EvteRia;

namespace EvteRia.Views;

#region Choose Target Method to Export

/// <summary>
/// Interaction logic for ChooseTargetMethodToExportView.xaml
/// </summary>
public partial class ChooseTargetMethodToExportView : BaseView
{
    public ChooseTargetMethodToExportView()
    {
        InitializeComponent();
    }
    /// <summary>
    /// The source list of AIM3300 methods.
    /// </summary>
    private ObservableCollection<EPA_Method> MethodList { get; set; }

    /// <summary>
    /// Method name list for combo bottom.
    /// </summary>
    public ObservableCollection<string> MethodNameList
    {
        get
        {
            ObservableCollection<string> methodNameList = [];
            if (MethodList != null)
            {
                foreach (EPA_Method item in MethodList)
                {
                    methodNameList.Add(item.CombinedName ?? "");
                }
            }
            return methodNameList;
        }
    }

    /// <summary>
    /// The selected target AIM3300 method.
    /// </summary>
    public int SelectedIndex { get; set; }

    /// <summary>
    /// Indicates that whether user canceled current choosing procedure.
    /// </summary>
    private bool IsCanceled { get; set; }

    #region Show Window

    /// <summary>
    /// Show window for choosing target method.
    /// </summary>
    /// <param name="currentTheme"></param>
    /// <param name="methodList"></param>
    /// <param name="targetMethodUniqueName"></param>
    /// <param name="targetMethodFriendlyName"></param>
    /// <param name="isCanceled"></param>
    public void ShowAndChooseTargetMethod(string currentTheme, ObservableCollection<EPA_Method> methodList, out string targetMethodUniqueName, out string targetMethodFriendlyName, out bool isCanceled)
    {
        //Init.
        targetMethodUniqueName = string.Empty;
        targetMethodFriendlyName = string.Empty;
        isCanceled = true;

        //Check paramaters
        if (methodList == null)
        {
            return;
        }

        //Set method list to bind for Methods ComboBox.
        SelectedIndex = 0;
        MethodList = methodList;

        //Switching theme & set UI if it has been loaded.
        bool themeChanged = !CurrentTheme.Equals(currentTheme);
        CurrentTheme = currentTheme;
        if (IsLoaded && themeChanged)
        {
            SwitchTheme(CurrentTheme);
        }

        OnPropertyChanged(nameof(MethodNameList));
        OnPropertyChanged(nameof(SelectedIndex));

        IsCanceled = true;
        ShowDialog();

        isCanceled = IsCanceled;
        if (SelectedIndex > -1 && SelectedIndex < MethodList.Count)
        {
            //Set out parameters.
            EPA_Method? eM = MethodList[SelectedIndex];
            if (eM != null)
            {
                targetMethodUniqueName = eM.UniqueName;
                targetMethodFriendlyName = eM.FriendlyName;
            }
        }
    }

    #endregion

    #region Events

    private void OkClicked(object sender, RoutedEventArgs e)
    {
        IsCanceled = false;
        Close();
    }

    private void CancelClicked(object sender, RoutedEventArgs e)
    {
        IsCanceled = true;
        Close();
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

    #region On Loaded

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        SwitchTheme(CurrentTheme);
    }

    #endregion
}

#endregion
