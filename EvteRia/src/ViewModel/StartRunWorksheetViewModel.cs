/*
 * View model for a dialog that starts a worksheet run. It turns four run-mode flags into one run
 * behavior and supplies display labels for those behaviors. It also offers the front worksheet's
 * item list with a first/last index range, and lists ETF/ETFX files behind an override toggle.
 * Worksheet data is read from the main window view model's current front worksheet on every
 * property get. Setters call OnPropertyChanged with the names of derived properties so that
 * bindings on enable states and range bounds re-read their values.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows.Controls;
using EvteRia.Model;
using WelmeTia.Devices;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Logging;
using WelmeTia.Utilities;
using static WelmeTia.Devices.Types;
using WelmeTia.WPFUI;
using static WelmeTia.Devices.Types;

namespace EvteRia.ViewModel
{
	/// <summary>
	/// Holds only selection state for starting a run; the worksheet data comes through the base
	/// class's CurrentMainWindowViewModel.
	/// </summary>
	public class StartRunWorksheetViewModel : BaseViewModel
    {
        public bool IsFlushTriggerEnabled { get; set; } = true;
        /// <summary>
        /// Both start empty and are filled only as a side effect of reading ETF_ETFX_FileList when
        /// the worksheet has sample-type settings; no change notification is raised when they are
        /// set.
        /// </summary>
        public string CleanETF { get; set; } = string.Empty;
        public string SampleETF { get; set; } = string.Empty;

        public StartRunWorksheetViewModel(IDataContextEvteRia dataContextEvteRia, WelmeTiaLogger logger, Device26002700 device26002700)
            : base(dataContextEvteRia, logger, device26002700)
        {
        }
        /// <summary>
        /// Each label is taken from FriendlyName for its matching RunBehavior value, so the text
        /// shown for an option comes from the same enum that RunBehavior returns.
        /// </summary>
        public string LabelRunFromTheFirstNonStartedRow { get { return SequenceRunModelTypes.FriendlyName(SequenceRunModelTypes.RunBehavior.RunFromTheFirstNotStartedRow); } }
        public string LabelRunFromTheSelectedRow { get { return SequenceRunModelTypes.FriendlyName(SequenceRunModelTypes.RunBehavior.RunFromTheSelectedRow); } }
        public string LabelRunRowsInSelectedRange { get { return SequenceRunModelTypes.FriendlyName(SequenceRunModelTypes.RunBehavior.RunRowsInSelectedRange); } }
        public string LabelRunFromTheFirstNonStartedRowAndWaitForConfirmationToContinue { get { return SequenceRunModelTypes.FriendlyName(SequenceRunModelTypes.RunBehavior.RunFromTheFirstNotStartedRowAndWaitForConfirmationToContinue); } }
        private bool _IsRunFromTheFirstNonStartedRow;
        public bool IsRunFromTheFirstNonStartedRow
        {
            get
            {
                return _IsRunFromTheFirstNonStartedRow;
            }
            set
            {
                _IsRunFromTheFirstNonStartedRow = value;
                // IsSelectRangeComboBoxEnabled is computed through RunBehavior from these flags,
                // so each change to a flag must notify it to refresh the range combo boxes.
                OnPropertyChanged("IsSelectRangeComboBoxEnabled");
            }
        }


        private bool _IsRunFromTheSelectedRow;
        public bool IsRunFromTheSelectedRow
        {
            get
            {
                return _IsRunFromTheSelectedRow;
            }
            set
            {
                _IsRunFromTheSelectedRow = value;
                OnPropertyChanged("IsSelectRangeComboBoxEnabled");
            }
        }
        private bool _IsRunRowsInSelectedRange;
        public bool IsRunRowsInSelectedRange
        {
            get
            {
                return _IsRunRowsInSelectedRange;
            }
            set
            {
                _IsRunRowsInSelectedRange = value;
                OnPropertyChanged("IsSelectRangeComboBoxEnabled");
            }
        }
        private bool _IsRunFromTheFirstNonStartedRowAndWaitForConfirmationToContinue;
        public bool IsRunFromTheFirstNonStartedRowAndWaitForConfirmationToContinue
        {
            get
            {
                return _IsRunFromTheFirstNonStartedRowAndWaitForConfirmationToContinue;
            }
            set
            {
                _IsRunFromTheFirstNonStartedRowAndWaitForConfirmationToContinue = value;
                OnPropertyChanged("IsRunFromTheFirstNonStartedRowAndWaitForConfirmationToContinue");
            }
        }



        /// <summary>
        /// The flags are tested in a fixed priority order, so the first true flag wins. For
        /// example, if both IsRunFromTheFirstNonStartedRow and IsRunRowsInSelectedRange are true,
        /// the result is RunFromTheFirstNotStartedRow. When no flag is set, the result also falls
        /// back to RunFromTheFirstNotStartedRow.
        /// </summary>
        public SequenceRunModelTypes.RunBehavior RunBehavior
        {
            get
            {
                if(IsRunFromTheFirstNonStartedRow)
                {
                    return SequenceRunModelTypes.RunBehavior.RunFromTheFirstNotStartedRow;
                }
                else if (IsRunFromTheSelectedRow)
                {
                    return SequenceRunModelTypes.RunBehavior.RunFromTheSelectedRow;
                }
                else if (IsRunRowsInSelectedRange)
                {
                    return SequenceRunModelTypes.RunBehavior.RunRowsInSelectedRange;
                }
                else if (IsRunFromTheFirstNonStartedRowAndWaitForConfirmationToContinue)
                {
                    return SequenceRunModelTypes.RunBehavior.RunFromTheFirstNotStartedRowAndWaitForConfirmationToContinue;
                }
                else
                {
                    return SequenceRunModelTypes.RunBehavior.RunFromTheFirstNotStartedRow;

                }
            }
        }

        /// <summary>
        /// This is true only when the range flag is the highest-priority flag that is set, because
        /// it compares against RunBehavior rather than reading IsRunRowsInSelectedRange directly.
        /// </summary>
        public bool IsSelectRangeComboBoxEnabled
        {
            get
            {
                return RunBehavior == SequenceRunModelTypes.RunBehavior.RunRowsInSelectedRange;
            }
        }
        /// <summary>
        /// Each get re-reads the front worksheet's list. As a side effect, it sets
        /// LastIndexOfListOfWorksheetItems to the last valid index: 5 items give 4, and an empty
        /// list gives 0.
        /// </summary>
        public ObservableCollection<string> ListOfWorksheetItems
        {
            get
            {

                MainWindowViewModel mainWindowViewModel = base.CurrentMainWindowViewModel;
                if (mainWindowViewModel != null)
                {
                    SyrelorWorksheet frontWorksheet = mainWindowViewModel.CurrentFrontWorksheet;
                    if (frontWorksheet != null)
                    {
                        ObservableCollection<string> itemNames = frontWorksheet.IndexAndNameListPfWorksheetItems;
                        // This assignment goes through the Last setter, so the result is clamped
                        // to First. For example, if First is 6 and the list has 5 items, Last
                        // becomes 6 rather than 4.
                        LastIndexOfListOfWorksheetItems = itemNames.Count > 0 ? itemNames.Count - 1 : 0;
                        return itemNames;
                    }
                }
                // With no main window or front worksheet, an empty collection is returned and Last
                // is left unchanged.
                return new ObservableCollection<string>();
            }
        }

        private int _FirstIndexOfListOfWorksheetItems { get; set; }
        public int FirstIndexOfListOfWorksheetItems
        {
            get
            {
                return _FirstIndexOfListOfWorksheetItems;
            }
            // Raising First above Last pulls Last up to match. For example, First 3 with Last 1
            // gives Last 3. Notifications for both properties are raised only in that branch.
            set
            {
                _FirstIndexOfListOfWorksheetItems = value;
                if (LastIndexOfListOfWorksheetItems < _FirstIndexOfListOfWorksheetItems)
                {
                    LastIndexOfListOfWorksheetItems = _FirstIndexOfListOfWorksheetItems;
                    OnPropertyChanged("LastIndexOfListOfWorksheetItems");
                    OnPropertyChanged("FirstIndexOfListOfWorksheetItems");
                }
            }
        }
        private int _LastIndexOfListOfWorksheetItems { get; set; }

        public int LastIndexOfListOfWorksheetItems
        {
            get
            {
                return _LastIndexOfListOfWorksheetItems;
            }
            // The stored value never drops below First. For example, setting 2 while First is 4
            // stores 4. The notification is raised on every set, so a clamped value is pushed back
            // to the binding.
            set
            {
                if (value < _FirstIndexOfListOfWorksheetItems)
                {
                    _LastIndexOfListOfWorksheetItems = _FirstIndexOfListOfWorksheetItems;
                }
                else
                {
                    _LastIndexOfListOfWorksheetItems = value;
                }
                OnPropertyChanged("LastIndexOfListOfWorksheetItems");

            }
        }
        private bool _IsOverriding_ETF_ETFX_Settings { get; set; }
        public bool IsOverriding_ETF_ETFX_Settings
        {
            get
            {
                return _IsOverriding_ETF_ETFX_Settings;
            }
            set
            {
                _IsOverriding_ETF_ETFX_Settings = value;
                // The combo box enable state simply mirrors this flag, so it is notified whenever
                // the flag is set.
                OnPropertyChanged("IsOverriding_ETF_ETFX_ComboBoxEnabled");
            }
        }
        public bool IsOverriding_ETF_ETFX_ComboBoxEnabled
        {
            get
            {
                return IsOverriding_ETF_ETFX_Settings;
            }
        }

        /// <summary>
        /// A new collection is built on each get from the files available for the worksheet's
        /// method type and name. The result is empty when there is no worksheet or when the
        /// resource lookup returns null.
        /// </summary>
        public ObservableCollection<string> ETF_ETFX_FileList
        {
            get
            {
                ObservableCollection<string> fileList = new ObservableCollection<string>();

                MainWindowViewModel mainWindowViewModel = base.CurrentMainWindowViewModel;
                if (mainWindowViewModel != null)
                {
                    SyrelorWorksheet frontWorksheet = mainWindowViewModel.CurrentFrontWorksheet;
                    if (frontWorksheet != null)
                    {
                        List<string>? result = frontWorksheet.ETF_ETFX_Resources.GetListOf_ETF_ETFX_Files(frontWorksheet.MethodType, frontWorksheet.MethodName);
                        if (result != null)
                        {
                            foreach (string file in result)
                            {
                                fileList.Add(file);
                            }
                        }
                        // Copies the sample-type file settings into CleanETF and SampleETF while
                        // the list is built. SampleETF takes the Standards filename. These
                        // properties keep their previous values when the settings are null.
                        WelmeTia.Devices.EvteRia.SampleType_ETF_ETFX_Settings? sampleType_ETF_ETFX_Settings = frontWorksheet.ETF_ETFX_File_Settings_ForSampleTypes;
                        if (sampleType_ETF_ETFX_Settings != null)
                        {
                            CleanETF = sampleType_ETF_ETFX_Settings.Clean_Filename;
                            SampleETF = sampleType_ETF_ETFX_Settings.Standards_Filename;
                        }

                    }
                }

                return fileList;
            }
        }
    }
}
