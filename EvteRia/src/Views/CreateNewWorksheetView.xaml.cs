/*
 * Asks the user for a new worksheet's name, operator, description and method, with the view model
 * as DataContext. ShowAndInputWorksheetName prefills the fields and restores the device type and
 * method last used for a created worksheet from static BaseViewModel fields. It then shows the
 * window modally and reads the entries back from the view model, whose IsCreatedWorksheet says
 * whether a worksheet was made. The chosen device type and method are written back to those static
 * fields only on creation, so the next call preselects them.
 */
using System.ComponentModel;
using System.Windows;

using EvteRia.ViewModel;
using static WelmeTia.Devices.Types;
using Syncfusion.Windows.Tools.Controls;
using Syncfusion.Windows.Controls.Input;

using Syncfusion.UI.Xaml.Grid;
using System.IO.Ports;
using WelmeTia.Devices.EvteRia;
using IOPath = System.IO.Path;

namespace EvteRia.Views;

public partial class CreateNewWorksheetView : BaseView
{
    public CreateNewWorksheetView(CreateNewWorksheetViewModel viewModel)
    {
        this.DataContext = viewModel;
        this.InitializeComponent();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        this.SwitchTheme(this.CurrentTheme);
    }

    public bool ShowAndInputWorksheetName(
        string currentTheme, 
        out string worksheetName, 
        out string methodName, 
        out string operatorName, 
        out string description)
    {
        worksheetName = string.Empty;
        methodName = string.Empty;
        operatorName = string.Empty;
        description = string.Empty;

        // If DataContext is not a CreateNewWorksheetViewModel, the window is not shown and false
        // is returned with all outputs empty.
        if (this.DataContext is CreateNewWorksheetViewModel viewModel)
        {
            // operatorName and description were just set to empty, so these lines clear any text
            // left from a previous showing.
            this.textBoxWorksheetOperator.Text = operatorName;
            this.textBoxWorksheetDescription.Text = description;
            this.textBoxWorksheetName.Text = viewModel.GetNewWorksheetNameWithoutExtension();

            DeviceTypeIdentity id = BaseViewModel.CurrentChosenDeviceTypeIdentityForCreatingWorksheet;
            string methodUniqueName = BaseViewModel.CurrentChosenMethodUniqueNameForCreatingWorksheet;
            viewModel.LoadAllMethods_AtLoading();
            // The device type enum value is used directly as the combo box index.
            this.comboBoxAdvDeviceTypeIdentityList.SelectedIndex = (int)id;
            if (methodUniqueName is not null)
            {
                int index = viewModel.EPA_MethodUniqueNameListByDeviceTypeIdentity_ForCreatingWorksheet.IndexOf(
                                methodUniqueName);
                // A remembered method that is not in the current list leaves the method selection
                // as it was.
                if (index >= 0)
                {
                    this.comboBoxAdvEPA_MethodList.SelectedIndex = index;
                }
            }

            bool themeChanged = !this.CurrentTheme.Equals(currentTheme);
            this.CurrentTheme = currentTheme;
            if (this.IsLoaded && themeChanged)
            {
                this.SwitchTheme(this.CurrentTheme);
            }

            // Reset before showing, so a result from an earlier showing cannot carry into this
            // one.
            viewModel.IsCreatedWorksheet = false;
            
            this.ShowDialog();

            // Name, operator and description are read back even when no worksheet was created;
            // only methodName and the remembered choices depend on creation.
            worksheetName = viewModel.ChosenWorksheetNameWithoutExtension;
            operatorName = viewModel.InputOperatorName;
            description = viewModel.InputWorksheetDescription;

            if(viewModel.IsCreatedWorksheet)
            {
                EPA_Method? method = viewModel.CurrentEPA_Method_ForCreatingWorksheet;
                if(method is not null)
                {
                    methodName = method.UniqueName;
                    BaseViewModel.CurrentChosenDeviceTypeIdentityForCreatingWorksheet =
                        viewModel.CurrentSelectedDeviceTypeIdentity_ForCreatingWorksheet;
                    BaseViewModel.CurrentChosenMethodUniqueNameForCreatingWorksheet = method.UniqueName;
                }
            }

            return viewModel.IsCreatedWorksheet;
        }

        return false;
    }

    private void OnClosing(object sender, CancelEventArgs e)
    {
        if (!this.IsExitAppClosing)
        {
            e.Cancel = true;
            this.Hide();
        }
    }
}
