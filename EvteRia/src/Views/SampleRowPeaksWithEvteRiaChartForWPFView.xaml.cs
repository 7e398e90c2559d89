/*
 * Shows a peak chart and a peak-details table for one or several selected rows of a worksheet,
 * with a data pager that steps through the rows one per page. ShowPeaks stores the worksheet, the
 * calling editor, the selection and the view model, binds the pager to the worksheet items and
 * then shows the window. RefreshView raises change notifications for the bound properties and
 * pushes the same state into the embedded chart control. Manual boundary edits from the chart, and
 * the reset and add peak commands, change a row's processed readings, recalculate the whole
 * worksheet and refresh the calling editor. Closing only hides the window unless the application
 * is exiting.
 */
using CommunityToolkit.Mvvm.Input;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using EvteRia.CustomEventArgs;
using EvteRia.Model;
using EvteRia.ViewModel;
using WelmeTia.Data.DataProcess;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Worksheet;

namespace EvteRia.Views
{
    /// <summary>
    /// Interaction logic for SampleRowPeaksWithEvteRiaChartForWPFView.xaml
    /// </summary>
    public partial class SampleRowPeaksWithEvteRiaChartForWPFView : BaseView
    {
        public int DefaultWindowWidth { get; } = 1100;
        public int DefaultWindowHeight { get; } = 600;
        public int MinWindowWidth { get; } = 600;
        public int MinWindowHeight { get; } = 450;

        /// <summary>
        /// Starts true, so SelectedItemChanged ignores pager index changes until ShowPeaks has
        /// assigned the pager source and cleared the flag.
        /// </summary>
        private bool DoNotRefreshWindow { get; set; } = true;

        public SampleRowPeaksWithEvteRiaChartForWPFView()
        {
            InitializeComponent();
            // The chart raises these when a user drags a peak boundary or a running peak changes
            // or finishes; each handler refreshes some or all of this window.
            uc_PeakChartForEvteRiaView.OnPeakHasBeenManuallyChanged += Uc_PeakChartForEvteRiaView_OnPeakHasBeenManuallyChanged;
            uc_PeakChartForEvteRiaView.OnRunningPeakHasWasFinished += Uc_PeakChartForEvteRiaView_OnRunningPeakHasWasFinished;
            uc_PeakChartForEvteRiaView.OnRunningPeakWasChanged += Uc_PeakChartForEvteRiaView_OnRunningPeakWasChanged;
        }

        private ReadOnlyCollection<SyrelorWorksheetItem>? WorksheetItems { get; set; }

        private ObservableCollection<object>? CurrentSelectedItems { get; set; } = null;

        public SyrelorWorksheet? CurrentWorksheet { get; set; }

        private UC_WorksheetEditor? CurrentInvoker { get; set; }

        /// <summary>
        /// The pager page index is the selected row index, so each page is one worksheet item. The
        /// setter ignores out-of-range values: with 5 items, a value of 5 or -1 leaves the page
        /// unchanged. Reads give 0 when there is no pager.
        /// </summary>
        public int SelectedSyrelorWorksheetItemIndex
        {
            get => dataPager == null ? 0 : dataPager.PageIndex;
            set
            {
                if ((WorksheetItems != null) && (value > -1) && (value < WorksheetItems.Count) && (dataPager != null))
                {
                    dataPager.PageIndex = value;
                }
            }
        }

        /// <summary>
        /// Null when no items are loaded or the pager index is outside the item range.
        /// </summary>
        public SyrelorWorksheetItem? CurrentSelectedWorksheetItem
        {
            get
            {
                if ((WorksheetItems != null) && (SelectedSyrelorWorksheetItemIndex > -1) && (SelectedSyrelorWorksheetItemIndex < WorksheetItems.Count))
                {
                    return WorksheetItems[SelectedSyrelorWorksheetItemIndex];
                }
                return null;
            }
        }

        public bool IsCurrentSelectedWorksheetItemRunning
        {
            get
            {
                return (CurrentSelectedWorksheetItem != null) && (CurrentSelectedWorksheetItem.IsRunning);
            }
        }

        /// <summary>
        /// Also true when nothing is selected, because a null Count is not equal to 1.
        /// </summary>
        public bool IsNotOneSampleRowChart
        {
            get
            {
                return ((CurrentSelectedItems?.Count) != 1);
            }
        }

        /// <summary>
        /// With one row the title uses the 1-based page number, so page index 2 gives "Peak Chart -
        /// 3 - " followed by the sample name.
        /// </summary>
        public string CurrentTitle
        {
            get
            {
                if (CurrentSelectedItems == null)
                {
                    return "Peak Chart";
                }
                else if (CurrentSelectedItems.Count == 1)
                {
                    return $"Peak Chart - {SelectedSyrelorWorksheetItemIndex + 1} - {CurrentSelectedWorksheetItem?.SampleName}";
                }
                else if (IsShowingOverlappedPeaks)
                {
                    return "Peak Chart for Overlapped Sample Rows";
                }
                else
                {
                    return "Peak Chart for Multiple Sample Rows";
                }
            }
        }

        /// <summary>
        /// Builds a new list on every read. Rows come from CurrentSelectedItems, skipping entries
        /// that are not worksheet items; only when that collection is null does it fall back to the
        /// current page's row. Each peak of each row gives one entry. The list is empty when the
        /// worksheet has no peak detection or standard baseline parameters.
        /// </summary>
        public List<PeakDetailsForSampleRowDetail> CurrentPeaksDetails
        {
            get
            {
                List<PeakDetailsForSampleRowDetail> peaksDetails = new List<PeakDetailsForSampleRowDetail>();
                if ((CurrentWorksheet != null) && (CurrentWorksheet.ParametersDetectPeak != null) && (CurrentWorksheet.ParametersDetectPeak.ParametersStandardBaseline != null))
                {
                    List<SyrelorWorksheetItem> syrelorWorksheetItems = new List<SyrelorWorksheetItem>();
                    if (CurrentSelectedItems != null)
                    {
                        for (int i = 0; i < CurrentSelectedItems.Count; i++)
                        {
                            if (CurrentSelectedItems[i] is SyrelorWorksheetItem worksheetItem)
                            {
                                syrelorWorksheetItems.Add(worksheetItem);
                            }
                        }
                    }
                    else if (CurrentSelectedWorksheetItem != null)
                    {
                        syrelorWorksheetItems.Add(CurrentSelectedWorksheetItem);
                    }
                    for (int j = 0; j < syrelorWorksheetItems.Count; j++)
                    {
                        SyrelorWorksheetItem item = syrelorWorksheetItems[j];
                        DataPoints? processedReadings = item.ProcessedReadings;
                        if ((processedReadings != null) && (processedReadings.RetentionPeakAreas != null))
                        {
                            for (int p = 0; p < processedReadings.RetentionPeakAreas.Count; p++)
                            {
                                // The "[*]" marker goes only on the primary species peak, and only
                                // when the row has more than one peak area; a single-peak row is
                                // never marked.
                                string primarySpeciesMarker = ((processedReadings.RetentionPeakAreas.Count > 1) && (p == CurrentWorksheet.PeakIndexOfPrimarySpecie)) ? "[*]" : string.Empty;
                                string peakName = processedReadings.RetentionPeakAreas[p].PeakAreaName;
                                if (string.IsNullOrWhiteSpace(peakName))
                                {
                                    // A blank peak name becomes a 1-based label, so p = 0 gives
                                    // "Peak 1".
                                    peakName = $"Peak {p + 1}";
                                }
                                // The last argument is the inverse of UniqueBaselinePerPeak, so it
                                // is true when all peaks share one baseline.
                                PeakDetailsForSampleRowDetail peakDetailsForMeasurement = new PeakDetailsForSampleRowDetail(processedReadings.GetSamplePeakClone(p), item.SampleName + " - " + primarySpeciesMarker + peakName, p, !CurrentWorksheet.ParametersDetectPeak.ParametersStandardBaseline.UniqueBaselinePerPeak);
                                peaksDetails.Add(peakDetailsForMeasurement);
                            }
                        }
                    }
                }
                return peaksDetails;
            }
        }

        protected bool IsShowingOverlappedPeaks { get; set; }

        private bool SelectedMultipleSampleRows { get; set; }

        /// <summary>
        /// Multi-row selections show "Baseline: N/A" even when the current page has a row.
        /// </summary>
        public string BaselineAndSTD
        {
            get
            {
                if ((CurrentSelectedWorksheetItem != null) && !SelectedMultipleSampleRows)
                {
                    return CurrentSelectedWorksheetItem.BaselineAndSTDStringOutput;
                }

                return "Baseline: N/A";
            }
        }

        protected BaseViewModel? CurrentBaseViewModel { get; set; }

        /// <summary>
        /// Theme, caller and view model are stored on every call, but the window is only filled and
        /// shown when the worksheet and the selection both have items; otherwise nothing else
        /// changes. If the window is not loaded yet, OnLoaded applies the stored theme.
        /// </summary>
        public void ShowPeaks(string currentTheme, UC_WorksheetEditor? invoker, SyrelorWorksheet? syrelorWorksheet, int selectedItemIndex, ObservableCollection<object>? selectedItems, bool isShowingOverlappedPeaks, BaseViewModel viewModel)
        {
            var themeChanged = !CurrentTheme.Equals(currentTheme);
            CurrentInvoker = invoker;
            CurrentTheme = currentTheme;
            CurrentBaseViewModel = viewModel;
            if (IsLoaded && themeChanged)
            {
                SwitchTheme(CurrentTheme);
            }

            if ((syrelorWorksheet != null) && (selectedItems != null) && (selectedItems.Count > 0) && (syrelorWorksheet.Items != null) && (syrelorWorksheet.Items.Count > 0))
            {
                CurrentWorksheet = syrelorWorksheet;
                WorksheetItems = CurrentWorksheet.Items;
                IsShowingOverlappedPeaks = isShowingOverlappedPeaks;
                // The flag is held around the source assignment so index changes from rebinding
                // the pager do not replace the selection through SelectedItemChanged.
                DoNotRefreshWindow = true;
                dataPager.Source = WorksheetItems;
                DoNotRefreshWindow = false;
                // With several rows the pager keeps its current page; with one row it moves to
                // selectedItemIndex.
                SelectedMultipleSampleRows = (selectedItems.Count > 1);
                CurrentSelectedItems = selectedItems;
                if (!SelectedMultipleSampleRows)
                {
                    SelectedSyrelorWorksheetItemIndex = selectedItemIndex;
                }
                RefreshView();
                OnPropertyChanged(nameof(IsNotOneSampleRowChart));
                OnPropertyChanged(nameof(BaselineAndSTD));
                // Started on each show and stopped in OnClosing.
                StartPeakChartRealTimeCheck();
                ShowMinimizeButton = true;
                SwitchFeaturesWithLicenseStatus();
                Show();
                // A minimized window is restored and grown to at least the minimum size, e.g. a
                // 500 by 300 window becomes 600 by 450.
                if (WindowState == WindowState.Minimized)
                {
                    WindowState = WindowState.Normal;
                    if (Width < MinWindowWidth)
                    {
                        Width = MinWindowWidth;
                    }
                    if (Height < MinWindowHeight)
                    {
                        Height = MinWindowHeight;
                    }
                }
                BringIntoView();
            }
        }

        public void StartPeakChartRealTimeCheck()
        {
            uc_PeakChartForEvteRiaView.StartRealTimeCheck();
        }

        public void StopPeakChartRealTimeCheck()
        {
            uc_PeakChartForEvteRiaView.StopRealTimeCheck();
        }

        /// <summary>
        /// Runs the switch on this window's dispatcher with a blocking Invoke, so callers on other
        /// threads can use it.
        /// </summary>
        public void SafeSwitchCurrentTheme(string theme)
        {
            if (Dispatcher != null)
            {
                Dispatcher.Invoke(() =>
                {
                    SwitchCurrentTheme(theme);
                });
            }
            else
            {
                SwitchCurrentTheme(theme);
            }
        }

        /// <summary>
        /// Does nothing while unloaded, hidden or while the current row runs; the new theme is then
        /// not recorded, so a later ShowPeaks still compares against the old one.
        /// </summary>
        private void SwitchCurrentTheme(string theme)
        {
            if (!IsLoaded)
            {
                return;
            }
            if (Visibility == Visibility.Hidden)
            {
                return;
            }
            if (IsCurrentSelectedWorksheetItemRunning)
            {
                return;
            }
            var themeChanged = !CurrentTheme.Equals(theme);
            CurrentTheme = theme;
            if (themeChanged)
            {
                SwitchTheme(CurrentTheme);
            }
            RefreshView();
            OnPropertyChanged(nameof(IsNotOneSampleRowChart));
            OnPropertyChanged(nameof(BaselineAndSTD));
        }

        /// <summary>
        /// Caps the window and pager sizes, notifies the bindings, then redraws the chart last so
        /// it uses the updated selection state.
        /// </summary>
        private void RefreshView()
        {
            MaxHeight = UIConstants.MaxHeight;
            MaxWidth = UIConstants.MaxWidth;
            dataPager.MaxHeight = UIConstants.MaxHeight;
            dataPager.MaxWidth = UIConstants.MaxWidth;
            OnPropertyChanged(nameof(IsNotOneSampleRowChart));
            OnPropertyChanged(nameof(CurrentTitle));
            RefreshPeakDetails();
            OnPropertyChanged(nameof(BaselineAndSTD));
            RefreshChart();
        }

        public void SafeRefreshView()
        {
            if (Dispatcher != null)
            {
                Dispatcher.Invoke(() =>
                {
                    RefreshView();
                });
            }
            else
            {
                RefreshView();
            }
        }

        public void SafeSwitchFeaturesWithLicenseStatus()
        {
            if (Dispatcher != null)
            {
                Dispatcher.Invoke(() =>
                {
                    SwitchFeaturesWithLicenseStatus();
                });
            }
            else
            {
                SwitchFeaturesWithLicenseStatus();
            }
        }

        /// <summary>
        /// Chart features are switched on when the offline license is active, or expired within the
        /// grace period, without a connected instrument.
        /// </summary>
        private void SwitchFeaturesWithLicenseStatus()
        {
            if (CurrentBaseViewModel != null)
            {
                LicenseStatusInformation licenseStatusInfo = CurrentBaseViewModel.GetGeneralOfflineLicenseStatus();
                uc_PeakChartForEvteRiaView?.SafeSwitchFeaturesWithLicenseStatus(licenseStatusInfo.ActiveLicenseWithoutConnectedInstrument || licenseStatusInfo.ExpiredWithinGracePeriodWithoutConnectedInstrument);
            }
        }

        /// <summary>
        /// Does nothing until ShowPeaks has set a selection. The chart receives the selection,
        /// worksheet, page index and view model before it is redrawn.
        /// </summary>
        private void RefreshChart()
        {
            if (CurrentSelectedItems == null)
            {
                return;
            }
            uc_PeakChartForEvteRiaView.SetCurrentSelectedItems(CurrentSelectedItems);
            uc_PeakChartForEvteRiaView.SetCurrentWorksheet(CurrentWorksheet);
            uc_PeakChartForEvteRiaView.SetCurrentSelectedItemIndex(SelectedSyrelorWorksheetItemIndex);
            uc_PeakChartForEvteRiaView.SetCurrentBaseViewModel(CurrentBaseViewModel);
            uc_PeakChartForEvteRiaView.SafeUpdatePeakChart(IsShowingOverlappedPeaks, false);
        }

        private void RefreshPeakDetails()
        {
            OnPropertyChanged(nameof(CurrentPeaksDetails));
        }

        /// <summary>
        /// Only reacts to the editor that opened this window. CurrentInvoker is cleared first, and
        /// Close passes through OnClosing, which hides the window unless the application is
        /// exiting.
        /// </summary>
        public void CheckIfRelatedWorksheetEditorIsClosed(UC_WorksheetEditor uC_WorksheetEditor)
        {
            if (uC_WorksheetEditor == CurrentInvoker)
            {
                CurrentInvoker = null;
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    Close();
                });
            }
        }

        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            SwitchTheme(CurrentTheme);
        }

        /// <summary>
        /// The generated command acts only when exactly one row is selected and that row is not
        /// running.
        /// </summary>
        [RelayCommand]
        [SuppressMessage("CodeQuality", "IDE0051:Remove unused private members", Justification = "<Pending>")]
        private async Task ResetPeakAsync(int zeroBasedPeakIndex)
        {
            if ((CurrentSelectedItems != null) && (CurrentSelectedItems.Count == 1))
            {
                if (CurrentSelectedItems[0] is SyrelorWorksheetItem worksheetItem)
                {
                    if (worksheetItem.IsRunning)
                    {
                        MessageBox.Show(this, "Cannot reset peak while the sample row is running.", "Cannot Reset Peak", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else
                    {
                        worksheetItem.ProcessedReadings.ResetCustomizedPeak(zeroBasedPeakIndex);
                        RefreshView();
                        ReCalculateCurrentWorksheet();
                    }
                }
            }
        }

        /// <summary>
        /// Same guard as the reset command: one selected row that is not running.
        /// </summary>
        [RelayCommand]
        [SuppressMessage("CodeQuality", "IDE0051:Remove unused private members", Justification = "<Pending>")]
        private async Task AddPeakAsync(int zeroBasedPeakIndex)
        {
            if ((CurrentSelectedItems != null) && (CurrentSelectedItems.Count == 1))
            {
                if (CurrentSelectedItems[0] is SyrelorWorksheetItem worksheetItem)
                {
                    if (worksheetItem.IsRunning)
                    {
                        MessageBox.Show(this, "Cannot add peak while the sample row is running.", "Cannot Add Peak", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else
                    {
                        worksheetItem.ProcessedReadings.AddACustomizedPeak(zeroBasedPeakIndex, 10, 10);
                        RefreshView();
                        ReCalculateCurrentWorksheet();
                    }
                }
            }
        }

        private void OnStateChanged(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// The real-time check stops on every close attempt, including ones turned into a hide;
        /// ShowPeaks starts it again.
        /// </summary>
        private void OnClosing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            StopPeakChartRealTimeCheck();
            if (!IsExitAppClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        /// <summary>
        /// A valid index replaces the selection with that single row; an out-of-range index keeps
        /// the old selection but still refreshes the view.
        /// </summary>
        private void SelectedItemChanged(int index)
        {
            if (DoNotRefreshWindow)
            {
                return;
            }
            if ((WorksheetItems != null) && (index > -1) && (index < WorksheetItems.Count))
            {
                SelectedMultipleSampleRows = false;
                CurrentSelectedItems = new ObservableCollection<object>() { WorksheetItems[index] };
            }
            RefreshView();
        }

        private void dataPager_PageIndexChanged(object sender, Syncfusion.UI.Xaml.Controls.DataPager.PageIndexChangedEventArgs e)
        {
            SelectedItemChanged(e.NewPageIndex);
        }

        private void sfDataGridPeakDetails_ItemsSourceChanged(object sender, GridItemsSourceChangedEventArgs e)
        {
        }

        /// <summary>
        /// Maps the chart's retention window index to a peak index and sets the start or end
        /// boundary depending on which point was dragged. It works on the current page's row, not
        /// on CurrentSelectedItems, then recomputes the peak, the worksheet and the view.
        /// </summary>
        private void Uc_PeakChartForEvteRiaView_OnPeakHasBeenManuallyChanged(object? sender, PeakHasBeenManuallyChangedEventArgs e)
        {
            if (e != null)
            {
                var worksheetItem = CurrentSelectedWorksheetItem;
                if (worksheetItem != null)
                {
                    var processedReadings = worksheetItem.ProcessedReadings;
                    if ((processedReadings != null) && processedReadings.IsPeakExisted(e.ZeroBasedRetentionWindowIndex, out var zeroBasedPeakIndex))
                    {
                        var peak = worksheetItem.ProcessedReadings.Peaks[zeroBasedPeakIndex];
                        if (e.IsUpdatedTheFirstPoint)
                        {
                            peak.BeginningPosCustomized = e.Updated_X_Index;
                        }
                        else
                        {
                            peak.EndingPosCustomized = e.Updated_X_Index;
                        }
                        worksheetItem.ProcessedReadings.CalculateCustomizedResultsOfPeak();
                        ReCalculateCurrentWorksheet();
                        RefreshView();
                    }
                }
            }
        }

        /// <summary>
        /// The recalculation outputs are discarded; only the side effects on the worksheet are used
        /// before the calling editor is refreshed.
        /// </summary>
        private void ReCalculateCurrentWorksheet()
        {
            CurrentWorksheet?.ReCalculateAll(out _, out _, out _);
            CurrentInvoker?.SafeRefreshEditor();
        }

        private void Uc_PeakChartForEvteRiaView_OnRunningPeakHasWasFinished(object? sender, EventArgs e)
        {
            RefreshView();
        }

        /// <summary>
        /// Only the details table is refreshed here; the chart is redrawn when the running peak
        /// finishes.
        /// </summary>
        private void Uc_PeakChartForEvteRiaView_OnRunningPeakWasChanged(object? sender, EventArgs e)
        {
            RefreshPeakDetails();
        }
    }
}
