/*
 * Backs an editor window where a chosen method's event-table text (ETF/ETFX) is shown as a
 * RunSequence, saved to the database, exported, imported, created blank and test-run on the
 * connected instrument. Setting the method index loads the method and resets the file index to 0.
 * That loads the file's text from the method's resources, which in turn rebuilds
 * CurrentRunSequence, and each step raises PropertyChanged so bound controls follow. The
 * RelayCommand methods read the chosen method and CurrentRunSequence, refuse to change original
 * files, call the data context with DatabaseAccessTimeout and report through message boxes. A test
 * run is tracked by IsTestingETF_ETFX_File, a Windows Forms timer and a CancellationTokenSource,
 * which StopTestRun tears down together.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;
using EvteRia.Localization;
using WelmeTia.Devices;
using WelmeTia.Devices.AS;
using WelmeTia.Devices.Sequence;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Repository;
using static WelmeTia.Devices.Types;
using WelmeTia.Logging;
using WelmeTia.Utilities;

namespace EvteRia.ViewModel
{
    public partial class ETF_ETFX_EditorViewModel : BaseViewModel
    {
        /// <summary>
        /// Registers this instance through SetCurrentETF_ETFX_EditorViewModel and subscribes the
        /// test-run timer's Tick handler. The timer field already exists here because field
        /// initializers run before the constructor body. The handler is attached only once, so
        /// StartTestRun and StopTestRun merely start and stop the timer.
        /// </summary>
        public ETF_ETFX_EditorViewModel(IDataContextEvteRia dataContextEvteRia, WelmeTiaLogger logger, Device26002700 device26002700)
            : base(dataContextEvteRia, logger, device26002700)
        {
            SetCurrentETF_ETFX_EditorViewModel(this);
            runTestETF_ETFX_File_timer.Tick += RunTestETF_ETFX_File_timer_Tick;
        }

        /// <summary>
        /// Passed for both sample-position arguments whenever this view model creates a
        /// RunSequence, whether for editing, importing or test runs. It defaults to the position
        /// returned by SamplePosition.CreateWashStationPosition.
        /// </summary>
        SamplePosition SamplePositionForTestRun { get; set; } = SamplePosition.CreateWashStationPosition();

        /// <summary>
        /// Re-reads the file list and selects a file in it. AllETF_ETFX_FileListForCurrentMethod
        /// builds a fresh collection on each get, so raising its change first makes the combo box
        /// pick up files just added or deleted. An out-of-range index falls back to 0: with 3
        /// files, 5 becomes 0 and -1 becomes 0. Callers pass Count - 1 to pick the last entry, and
        /// on an empty list that -1 also becomes 0.
        /// </summary>
        public void RefreshETF_ETFX_FileComboBox(int newIndex = 0)
        {
            OnPropertyChanged(nameof(AllETF_ETFX_FileListForCurrentMethod));
            newIndex = newIndex > -1 && newIndex < AllETF_ETFX_FileListForCurrentMethod.Count ? newIndex : 0;
            // Setting the index loads the chosen file name, which loads its text and rebuilds
            // CurrentRunSequence. The setter raises no notification for the index itself, hence
            // the explicit one on the next line.
            CurrentChosenETF_ETFX_ForEditingETF_Index = newIndex;
            OnPropertyChanged(nameof(CurrentChosenETF_ETFX_ForEditingETF_Index));
            OnPropertyChanged(nameof(CurrentChosenEPA_Method_ForEditingETF));
        }

        /// <summary>
        /// Index into _CustomEPA_Method_NameList_ForETF_ETFX_Editor. It may hold an out-of-range
        /// value, which the dependent getters treat as no selection and answer with empty strings.
        /// </summary>
        int _currentChosenEPA_MethodForEditingETF_Index = 0;
        /// <summary>
        /// Stores the index first, so the getters notified below read the new value. If the data
        /// context exists and the index fits the name list, the method is looked up by its name.
        /// Otherwise CurrentChosenEPA_Method_ForEditingETF keeps its previous value, while the name
        /// getters return empty strings.
        /// </summary>
        public int CurrentChosenEPA_MethodForEditingETF_Index
        {
            get => _currentChosenEPA_MethodForEditingETF_Index;
            set
            {
                _currentChosenEPA_MethodForEditingETF_Index = value;

                if(CurrentEvteRiaDataContext is not null
                    && CurrentChosenEPA_MethodForEditingETF_Index > -1
                    && CurrentChosenEPA_MethodForEditingETF_Index < _CustomEPA_Method_NameList_ForETF_ETFX_Editor.Count)
                {
                    CurrentChosenEPA_Method_ForEditingETF = CurrentEvteRiaDataContext.GetMethodByMethodName(_CustomEPA_Method_NameList_ForETF_ETFX_Editor[CurrentChosenEPA_MethodForEditingETF_Index]);
                }

                OnPropertyChanged(nameof(CurrentChosenCustomEPA_MethodName));
                OnPropertyChanged(nameof(CurrentChosenCustomEPA_MethodFriendlyName));
                OnPropertyChanged(nameof(CurrentChosenCustomEPA_MethodName_And_FriendlyName));
                // The file list depends on the chosen method, so it is re-announced before the
                // file index is reset to 0 below. That reset selects the first file of the new
                // method and loads its text.
                OnPropertyChanged(nameof(AllETF_ETFX_FileListForCurrentMethod));

                CurrentChosenETF_ETFX_ForEditingETF_Index = 0;
                OnPropertyChanged(nameof(CurrentChosenETF_ETFX_ForEditingETF_Index));

                // Clears any save-as name left over from the previous method, after the file-index
                // reset above has run.
                CurrentCustomETF_ETFX_SaveAsFileName = string.Empty;
                OnPropertyChanged(nameof(CurrentCustomETF_ETFX_SaveAsFileName));
            }
        }

        /// <summary>
        /// We use CustomEPA_MethodName in this property, because we need to make change to a custom method.
        /// </summary>
        EPA_Method? _CurrentChosenEPA_Method_ForEditingETF { get; set; } = null;
        /// <summary>
        /// Setting the method also recomputes whether the editing buttons are enabled. They are
        /// enabled only for a non-null method whose IsCustomMethod is true, and the button getter
        /// still masks them off during a test run.
        /// </summary>
        public EPA_Method? CurrentChosenEPA_Method_ForEditingETF
        {
            get => _CurrentChosenEPA_Method_ForEditingETF;
            set
            {
                _CurrentChosenEPA_Method_ForEditingETF = value;
                OnPropertyChanged(nameof(CurrentChosenEPA_Method_ForEditingETF));

                EnableStatus_OfETF_ETFX_Editor_Buttons = IsCurrentChosenMethod_CustomEPA_Method;
                OnPropertyChanged(nameof(EnableStatus_OfETF_ETFX_Editor_Buttons));
            }
        }

        int _currentChosenETF_ETFX_ForEditingETF_Index = 0;
        /// <summary>
        /// Copies the name at this index into CurrentUsingETF_ETFX_FileName, or an empty string
        /// when the index is out of range; that setter then loads the text and rebuilds the run
        /// sequence. Callers raise the index notification themselves.
        /// </summary>
        public int CurrentChosenETF_ETFX_ForEditingETF_Index
        {
            get => _currentChosenETF_ETFX_ForEditingETF_Index;
            set
            {
                _currentChosenETF_ETFX_ForEditingETF_Index = value;
                CurrentUsingETF_ETFX_FileName = CurrentChosenETF_ETFX_FileNameFromList;
                CurrentCustomETF_ETFX_SaveAsFileName = string.Empty;
                OnPropertyChanged(nameof(CurrentCustomETF_ETFX_SaveAsFileName));
            }
        }

        /// <summary>
        /// Builds a new collection on every read from the chosen method's resources, keyed by its
        /// MethodType and the chosen custom method name. It is empty when there is no method, no
        /// resources or no file names. Each access queries the resources again, so getters that
        /// call it, such as CurrentChosenETF_ETFX_FileNameFromList, see what the resources
        /// currently hold.
        /// </summary>
        public ObservableCollection<string> AllETF_ETFX_FileListForCurrentMethod
        {
            get
            {
                var fileList = new ObservableCollection<string>();
                var method = CurrentChosenEPA_Method_ForEditingETF;
                if(method is not null)
                {
                    var resources = method.ETF_ETFX_Resources;
                    if (resources is not null)
                    {
                        var fileNames = resources.GetListOf_ETF_ETFX_Files(method.MethodType, CurrentChosenCustomEPA_MethodName);
                        if(fileNames is not null && fileNames.Count> 0)
                        {
                            foreach (var fileName in fileNames)
                            {
                                fileList.Add(fileName);
                            }
                        }
                    }
                }
                return fileList;
            }
        }

        #region Below are those related with the custom ETF_ETFX methods.

        /// <summary>
        /// The file name for updating current ETF/ETFX.
        /// </summary>
        string _CurrentCustomETF_ETFX_SaveAsFileName { get; set; } = string.Empty;
        /// <summary>
        /// Name typed for Save As. SaveAsETF_ETFX_EditorAsync strips any extension from it and
        /// applies the method's own extension. ImportETF_ETFX_EditorAsync fills it in when an
        /// imported file name clashes with an existing one.
        /// </summary>
        public string CurrentCustomETF_ETFX_SaveAsFileName
        {
            get => _CurrentCustomETF_ETFX_SaveAsFileName;
            set
            {
                _CurrentCustomETF_ETFX_SaveAsFileName = value;
                OnPropertyChanged(nameof(CurrentCustomETF_ETFX_SaveAsFileName));
            }
        }

        /// <summary>
        /// When index or method list changed, this will return the name.
        /// </summary>
        public string CurrentChosenCustomEPA_MethodName
        {
            // Returns an empty string for a negative index, an empty list or an index past the
            // end; for example, two names with index 2 give an empty result. The resource lookups
            // use this name, not the method object, as the custom method name.
            get
            {
                if (_currentChosenEPA_MethodForEditingETF_Index < 0
                    || _CustomEPA_Method_NameList_ForETF_ETFX_Editor.Count < 1
                    || _currentChosenEPA_MethodForEditingETF_Index >= _CustomEPA_Method_NameList_ForETF_ETFX_Editor.Count)
                {
                    return string.Empty;
                }
                else
                {
                    return _CustomEPA_Method_NameList_ForETF_ETFX_Editor[_currentChosenEPA_MethodForEditingETF_Index];
                }
            }
        }

        /// <summary>
        /// When index or method list changed, this will return the friendly name.
        /// </summary>
        public string CurrentChosenCustomEPA_MethodFriendlyName
        {
            // Uses the friendly-name list with the same index, checked against that list's own
            // length. A friendly-name list shorter than the name list therefore yields an empty
            // friendly name rather than an exception.
            get
            {
                if (_currentChosenEPA_MethodForEditingETF_Index < 0
                    || _CustomEPA_Method_FriendlyNameList_ForETF_ETFX_Editor.Count < 1
                    || _currentChosenEPA_MethodForEditingETF_Index >= _CustomEPA_Method_FriendlyNameList_ForETF_ETFX_Editor.Count)
                {
                    return string.Empty;
                }
                else
                {
                    return _CustomEPA_Method_FriendlyNameList_ForETF_ETFX_Editor[_currentChosenEPA_MethodForEditingETF_Index];
                }
            }
        }

        /// <summary>
        /// When index, chosen EPA method and method list changed, this will return the above name and friendly name for displaying in UI.
        /// </summary>
        public string CurrentChosenCustomEPA_MethodName_And_FriendlyName => CurrentChosenCustomEPA_MethodName + " - " + CurrentChosenCustomEPA_MethodFriendlyName;

        /// <summary>
        /// The file name of current selected file in file list combox. This will be set to CurrentUsingETF_ETFX_FileName.
        /// </summary>
        public string CurrentChosenETF_ETFX_FileNameFromList
        {
            // Reads the freshly built file list once into a local, so the bounds check and the
            // indexing use the same snapshot. Returns empty when the index is negative, the list
            // is empty or the index is past the end.
            get
            {
                var list = AllETF_ETFX_FileListForCurrentMethod;
                if (_currentChosenETF_ETFX_ForEditingETF_Index < 0 
                    || list.Count < 1 
                    || _currentChosenETF_ETFX_ForEditingETF_Index >= list.Count)
                {
                    return string.Empty;
                }
                else
                {
                    return list[_currentChosenETF_ETFX_ForEditingETF_Index];
                }
            }
        }

        /// <summary>
        /// This will have the ETF/ETFX file name of current displayed ETF_ETFX file in UI textbox.
        /// By assigning a new value for this property, the target text will be found in method resources.
        /// Then it will set CurrentChosenETF_ETFX_FileText property.
        /// </summary>
        string _CurrentUsingETF_ETFX_FileName { get; set; } = string.Empty;
        /// <summary>
        /// The text is looked up only when a method with resources is chosen; otherwise the
        /// previous text and run sequence stay. New and Import assign an empty name here and then
        /// replace CurrentRunSequence afterwards, so whatever this lookup yields for an empty name
        /// is overridden.
        /// </summary>
        public string CurrentUsingETF_ETFX_FileName
        {
            get => _CurrentUsingETF_ETFX_FileName;
            set
            {
                _CurrentUsingETF_ETFX_FileName = value;

                var chosenMethod = CurrentChosenEPA_Method_ForEditingETF;
                if(chosenMethod is not null && chosenMethod.ETF_ETFX_Resources is not null)
                {
                    CurrentChosenETF_ETFX_FileText = chosenMethod.ETF_ETFX_Resources.GetTextOf_ETF_ETFX_File(chosenMethod.MethodType, CurrentChosenCustomEPA_MethodName, value);
                }

                OnPropertyChanged(nameof(CurrentUsingETF_ETFX_FileName));
                OnPropertyChanged(nameof(CurrentForUIShowOnly_UsingETF_ETFX_FileName));
            }
        }

        /// <summary>
        /// Display-only name. A blank or whitespace file name, as after New or a clashing Import,
        /// shows the localized new-file watermark text instead.
        /// </summary>
        public string CurrentForUIShowOnly_UsingETF_ETFX_FileName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(CurrentUsingETF_ETFX_FileName))
                {
                    return CurrentUsingETF_ETFX_FileName;
                }
                else
                {
                    return lang.ETF_ETFX_EditorView_WaterMarkNewFile;
                }
            }
        }

        /// <summary>
        /// The text of current ETF_ETFX file;
        /// </summary>
        string _CurrentChosenETF_ETFX_FileText { get; set; } = string.Empty;
        /// <summary>
        /// Every text change rebuilds CurrentRunSequence from the new text with the current
        /// IgnoreAutoSampler setting, so text and sequence are replaced together.
        /// </summary>
        public string CurrentChosenETF_ETFX_FileText
        {
            get => _CurrentChosenETF_ETFX_FileText;
            set
            {
                _CurrentChosenETF_ETFX_FileText = value;
                CurrentRunSequence = CreateCurrentRunSequence(this.IgnoreAutoSampler, value);
                OnPropertyChanged(nameof(CurrentChosenETF_ETFX_FileText));
            }
        }

        /// <summary>
        /// Takes the device type from the chosen method's MethodType, or Instrument2600Legacy when
        /// no method is chosen. Blank text creates an empty sequence through the overload without
        /// text; other text is passed to the overload that takes it. The wash-station position goes
        /// to both position arguments.
        /// </summary>
        private RunSequence CreateCurrentRunSequence(bool ignoreAutoSampler, string? etf_etfx_FileText)
        {
            DeviceTypeIdentity deviceTypeIdentity = CurrentChosenEPA_Method_ForEditingETF is not null ? 
                CurrentChosenEPA_Method_ForEditingETF.MethodType.GetSupportedDeviceTypeIdentity() : DeviceTypeIdentity.Instrument2600Legacy;

            // A null argument falls back to the current editor text. The text setter passes its
            // new value after storing it, so both routes read the same text.
            etf_etfx_FileText ??= CurrentChosenETF_ETFX_FileText;

            if (string.IsNullOrWhiteSpace(etf_etfx_FileText))
            {
                return RunSequence.Create(CurrentDevice, deviceTypeIdentity, ignoreAutoSampler, CurrentAutoSampler, SamplePositionForTestRun, SamplePositionForTestRun);
            }
            else
            {
                return RunSequence.Create(etf_etfx_FileText, CurrentDevice, deviceTypeIdentity, ignoreAutoSampler, CurrentAutoSampler, SamplePositionForTestRun, SamplePositionForTestRun);
            }
        }

        public RunSequence? _CurrentRunSequence { get; set; } = null;
        /// <summary>
        /// The test-run code, the timer tick and the counter display all read this property.
        /// Replacing it while a test runs means they act on the new sequence from then on.
        /// </summary>
        public RunSequence? CurrentRunSequence
        {
            get => _CurrentRunSequence;
            set
            {
                _CurrentRunSequence = value;
                OnPropertyChanged(nameof(CurrentRunSequence));
            }
        }

        /// <summary>
        /// True only for a non-null method flagged IsCustomMethod. It gates the editing buttons
        /// both when the method changes and in SetETF_ETFX_EditorBusyStatus.
        /// </summary>
        public bool IsCurrentChosenMethod_CustomEPA_Method
        {
            get
            {
                var chosenMethod = CurrentChosenEPA_Method_ForEditingETF;
                return chosenMethod is not null && chosenMethod.IsCustomMethod;
            }
        }

        /// <summary>
        /// Because we have combo box selection changed events to select different methods to edit ETF/ETFX,
        /// we need to block further reactions if we are running update, delete, import, export, test ETF/ETFX and so on.
        /// </summary>
        public void SetETF_ETFX_EditorBusyStatus(bool isBusy)
        {
            // Buttons need both the idle state and a custom method, so finishing a command on a
            // built-in method leaves them disabled. Combo boxes depend only on the idle state.
            // Each setter raises its own change notification.
            EnableStatus_OfETF_ETFX_Editor_Buttons = !isBusy && this.IsCurrentChosenMethod_CustomEPA_Method;
            EnableStatus_OfETF_ETFX_Editor_ComboBoxes = !isBusy;
        }

        bool _EnableStatus_OfETF_ETFX_Editor_Buttons = true;

        public bool EnableStatus_OfETF_ETFX_Editor_Buttons
        {
            // The stored flag is combined with the test-run state, so the buttons stay disabled
            // during a test even if a command sets the flag back to true.
            get => _EnableStatus_OfETF_ETFX_Editor_Buttons && IsTestingETF_ETFX_File is false;
            set
            {
                _EnableStatus_OfETF_ETFX_Editor_Buttons = value;
                OnPropertyChanged(nameof(EnableStatus_OfETF_ETFX_Editor_Buttons));
            }
        }

        bool _EnableStatus_OfETF_ETFX_Editor_ComboBoxes = true;

        public bool EnableStatus_OfETF_ETFX_Editor_ComboBoxes
        {
            // Same masking as the buttons: combo boxes are locked while a test runs, whatever the
            // busy flag says.
            get => _EnableStatus_OfETF_ETFX_Editor_ComboBoxes && IsTestingETF_ETFX_File is false;
            set
            {
                _EnableStatus_OfETF_ETFX_Editor_ComboBoxes = value;
                OnPropertyChanged(nameof(EnableStatus_OfETF_ETFX_Editor_ComboBoxes));
            }
        }

        /// <summary>
        /// Derived only from IsTestingETF_ETFX_File, so the start button does not follow the busy
        /// status set by the other commands. Its notification comes from the IsTestingETF_ETFX_File
        /// setter.
        /// </summary>
        public bool EnableStatus_OfETF_ETFX_Editor_StartTestButtons => IsTestingETF_ETFX_File is false;

        #endregion

        #region UI commands

        /// <summary>
        /// The RelayCommand attribute makes the toolkit generate a bindable command from this
        /// method. It overwrites a custom file in the database with the current sequence text.
        /// Original file names are refused, and a null method, sequence or data context ends in an
        /// error message. The busy status is set on entry and cleared at the end.
        /// </summary>
        [RelayCommand]
        async Task UpdateETF_ETFX_EditorAsync()
        {
            this.SetETF_ETFX_EditorBusyStatus(true);

            // The null-forgiving operator only silences the compiler. The logger may still be
            // null, hence the ?. on its uses.
            ILogger<WelmeTiaLogger> logger = this.CurrentLogger?.GetLogger(typeof(ETF_ETFX_EditorViewModel))!;

            var parentWindow = FindWindowByViewModel(this);

            string info;

            var chosenMethod = CurrentChosenEPA_Method_ForEditingETF;

            if(chosenMethod is not null)
            {
                // Original file names are checked against the method type, so a built-in event
                // table cannot be overwritten through this command; the user is told to use Save
                // As instead.
                if(!chosenMethod.MethodType.IsOriginal_EFT_ETFX_File(CurrentUsingETF_ETFX_FileName))
                {
                    if (CurrentRunSequence is not null)
                    {
                        //First of all, sort the sequences.
                        CurrentRunSequence.Sort();

                        // Sort has already run by this point, before ETF_ETFX_Text is read for the
                        // update below.
                        IDataContextEvteRia? db = this.CurrentEvteRiaDataContext;

                        if(db is not null)
                        {
                            logger?.INFO("Updating ETF/ETFX file: " + CurrentUsingETF_ETFX_FileName + " ...");

                            Task<DbOpsReturnValue> waiter;

                            // The call only starts the update. The task is awaited inside the try,
                            // so a failure or timeout raised while awaiting is caught and shown
                            // instead of escaping the command.
                            waiter = db.Update_CustomETF_ETFX_FileByUpdatingTextAsync(chosenMethod.UniqueName, CurrentUsingETF_ETFX_FileName, CurrentRunSequence.ETF_ETFX_Text, DatabaseAccessTimeout);

                            //Final workaround for huge sequence text, i.e., huge custom ETF/ETFX file.
                            try
                            {
                                await waiter;

                                // Reading Result does not block here, because the task has already
                                // completed at the await above.
                                if (waiter.Result.IsSuccess)
                                {
                                    info = "Succeeded to update ETF/ETFX file: '" + CurrentUsingETF_ETFX_FileName + "'.";

                                    MessageBox.Show(parentWindow, info, "Succeeded", MessageBoxButton.OK, MessageBoxImage.Information);
                                }
                                else
                                {
                                    info = "Failed to update ETF/ETFX file: '" + CurrentUsingETF_ETFX_FileName + "'.";

                                    MessageBox.Show(parentWindow, info, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                            catch (Exception ex)
                            {
                                info = $"Failed to update '{CurrentUsingETF_ETFX_FileName}'.\n\n" +
                                    $"Information: {ex.Message}";

                                CurrentLogger?.GetLogger(typeof(ETF_ETFX_EditorViewModel))?.ERROR(info);

                                MessageBox.Show(parentWindow, info, "Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                        else
                        {
                            info = "Current Database is null, please restart " + SystemTools.GetAppName() + ".";

                            MessageBox.Show(parentWindow, info, "Critical Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                    else
                    {
                        info = "Current Sequence is null, please restart " + SystemTools.GetAppName() + ".";

                        MessageBox.Show(parentWindow, info, "Critical Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else
                {
                    info = "'" + CurrentUsingETF_ETFX_FileName + "' is original ETF/ETFX file, it cannot be updated.\n\n" +
                        "Please save the current ETF/ETFX file as a custom ETF/ETFX file.";

                    MessageBox.Show(parentWindow, info, "Cannot Proceed", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                info = "Current Method is null, please restart " + SystemTools.GetAppName() + ".";
                MessageBox.Show(parentWindow, info, "Critical Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // Re-enables the combo boxes and, for custom methods, the buttons. It runs after
            // whichever message the branches above showed.
            this.SetETF_ETFX_EditorBusyStatus(false);
            return;
        }


        /// <summary>
        /// Deletes the custom file named by CurrentUsingETF_ETFX_FileName from the chosen method in
        /// the database, after a Yes/No confirmation. Original files are refused. After a confirmed
        /// attempt, successful or not, the file list is refreshed and index 0 is selected, which
        /// loads the first remaining file into the editor.
        /// </summary>
        [RelayCommand]
        async Task DeleteETF_ETFX_Editor()
        {
            this.SetETF_ETFX_EditorBusyStatus(true);

            ILogger<WelmeTiaLogger> logger = this.CurrentLogger?.GetLogger(typeof(ETF_ETFX_EditorViewModel))!;

            var parentWindow = FindWindowByViewModel(this);

            string info;

            var chosenMethod = CurrentChosenEPA_Method_ForEditingETF;

            if (chosenMethod is not null)
            {
                if (!chosenMethod.MethodType.IsOriginal_EFT_ETFX_File(CurrentUsingETF_ETFX_FileName))
                {
                    if (CurrentRunSequence is not null)
                    {
                        var db = this.CurrentEvteRiaDataContext;
                        if(db is not null)
                        {
                            info = $"Are you sure to delete " + $"\n\n" +
                                $"ETF/ETFX file:'{CurrentUsingETF_ETFX_FileName} " + $"\n\n" +
                                $"in method: {chosenMethod.FriendlyName}' ?" + $"\n\n" +
                                $"This operation is NOT reversible !";

                            // MessageBoxResult.No is the default answer, so pressing Enter does
                            // not delete.
                            var answer = MessageBox.Show(parentWindow, info, "Delete Method", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

                            if (answer is MessageBoxResult.Yes)
                            {
                                logger?.INFO("Deleting ETF/ETFX file: " + CurrentUsingETF_ETFX_FileName + " ...");

                                Task<DbOpsReturnValue> waiter;

                                waiter = db.Delete_CustomETF_ETFX_FileAsync(chosenMethod.UniqueName, CurrentUsingETF_ETFX_FileName, DatabaseAccessTimeout);

                                try
                                {
                                    await waiter;

                        
                                    if (waiter.Result.IsSuccess)
                                    {
                                        info = "Succeeded to delete ETF/ETFX file: '" + CurrentUsingETF_ETFX_FileName + "'.";

                                        MessageBox.Show(parentWindow, info, "Succeeded", MessageBoxButton.OK, MessageBoxImage.Information);
                                    }
                                    else
                                    {
                                        info = "Failed to delete ETF/ETFX file: '" + CurrentUsingETF_ETFX_FileName + "'.";

                                        MessageBox.Show(parentWindow, info, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    info = $"Failed to delete '{CurrentUsingETF_ETFX_FileName}'.\n\n" +
                                        $"Information: {ex.Message}";

                                    CurrentLogger?.GetLogger(typeof(ETF_ETFX_EditorViewModel))?.ERROR(info);

                                    MessageBox.Show(parentWindow, info, "Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }

                                // Runs after success, failure or exception, so the combo box drops
                                // a deleted name. Selecting index 0 also loads that file's text
                                // and rebuilds CurrentRunSequence.
                                RefreshETF_ETFX_FileComboBox(0);
                            }
                        }
                        else
                        {
                            info = "Current Database is null, please restart " + SystemTools.GetAppName() + ".";

                            MessageBox.Show(parentWindow, info, "Critical Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                    else
                    {
                        info = "Current Sequence is null, please restart " + SystemTools.GetAppName() + ".";

                        MessageBox.Show(parentWindow, info, "Critical Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else
                {
                    info = "'" + CurrentUsingETF_ETFX_FileName + "' is original ETF/ETFX file, it cannot be deleted.";

                    MessageBox.Show(parentWindow, info, "Cannot Proceed", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                info = "Current Method is null, please restart " + SystemTools.GetAppName() + ".";
                MessageBox.Show(parentWindow, info, "Critical Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            this.SetETF_ETFX_EditorBusyStatus(false);
            return;
        }

        /// <summary>
        /// Maps the device identity to the file-type filter for the open and save dialogs. 2600
        /// Legacy, 2600 HMI and 2700 Legacy each have their own filter, and any other identity
        /// falls back to the 2600 filter.
        /// </summary>
        private string GetETFExtFilterForOpenSaveDialogs(DeviceTypeIdentity deviceTypeIdentityForEvteRia)
        {
            switch (deviceTypeIdentityForEvteRia)
            {
                case DeviceTypeIdentity.Instrument2600Legacy:
                    return Constants.ETFExtFilterOf2600;
                case DeviceTypeIdentity.Instrument2600HMI:
                    return Constants.ETFHExtFilterOf2600H;
                case DeviceTypeIdentity.Instrument2700Legacy:
                    return Constants.ETFXExtFilterOf2700;
                default:
                    return Constants.ETFExtFilterOf2600;
            }
        }

        /// <summary>
        /// Writes the current sequence text to a file the user picks. If no parent window or no
        /// sequence is found, the command ends silently after clearing the busy state. The dialog
        /// filter comes from the sequence's own device identity.
        /// </summary>
        [RelayCommand]
        async Task ExportETF_ETFX_EditorAsync()
        {
            this.SetETF_ETFX_EditorBusyStatus(true);

            var parentWindow = FindWindowByViewModel(this);
            if(parentWindow == null)
            {
                this.SetETF_ETFX_EditorBusyStatus(false);
                return;
            }

            RunSequence? currentRunSequence = CurrentRunSequence;
            if(currentRunSequence == null)
            {
                this.SetETF_ETFX_EditorBusyStatus(false);
                return;
            }

            // The exported text is the sequence's ETF_ETFX_Text, not the
            // CurrentChosenETF_ETFX_FileText property.
            string? etf_etfxFileTextInEditor = currentRunSequence.ETF_ETFX_Text;

            var saveFileDialog = new SaveFileDialog
            {
                Filter = GetETFExtFilterForOpenSaveDialogs(currentRunSequence.CurrentDeviceTypeIdentity)
            };

            // The dialog result is ignored. A cancelled dialog leaves FileName empty, and the
            // blank check below then skips the write.
            saveFileDialog.ShowDialog();

            try
            {
                if (!string.IsNullOrWhiteSpace(saveFileDialog.FileName))
                {
                    // TimeSpan(0,0,0,0,ms) reads FileStorageAccessTimeout as milliseconds, so 5000
                    // gives 5 seconds. WaitAsync throws TimeoutException when the limit passes,
                    // and the catch reports it; WaitAsync only stops waiting and does not cancel
                    // the write. Encoding.UTF8 writes a byte-order mark.
                    await File.WriteAllTextAsync(saveFileDialog.FileName, etf_etfxFileTextInEditor, Encoding.UTF8).WaitAsync(new TimeSpan(0, 0, 0, 0, FileStorageAccessTimeout));

                    MessageBox.Show(parentWindow, "Succeeded to export current ETF/ETFX file to '" + Path.GetFileName(saveFileDialog.FileName) + "'.", "Succeeded", MessageBoxButton.OK, MessageBoxImage.Information);
                    CurrentLogger?.GetLogger(typeof(ETF_ETFX_EditorViewModel))?.INFO("Succeeded to export current ETF/ETFX file to '" + saveFileDialog.FileName + "'.");
                }
            }
            catch (Exception ex)
            {
                string info = $"Failed to export current ETF/ETFX file to '" + Path.GetFileName(saveFileDialog.FileName) + "'." + $"\n\n" +
                    $"Information: {ex.Message}";
                MessageBox.Show(parentWindow, info, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);

                CurrentLogger?.GetLogger(typeof(ETF_ETFX_EditorViewModel))?.ERROR(info);
            }

            this.SetETF_ETFX_EditorBusyStatus(false);
        }

        /// <summary>
        /// Reads a user-picked file and either adds it to the chosen method as a new custom file
        /// or, when its name already exists in the method's list, loads it into the editor unsaved
        /// and asks for a new name. A missing method or sequence ends the command silently after
        /// clearing the busy state.
        /// </summary>
        [RelayCommand]
        async Task ImportETF_ETFX_EditorAsync()
        {
            this.SetETF_ETFX_EditorBusyStatus(true);

            EPA_Method? chosenMethod = CurrentChosenEPA_Method_ForEditingETF;
            RunSequence? currentRunSequence = CurrentRunSequence;
            if(chosenMethod is null || currentRunSequence is null)
            {
                this.SetETF_ETFX_EditorBusyStatus(false);
                return;
            }

            Window? parentWindow = FindWindowByViewModel(this);

            var openFileDialog = new OpenFileDialog
            {
                Filter = GetETFExtFilterForOpenSaveDialogs(currentRunSequence.CurrentDeviceTypeIdentity),
                Multiselect = false
            };

            openFileDialog.ShowDialog();

            if (string.IsNullOrWhiteSpace(openFileDialog.FileName))
            {
                this.SetETF_ETFX_EditorBusyStatus(false);
                return;
            }

            try
            {
                // The name is trimmed and later compared case-insensitively, so 'Run1.x' clashes
                // with an existing 'RUN1.X'.
                string saveFileName = Path.GetFileName(openFileDialog.FileName).Trim();
                /**Be ware of lost of data !
                 * ETF/ETFX_Text property of current run sequence will be overridden with new text.
                 * Only save the file to database, the ETF/ETFX files can be saved.
                 */

                var text = await File.ReadAllTextAsync(openFileDialog.FileName).WaitAsync(new TimeSpan(0, 0, 0, 0, FileStorageAccessTimeout));

                // The read above uses the same millisecond timeout as export. A timeout or read
                // error lands in the catch below before anything in the editor changes.
                bool isFileNameOfGlobalFile = this.AllETF_ETFX_FileListForCurrentMethod.Contains(saveFileName, StringComparer.OrdinalIgnoreCase);

                // Order matters here. Clearing the file name first lets its setter reload text and
                // rebuild the sequence, and only then is the imported sequence assigned, so the
                // imported content is what the editor keeps. The clashing name goes into the
                // save-as box for the user to change.
                if (isFileNameOfGlobalFile)
                {
                    //But now we need to import it as a current run sequence.
                    this.CurrentUsingETF_ETFX_FileName = string.Empty;
                    this.CurrentCustomETF_ETFX_SaveAsFileName = saveFileName;

                    // A blank sequence is created for the method's device type, filled from the
                    // imported text and sorted. A null result leaves the current sequence in
                    // place.
                    RunSequence? importSequence = RunSequence.Create(this.CurrentDevice, chosenMethod.MethodType.GetSupportedDeviceTypeIdentity(), this.IgnoreAutoSampler, this.CurrentDevice.AutoSamplerDevice, this.SamplePositionForTestRun, this.SamplePositionForTestRun);
                    importSequence?.Import_ETF_ETFX_File(text, chosenMethod.SupportedDeviceTypeIdentity);

                    importSequence?.Sort();

                    if (importSequence is not null)
                    {
                        this.CurrentRunSequence = importSequence;
                    }

                    string info = $"The filename of the imported file '{saveFileName}'" +
                        $" already exists.\n\n" +
                        $"Please input a different filename and manually save it as a new custom ETF/ETFX file.";
                    MessageBox.Show(info, "Action Needed", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    // A name not yet in the list is added to the method through the data context.
                    // Without a data context the command stops with an error after clearing the
                    // busy state.
                    var db = CurrentEvteRiaDataContext;
                    if (db is null)
                    {
                        string error = "Current Database is null, please restart " + SystemTools.GetAppName() + ".";
                        MessageBox.Show(parentWindow, error, "Critical Error", MessageBoxButton.OK, MessageBoxImage.Warning);

                        this.SetETF_ETFX_EditorBusyStatus(false);
                        return;
                    }

                    /*If add is failed, the old file will be retained.*/
                    Task<DbOpsReturnValue> waiter = db.Add_CustomETF_ETFX_FileByUploadingTextAsync(chosenMethod.UniqueName, saveFileName, text, DatabaseAccessTimeout);
                    // Awaited directly inside the outer try, so a database exception is reported
                    // by the shared catch together with file-read errors.
                    await waiter;

                    DbOpsReturnValue addResult = waiter.Result;

                    string info = string.Empty;

                    if (addResult.IsSuccess)
                    {
                        // Count - 1 selects the last entry of the refreshed list. With an empty
                        // list, RefreshETF_ETFX_FileComboBox clamps it to 0.
                        this.RefreshETF_ETFX_FileComboBox(this.AllETF_ETFX_FileListForCurrentMethod.Count - 1);

                        info = $"Succeeded to import ETF/ETFX file '{saveFileName}' " +
                            $"to method: '{chosenMethod.FriendlyAndUniqueName}'.";
                        MessageBox.Show(parentWindow, info, "Succeeded", MessageBoxButton.OK, MessageBoxImage.Information);

                        CurrentLogger?.GetLogger(typeof(ETF_ETFX_EditorViewModel))?.INFO(info);
                    }
                    else
                    {
                        info = $"Failed to import ETF/ETFX file '{saveFileName}' " +
                                $"to method: '{chosenMethod.FriendlyAndUniqueName}'." + $"\n\n" +
                                $"Please check logs for more details.";
                        MessageBox.Show(parentWindow, info, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);

                        CurrentLogger?.GetLogger(typeof(ETF_ETFX_EditorViewModel))?.ERROR(info);
                    }
                }
            }
            catch (Exception ex)
            {
                string info = $"Failed to import ETF/ETFX file '{Path.GetFileName(openFileDialog.FileName).Trim()}'." + $"\n\n" +
                    $"Information: {ex.Message}";

                MessageBox.Show(parentWindow, info, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);

                CurrentLogger?.GetLogger(typeof(ETF_ETFX_EditorViewModel))?.ERROR(info);
            }

            this.SetETF_ETFX_EditorBusyStatus(false);
        }

        /// <summary>
        /// Replaces the editor content with a blank sequence for the method's device type without
        /// saving anything. The file name is cleared first because its setter rebuilds
        /// CurrentRunSequence, and the blank sequence is assigned afterwards so it is the one kept.
        /// Without a method or window, only the busy toggle happens.
        /// </summary>
        [RelayCommand]
        async Task NewETF_ETFX_EditorAsync()
        {
            this.SetETF_ETFX_EditorBusyStatus(true);

            EPA_Method? chosenMethod = CurrentChosenEPA_Method_ForEditingETF;
            Window? parentWindow = FindWindowByViewModel(this);

            if (chosenMethod is not null && parentWindow is not null)
            {
                this.CurrentUsingETF_ETFX_FileName = "";
                this.CurrentRunSequence = RunSequence.Create(this.CurrentDevice, chosenMethod.MethodType.GetSupportedDeviceTypeIdentity(), this.IgnoreAutoSampler, this.CurrentDevice.AutoSamplerDevice, this.SamplePositionForTestRun, this.SamplePositionForTestRun);
                MessageBox.Show("A new blank event table (ETF/ETFX) has been initialized, but it has NOT yet been saved.\n\n" +
                    "Please save it as a custom ETF/ETFX file if you would like to keep it.", "New Event Table", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            this.SetETF_ETFX_EditorBusyStatus(false);
        }

        /// <summary>
        /// Saves the current sequence text as a new custom file of the chosen method, under the
        /// name in CurrentCustomETF_ETFX_SaveAsFileName. The name must be non-blank, absent from
        /// the method's list (case-insensitive) and not an original file name. Each rejection shows
        /// a message and, when the window is the editor view, puts focus back on the save-as text
        /// box.
        /// </summary>
        [RelayCommand]
        async Task SaveAsETF_ETFX_EditorAsync()
        {
            this.SetETF_ETFX_EditorBusyStatus(true);

            EPA_Method? chosenMethod = CurrentChosenEPA_Method_ForEditingETF;
            ILogger<WelmeTiaLogger> logger = this.CurrentLogger?.GetLogger(typeof(ETF_ETFX_EditorViewModel))!;

            if (chosenMethod is not null)
            {
                Window? parentWindow = FindWindowByViewModel(this);

                EPA_Method? methodToSaveTo = CurrentChosenEPA_Method_ForEditingETF;
                if (methodToSaveTo is not null)
                {
                    // Any typed extension is dropped and the method type's extension applied: '
                    // Run1.txt ' is trimmed, reduced to 'Run1', then given the method's extension.
                    // Path.GetFileNameWithoutExtension also drops directory parts, so 'a\Run1'
                    // becomes 'Run1'.
                    string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(CurrentCustomETF_ETFX_SaveAsFileName.Trim());
                    var saveFileName = Path.ChangeExtension(fileNameWithoutExtension, methodToSaveTo.MethodType.Get_ETF_ETFX_FileExtension());

                    // Both this duplicate check and the original-name check use the final name
                    // with the enforced extension. Typing an existing base name with another
                    // extension therefore still counts as a duplicate.
                    if (!string.IsNullOrWhiteSpace(fileNameWithoutExtension) && !AllETF_ETFX_FileListForCurrentMethod.Contains(saveFileName, StringComparer.OrdinalIgnoreCase))
                    {
                        if (!methodToSaveTo.MethodType.IsOriginal_EFT_ETFX_File(saveFileName))
                        {
                            if (CurrentRunSequence is not null)
                            {
                                //First of all, sort the commands.
                                CurrentRunSequence.Sort();

                                IDataContextEvteRia? db = this.CurrentEvteRiaDataContext;

                                if (db is not null)
                                {
                                    logger?.INFO("Saving ETF/ETFX file: " + saveFileName + " ...");

                                    Task<DbOpsReturnValue> waiter;

                                    // Sort runs before ETF_ETFX_Text is read here. The task is
                                    // awaited inside the try, so database errors and timeouts are
                                    // caught and shown.
                                    waiter = db.Add_CustomETF_ETFX_FileByUploadingTextAsync(methodToSaveTo.UniqueName, saveFileName, CurrentRunSequence.ETF_ETFX_Text, DatabaseAccessTimeout);

                                    //Final workaround for huge sequence text, i.e., huge custom ETF/ETFX file.
                                    try
                                    {
                                        await waiter;

                        
                                        if (waiter.Result.IsSuccess)
                                        {
                                            string info = "Succeeded to save ETF/ETFX file: '" + saveFileName + "'.";

                                            MessageBox.Show(parentWindow, info, "Succeeded", MessageBoxButton.OK, MessageBoxImage.Information);

                                            // On success the list is re-read and its last entry
                                            // selected, which loads the saved file from the
                                            // resources into the editor.
                                            this.RefreshETF_ETFX_FileComboBox(this.AllETF_ETFX_FileListForCurrentMethod.Count - 1);
                                        }
                                        else
                                        {
                                            string info = $"Failed to save ETF/ETFX file: '{saveFileName}'." + $"\n\n" +
                                                $"Please check logs to get more details.";

                                            MessageBox.Show(parentWindow, info, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        string info = $"Failed to save '{saveFileName}'.\n\n" +
                                            $"Information: {ex.Message}";

                                        CurrentLogger?.GetLogger(typeof(ETF_ETFX_EditorViewModel))?.ERROR(info);

                                        MessageBox.Show(parentWindow, info, "Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    }
                                }
                                else
                                {
                                    string info = "Current Database is null, please restart " + SystemTools.GetAppName() + ".";

                                    MessageBox.Show(parentWindow, info, "Critical Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                            }
                            else
                            {
                                string info = "Current Sequence is null, please restart " + SystemTools.GetAppName() + ".";

                                MessageBox.Show(parentWindow, info, "Critical Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                        else
                        {
                            string info;
                            info = "'" + saveFileName + "' is a file name of original ETF/ETFX file, " +
                                "it cannot be used for a custom ETF/ETFX file.\n\n" +
                                 "Please input a different current file name.";
                            MessageBox.Show(parentWindow, info, "Cannot Proceed", MessageBoxButton.OK, MessageBoxImage.Error);

                            // Focus returns to the save-as box only when the owner window is the
                            // editor view; any other window is left as it is.
                            var editorView = parentWindow as Views.ETF_ETFX_EditorView;
                            if (editorView is not null)
                            {
                                editorView.TextBox_SaveAsFileName.Focus();
                            }
                        }
                    }
                    else
                    {
                        string info;

                        if (string.IsNullOrWhiteSpace(fileNameWithoutExtension))
                        {
                            info = "Please input a file name for saving current ETF/ETFX file as a custom ETF/ETFX file.";
                            MessageBox.Show(parentWindow, info, "Cannot Proceed", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        else
                        {
                            info = "ETF/ETFX filename '" + saveFileName + "' already exists. Please input a different name.";
                            MessageBox.Show(parentWindow, info, "Cannot Proceed", MessageBoxButton.OK, MessageBoxImage.Error);
                        }

                        var editorView = parentWindow as Views.ETF_ETFX_EditorView;
                        if (editorView is not null)
                        {
                            editorView.TextBox_SaveAsFileName.Focus();
                        }
                    }
                }
                else
                {
                    string info;
                    info = "Current Method is null, please restart " + SystemTools.GetAppName() + ".";
                    MessageBox.Show(parentWindow, info, "Critical Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            else
            {
                string info;
                info = "Current ViewModel is null, please restart " + SystemTools.GetAppName() + ".";
                MessageBox.Show(info, "Critical Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            this.SetETF_ETFX_EditorBusyStatus(false);
            return;
        }

        #region CancellationTokenSource for running test ETF/ETFX file
        /// <summary>
        /// Token source for the running test. StartTestRun creates it; StopTestRun cancels,
        /// disposes and clears it, so it is null when no test has been started since the last stop.
        /// </summary>
        CancellationTokenSource? runTestETF_ETFX_File_CancellationTokenSource = null;
        /// <summary>
        /// Polls the running test; each tick refreshes the counter and stops the test once the
        /// sequence has ended. No Interval is set, so the Windows Forms default of 100 ms applies.
        /// </summary>
        System.Windows.Forms.Timer runTestETF_ETFX_File_timer = new System.Windows.Forms.Timer();
        #endregion

        /// <summary>
        /// Runs the current sequence on the instrument as a test. It returns silently when there is
        /// no method, no resources, no sequence, or the method type has no original file list. It
        /// shows a message and does nothing when a worksheet is running, the instrument is offline,
        /// or the method's device type differs from the connected one.
        /// </summary>
        [RelayCommand]
        async Task StartTestETF_ETFX_FileAsync()
        {
            EPA_Method? chosenMethod = CurrentChosenEPA_Method_ForEditingETF;
            if (chosenMethod is null)
            {
                return;
            }

            ETF_ETFX_Resources? resources = chosenMethod.ETF_ETFX_Resources;
            if (resources is null)
            {
                return;
            }

            RunSequence? runSequence = CurrentRunSequence;
            if (runSequence is null)
            {
                return;
            }

            var originalList = chosenMethod.MethodType.GetOriginal_ETF_ETFX_FileList();
            if (originalList == null || originalList.Count < 1)
            {
                return;
            }

            if (!IsAnyWorksheetRunning)
            {
                if (IsCurrentDeviceConnected)
                {
                    if (chosenMethod.SupportedDeviceTypeIdentity == CurrentDevice.CurrentDeviceTypeIdentity)
                    {
                        // Whether the original text is used depends on the name selected in the
                        // file list, not on CurrentUsingETF_ETFX_FileName.
                        bool isOriginalTextUsed = chosenMethod.MethodType.IsOriginal_EFT_ETFX_File(CurrentChosenETF_ETFX_FileNameFromList);
                        if (isOriginalTextUsed)
                        {
                            var parentWindow = FindWindowByViewModel(this);
                            string info;
                            info = "You are testing a built-in ETF/ETFX file. Any temporary changes in the editor below will be ignored for the test run." + "\n\n" +
                                "If you want to test a custom ETF/ETFX file, you can use 'New', 'Save As' or 'Import' to create a new file.\n\n" +
                                "Do you want to continue with the original built-in ETF/ETFX file?";

                            var answer = MessageBox.Show(parentWindow, info, "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                            if (answer != MessageBoxResult.Yes)
                            {
                                return;
                            }
                        }

                        // For a built-in file, the stored original text is fetched from the
                        // resources and imported into the current sequence, replacing any unsaved
                        // edits. For a custom file, the sequence runs as it stands in the editor.
                        string sequenceText = !isOriginalTextUsed ? runSequence.ETF_ETFX_Text ?? string.Empty : resources.GetOriginalTextOf_ETF_ETFX(chosenMethod.MethodType, CurrentChosenETF_ETFX_FileNameFromList);
                        
                        if (isOriginalTextUsed)
                        {
                            runSequence.Import_ETF_ETFX_File(sequenceText, chosenMethod.SupportedDeviceTypeIdentity);
                        }

                        // StartTestRun returns false only when the sequence or method is null. In
                        // that case the testing flag stays false and the controls stay enabled.
                        this.IsTestingETF_ETFX_File = this.StartTestRun();
                    }
                    else
                    {
                        var parentWindow = FindWindowByViewModel(this);
                        string info;
                        info = "Cannot test ETF/ETFX file because the current connected instrument does not match the supported device type of the current method.\n\n" +
                            "Please choose the correct ETF/ETFX file and try again.";
                        MessageBox.Show(parentWindow, info, "Cannot Proceed", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else
                {
                    var parentWindow = FindWindowByViewModel(this);
                    string info;
                    info = "Cannot test ETF/ETFX file because the instrument is offline.\n\n" +
                        "Please connect to the instrument and try again.";
                    MessageBox.Show(parentWindow, info, "Cannot Proceed", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            else
            {
                var parentWindow = FindWindowByViewModel(this);
                string info;
                info = "Cannot test ETF/ETFX file because there is a running worksheet.\n\n" +
                    "Please stop the running worksheet and try again.";
                MessageBox.Show(parentWindow, info, "Cannot Proceed", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Stops the test through the dispatcher, so the UI command and the timer tick use the same
        /// path.
        /// </summary>
        [RelayCommand]
        async Task StopTestETF_ETFX_FileAsync()
        {
            this.SafeStopTestRun();
        }
        #endregion


        /// <summary>
        /// Runs on the UI thread, raised by the Windows Forms timer. It first refreshes the counter
        /// text, then stops the test when the sequence is gone or no longer running; stopping also
        /// stops this timer.
        /// </summary>
        private void RunTestETF_ETFX_File_timer_Tick(object sender, EventArgs e)
        {
            this.OnPropertyChanged(nameof(TestETF_ETFX_File_RunningCounter_Display));
            var sequence = CurrentRunSequence;
            if(sequence is null)
            {
                this.SafeStopTestRun();
                return;
            }

            bool isRunning = CurrentRunSequence?.IsSequenceRunning ?? false;
            if (!isRunning)
            {
                this.SafeStopTestRun();
            }
        }

        /// <summary>
        /// Formats progress as counter / total seconds. For example, counter 42 with
        /// SequenceDoneStartTime 300.7 shows '42 / 300 sec.', because the cast to int truncates.
        /// Shows 'Not Running' when there is no sequence or it is not running.
        /// </summary>
        public string TestETF_ETFX_File_RunningCounter_Display
        {
            get
            {
                var sequence = CurrentRunSequence;
                if(sequence is null)
                {
                    return "Not Running";
                }

                bool isRunning = CurrentRunSequence?.IsSequenceRunning ?? false;
                if (!isRunning)
                {
                    return "Not Running";
                }

                return $"{sequence.CurrentTimeCounterInteger} / {(int)sequence.SequenceDoneStartTime} sec.";
            }
        }

        bool _IsTestingETF_ETFX_File = false;
        /// <summary>
        /// Private state, yet setting it raises notifications for every property derived from it,
        /// so the stop-button visibility and all three enable states refresh together.
        /// </summary>
        bool IsTestingETF_ETFX_File
        {
            get => _IsTestingETF_ETFX_File;
            set
            {
                _IsTestingETF_ETFX_File = value;
                OnPropertyChanged(nameof(IsTestingETF_ETFX_File));
                OnPropertyChanged(nameof(Visibility_Of_TestStopButtons_AndCounter_ForRunningETF_ETFX_File));
                OnPropertyChanged(nameof(EnableStatus_OfETF_ETFX_Editor_ComboBoxes));
                OnPropertyChanged(nameof(EnableStatus_OfETF_ETFX_Editor_Buttons));
                OnPropertyChanged(nameof(EnableStatus_OfETF_ETFX_Editor_StartTestButtons));
            }
        }

        /// <summary>
        /// The stop button and counter are Visible only while a test runs and Collapsed otherwise,
        /// so they take no layout space when idle.
        /// </summary>
        public Visibility Visibility_Of_TestStopButtons_AndCounter_ForRunningETF_ETFX_File
        {
            get
            {
                if(IsTestingETF_ETFX_File)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Calls StopTestRun first, so any previous run, its timer and its token source are torn
        /// down before new ones are made. The fresh token is passed to StartSequence so a later
        /// StopTestRun can cancel the run. Returns true once StartSequence has been called; its out
        /// result is discarded.
        /// </summary>
        bool StartTestRun()
        {
            RunSequence? runSequence = CurrentRunSequence;

            if (runSequence is null)
            {
                return false;
            }

            EPA_Method? chosenMethod = CurrentChosenEPA_Method_ForEditingETF;

            if (chosenMethod is null)
            {
                return false;
            }

            this.StopTestRun();

            runTestETF_ETFX_File_timer.Start();
            runTestETF_ETFX_File_CancellationTokenSource = new CancellationTokenSource();
            runSequence.StartSequence(out _, isIgnoredDoneCommand: false, IgnoreAutoSampler, chosenMethod.MethodType, runTestETF_ETFX_File_CancellationTokenSource.Token);

            return true;
        }

        /// <summary>
        /// Dispatcher.Invoke runs StopTestRun synchronously on the UI thread and returns its
        /// result. When called from that thread already, as in the timer tick, it runs directly.
        /// </summary>
        public bool SafeStopTestRun()
        {
            return Application.Current.Dispatcher.Invoke<bool>(delegate
            {
                return this.StopTestRun();
            });
        }

        /// <summary>
        /// The timer stops first so polling ends, then the token is cancelled, disposed and the
        /// field cleared, so repeated calls find nothing left to cancel. A sequence still running
        /// is stopped with EndedByOperator. The testing flag is written only when set, which avoids
        /// redundant notifications. Always returns true.
        /// </summary>
        bool StopTestRun()
        {
            runTestETF_ETFX_File_timer.Stop();

            runTestETF_ETFX_File_CancellationTokenSource?.Cancel();
            runTestETF_ETFX_File_CancellationTokenSource?.Dispose();
            runTestETF_ETFX_File_CancellationTokenSource = null;

            if (CurrentRunSequence is not null && CurrentRunSequence.IsSequenceRunning)
            {
                CurrentRunSequence.StopSequence(SequenceEndedReason.EndedByOperator);
            }

            if (this.IsTestingETF_ETFX_File)
            {
                this.IsTestingETF_ETFX_File = false;
            }

            return true;
        }
    }

}
