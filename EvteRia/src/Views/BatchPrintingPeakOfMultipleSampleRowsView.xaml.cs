/*
 * Prints peak charts for several selected sample rows and then closes itself, without the user
 * stepping through them. ShowAndPrintPeakChartOfMultipleSampleRows checks the worksheet, loads the
 * embedded peak chart control with the selection, worksheet and view model, and then asks that
 * control for a flow document. On success the document goes to PrintJob, which sends it to the
 * printer and then disposes it. The cancellation token source is created per run and shared with
 * OnClosing. OnClosing cancels and releases it, so closing the window, or clicking the cancel
 * button, stops page preparation that is still running.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Threading;
using EvteRia.Localization;
using EvteRia.Model;
using EvteRia.Utilities;
using EvteRia.ViewModel;
using WelmeTia.Devices.EvteRia.Worksheet;

namespace EvteRia.Views;

#region Batch Printing Peak Chart of Multiple Sample Rows

/// <summary>
/// Interaction logic for BatchPrintingPeakOfMultipleSampleRowsView.xaml
/// </summary>
public partial class BatchPrintingPeakOfMultipleSampleRowsView : BaseView
{
    /// <summary>
    /// Default window size in pixels, exposed as read-only properties.
    /// </summary>
    public int DefaultWindowWidth { get; } = 600;

    public int DefaultWindowHeight { get; } = 150;

    public BatchPrintingPeakOfMultipleSampleRowsView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Title text comes from the localized string resources, unlike WaitingInformation below, which
    /// is a fixed English string.
    /// </summary>
    public string CurrentTitle => lang.SpreadsheetPanel_Worksheet_ContextMenuItem_PrintPeakChartForMultipleSampleRows;

    public string WaitingInformation => "Preparing pages for print, this may take a few minutes...";

    private CancellationTokenSource CurrentCancellationTokenSource { get; set; }

    public async Task ShowAndPrintPeakChartOfMultipleSampleRows(string currentTheme, SyrelorWorksheet syrelorWorksheet, ObservableCollection<object> selectedItems, BaseViewModel viewModel)
    {
        // A null worksheet or selection returns silently, with no message and without closing the
        // window.
        if (syrelorWorksheet == null || selectedItems == null)
        {
            return;
        }

        // Printing is refused if any row in the worksheet is running, not only the selected rows.
        if (syrelorWorksheet.Items.Any(a => a.IsRunning))
        {
            MessageBox.Show(this, "Batch printing is not allowed when there is a running sample row.", "A Sample Row is Running", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        //Initial peak chart user control.
        InitPeakChartControl(syrelorWorksheet, selectedItems, viewModel);

        //Prepare document;
        CurrentCancellationTokenSource = new CancellationTokenSource();
        // The token is handed down to the chart control's page preparation, so a close through
        // OnClosing can cancel it.
        UIOpsPreparePagesForPrintReturnValue printPeakChart = await PreparePagesForPrintAsync(CurrentCancellationTokenSource.Token);
        // On failure nothing is printed, because PreparePagesForPrintAsync has already shown the
        // error, and the window still closes below.
        if (printPeakChart.IsSuccess)
        {
            //Send to printer directly.
            PrintJob(printPeakChart.FlowDocument);
        }

        //Close current window directly.
        Close();
    }

    #region Initialize Peak Chart User Control

    /// <summary>
    /// Order matters: the selection, worksheet, starting index 0 and view model are all set before
    /// the forced redraw, so the first plot reflects them.
    /// </summary>
    private void InitPeakChartControl(SyrelorWorksheet syrelorWorksheet, ObservableCollection<object> selectedItems, BaseViewModel viewModel)
    {
        //Set selected items.
        uc_PeakChartForEvteRiaView.SetCurrentSelectedItems(selectedItems);

        //Set source data
        uc_PeakChartForEvteRiaView.SetCurrentWorksheet(syrelorWorksheet);

        //Set default selected index.
        uc_PeakChartForEvteRiaView.SetCurrentSelectedItemIndex(0);

        //Set current view model.
        uc_PeakChartForEvteRiaView.SetCurrentBaseViewModel(viewModel);

        //Reset plot forcibly.
        uc_PeakChartForEvteRiaView.SafeUpdatePeakChart(false, true);
    }

    #endregion

    #region Prepare Document

    private async Task<UIOpsPreparePagesForPrintReturnValue> PreparePagesForPrintAsync(CancellationToken cancellationToken)
    {
        // The result is returned whether or not it succeeded, so the caller decides on IsSuccess
        // and the user sees the error text exactly once.
        UIOpsPreparePagesForPrintReturnValue flowDocumentRv = uc_PeakChartForEvteRiaView.PrintMultipleSampleRows(cancellationToken);
        if (!flowDocumentRv.IsSuccess)
        {
            MessageBox.Show($"Failed to print peak chart.\n\n" + flowDocumentRv.ErrorMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        return flowDocumentRv;
    }

    #endregion

    #region Print

    /// <summary>
    /// Send to printer directly.
    /// </summary>    
    private bool PrintJob(System.Windows.Documents.FlowDocument flowDocument)
    {
        // PrintTools.PrintFlowDocument does the printing; its result is the only output this
        // method reports.
        bool isOK = PrintTools.PrintFlowDocument(flowDocument,
                                out System.Windows.Xps.Packaging.XpsDocument xps,
                                out System.Windows.Documents.FixedDocument doc,
                                out string xpspath);
        // The flow document is released once the print call has returned, whether that call
        // succeeded or failed.
        if (flowDocument != null)
        {
            flowDocument.DisposeIfDisposable();
        }

        return isOK;
    }

    #endregion

    #region Close and Cancel

    /// <summary>
    /// Closing goes through OnClosing, which cancels any preparation in progress.
    /// </summary>
    private void CancelPrinting_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    #endregion

    #region Events

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        SwitchTheme(CurrentTheme);
    }

    private void OnStateChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Cancels the running preparation and then disposes the source. Setting it to null keeps a
    /// second close from touching a disposed source.
    /// </summary>
    private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (CurrentCancellationTokenSource != null)
        {
            if (!CurrentCancellationTokenSource.IsCancellationRequested)
            {
                CurrentCancellationTokenSource.Cancel();
            }

            CurrentCancellationTokenSource.Dispose();
            CurrentCancellationTokenSource = null;
        }

        // Unless the application is exiting, the close is turned into Hide, so the same window
        // instance can be reused.
        if (!IsExitAppClosing)
        {
            e.Cancel = true;
            Hide();
        }
    }

    #endregion
}

#endregion
