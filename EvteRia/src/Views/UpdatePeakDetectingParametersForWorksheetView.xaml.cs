/*
 * Modal dialog for editing peak-detection parameters and choosing which preset peak is primary.
 * ShowAndUpdatePeakDetectParameters clones the caller's parameters and loads the peak names into a
 * list and a combo box through NotifyChanges. It then shows the window and returns clones of the
 * edits only when OK was pressed. Before accepting, OkClicked adds a default peak area if there is
 * none and resets an out-of-range primary index to 0. The refresh button runs NotifyChanges again.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using WelmeTia.Data.DataProcess.Peak;
using WelmeTia.Devices.EvteRia.Repository;
using EvteRia.ViewModel;

namespace EvteRia.Views
{
    /// <summary>
    /// UpdatePeakDetectingParametersForWorksheetView.xaml 的交互逻辑
    /// </summary>
    public partial class UpdatePeakDetectingParametersForWorksheetView : BaseView
    {
        /// <summary>
        /// NotifyChanges rebuilds this list in place from PresetPeakAreaNamesList, so the same
        /// instance is kept.
        /// </summary>
        public List<string> MercurySpeciesList { get; set; } = new List<string>();
        public UpdatePeakDetectingParametersForWorksheetView()
        {
            InitializeComponent();

            
        }

        public int UpdatingPrimaryPeakIndex { get; set; }
        public ParametersForDetectPeak UpdatingParameters { get; set; }

        private bool isCanceled { get; set; }

        public bool ShowAndUpdatePeakDetectParameters(
            string currentTheme, 
            ParametersForDetectPeak currentPara,
            int currentPrimaryPeakIndex,
            out ParametersForDetectPeak updatedPara, 
            out int updatedPrimaryPeakIndex)
        {
            updatedPara = null;
            updatedPrimaryPeakIndex = -1;

            if (currentPara==null)
            {
                // With no parameters the dialog is not shown, yet the call returns true with
                // updatedPara null and index -1.
                return true;
            }
            // The dialog edits a clone, so a cancel leaves the caller's parameters untouched.
            this.UpdatingParameters = (ParametersForDetectPeak)currentPara.Clone();
            this.UpdatingPrimaryPeakIndex = currentPrimaryPeakIndex;

            this.NotifyChanges();

            bool themeChanged = !this.CurrentTheme.Equals(currentTheme);
            this.CurrentTheme = currentTheme;
            if (this.IsLoaded && themeChanged)
            {
                this.SwitchTheme(this.CurrentTheme);
            }
            // Only OkClicked clears this flag, so any other close leaves the outputs at null and
            // -1.
            isCanceled = true;

            this.ShowDialog();
            if (!isCanceled)
            {
                updatedPrimaryPeakIndex = this.UpdatingPrimaryPeakIndex;
                updatedPara = (ParametersForDetectPeak)this.UpdatingParameters.Clone();
            }

            return !isCanceled;
        }
        private void NotifyChanges()
        {
            this.MercurySpeciesList.Clear();
            if (this.UpdatingParameters!=null)
            {
                this.MercurySpeciesList.AddRange(this.UpdatingParameters.PresetPeakAreaNamesList);
            }
            

            this.OnPropertyChanged("UpdatingParameters");
            this.OnPropertyChanged("MercurySpeciesList");

            // The index is saved before the combo items are cleared and written back afterwards,
            // so the selection pushed to the combo box is the value held before the rebuild.
            var updatingPrimaryPeakIndex = this.UpdatingPrimaryPeakIndex;

            this.PrimaryMercurySpeciesComboBox.Items.Clear();
            foreach (var peakName in this.MercurySpeciesList)
            {
                this.PrimaryMercurySpeciesComboBox.Items.Add(peakName);
            }

            this.UpdatingPrimaryPeakIndex = updatingPrimaryPeakIndex;
            this.OnPropertyChanged("UpdatingPrimaryPeakIndex");

            // An index outside the item range is not corrected here; OkClicked resets it later.
            this.PrimaryMercurySpeciesComboBox.SelectedIndex = this.UpdatingPrimaryPeakIndex;
        }
        private void OkClicked(object sender, RoutedEventArgs e)
        {
            if (this.UpdatingParameters != null)
            {
                // An empty position list gets one default PresetPeakAreaPosition, which makes
                // index 0 valid for the check below.
                if (this.UpdatingParameters.PresetPeakAreaPositions.Count==0)
                {
                    this.UpdatingParameters.PresetPeakAreaPositions.Add(PresetPeakAreaPosition.Create());
                }
                // Example: with 3 positions, an index of -1 or 3 becomes 0, while 2 is kept. The
                // bound is the count of PresetPeakAreaPositions, not of the names shown in the
                // combo box.
                if (this.UpdatingPrimaryPeakIndex <0 || 
                    this.UpdatingPrimaryPeakIndex >= this.UpdatingParameters.PresetPeakAreaPositions.Count)
                {
                    this.UpdatingPrimaryPeakIndex = 0;
                }
                isCanceled = false;
            }
            
            this.Close();
        }

        private void CancelClicked(object sender, RoutedEventArgs e)
        {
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

        /// <summary>
        /// Rebuilds the names and combo box from the current UpdatingParameters and keeps the
        /// current primary index.
        /// </summary>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            this.NotifyChanges();
        }
    }
}
