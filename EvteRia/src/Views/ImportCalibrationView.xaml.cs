/*
 * Shows a modal dialog that lists the stored worksheets of one method and imports the calibration
 * of the worksheet the user picks. ShowAndImportCalibration checks the license, resets the
 * per-show state, updates the theme and list, then blocks in ShowDialog. A double-click or menu
 * click runs ProcessImportingCalibration, which awaits the data context's import and stores the
 * result, worksheet name and cancel flag. It then closes the window, which only hides it. After
 * ShowDialog returns, those three values are handed back to the caller.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using EvteRia.ViewModel;
using WelmeTia.Devices;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Repository;
using static WelmeTia.Devices.Types;

namespace EvteRia.Views;

/// <summary>
///     ImportCalibrationView.xaml 的交互逻辑
/// </summary>
public partial class ImportCalibrationView : BaseView
{
    public ImportCalibrationView(MainWindowViewModel viewModel)
    {
        CurrentMainWindowViewModel = viewModel;
        InitializeComponent();
    }

    private MainWindowViewModel CurrentMainWindowViewModel { init; get; }
    /// <summary>
    /// Looked up through the main view model on every access, so an import always uses the data
    /// context current at that moment.
    /// </summary>
    private IDataContextEvteRia DataContextEvteRia => CurrentMainWindowViewModel.CurrentEvteRiaDataContext;


    public int DefaultWindowWidth { get; } = 900;
    public int DefaultWindowHeight { get; } = 750;
    public int MinWindowWidth { get; } = 800;
    public int MinWindowHeight { get; } = 630;

    /// <summary>
    /// Holds a default method until ShowAndImportCalibration replaces it with the caller's method
    /// name.
    /// </summary>
    private string MethodUniqueName { set; get; } = Types.GetMethodName(MethodType.EPA_1631);
    private string ImportedWorksheetName { set; get; } = string.Empty;
    /// <summary>
    /// Stays true unless a worksheet row was selected when an import started, so closing without
    /// choosing reports a cancel.
    /// </summary>
    private bool HasCanceled { set; get; } = true;

    #region View Title

    public string CurrentTitle => "Import Calibration";

    #endregion

    #region Worksheet list

    /// <summary>
    /// Queried afresh on every read over the full date range, so raising a change notification for
    /// it reloads the list.
    /// </summary>
    public ObservableCollection<SyrelorWorksheetIndex> SyrelorWorksheetIndices =>
        CurrentMainWindowViewModel.GetWorksheetList(MethodUniqueName, DateTimeOffset.MinValue, DateTimeOffset.MaxValue);

    #endregion

    #region Imported properties

    private DbOpsReturnValueImportCalibration ImportedCalibrationResult { get; set; }

    #endregion

    #region Public methods

    /// <summary>
    ///     Show this window and import Calibration
    /// </summary>
    public DbOpsReturnValueImportCalibration
        ShowAndImportCalibration(string currentTheme, string methodUniqueName,
            out string importedWorksheetName, out bool hasCanceled)
    {
        var title = EvteRia.Localization.lang.Menu_Tools_ImportCalibration;

        // When the license has expired, returns null with hasCanceled true without showing the
        // window.
        CurrentMainWindowViewModel.CheckLicenseStatus(
            false, title, false, string.Empty, true, out var isExpired);
        if (isExpired)
        {
            importedWorksheetName = string.Empty;
            hasCanceled = true;
            return null;
        }

        // The instance is reused across shows, so results from the previous import are cleared
        // here.
        ImportedCalibrationResult = null;
        HasCanceled = true;
        ImportedWorksheetName = string.Empty;
        MethodUniqueName = methodUniqueName;

        //无论在哪里调用此方法都要开始确认主题颜色是否改变，如果改变则更新界面的背景
        var themeChanged = !CurrentTheme.Equals(currentTheme);
        CurrentTheme = currentTheme;
        //view显示出来时（执行OnLoad方法）需要调用一次SwitchTheme方法才能正确显示已选择的主题颜色
        if (IsLoaded && themeChanged) SwitchTheme(CurrentTheme);

        RefreshAll();

        ShowDialog();

        // A selected import that failed yields hasCanceled false with a null result; closing
        // without a selection yields true and null.
        hasCanceled = HasCanceled;
        importedWorksheetName = ImportedWorksheetName;

        return ImportedCalibrationResult;
    }

    #endregion

    #region Refresh UI

    protected void RefreshAll()
    {
        //恢复视图标题

        OnPropertyChanged(nameof(CurrentTitle));

        OnPropertyChanged(nameof(SyrelorWorksheetIndices));

        RefreshDataGrid();
    }

    protected void RefreshDataGrid()
    {
        //trigger refreshing
        sfDataGrid?.View?.Refresh();
    }

    #endregion

    #region Life cycle

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        SwitchTheme(CurrentTheme);
    }

    private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (!IsExitAppClosing)
        {
            //取消关闭事件，窗口不关闭
            e.Cancel = true;
            //之后进行隐藏窗体操作
            Hide();
        }
    }

    private void OnStateChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Each resize raises the title and list notifications again and refreshes the grid view.
    /// </summary>
    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        RefreshAll();
    }

    private void dataPager_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
    {
        RefreshDataGrid();
    }

    #endregion

    /// <summary>
    /// Fits the pager's page size to the rows that fit on screen: with grid height 500, header 30
    /// and row height 25, it computes (500 - 30 - 3) / 25 = 18.68, truncated to 18 rows. If the
    /// usable height is not more than one row, the page size is left unchanged.
    /// </summary>
    private void dataPager_Loaded(object sender, RoutedEventArgs e)
    {
        try
        {
            if (!double.IsNaN(sfDataGrid.ActualHeight)
                && !double.IsNaN(sfDataGrid.HeaderRowHeight)
                && !double.IsNaN(sfDataGrid.RowHeight))
            {
                double GridHeight = sfDataGrid.ActualHeight - sfDataGrid.HeaderRowHeight - 3;
                double RowHeight = sfDataGrid.RowHeight;
                if (GridHeight > RowHeight)
                {
                    var rowCounts = (int)(GridHeight / RowHeight);
                    dataPager.PageSize = rowCounts;
                }
            }
        }
        catch (Exception exception)
        {
            //ignore
        }
    }

    #region Open selected worksheet

    /// <summary>
    /// Closes whether or not a row was selected; without a selection nothing is imported.
    /// </summary>
    private async void OpenWorksheetMenuItemImportCalibration_Click(object sender, RoutedEventArgs e)
    {
        await ProcessImportingCalibration();

        //退出此对话框，关闭自身窗口
        Close();
    }

    private async void OnOpenAWorksheet_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        await ProcessImportingCalibration();

        //退出此对话框，关闭自身窗口
        Close();
    }

    private async Task ProcessImportingCalibration()
    {
        // With no selected worksheet nothing changes, so HasCanceled stays true and the result
        // stays null.
        if (sfDataGrid.SelectedItem is SyrelorWorksheetIndex worksheetIndex)
        {
            HasCanceled = false;
            ImportedCalibrationResult = await OpenWorksheetForImportCalibrationAsync(worksheetIndex);
        }
    }

    private async Task<DbOpsReturnValueImportCalibration> OpenWorksheetForImportCalibrationAsync(
        SyrelorWorksheetIndex worksheetIndex)
    {
        if (worksheetIndex is not null)
        {
            var dataContextEvteRia = DataContextEvteRia;
            // Recorded before the import runs, so the name is reported even when the import fails.
            ImportedWorksheetName = Path.GetFileName(worksheetIndex.WorksheetUri);
            if (dataContextEvteRia is not null)
            {
                var task =
                    dataContextEvteRia.ImportCalibrationAsync(worksheetIndex.WorksheetUri, 1000 * 60 * 60);
                try
                {
                    // An unsuccessful result shows its ErrorMessage and a thrown exception shows
                    // its message; both, like a null result, end with null being returned.
                    var returnValue = await task;
                    if (returnValue is not null)
                        if (returnValue.IsSuccess)
                            return returnValue;
                        else
                            MessageBox.Show(returnValue.ErrorMessage,
                                "Failed to Import Calibration", MessageBoxButton.OK,
                                MessageBoxImage.Error);
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message, "Failed to Import Calibration", MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
            }
        }

        return null;
    }

    #endregion
}
