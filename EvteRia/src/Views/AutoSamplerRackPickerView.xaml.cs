/*
 * Lets the user pick sample positions on a rack mat control and returns them as position strings.
 * ShowAndPickSamplePosition loads the device's current Mat (or a default one) into the control,
 * applies the theme and any preselection, then blocks in ShowDialog. The mat's
 * SampleSelectStatusChanged handler keeps SelectedSampleNames equal to the control's selection,
 * and that list is read once the dialog returns. Afterwards the picked positions are deselected on
 * the control so the next call starts clear. OnLoaded reinitializes the control and sizes the
 * window by sampler model, and closing hides the window unless the app exits.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using EvteRia.ViewModel;
using WelmeTia.Devices.AS;
using WelmeTia.WinFormsUI;

namespace EvteRia.Views;
/// <summary>
/// Interaction logic for AutoSamplerRackPickerView.xaml
/// </summary>
public partial class AutoSamplerRackPickerView : BaseView
{
    /// <summary>
    /// Mirror of the mat control's current selection, read after ShowDialog returns.
    /// </summary>
    private List<string> SelectedSampleNames { get; } = new List<string> { };
    private List<SamplePosition> SelectedSamplePositions { get; } = new List<SamplePosition> { };

    public AutoSamplerRackPickerView()
    {
        InitializeComponent();
        autoSamplerMat1.SampleSelectStatusChanged += AutoSamplerMat1_SampleSelectStatusChanged;
    }

    /// <summary>
    /// The list is replaced, not appended to, so it always equals the control's list; a null list
    /// leaves it empty.
    /// </summary>
    private void AutoSamplerMat1_SampleSelectStatusChanged(object sender, EventArgs e)
    {
        SelectedSampleNames.Clear();
        var sampleLists = autoSamplerMat1.GetSelectedSampleNameList;
        if (sampleLists != null) SelectedSampleNames.AddRange(sampleLists);
    }

    /// <summary>
    /// Clone of the last device Mat, compared with Equals so the control is reinitialized only when
    /// the device mat differs.
    /// </summary>
    private Mat matSettings { get; set; }
    private bool firstRun { get; set; } = true;


    private AutoSamplerSelectedStatus PreSelectedStatus { get; set; }
    public void ShowAndPickSamplePosition(string currentTheme, out List<string> pickedSamplePositions,
        out string extraInformation, out Mat currentMat, out bool isSelectedAny, AutoSamplerSelectedStatus preSelectedStatus = null, bool allowMultipleSelecting = false)
    {
        // The out values are set first, so without the expected view model or a device the caller
        // gets an empty list, a null mat and isSelectedAny true.
        extraInformation = string.Empty;
        pickedSamplePositions = new List<string>() ;
        currentMat = null;
        isSelectedAny= true;
        autoSamplerMat1.AllowMultiSelect = allowMultipleSelecting;
        SelectedSampleNames.Clear();

        if (DataContext is AutoSamplerRackPickerViewModel viewModel && viewModel.CurrentDevice != null)
        {
            Mat mm = viewModel.CurrentDevice.AutoSamplerDevice?.CurrentMat;
            if (mm != null && !mm.Equals(matSettings))
            {
                matSettings = (Mat)mm.Clone();
                autoSamplerMat1.Initialize(matSettings, allowMultipleSelecting);
            }
            else if (matSettings == null)
            {
                // No device mat and none stored yet: a default from Mat.Create(false) is used.
                matSettings = Mat.Create(false);
                autoSamplerMat1.Initialize(matSettings, allowMultipleSelecting);
            }

            // The caller receives its own clone rather than the stored matSettings.
            currentMat = (Mat)matSettings.Clone();


            bool themeChanged = !CurrentTheme.Equals(currentTheme);
            CurrentTheme = currentTheme;
            if (IsLoaded && themeChanged) SwitchTheme(CurrentTheme);

            PreSelectedStatus = preSelectedStatus;
            if(preSelectedStatus!= null)
            {
                autoSamplerMat1.SetSelectedStatus(preSelectedStatus.RackIndex, preSelectedStatus.SamplerIndex, preSelectedStatus.SelectedStatus);
            }

            


            // Show raises OnLoaded, which initializes the control with multi-select off; setting
            // AllowMultiSelect after Show restores the requested mode before the modal display.
            if (firstRun && allowMultipleSelecting)
            {
                Show();
                autoSamplerMat1.AllowMultiSelect = allowMultipleSelecting;
                Hide();
            }
            firstRun = false;




            ShowDialog();

            // With nothing selected, one position string from GeneratePositionString(0, 0) is
            // returned and isSelectedAny is false, so callers must check the flag.
            if (SelectedSampleNames.Count == 0)
            {
                SelectedSampleNames.Add(SamplePosition.GeneratePositionString(0, 0));
                isSelectedAny = false;
            }


            pickedSamplePositions.AddRange(SelectedSampleNames);
            // pickedSamplePositions is a separate list, so selection-change updates to
            // SelectedSampleNames during this loop do not alter it; names that do not resolve to a
            // position are skipped.
            for(int i = 0; i < pickedSamplePositions.Count; i++)
            {
                SamplePosition position = SamplePosition.GetSamplePositionByPositionName(pickedSamplePositions[i]);
                if(position!=null) autoSamplerMat1.SetSelectedStatus(position.RackIndex, position.SampleIndex, false);
            }
        }
    }

    /// <summary>
    /// Runs on first display, reapplying matSettings with multi-select off and then the stored
    /// preselection.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        SwitchTheme(CurrentTheme);
        autoSamplerMat1.Initialize(matSettings, false);
        if (PreSelectedStatus != null)
        {
            autoSamplerMat1.SetSelectedStatus(PreSelectedStatus.RackIndex, PreSelectedStatus.SamplerIndex, PreSelectedStatus.SelectedStatus);
        }
        RelayoutByAutoSamplerType();
    }

    private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if(!IsExitAppClosing)
        {
            e.Cancel = true;
            this.Hide();

        }
    }

    private void RelayoutByAutoSamplerType()
    {
        int width = 0;
        int height = 0;

        // Without a mat the window size is left as it is.
        if (matSettings != null)
        {
            switch (matSettings.SamplerModel)
            {
                case WelmeTia.Devices.AS.AutoSampler.AutoSamplerModel.AIM3300:
                    width = 500;
                    height = 600;
                    break;
                case WelmeTia.Devices.AS.AutoSampler.AutoSamplerModel.IEH01:
                    width = 900;
                    height = 900;
                    break;
                default:
                    width = 500;
                    height = 800;
                    break;

            }
            // The 500 and 800 thresholds are fixed whatever the model, so a window at or above
            // them keeps its current size.
            if (this.Width < 500)
                this.Width = width;
            if (this.Height < 800)
                this.Height = height;
        }
    }

    private void OnContentRendered(object sender, EventArgs e)
    {

    }
}
