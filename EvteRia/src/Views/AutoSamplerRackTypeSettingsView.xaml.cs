/*
 * Runs a modal dialog that lets the user pick the three sample rack types for an autosampler tray
 * and returns the resulting tray layout. ShowAndChangeRackTypes is the entry point: it sets the
 * model, seeds the selection indexes from the saved settings or from defaults, applies theme
 * colours, and blocks in ShowDialog. After the dialog returns, it forces the indexes into range,
 * saves the choice for the model and builds the Mat. The rack name lists depend on
 * AutoSamplerModel, so every index is read against the list for the current model. Closing only
 * hides the window, so the same instance can be shown again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using EvteRia.Utilities;
using EvteRia.ViewModel;
using static WelmeTia.Devices.AS.AutoSampler;

namespace EvteRia.Views
{
    /// <summary>
    /// Interaction logic for AutoSamplerRackTypeSettingsView.xaml
    /// </summary>
    public partial class AutoSamplerRackTypeSettingsView : BaseView
    {
        /// <summary>
        /// Has a single entry, so StandardRackTypeIndex is reset to 0 on each show.
        /// </summary>
        public List<string> StandardRackType => [WelmeTia.Devices.AS.Rack.GetRackName(WelmeTia.Devices.AS.Rack.AutoSamplerRackType.Standards_AIM3300_1_By_6)];

        /// <summary>
        /// Rack choices for the first sample position; AIM3300 gets the AIM list and every other
        /// model gets the IEH list.
        /// </summary>
        public ObservableCollection<string> SampleRack_With_OverSizedRackType
        {
            get
            {
                // Each read builds a new collection, so the bound list only changes when a change
                // notification for this property is raised.
                if (AutoSamplerModel == AutoSamplerModel.AIM3300)
                    return new ObservableCollection<string>(SampleRack_With_OverSizedRackType_AIM);
                else
                    return new ObservableCollection<string>(SampleRack_With_OverSizedRackType_IEH);
            }
        }

        /// <summary>
        /// Order fixes the index meaning for AIM3300: 0 is 3x7, 1 is 3x8, 2 is the 3x5 oversize
        /// rack and 3 is the 4x6 oversize rack.
        /// </summary>
        public List<string> SampleRack_With_OverSizedRackType_AIM => [WelmeTia.Devices.AS.Rack.GetRackName(WelmeTia.Devices.AS.Rack.AutoSamplerRackType.Original_3_By_7),
                    WelmeTia.Devices.AS.Rack.GetRackName(WelmeTia.Devices.AS.Rack.AutoSamplerRackType.Original_3_By_8),
                    WelmeTia.Devices.AS.Rack.GetRackName(WelmeTia.Devices.AS.Rack.AutoSamplerRackType.Syrelor_3_By_5_OverSize_3X),
                    WelmeTia.Devices.AS.Rack.GetRackName(WelmeTia.Devices.AS.Rack.AutoSamplerRackType.Syrelor_4_By_6_OverSize_3X)];

        /// <summary>
        /// For other models, index 0 is 3x8 and index 1 is the 4x6 oversize rack.
        /// </summary>
        public List<string> SampleRack_With_OverSizedRackType_IEH => [WelmeTia.Devices.AS.Rack.GetRackName(WelmeTia.Devices.AS.Rack.AutoSamplerRackType.Original_3_By_8),
            WelmeTia.Devices.AS.Rack.GetRackName(WelmeTia.Devices.AS.Rack.AutoSamplerRackType.Syrelor_4_By_6_OverSize_3X),];

        /// <summary>
        /// Rack choices for the second and third sample positions; oversize racks are not offered
        /// there.
        /// </summary>
        public ObservableCollection<string> SampleRack_Without_OverSizedRackType
        {
            get
            {
                if (AutoSamplerModel == AutoSamplerModel.AIM3300)
                    return new ObservableCollection<string>(SampleRack_Without_OverSizedRackType_AIM);
                else
                    return new ObservableCollection<string>(SampleRack_Without_OverSizedRackType_IEH);
            }
        }

        public List<string> SampleRack_Without_OverSizedRackType_AIM => [WelmeTia.Devices.AS.Rack.GetRackName(WelmeTia.Devices.AS.Rack.AutoSamplerRackType.Original_3_By_7),
            WelmeTia.Devices.AS.Rack.GetRackName(WelmeTia.Devices.AS.Rack.AutoSamplerRackType.Original_3_By_8)];

        public List<string> SampleRack_Without_OverSizedRackType_IEH => [WelmeTia.Devices.AS.Rack.GetRackName(WelmeTia.Devices.AS.Rack.AutoSamplerRackType.Original_3_By_8)];
        public string CautionText => "Caution: Using 4X6 Rack on 2621M requires a calibration when connected to a different or newly calibrated 2621M";
        /// <summary>
        /// Bound visibility of the caution text, raised whenever SampleRack1TypeIndex is set.
        /// </summary>
        public Visibility VisibilityOfCautionTextBlock => IsChosenRack4X6OnAIm3300 ? Visibility.Visible : Visibility.Collapsed;
        
        /// <summary>
        /// True only on AIM3300 when the first rack index is in range and names the 4x6 oversize
        /// rack. For example, index 3 on AIM3300 gives true, while index 1 on another model picks
        /// the same rack but gives false.
        /// </summary>
        public bool IsChosenRack4X6OnAIm3300
        {
            get
            {
                return AutoSamplerModel == AutoSamplerModel.AIM3300 && SampleRack1TypeIndex >= 0
                    && SampleRack1TypeIndex < SampleRack_With_OverSizedRackType.Count
                    && SampleRack_With_OverSizedRackType[SampleRack1TypeIndex]
                    == WelmeTia.Devices.AS.Rack.GetRackName(WelmeTia.Devices.AS.Rack.AutoSamplerRackType.Syrelor_4_By_6_OverSize_3X);
            }
        }
        public int StandardRackTypeIndex { get; set; }

        /// <summary>
        /// Index 1 selects the second entry of the AIM list used by default, which is Original_3_By_8.
        /// </summary>
        private int _sampleRack1TypeIndex = 1;
        /// <summary>
        /// The setter raises only the caution visibility change; the index change itself is raised
        /// by NotifyChange.
        /// </summary>
        public int SampleRack1TypeIndex
        {
            get => _sampleRack1TypeIndex; set
            {
                _sampleRack1TypeIndex = value;
                OnPropertyChanged("VisibilityOfCautionTextBlock");
            }
        }
        public int SampleRack2TypeIndex { get; set; } = 1;
        public int SampleRack3TypeIndex { get; set; } = 1;
        public AutoSamplerModel AutoSamplerModel { get; private set; } = AutoSamplerModel.AIM3300;

        public AutoSamplerRackTypeSettingsView()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SwitchTheme(CurrentTheme);
        }

        /// <summary>
        /// Blocks until the dialog is closed or hidden, so outMat describes the user's final
        /// choice.
        /// </summary>
        public void ShowAndChangeRackTypes(string currentTheme, AutoSamplerModel autoSamplerModel, WelmeTia.Devices.AS.Mat initMat, out WelmeTia.Devices.AS.Mat outMat)
        {
            this.AutoSamplerModel = autoSamplerModel;
            this.StandardRackTypeIndex = 0;
            // Both defaults point at the 3x8 rack: index 1 in the AIM lists and index 0 in the IEH
            // lists.
            this.SampleRack1TypeIndex = this.SampleRack2TypeIndex = this.SampleRack3TypeIndex = (autoSamplerModel == AutoSamplerModel.AIM3300) ? 1 : 0;

            // Notifies the bindings so the lists for the new model are shown before the indexes
            // are replaced.
            NotifyChange();

            // override the rack settings
            var lastRackType = AppTools.GetLastRackSettings(autoSamplerModel);
            // Saved settings are used only when they hold exactly three rack types. A saved name
            // missing from the current list makes IndexOf return -1, which is reset to 0 after the
            // dialog.
            if ((lastRackType != null) && (lastRackType.Count == 3))
            {
                var rackName = WelmeTia.Devices.AS.Rack.GetRackName(lastRackType[0]);
                SampleRack1TypeIndex = SampleRack_With_OverSizedRackType.IndexOf(rackName);

                rackName = WelmeTia.Devices.AS.Rack.GetRackName(lastRackType[1]);
                SampleRack2TypeIndex = SampleRack_Without_OverSizedRackType.IndexOf(rackName);

                rackName = WelmeTia.Devices.AS.Rack.GetRackName(lastRackType[2]);
                SampleRack3TypeIndex = SampleRack_Without_OverSizedRackType.IndexOf(rackName);
            }
            else
            {
                // Without usable saved settings, IEH01 gets index 0 and any other model gets index
                // 1.
                SampleRack1TypeIndex = (autoSamplerModel == AutoSamplerModel.IEH01) ? 0 : 1;
                SampleRack2TypeIndex = (autoSamplerModel == AutoSamplerModel.IEH01) ? 0 : 1;
                SampleRack3TypeIndex = (autoSamplerModel == AutoSamplerModel.IEH01) ? 0 : 1;
            }

            // Compared before CurrentTheme is overwritten, so a repeat show with the same theme
            // skips SwitchTheme.
            var themeChanged = !CurrentTheme.Equals(currentTheme);
            CurrentTheme = currentTheme;
            if (BaseViewModel.CheckIfThemeIsLight(CurrentTheme))
            {
                CautionTextBlock.Foreground = UIConstants.LightThemeCautionTextColor;
            }
            else
            {
                CautionTextBlock.Foreground = UIConstants.DarkThemeCautionTextColor;
            }
            // Before the first load, OnLoaded applies the theme instead.
            if (IsLoaded && themeChanged)
            {
                SwitchTheme(CurrentTheme);
            }
            // Notifies the bindings again so the combo boxes show the final saved or default
            // indexes.
            NotifyChange();
            ShowDialog();

            // An index left at -1 or out of range falls back to the first entry of its list.
            if ((SampleRack1TypeIndex < 0) || (SampleRack1TypeIndex >= SampleRack_With_OverSizedRackType.Count))
            {
                SampleRack1TypeIndex = 0;
            }

            if ((SampleRack2TypeIndex < 0) || (SampleRack2TypeIndex >= SampleRack_Without_OverSizedRackType.Count))
            {
                SampleRack2TypeIndex = 0;
            }

            if ((SampleRack3TypeIndex < 0) || (SampleRack3TypeIndex >= SampleRack_Without_OverSizedRackType.Count))
            {
                SampleRack3TypeIndex = 0;
            }

            // Used only if an index is still out of range. After the checks above, every check
            // below passes because no list is empty, so the saved list always has three entries
            // and satisfies the Count == 3 test on the next show.
            var sampleRackAutoSamplerRackTypes = WelmeTia.Devices.AS.Rack.AutoSamplerRackType.Original_3_By_7;
            var sampleRackWithoutOverSizedAutoSamplerRackType = WelmeTia.Devices.AS.Rack.AutoSamplerRackType.Original_3_By_7;
            var sampleRackWithoutOverSizedAutoSamplerRackType2 = WelmeTia.Devices.AS.Rack.AutoSamplerRackType.Original_3_By_7;
            var lstLastRackSettings = new List<WelmeTia.Devices.AS.Rack.AutoSamplerRackType>();

            if ((SampleRack1TypeIndex >= 0) && (SampleRack1TypeIndex < SampleRack_With_OverSizedRackType.Count))
            {
                sampleRackAutoSamplerRackTypes = WelmeTia.Devices.AS.Rack.GetRackTypeByRackName(SampleRack_With_OverSizedRackType[SampleRack1TypeIndex]);
                lstLastRackSettings.Add(sampleRackAutoSamplerRackTypes);
            }

            if ((SampleRack2TypeIndex >= 0) && (SampleRack2TypeIndex < SampleRack_Without_OverSizedRackType.Count))
            {
                sampleRackWithoutOverSizedAutoSamplerRackType = WelmeTia.Devices.AS.Rack.GetRackTypeByRackName(SampleRack_Without_OverSizedRackType[SampleRack2TypeIndex]);
                lstLastRackSettings.Add(sampleRackWithoutOverSizedAutoSamplerRackType);
            }

            if ((SampleRack3TypeIndex >= 0) && (SampleRack3TypeIndex < SampleRack_Without_OverSizedRackType.Count))
            {
                sampleRackWithoutOverSizedAutoSamplerRackType2 = WelmeTia.Devices.AS.Rack.GetRackTypeByRackName(SampleRack_Without_OverSizedRackType[SampleRack3TypeIndex]);
                lstLastRackSettings.Add(sampleRackWithoutOverSizedAutoSamplerRackType2);
            }

            // Saved under the model, so each model restores its own last choice.
            AppTools.SaveLastRackSettings(autoSamplerModel, lstLastRackSettings);

            // The resulting layout is one Standard rack, the three chosen sample racks in position
            // order, and one wash station rack.
            outMat = WelmeTia.Devices.AS.Mat.Create
                (
                    autoSamplerModel,
                    [WelmeTia.Devices.AS.Rack.Create(WelmeTia.Devices.AS.Rack.AutoSamplerRackType.Standards_AIM3300_1_By_6)],
                    [
                        WelmeTia.Devices.AS.Rack.Create(sampleRackAutoSamplerRackTypes),
                        WelmeTia.Devices.AS.Rack.Create(sampleRackWithoutOverSizedAutoSamplerRackType),
                        WelmeTia.Devices.AS.Rack.Create(sampleRackWithoutOverSizedAutoSamplerRackType2)
                    ],
                    [WelmeTia.Devices.AS.Rack.Create(WelmeTia.Devices.AS.Rack.AutoSamplerRackType.WashStation)],
                    WelmeTia.Devices.AS.Mat.AutoSamplerMatType.FlatPackSampleMat
                );
        }

        /// <summary>
        /// Close triggers OnClosing, which hides the window and ends ShowDialog.
        /// </summary>
        void OkClicked(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Raises changes for both list properties and all four indexes, so the bindings read fresh
        /// lists and selections.
        /// </summary>
        private void NotifyChange()
        {
            OnPropertyChanged("SampleRack_With_OverSizedRackType");
            OnPropertyChanged("SampleRack_Without_OverSizedRackType");

            OnPropertyChanged("StandardRackTypeIndex");
            OnPropertyChanged("SampleRack1TypeIndex");
            OnPropertyChanged("SampleRack2TypeIndex");
            OnPropertyChanged("SampleRack3TypeIndex"); OnPropertyChanged("VisibilityOfCautionTextBlock");
        }


        /// <summary>
        /// Unless the application is exiting, cancels the close and hides the window so the
        /// instance stays usable for later calls.
        /// </summary>
        void OnClosing(object sender, CancelEventArgs e)
        {
            if (!IsExitAppClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }
    }
}
