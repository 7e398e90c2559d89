/*
 * Shows a modal dialog that pages through a worksheet's items one at a time, using the data
 * pager's page index as the selected item index. Read-only properties derive the title, peak
 * details, AD12 scan details, baseline text and QC text from the current item each time they are
 * read. RefreshView raises change notifications for all of them, both when the dialog is shown and
 * on each page change, so bindings re-read fresh values. Closing is turned into Hide unless the
 * app is exiting, so the instance is reused.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Controls.DataPager;
using Syncfusion.UI.Xaml.Grid;
using EvteRia.Localization;
using EvteRia.Model;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Utilities;

namespace EvteRia.Views;

public partial class SampleRowDetailsAndAD12View
{
    public SampleRowDetailsAndAD12View()
    {
        InitializeComponent();
    }

    #region Properties
    /// <summary>
    /// Set as a side effect of reading CurrentBaselineAndAD12ScansString, which is why RefreshView
    /// notifies that string before this title.
    /// </summary>
    public string CurrentBaselineAndAD12ScansTitle { get; private set; } = string.Empty;

    // Items of WorkSheet's items source
    private IReadOnlyCollection<SyrelorWorksheetItem>? WorksheetItems { get; set; }

    public SyrelorWorksheet? CurrentWorksheet { get; set; }

    /// <summary>
    /// Backed by the pager's page index and 0 when no pager exists; the setter silently ignores
    /// out-of-range values, e.g. with 5 items setting 7 leaves the page unchanged.
    /// </summary>
    public int SelectedIndex
    {
        get
        {
            return dataPager?.PageIndex ?? 0;
        }
        set
        {
            if (WorksheetItems is not null && (value > -1 && value < WorksheetItems.Count))
            {
                dataPager.PageIndex = value;
            }
        }
    }

    /// <summary>
    /// Null when no items are loaded or the index falls outside them.
    /// </summary>
    public SyrelorWorksheetItem? CurrentWorksheetItem
    {
        get
        {
            if (WorksheetItems is not null && (SelectedIndex > -1 && SelectedIndex < WorksheetItems.Count))
            {
                return WorksheetItems.ElementAt(SelectedIndex);
            }

            return null;
        }
    }

    public string CurrentTitle
    {
        get
        {
            // The index is shown one-based, e.g. index 2 gives "... - 3 - " followed by the sample
            // name.
            return $"{lang.SampleRowPeakAndAD12View_Title} - {SelectedIndex + 1} - {CurrentWorksheetItem?.SampleName}";
        }
    }

    /// <summary>
    /// Builds a new list on every read; it stays empty if the worksheet, its peak and baseline
    /// parameters, the current item or its retention peak areas are missing.
    /// </summary>
    public List<PeakDetailsForSampleRowDetail> CurrentPeakDetails
    {
        get
        {
            var results = new List<PeakDetailsForSampleRowDetail>();

            if (CurrentWorksheet is not null && CurrentWorksheet.ParametersDetectPeak is not null && CurrentWorksheet.ParametersDetectPeak.ParametersStandardBaseline is not null &&
                CurrentWorksheetItem is not null)
            {
                var dataPoints = CurrentWorksheetItem.ProcessedReadings;
                if (dataPoints is not null && dataPoints.RetentionPeakAreas is not null)
                {
                    for (var i = 0; i < dataPoints.RetentionPeakAreas.Count; i++)
                    {
                        // The "[*]" prefix marks the primary species peak only when there is more
                        // than one peak, e.g. with 3 peaks and primary index 1 the second peak is
                        // marked, while a single peak never is.
                        var title = ((dataPoints.RetentionPeakAreas.Count > 1 && i == CurrentWorksheet.PeakIndexOfPrimarySpecie) ? "[*]" : string.Empty) + dataPoints.RetentionPeakAreas[i].PeakAreaName;
                        var peakDetails = new PeakDetailsForSampleRowDetail(
                            dataPoints.GetSamplePeakClone(i),
                            title, i,
                            !CurrentWorksheet.ParametersDetectPeak.ParametersStandardBaseline.UniqueBaselinePerPeak);
                        results.Add(peakDetails);
                    }
                }
            }

            return results;
        }
    }

    public ObservableCollection<AD12DetailsForSampleRowDetail>? CurrentAD12Details
    {
        get
        {
            // Never actually null despite the nullable type: a fresh collection is built per read,
            // and scans whose ScanResult is null are skipped.
            var results = new ObservableCollection<AD12DetailsForSampleRowDetail>();

            if (CurrentWorksheetItem is not null && CurrentWorksheetItem.AD12ScanResults is not null)
            {
                var scans = CurrentWorksheetItem.AD12ScanResults.Where(a => a.ScanResult is not null);

                foreach (var scan in scans)
                {
                    results.Add(new AD12DetailsForSampleRowDetail(scan));
                }
            }

            return results;
        }
    }

    public string CurrentBaselineAndAD12ScansString
    {
        get
        {
            var sb = new StringBuilder();

            // Baseline
            if (CurrentWorksheetItem is not null)
            {
                // The title only changes once an item exists, and it is not cleared again
                // afterwards.
                CurrentBaselineAndAD12ScansTitle = $"Baseline and Low Resolution Scan Results:";
                sb.AppendLine(CurrentWorksheetItem.BaselineAndSTDStringOutput);
                sb.AppendLine();
            }

            // AD12Scans
            if (CurrentAD12Details is not null)
            {
                for (var i = 0; i < CurrentAD12Details.Count; i++)
                {
                    if (CurrentAD12Details[i] is not null)
                    {
                        sb.Append(CurrentAD12Details[i].ToStringForEvteRia_AD12View());
                        sb.AppendLine();
                    }
                }
            }

            // "<No Result>" appears only when there is no current item and no scans, since an item
            // always adds at least a blank line.
            return sb.Length == 0 ? "<No Result>" : sb.ToString();
        }
    }
    public string CurrentQCString
    {
        get
        {
            var worksheetItem = CurrentWorksheetItem;
            if (worksheetItem is not null)
            {
                var oldQC = worksheetItem.SampleOldQcCalculatedResults;
                if (oldQC is not null)
                {
                    // Prefixed when the item uses an imported calibration; both outcomes end with
                    // a trailing space.
                    return (CurrentWorksheetItem!.IsUsingImportedCalibration ? "Imported Calibration: " : string.Empty) + oldQC.GetDescriptionOfValues() + " ";
                }
            }

            return "No Data ";
        }
    }
    #endregion

    #region Pubic methods
    public void ShowSampleRowDetails(string currentTheme, SyrelorWorksheet? syrelorWorksheet, int selectedItemIndex)
    {
        var themeChanged = !CurrentTheme.Equals(currentTheme);
        CurrentTheme = currentTheme;

        if (IsLoaded && themeChanged)
        {
            SwitchTheme(CurrentTheme);
        }

        // A null or empty worksheet leaves the dialog unshown and keeps the previous state.
        if(syrelorWorksheet is not null && syrelorWorksheet.Items is not null && syrelorWorksheet.Items.Count > 0)
        {
            CurrentWorksheet = syrelorWorksheet;
            WorksheetItems = CurrentWorksheet.Items;
            // The source is set before SelectedIndex because the setter checks WorksheetItems
            // against the requested index.
            dataPager!.Source = WorksheetItems;
            SelectedIndex = selectedItemIndex;
            // Called explicitly because the page index may equal its previous value, in which case
            // the page-change handler would not refresh the view.
            RefreshView();
            ShowDialog();
        }
    }

    #endregion

    #region Private methods

    private void RefreshView()
    {
        // Caps both the window and the pager at the shared UI maximum size.
        MaxHeight = UIConstants.MaxHeight;
        MaxWidth = UIConstants.MaxWidth;
        dataPager.MaxHeight = UIConstants.MaxHeight;
        dataPager.MaxWidth = UIConstants.MaxWidth;

        OnPropertyChanged(nameof(CurrentTitle));
        OnPropertyChanged(nameof(CurrentPeakDetails));
        OnPropertyChanged(nameof(CurrentAD12Details));
        OnPropertyChanged(nameof(CurrentBaselineAndAD12ScansString));
        OnPropertyChanged(nameof(CurrentBaselineAndAD12ScansTitle));
        OnPropertyChanged(nameof(CurrentQCString));
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        SwitchTheme(CurrentTheme);
    }

    private void OnClosing(object sender, CancelEventArgs e)
    {
        if (!IsExitAppClosing)
        {
            e.Cancel = true;

            Hide();
        }
    }

    #endregion

    #region Events
    private void dataPager_PageIndexChanged(object sender, PageIndexChangedEventArgs e)
    {
        // Each page change re-raises every derived property so the grids and text show the newly
        // selected item.
        RefreshView();
    }

    private void sfDataGridPeakDetails_ItemsSourceChanged(object? sender, GridItemsSourceChangedEventArgs e)
    {
    }
    #endregion
}
