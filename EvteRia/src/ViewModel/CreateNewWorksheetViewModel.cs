/*
 * View model for a create-worksheet dialog: the user picks a device type by index, and that index
 * filters the full method list loaded once by LoadAllMethods_AtLoading into a method list and its
 * display names. Every list property is rebuilt from the loaded list on each read, so setters
 * raise change notifications for the lists that depend on them. LoadAllMethods_AtLoading must run
 * first, or every list stays empty. The OK and Cancel commands set the window's DialogResult, if
 * there is a window, and record the outcome in IsCreatedWorksheet.
 */
namespace EvteRia.ViewModel;

using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using WelmeTia.Devices;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Repository;
using static WelmeTia.Devices.Types;
using WelmeTia.Logging;

/// <summary>
/// The CreateNewWorksheetViewModel.
/// </summary>
public partial class CreateNewWorksheetViewModel : BaseViewModel
{
    public string ChosenMethodName { get; set; } = string.Empty;
    public string ChosenWorksheetNameWithoutExtension { get; set; } = string.Empty;
    public string InputOperatorName { get; set; } = string.Empty;
    public string InputWorksheetDescription { get; set; } = string.Empty;

    /// <summary>
    /// Holds every method. It is empty until LoadAllMethods_AtLoading replaces it, and all filtered
    /// lists read from it.
    /// </summary>
    ObservableCollection<EPA_Method> _Current_EPA_MethodListAtLoading { get; set; } = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="CreateNewWorksheetViewModel"/> class.
    /// </summary>
    public CreateNewWorksheetViewModel(IDataContextEvteRia dataContextEvteRia, WelmeTiaLogger logger, Device26002700 device26002700)
        : base(dataContextEvteRia, logger, device26002700)
    {
    }

    public bool IsCreatedWorksheet { get; set; }

    int _CurrentDeviceTypeIdentity_Index_ForCreatingWorksheet;
    public int CurrentDeviceTypeIdentity_Index_ForCreatingWorksheet
    {
        get { return _CurrentDeviceTypeIdentity_Index_ForCreatingWorksheet; }
        // The lists and the current method depend on this index, so they are notified here. The
        // method index is reset to 0 so the selection points at the first method of the new list.
        set
        {
            _CurrentDeviceTypeIdentity_Index_ForCreatingWorksheet = value;
            OnPropertyChanged(nameof(CurrentDeviceTypeIdentity_Index_ForCreatingWorksheet));
            OnPropertyChanged(nameof(EPA_MethodListByDeviceTypeIdentity_ForCreatingWorksheet));
            OnPropertyChanged(nameof(EPA_MethodFriendlyNameListByDeviceTypeIdentity_ForCreatingWorksheet));
            CurrentEPA_Method_Index_ForCreatingWorksheet = 0;
        }
    }

    public DeviceTypeIdentity CurrentSelectedDeviceTypeIdentity_ForCreatingWorksheet
    {
        get
        {
            // Indexes outside 0 to 2 fall back to Instrument2600Legacy; for example, -1 (no
            // selection) gives Instrument2600Legacy. Any other index is cast directly to the enum
            // value.
            if (CurrentDeviceTypeIdentity_Index_ForCreatingWorksheet < 0
            || CurrentDeviceTypeIdentity_Index_ForCreatingWorksheet > 2)
            {
                return DeviceTypeIdentity.Instrument2600Legacy;
            }
            else
            {
                return (DeviceTypeIdentity)CurrentDeviceTypeIdentity_Index_ForCreatingWorksheet;
            }
        }
    }


    int _CurrentEPA_Method_Index_ForCreatingWorksheet;
    public int CurrentEPA_Method_Index_ForCreatingWorksheet
    {
        get { return _CurrentEPA_Method_Index_ForCreatingWorksheet; }
        // CurrentEPA_Method_ForCreatingWorksheet is derived from this index, so it is notified
        // too.
        set
        {
            _CurrentEPA_Method_Index_ForCreatingWorksheet = value;
            OnPropertyChanged(nameof(CurrentEPA_Method_Index_ForCreatingWorksheet));
            OnPropertyChanged(nameof(CurrentEPA_Method_ForCreatingWorksheet));
        }
    }

    public EPA_Method CurrentEPA_Method_ForCreatingWorksheet
    {
        get
        {
            // The filtered list is rebuilt on this read and is not cached.
            var methods = EPA_MethodListByDeviceTypeIdentity_ForCreatingWorksheet;

            // Returns null when the list is empty or the index is out of range; for example, index
            // 2 with two methods gives null.
            if (methods.Count > 0
                && CurrentEPA_Method_Index_ForCreatingWorksheet >= 0
                && CurrentEPA_Method_Index_ForCreatingWorksheet < methods.Count)
            {
                return methods[CurrentEPA_Method_Index_ForCreatingWorksheet];
            }

            // No methods found, thus return with null
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Call before showing the dialog, because every filtered list is computed from what this
    /// loads.
    /// </summary>
    public void LoadAllMethods_AtLoading()
    {
        _Current_EPA_MethodListAtLoading = GetAllMethodList();
    }

    public ObservableCollection<EPA_Method> EPA_MethodListByDeviceTypeIdentity_ForCreatingWorksheet
    {
        get
        {
            var theTargetType = DeviceTypeIdentity.Instrument2600Legacy;

            if ((CurrentDeviceTypeIdentity_Index_ForCreatingWorksheet >= 0)
                && (CurrentDeviceTypeIdentity_Index_ForCreatingWorksheet <= 2))
            {
                theTargetType = (DeviceTypeIdentity)CurrentDeviceTypeIdentity_Index_ForCreatingWorksheet;
            }

            // Uses the same 0 to 2 fallback rule as
            // CurrentSelectedDeviceTypeIdentity_ForCreatingWorksheet. A new collection is made on
            // every read, so edits to the returned collection are lost.
            return new ObservableCollection<EPA_Method>(_Current_EPA_MethodListAtLoading.Where(
                a => (a.SupportedDeviceTypeIdentity == theTargetType)
            ));
        }
    }


    public ObservableCollection<string> DeviceTypeIdentityFriendlyNameList_ForCreatingWorksheet
    {
        get
        {
            var friendlyNames = new ObservableCollection<string>();

            foreach (var friendlyName in DeviceTypeIdentityFriendlyNameForEvteRia_EnumList)
            {
                friendlyNames.Add(friendlyName);
            }

            return friendlyNames;
        }
    }

    public ObservableCollection<string> 
        EPA_MethodFriendlyNameListByDeviceTypeIdentity_ForCreatingWorksheet
    {
        get
        {
            var friendlyNames = new ObservableCollection<string>();

            foreach (var method in EPA_MethodListByDeviceTypeIdentity_ForCreatingWorksheet)
            {
                // Entries keep the order of the filtered method list, so a combo box index here
                // matches CurrentEPA_Method_Index_ForCreatingWorksheet.
                friendlyNames.Add(method.FriendlyAndUniqueName + " - " + method.FriendlyName);
            }

            return friendlyNames;
        }
    }
     
    public ObservableCollection<string> 
        EPA_MethodUniqueNameListByDeviceTypeIdentity_ForCreatingWorksheet
    {
        get
        {
            // Same order as the friendly-name list, so positions line up across both lists.
            var uniqueNames = new ObservableCollection<string>();

            foreach (var method in EPA_MethodListByDeviceTypeIdentity_ForCreatingWorksheet)
            {
                uniqueNames.Add(method.UniqueName);
            }

            return uniqueNames;
        }
    }



    [RelayCommand]
    private void ButtonCancel()
    {
        // Without a window, only the flag below records the cancel.
        if (CurrentWindow is not null)
        {
            CurrentWindow.DialogResult = false;
        }

        IsCreatedWorksheet = false;
    }



    [RelayCommand]
    private void ButtonOk()
    {
        // ChosenMethodName is taken from CurrentChosenEPA_Method and is kept even if the name
        // check below then stops the command.
        if (CurrentChosenEPA_Method is not null)
        {
            ChosenMethodName = CurrentChosenEPA_Method.UniqueName;
        }

        // A blank or whitespace-only name shows a warning and returns before DialogResult is set,
        // so the dialog stays open and IsCreatedWorksheet keeps its old value.
        if (string.IsNullOrWhiteSpace(ChosenWorksheetNameWithoutExtension))
        {
            MessageBox.Show(
                   CurrentMainWindow,
                   $"Worksheet name cannot be empty, please input it again.",
                   $"Empty Worksheet Name",
                   MessageBoxButton.OK,
                   MessageBoxImage.Warning);
            return;
        }

        if (CurrentWindow is not null)
        {
            CurrentWindow.DialogResult = true;
        }

        IsCreatedWorksheet = true;
    }

} // end of class
