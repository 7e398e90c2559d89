/*
 * Supplies the data that the method editor, QC settings, ETF/ETFX editor and sample-pattern
 * screens bind to, plus theme icon paths and offline-license grace checks. The chosen method is
 * tracked by an index into _EPA_MethodNameList; setting that index resolves the method, writes
 * back clamped peak and calibration selections, and raises the notifications that make the
 * dependent lists and QC flags re-read. Several list properties rebuild a display list and a
 * matching name or id list in place on every read, so position i in one list always refers to the
 * same item as position i in the other. Lookups by index, such as the move-target name and the
 * sample pattern id, read those lists without rebuilding them, so they reflect whatever the last
 * read of the list property produced. Most values here are computed on read, so a binding only
 * sees new values after a property-changed notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Syncfusion.Windows.Shared;
using System.Collections.ObjectModel;
using EvteRia.Utilities;
using WelmeTia;
using WelmeTia.Data.DataProcess;
using WelmeTia.Data.DataProcess.Peak;
using WelmeTia.Devices;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.QC;
using WelmeTia.Devices.EvteRia.Repository;
using static WelmeTia.Devices.Types;
using WelmeTia.WPFUI;
using WelmeTia.WPFUI.Syncfusion;

namespace EvteRia.ViewModel
{
    public partial class BaseViewModel : ObservableObject
    {
        #region QC Worksheet
        /// <summary>
        /// Returns a new collection with every method from GetAllMethodList whose
        /// SupportedDeviceTypeIdentity equals the argument; with no data context loaded it is empty
        /// rather than null, so a binding can still enumerate it.
        /// </summary>
        public ObservableCollection<EPA_Method> GetMethodListByDeviceTypeIdentity(DeviceTypeIdentity deviceTypeIdentity)
        {
            ObservableCollection<EPA_Method> ret = new ObservableCollection<EPA_Method>();
            if (CurrentEvteRiaDataContext != null)
            {
                foreach (var method in GetAllMethodList().Where(m => m.SupportedDeviceTypeIdentity == deviceTypeIdentity))
                {
                    ret.Add(method);
                }
            }
            return ret;
        }
        #endregion QC Worksheet

        #region QC Worksheet Editor
        /// <summary>
        /// Same filter as the synchronous version, but GetAllMethodList is replaced by a single
        /// awaited GetAllMethodListAsync call; with no data context it likewise returns an empty
        /// collection.
        /// </summary>
        public async Task<ObservableCollection<EPA_Method>> GetMethodListByDeviceTypeIdentityAsync(DeviceTypeIdentity deviceTypeIdentity)
        {
            ObservableCollection<EPA_Method> ret = new ObservableCollection<EPA_Method>();
            if (CurrentEvteRiaDataContext != null)
            {
                foreach (var method in (await GetAllMethodListAsync()).Where(m => m.SupportedDeviceTypeIdentity == deviceTypeIdentity))
                {
                    ret.Add(method);
                }
            }
            return ret;
        }
        #endregion QC Worksheet Editor

        #region EPA Method
        /// <summary>
        /// Backing index into _EPA_MethodNameList. It is stored as given even when out of range,
        /// while _CurrentChosenEPA_Method keeps the last method that resolved.
        /// </summary>
        int _CurrentChosenEPA_Method_Index;
        public int CurrentChosenEPA_Method_Index
        {
            get { return _CurrentChosenEPA_Method_Index; }
            set
            {
                _CurrentChosenEPA_Method_Index = value;
                // Only an index in 0..Count-1 with a loaded context resolves a method by name.
                // With three names, an index of -1 or 3 leaves the previous method chosen, and the
                // notifications below still fire.
                if (CurrentEvteRiaDataContext != null && _CurrentChosenEPA_Method_Index > -1 && _CurrentChosenEPA_Method_Index < _EPA_MethodNameList.Count)
                {
                    _CurrentChosenEPA_Method = CurrentEvteRiaDataContext.GetMethodByMethodName(_EPA_MethodNameList[CurrentChosenEPA_Method_Index]);
                }
                // These three properties all derive from the chosen method; reading
                // TargetMoveEPA_MethodFriendlyNameList also rebuilds the move-target name list for
                // the new method.
                OnPropertyChanged(nameof(CurrentChosenEPA_Method));
                OnPropertyChanged(nameof(CurrentBuiltInQcConditionsForEPA_MethodEditor));
                OnPropertyChanged(nameof(TargetMoveEPA_MethodFriendlyNameList));
                // The old move-target index points into a list built for the previous method, so
                // it is reset to -1, which makes CurrentChosenTargetMoveEPA_MethodName return an
                // empty string.
                CurrentChosenTargetMoveEPA_Method_Index = -1;
                OnPropertyChanged(nameof(CurrentChosenTargetMoveEPA_Method_Index));
                // Reads the new method's primary peak index and clamps -1 to 0 before writing it
                // back. If the settings held -1, they now hold 0. If there is no method or no
                // CalibrationSettings, the getter gives -1, the clamp gives 0 and the setter does
                // nothing.
                int currValue = SelectedPeakIndexOfTheCurrentMethod_MethodEditor;
                if (currValue < 0)
                {
                    currValue = 0;
                }
                // The peak-name list is announced before the index is reassigned, so a bound combo
                // box has the new method's names when the selection arrives.
                GlobalOnPropertyChanged(nameof(PeakNamesListOfTheCurrentMethodInEPA_MethodEditor));
                SelectedPeakIndexOfTheCurrentMethod_MethodEditor = currValue;
                GlobalOnPropertyChanged(nameof(SelectedPeakIndexOfTheCurrentMethod_MethodEditor));
                // Applies the same clamp to the calibration type. A negative stored value is
                // replaced by (CalibrationType)0 in the method's settings.
                currValue = SelectedCalibrationTypeIndexOfTheCurrentMethod_MethodEditor;
                if (currValue < 0)
                {
                    currValue = 0;
                }
                SelectedCalibrationTypeIndexOfTheCurrentMethod_MethodEditor = currValue;
                GlobalOnPropertyChanged(nameof(SelectedCalibrationTypeIndexOfTheCurrentMethod_MethodEditor));
                // Runs last, after _CurrentChosenEPA_Method has changed, so the QC flags are
                // evaluated against the new method's conditions.
                NotifyPropertiesChanged_ForQCSettingsDisplay();
            }
        }

        #region Current Chosen Method
        /// <summary>
        /// Written only by the index setter above; outside code reads it through
        /// CurrentChosenEPA_Method.
        /// </summary>
        private EPA_Method _CurrentChosenEPA_Method { get; set; }
        public EPA_Method CurrentChosenEPA_Method => _CurrentChosenEPA_Method;
        #endregion Current Chosen Method

        #region Peak Index of the Current Method
        /// <summary>
        /// Copies PresetPeakAreaNamesList into a new list on each read and returns an empty list
        /// when no method or peak-detection parameters exist. Positions in this list are the values
        /// stored in PeakIndexOfPrimarySpecie.
        /// </summary>
        public List<string> PeakNamesListOfTheCurrentMethodInEPA_MethodEditor
        {
            get
            {
                List<string> ret = new List<string>();
                if (CurrentChosenEPA_Method != null)
                {
                    ParametersForDetectPeak paramsForDetectPeak = CurrentChosenEPA_Method.ParametersDetectPeak;
                    if (paramsForDetectPeak != null)
                    {
                        foreach (var peakName in paramsForDetectPeak.PresetPeakAreaNamesList)
                        {
                            ret.Add(peakName);
                        }
                    }
                }
                return ret;
            }
        }
        /// <summary>
        /// Maps straight onto CalibrationSettings.PeakIndexOfPrimarySpecie. The getter returns -1
        /// when there is no method or no settings; the setter is then a silent no-op. Writes change
        /// the method object directly and raise no notification here.
        /// </summary>
        public int SelectedPeakIndexOfTheCurrentMethod_MethodEditor
        {
            get
            {
                if (CurrentChosenEPA_Method != null)
                {
                    CalibrationSettings calSettings = CurrentChosenEPA_Method.CalibrationSettings;
                    if (calSettings != null)
                    {
                        return calSettings.PeakIndexOfPrimarySpecie;
                    }
                }
                return -1;
            }
            set
            {
                if (CurrentChosenEPA_Method != null)
                {
                    CalibrationSettings calSettings = CurrentChosenEPA_Method.CalibrationSettings;
                    if (calSettings != null)
                    {
                        calSettings.PeakIndexOfPrimarySpecie = value;
                    }
                }
            }
        }
        #endregion Peak Index of the Current Method

        #region CalibrationType of the Current Method
        /// <summary>
        /// Rebuilt from Types.GetCalibrationTypeFriendlyNameList on every read. The selected
        /// position is cast straight to CalibrationType below, so position n selects the enum
        /// member whose value is n.
        /// </summary>
        public ObservableCollection<string> CalibrationTypeFriendlyNameListOfTheCurrentMethodInEPA_MethodEditor
        {
            get
            {
                ObservableCollection<string> ret = new ObservableCollection<string>();
                foreach (string calibrationTypeName in Types.GetCalibrationTypeFriendlyNameList())
                {
                    ret.Add(calibrationTypeName);
                }
                return ret;
            }
        }
        /// <summary>
        /// Converts between the combo box position and the enum by plain int casts in both
        /// directions. The getter returns -1 when there is no method or no settings, and the setter
        /// then does nothing.
        /// </summary>
        public int SelectedCalibrationTypeIndexOfTheCurrentMethod_MethodEditor
        {
            get
            {
                if (CurrentChosenEPA_Method != null)
                {
                    CalibrationSettings calSettings = CurrentChosenEPA_Method.CalibrationSettings;
                    if (calSettings != null)
                    {
                        return (int)calSettings.CalibrationType;
                    }
                }
                return -1;
            }
            set
            {
                if (CurrentChosenEPA_Method != null)
                {
                    CalibrationSettings calSettings = CurrentChosenEPA_Method.CalibrationSettings;
                    if (calSettings != null)
                    {
                        calSettings.CalibrationType = (CalibrationType)value;
                    }
                }
            }
        }
        #endregion CalibrationType of the Current Method
        #endregion EPA Method

        #region BasedOn of EPA Method
        /// <summary>
        /// Index into _TargetMove_EPA_MethodNameList, the name list built alongside
        /// TargetMoveEPA_MethodFriendlyNameList. The setter raises no notification; the
        /// chosen-method setter notifies after resetting it.
        /// </summary>
        private int _CurrentChosenTargetMoveEPA_Method_Index { get; set; }
        public int CurrentChosenTargetMoveEPA_Method_Index
        {
            get { return _CurrentChosenTargetMoveEPA_Method_Index; }
            set
            {
                _CurrentChosenTargetMoveEPA_Method_Index = value;
            }
        }
        public string CurrentChosenTargetMoveEPA_MethodName
        {
            get
            {
                // Bounds check so an unset index (-1) or one past the end gives an empty string;
                // for example, index 2 with two entries returns empty.
                if (_CurrentChosenTargetMoveEPA_Method_Index < 0 || _CurrentChosenTargetMoveEPA_Method_Index >= _TargetMove_EPA_MethodNameList.Count)
                {
                    return string.Empty;
                }
                return _TargetMove_EPA_MethodNameList[_CurrentChosenTargetMoveEPA_Method_Index];
            }
        }
        /// <summary>
        /// Clears and refills two matching lists and returns the same display collection instance,
        /// so bound views receive Clear and Add changes instead of a new object. Read this before
        /// CurrentChosenTargetMoveEPA_MethodName, whose lookup depends on the name list it fills.
        /// </summary>
        public ObservableCollection<string> TargetMoveEPA_MethodFriendlyNameList
        {
            get
            {
                _TargetMove_EPA_MethodNameList.Clear();
                _TargetMove_EPAMethodFriendlyNameList.Clear();
                // The lists are filled only when the chosen method's UniqueName differs from
                // Types.GetMethodName of its MethodType. For a method whose unique name equals
                // that default name, the list stays empty. Otherwise the candidates are the other
                // methods of the same MethodType.
                if (CurrentEvteRiaDataContext != null && CurrentChosenEPA_Method != null && CurrentChosenEPA_Method.UniqueName != Types.GetMethodName(CurrentChosenEPA_Method.MethodType))
                {
                    foreach (KeyValuePair<string, EPA_Method> kvp in CurrentEvteRiaDataContext.GetAllMethods())
                    {
                        EPA_Method method = kvp.Value;
                        if (method != null)
                        {
                            if (CurrentChosenEPA_Method == null || method.UniqueName != CurrentChosenEPA_Method.UniqueName)
                            {
                                if (CurrentChosenEPA_Method == null || method.MethodType == CurrentChosenEPA_Method.MethodType)
                                {
                                    // Display text has the form "[FriendlyAndUniqueName] -
                                    // FriendlyName", and the unique name is added at the same
                                    // position, so a selected display index maps to a unique name.
                                    _TargetMove_EPAMethodFriendlyNameList.Add($"[{method.FriendlyAndUniqueName}] - {method.FriendlyName}");
                                    _TargetMove_EPA_MethodNameList.Add(method.UniqueName);
                                }
                            }
                        }
                    }
                }
                return _TargetMove_EPAMethodFriendlyNameList;
            }
        }
        #endregion BasedOn of EPA Method

        #region QC Condition in EPA Method Editor
        /// <summary>
        /// True only when a method is chosen and its IsBuiltinMethod is false; with no method the
        /// null-conditional yields null, which is not equal to false.
        /// </summary>
        public bool CanEditBuiltInMethodForEPA_Method => CurrentChosenEPA_Method?.IsBuiltinMethod == false;

        /// <summary>
        /// Reads the chosen method's QC conditions by passing false to GetBuiltinQcConditions. It
        /// returns null with no method, and assignments are ignored then. Every ShowQCSettings flag
        /// below reads through this property.
        /// </summary>
        public IQcConditions CurrentBuiltInQcConditionsForEPA_MethodEditor
        {
            get => CurrentChosenEPA_Method?.GetBuiltinQcConditions(false);
            set => CurrentChosenEPA_Method?.SetBuiltinQcConditions(value);
        }
        #region Initial property value checking
        /// <summary>
        /// Both aliases follow the same rule as CanEditBuiltInMethodForEPA_Method and are announced
        /// together with it.
        /// </summary>
        public bool CanEditBuiltInQcConditionsForEPA_Method => CanEditBuiltInMethodForEPA_Method;
        public bool CanEditBuiltInETF_ETFX_SettingsForEPA_Method => CanEditBuiltInMethodForEPA_Method;
        /// <summary>
        /// Announces every edit flag, every QC show flag and its visibility string. These getters
        /// are computed, so bindings re-read them only after this runs, for example after the
        /// chosen method or its QC conditions change.
        /// </summary>
        public void NotifyPropertiesChanged_ForQCSettingsDisplay()
        {
            OnPropertyChanged(nameof(CanEditBuiltInMethodForEPA_Method));
            OnPropertyChanged(nameof(CanEditBuiltInQcConditionsForEPA_Method));
            OnPropertyChanged(nameof(CanEditBuiltInETF_ETFX_SettingsForEPA_Method));
            OnPropertyChanged(nameof(ShowQCSettings_Worksheet));
            OnPropertyChanged(nameof(ShowQCSettings_Clean));
            OnPropertyChanged(nameof(ShowQCSettings_CalibrationBlank));
            OnPropertyChanged(nameof(ShowQCSettings_PreparedBlank));
            OnPropertyChanged(nameof(ShowQCSettings_Standard));
            OnPropertyChanged(nameof(ShowQCSettings_IPR));
            OnPropertyChanged(nameof(ShowQCSettings_OPR));
            OnPropertyChanged(nameof(ShowQCSettings_MatrixDuplicates));
            OnPropertyChanged(nameof(ShowQCSettings_MatrixSpike));
            OnPropertyChanged(nameof(ShowQCSettings_MatrixSpikeDuplicates));
            OnPropertyChanged(nameof(ShowQCSettings_CRM_LCS));
            OnPropertyChanged(nameof(ShowQCSettings_RegularSample));

            OnPropertyChanged(nameof(ShowQCSettings_Worksheet_Visibility));
            OnPropertyChanged(nameof(ShowQCSettings_Clean_Visibility));
            OnPropertyChanged(nameof(ShowQCSettings_CalibrationBlank_Visibility));
            OnPropertyChanged(nameof(ShowQCSettings_PreparedBlank_Visibility));
            OnPropertyChanged(nameof(ShowQCSettings_Standard_Visibility));
            OnPropertyChanged(nameof(ShowQCSettings_IPR_Visibility));
            OnPropertyChanged(nameof(ShowQCSettings_OPR_Visibility));
            OnPropertyChanged(nameof(ShowQCSettings_MatrixDuplicates_Visibility));
            OnPropertyChanged(nameof(ShowQCSettings_MatrixSpike_Visibility));
            OnPropertyChanged(nameof(ShowQCSettings_MatrixSpikeDuplicates_Visibility));
            OnPropertyChanged(nameof(ShowQCSettings_CRM_LCS_Visibility));
            OnPropertyChanged(nameof(ShowQCSettings_RegularSample_Visibility));
        }

        /// <summary>
        /// Each flag asks the current QC conditions whether any apply to its target and falls back
        /// to false when there are none. Each visibility string returns "Visible" or "Collapsed",
        /// names that WPF can convert to a Visibility value in a binding.
        /// </summary>
        public bool ShowQCSettings_Worksheet => CurrentBuiltInQcConditionsForEPA_MethodEditor?.HasConditionsForWorksheet() ?? false;
        public string ShowQCSettings_Worksheet_Visibility => ShowQCSettings_Worksheet ? "Visible" : "Collapsed";

        /// <summary>
        /// The remaining flags repeat the pattern for each SampleTypeOf26002700 value. Adding a
        /// sample type means adding both properties and both OnPropertyChanged lines in
        /// NotifyPropertiesChanged_ForQCSettingsDisplay.
        /// </summary>
        public bool ShowQCSettings_Clean => CurrentBuiltInQcConditionsForEPA_MethodEditor?.HasConditionsForSampleType(SampleTypeOf26002700.Clean) ?? false;
        public string ShowQCSettings_Clean_Visibility => ShowQCSettings_Clean ? "Visible" : "Collapsed";

        public bool ShowQCSettings_CalibrationBlank => CurrentBuiltInQcConditionsForEPA_MethodEditor?.HasConditionsForSampleType(SampleTypeOf26002700.Blank_Calibration) ?? false;
        public string ShowQCSettings_CalibrationBlank_Visibility => ShowQCSettings_CalibrationBlank ? "Visible" : "Collapsed";

        public bool ShowQCSettings_PreparedBlank => CurrentBuiltInQcConditionsForEPA_MethodEditor?.HasConditionsForSampleType(SampleTypeOf26002700.Blank_Prepared) ?? false;
        public string ShowQCSettings_PreparedBlank_Visibility => ShowQCSettings_PreparedBlank ? "Visible" : "Collapsed";

        public bool ShowQCSettings_Standard => CurrentBuiltInQcConditionsForEPA_MethodEditor?.HasConditionsForSampleType(SampleTypeOf26002700.Standard) ?? false;
        public string ShowQCSettings_Standard_Visibility => ShowQCSettings_Standard ? "Visible" : "Collapsed";

        public bool ShowQCSettings_IPR => CurrentBuiltInQcConditionsForEPA_MethodEditor?.HasConditionsForSampleType(SampleTypeOf26002700.IPR) ?? false;
        public string ShowQCSettings_IPR_Visibility => ShowQCSettings_IPR ? "Visible" : "Collapsed";

        public bool ShowQCSettings_OPR => CurrentBuiltInQcConditionsForEPA_MethodEditor?.HasConditionsForSampleType(SampleTypeOf26002700.OPR) ?? false;
        public string ShowQCSettings_OPR_Visibility => ShowQCSettings_OPR ? "Visible" : "Collapsed";

        public bool ShowQCSettings_MatrixDuplicates => CurrentBuiltInQcConditionsForEPA_MethodEditor?.HasConditionsForSampleType(SampleTypeOf26002700.MatrixDuplicates) ?? false;
        public string ShowQCSettings_MatrixDuplicates_Visibility => ShowQCSettings_MatrixDuplicates ? "Visible" : "Collapsed";

        public bool ShowQCSettings_MatrixSpike => CurrentBuiltInQcConditionsForEPA_MethodEditor?.HasConditionsForSampleType(SampleTypeOf26002700.MatrixSpike) ?? false;
        public string ShowQCSettings_MatrixSpike_Visibility => ShowQCSettings_MatrixSpike ? "Visible" : "Collapsed";

        public bool ShowQCSettings_MatrixSpikeDuplicates => CurrentBuiltInQcConditionsForEPA_MethodEditor?.HasConditionsForSampleType(SampleTypeOf26002700.MatrixSpikeDuplicates) ?? false;
        public string ShowQCSettings_MatrixSpikeDuplicates_Visibility => ShowQCSettings_MatrixSpikeDuplicates ? "Visible" : "Collapsed";

        public bool ShowQCSettings_CRM_LCS => CurrentBuiltInQcConditionsForEPA_MethodEditor?.HasConditionsForSampleType(SampleTypeOf26002700.CRM_LCS) ?? false;
        public string ShowQCSettings_CRM_LCS_Visibility => ShowQCSettings_CRM_LCS ? "Visible" : "Collapsed";

        public bool ShowQCSettings_RegularSample => CurrentBuiltInQcConditionsForEPA_MethodEditor?.HasConditionsForSampleType(SampleTypeOf26002700.RegularSample) ?? false;
        public string ShowQCSettings_RegularSample_Visibility => ShowQCSettings_RegularSample ? "Visible" : "Collapsed";
        #endregion Initial property value checking
        #endregion QC Condition in EPA Method Editor

        #region ETF & ETFX
        /// <summary>
        /// Same in-place rebuild of a display list and a matching unique-name list as the
        /// move-target list, but unfiltered: every non-null method from GetAllMethods, in that
        /// enumeration order. Without a context both lists end up empty.
        /// </summary>
        public ObservableCollection<string> CustomEPA_Method_FriendlyNameList_ForETF_ETFX_Editor
        {
            get
            {
                _CustomEPA_Method_NameList_ForETF_ETFX_Editor.Clear();
                _CustomEPA_Method_FriendlyNameList_ForETF_ETFX_Editor.Clear();
                if (CurrentEvteRiaDataContext != null)
                {
                    foreach (KeyValuePair<string, EPA_Method> kvp in CurrentEvteRiaDataContext.GetAllMethods())
                    {
                        EPA_Method method = kvp.Value;
                        if (method != null)
                        {
                            _CustomEPA_Method_FriendlyNameList_ForETF_ETFX_Editor.Add($"[{method.FriendlyAndUniqueName}] - {method.FriendlyName}");
                            _CustomEPA_Method_NameList_ForETF_ETFX_Editor.Add(method.UniqueName);
                        }
                    }
                }
                return _CustomEPA_Method_FriendlyNameList_ForETF_ETFX_Editor;
            }
        }

        #region Initial property value checking
        /// <summary>
        /// Builds a path relative to "../". For example, (true, false, "help") gives
        /// "../images/dark/help.32.dark.png", and (true, true, "help") gives
        /// "../images/help.32.png". When needsToSwitchIcon is false, the light file is returned
        /// whatever the theme.
        /// </summary>
        public string GetThemeIcon(bool needsToSwitchIcon, bool isLightTheme, string iconIndex)
        {
            string path = @"../";

            if (needsToSwitchIcon)
            {
                if (isLightTheme)
                {
                    return $@"{path}images/{iconIndex}.32.png";
                }
                else
                {
                    return $@"{path}images/dark/{iconIndex}.32.dark.png";
                }
            }

            path = String.IsNullOrWhiteSpace(path) ? @"../" : path;
            return $@"{path}images/{iconIndex}.32.png";
        }

        /// <summary>
        /// These two icons pass false, so they resolve to the same file in both themes.
        /// </summary>
        public string Icon_no_icon => GetThemeIcon(false, IsCurrentThemeLight, "no_icon");
        public string Icon_one_pixel_empty_icon => GetThemeIcon(false, IsCurrentThemeLight, "one_pixel_empty_icon");

        /// <summary>
        /// Each theme-aware icon is computed on read from IsCurrentThemeLight, so after a theme
        /// change a binding shows the other file only once the property is announced.
        /// </summary>
        public string Icon_about => GetThemeIcon(true, IsCurrentThemeLight, "about");
        public string Icon_align_center => GetThemeIcon(true, IsCurrentThemeLight, "align_center");
        public string Icon_align_left => GetThemeIcon(true, IsCurrentThemeLight, "align_left");
        public string Icon_align_right => GetThemeIcon(true, IsCurrentThemeLight, "align_right");
        public string Icon_autosampler_move_to_wash_station => GetThemeIcon(true, IsCurrentThemeLight, "autosampler_move_to_wash_station");
        public string Icon_bold => GetThemeIcon(true, IsCurrentThemeLight, "bold");
        public string Icon_carrier_gas_off => GetThemeIcon(true, IsCurrentThemeLight, "carrier_gas_off");
        public string Icon_carrier_gas_on => GetThemeIcon(true, IsCurrentThemeLight, "carrier_gas_on");
        public string Icon_close_worksheet => GetThemeIcon(true, IsCurrentThemeLight, "close_worksheet");
        public string Icon_configure_method => GetThemeIcon(true, IsCurrentThemeLight, "configure_method");
        public string Icon_edit_copy => GetThemeIcon(true, IsCurrentThemeLight, "edit_copy");
        public string Icon_edit_cut => GetThemeIcon(true, IsCurrentThemeLight, "edit_cut");
        public string Icon_edit_delete => GetThemeIcon(true, IsCurrentThemeLight, "edit_delete");
        public string Icon_edit_find => GetThemeIcon(true, IsCurrentThemeLight, "edit_find");
        public string Icon_edit_paste => GetThemeIcon(true, IsCurrentThemeLight, "edit_paste");
        public string Icon_edit_redo => GetThemeIcon(true, IsCurrentThemeLight, "edit_redo");
        public string Icon_edit_undo => GetThemeIcon(true, IsCurrentThemeLight, "edit_undo");
        public string Icon_eeprom => GetThemeIcon(true, IsCurrentThemeLight, "eeprom");
        public string Icon_etf_editor => GetThemeIcon(true, IsCurrentThemeLight, "etf_editor");
        public string Icon_export_method => GetThemeIcon(true, IsCurrentThemeLight, "export_method");
        public string Icon_export_worksheet => GetThemeIcon(true, IsCurrentThemeLight, "export_worksheet");
        public string Icon_file_exit => GetThemeIcon(true, IsCurrentThemeLight, "file_exit");
        public string Icon_finish_current_row_and_stop => GetThemeIcon(true, IsCurrentThemeLight, "finish_current_row_and_stop");
        public string Icon_format_cells => GetThemeIcon(true, IsCurrentThemeLight, "format_cells");
        public string Icon_hardware_testing => GetThemeIcon(true, IsCurrentThemeLight, "hardware_testing");
        public string Icon_help => GetThemeIcon(true, IsCurrentThemeLight, "help");
        public string Icon_idle_settings => GetThemeIcon(true, IsCurrentThemeLight, "idle_settings");
        public string Icon_import_calibration => GetThemeIcon(true, IsCurrentThemeLight, "import_calibration");
        public string Icon_import_method => GetThemeIcon(true, IsCurrentThemeLight, "import_method");
        public string Icon_import_worksheet => GetThemeIcon(true, IsCurrentThemeLight, "import_worksheet");
        public string Icon_initialize_system => GetThemeIcon(true, IsCurrentThemeLight, "initialize_system");
        public string Icon_italic => GetThemeIcon(true, IsCurrentThemeLight, "italic");
        public string Icon_lamp_wizard => GetThemeIcon(true, IsCurrentThemeLight, "lamp_wizard");
        public string Icon_less_decimal_places => GetThemeIcon(true, IsCurrentThemeLight, "less_decimal_places");
        public string Icon_maintainance => GetThemeIcon(true, IsCurrentThemeLight, "maintainance");
        public string Icon_more_decimal_places => GetThemeIcon(true, IsCurrentThemeLight, "more_decimal_places");
        public string Icon_new_worksheet => GetThemeIcon(true, IsCurrentThemeLight, "new_worksheet");
        /// <summary>
        /// The file stems differ from some property names here, such as "offline", "online" and
        /// "print_setup", so the property name is not the file name.
        /// </summary>
        public string Icon_onlineStatusOffline => GetThemeIcon(true, IsCurrentThemeLight, "offline");
        public string Icon_onlineStatusOnline => GetThemeIcon(true, IsCurrentThemeLight, "online");
        public string Icon_open_single_sample_sheet => GetThemeIcon(true, IsCurrentThemeLight, "open_single_sample_sheet");
        public string Icon_open_worksheet => GetThemeIcon(true, IsCurrentThemeLight, "open_worksheet");
        public string Icon_peak_chart => GetThemeIcon(true, IsCurrentThemeLight, "peak_chart");
        public string Icon_print_worksheet => GetThemeIcon(true, IsCurrentThemeLight, "print_worksheet");
        public string Icon_printer_setup => GetThemeIcon(true, IsCurrentThemeLight, "print_setup");
        public string Icon_qc_charting => GetThemeIcon(true, IsCurrentThemeLight, "qc_charting");
        public string Icon_recalc_calibration => GetThemeIcon(true, IsCurrentThemeLight, "recalc_calibration");
        public string Icon_recalc_calibration_new => GetThemeIcon(true, IsCurrentThemeLight, "recalc_calibration_new");
        public string Icon_run_worksheet => GetThemeIcon(true, IsCurrentThemeLight, "run_worksheet");
        public string Icon_save_worksheet => GetThemeIcon(true, IsCurrentThemeLight, "save_worksheet");
        public string Icon_send_worksheet_to_excel => GetThemeIcon(true, IsCurrentThemeLight, "send_worksheet_to_excel");
        public string Icon_show_history_of_recent_error_messages => GetThemeIcon(true, IsCurrentThemeLight, "show_history_of_recent_error_messages");
        public string Icon_special_sample_names => GetThemeIcon(true, IsCurrentThemeLight, "special_sample_names");
        public string Icon_standard_curve => GetThemeIcon(true, IsCurrentThemeLight, "standard_curve");
        public string Icon_stop_run => GetThemeIcon(true, IsCurrentThemeLight, "stop_run");
        public string Icon_underline => GetThemeIcon(true, IsCurrentThemeLight, "underline");

        /// <summary>
        /// Both the status icon and its localized text are chosen from IsCurrentDeviceConnected at
        /// read time.
        /// </summary>
        public string Icon_OnlineStatusIcon => IsCurrentDeviceConnected ? Icon_onlineStatusOnline : Icon_onlineStatusOffline;
        public string OnlineStatusInformation => IsCurrentDeviceConnected ? EvteRia.Localization.SystemSubMenu.SetCommunicationOnOff_Onlined : EvteRia.Localization.SystemSubMenu.SetCommunicationOnOff_Offlined;
        #endregion Initial property value checking

        #region Fat Runner Gif
        /// <summary>
        /// Static so it can be used without a view model instance. The main window gets a path
        /// without the "../" prefix; other windows get "../". A dark theme adds "_green", so
        /// (false) under a dark theme gives "../images/fat_runner_green.gif".
        /// </summary>
        public static string GetFatRunnerGif(bool isMainWindow)
        {
            string path = isMainWindow ? string.Empty : @"../";

            return $@"{path}images/fat_runner{(IsStaticCurrentThemeLight ? string.Empty : "_green")}.gif";
        }
        #endregion Fat Runner Gif
        #endregion ETF & ETFX

        #region Custom SamplePattern

        /// <summary>
        /// Rebuilds the name list and the id list together on every read, so item i's name and id
        /// share position i. CurrentChosenSamplePattern and CurrentChosenSamplePatternId use these
        /// lists without rebuilding them.
        /// </summary>
        public ObservableCollection<SyncfusionComboBoxItem> CurrentCustomSamplePatternList
        {
            get
            {
                _CurrentCustomSamplePatternList.Clear();
                CurrentCustomSamplePatternIdList.Clear();
                if (CurrentEvteRiaDataContext != null)
                {
                    foreach (var samplePatternRecord in CurrentEvteRiaDataContext.GetCustomListOfSamplePatterns())
                    {
                        _CurrentCustomSamplePatternList.Add(new SyncfusionComboBoxItem(samplePatternRecord.SamplePatternName));
                        CurrentCustomSamplePatternIdList.Add(samplePatternRecord.SamplePatternId);
                    }
                }
                return _CurrentCustomSamplePatternList;
            }
        }

        #region Current Chosen SamplePattern
        private SamplePattern _CurrentChosenSamplePattern { get; set; }
        /// <summary>
        /// With a loaded context and an index valid for the last-built list, each read fetches the
        /// pattern by id from the context again and overwrites the field. Otherwise it falls back
        /// to CurrentEditingSamplePattern.
        /// </summary>
        public SamplePattern CurrentChosenSamplePattern
        {
            get
            {
                var customSamplePatterns = _CurrentCustomSamplePatternList;
                if (customSamplePatterns.Count > 0 && CurrentEvteRiaDataContext != null && CurrentChosenSamplePattern_Index > -1 && CurrentChosenSamplePattern_Index < customSamplePatterns.Count)
                {
                    _CurrentChosenSamplePattern = CurrentEvteRiaDataContext.GetASamplePattern(CurrentChosenSamplePatternId);
                }
                else
                {
                    _CurrentChosenSamplePattern = CurrentEditingSamplePattern;
                }
                return _CurrentChosenSamplePattern;
            }
        }

        /// <summary>
        /// Returns the id at the selected position, or -1 when the index is outside the id list.
        /// </summary>
        private int CurrentChosenSamplePatternId
        {
            get
            {
                var customSamplePatternIds = CurrentCustomSamplePatternIdList;
                if (CurrentChosenSamplePattern_Index > -1 && CurrentChosenSamplePattern_Index < customSamplePatternIds.Count)
                {
                    return CurrentCustomSamplePatternIdList[CurrentChosenSamplePattern_Index];
                }
                return -1;
            }
        }
        #endregion Current Chosen SamplePattern

        #region Current Editing SamplePattern
        public SamplePattern _CurrentEditingSamplePattern { get; set; }
        /// <summary>
        /// On read, a null field is replaced by SamplePattern.Create(), so the getter never hands
        /// back the null field itself.
        /// </summary>
        public SamplePattern CurrentEditingSamplePattern
        {
            get
            {
                if (_CurrentEditingSamplePattern == null)
                {
                    _CurrentEditingSamplePattern = SamplePattern.Create();
                }
                return _CurrentEditingSamplePattern;
            }
            set
            {
                _CurrentEditingSamplePattern = value;
                OnPropertyChanged(nameof(CurrentEditingSamplePattern));
            }
        }
        #endregion Current Editing SamplePattern

        private int _CurrentChosenSamplePattern_Index { get; set; }
        /// <summary>
        /// Order matters: the index is stored first, so that reading CurrentChosenSamplePattern
        /// loads the pattern for the new index before it becomes the editing pattern. With index
        /// -1, CurrentChosenSamplePattern returns the editing pattern itself, so the same object is
        /// reassigned and a change is still raised.
        /// </summary>
        public int CurrentChosenSamplePattern_Index
        {
            get { return _CurrentChosenSamplePattern_Index; }
            set
            {
                _CurrentChosenSamplePattern_Index = value;
                OnPropertyChanged(nameof(CurrentChosenSamplePattern_Index));
                OnPropertyChanged(nameof(CurrentChosenSamplePattern));
                CurrentEditingSamplePattern = CurrentChosenSamplePattern;
            }
        }
        #endregion Custom SamplePattern

        #region Offline License Grace Period
        /// <summary>
        /// Fixed values exposed for binding: 30 days and 40 rows.
        /// </summary>
        public int EvteRiaLicenseGracePeriodDays => 30;
        public int MaxSampleRowsToBeRunForOutOfGracePeriod => 40;

        /// <summary>
        /// True only when there is no active offline license without a connected instrument, the
        /// state is not unlicensed, and the expiration date is within the grace period by the
        /// system clock. Because &amp;&amp; short-circuits, the out values are examined only after
        /// the first call reports no active license.
        /// </summary>
        public bool HasExpiredOfflineLicenseWithoutConnectedInstrumentButWithinGracePeriod
        {
            get
            {
                return !EvteRia.Utilities.AppTools.HasActiveOfflineLicenseWithoutConnectedInstrument(out DateTime expirationDate, out bool isUnlicensed)
                    && !isUnlicensed
                    && EvteRia.Utilities.AppTools.IsExpirationDateWithinGracePeriod(expirationDate, TimeProvider.System);
            }
        }

        /// <summary>
        /// Returns false before any license check when no instrument is connected. Otherwise it
        /// applies the same three-part test to the license of the instrument identified by
        /// InstrumentSerialNumberAndTypeIdentity.
        /// </summary>
        public bool HasExpiredOfflineLicenseOfConnectedInstrumentButWithinGracePeriod
        {
            get
            {
                if (!CurrentDevice.IsInstrumentConnected())
                {
                    return false;
                }
                return !EvteRia.Utilities.AppTools.HasActiveOfflineLicenseOfParticularInstrument(InstrumentSerialNumberAndTypeIdentity, out DateTime expirationDate, out bool isUnlicensed)
                    && !isUnlicensed
                    && EvteRia.Utilities.AppTools.IsExpirationDateWithinGracePeriod(expirationDate, TimeProvider.System);
            }
        }
        #endregion Offline License Grace Period
    }
}
