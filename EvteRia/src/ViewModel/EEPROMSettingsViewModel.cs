namespace EvteRia.ViewModel;

using CommunityToolkit.Mvvm.Input;
using LiteDB;
using System.Windows.Controls;
using WelmeTia.Devices;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Logging;
using WelmeTia.Utilities;

/// <summary>
/// The EEPROMSettingsViewModel.
/// </summary>
public class EEPROMSettingsViewModel : BaseViewModel
{
    /// <summary>
    /// Initializes a new instance of the <see cref="EEPROMSettingsViewModel"/> class.
    /// </summary>
    public EEPROMSettingsViewModel(IDataContextEvteRia dataContextEvteRia, WelmeTiaLogger logger, Device26002700 device26002700)
        : base(dataContextEvteRia, logger, device26002700)
    {
        // Registers this instance during construction, so it is reachable through the base class
        // as soon as it exists.
        SetCurrentEEPROMSettingsViewModel(this);
    }


} // end of class
