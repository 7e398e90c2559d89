namespace EvteRia.ViewModel;

using CommunityToolkit.Mvvm.Input;
using System.Windows.Controls;
using WelmeTia.Devices;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Logging;

/// <summary>
/// The ChangeCustomNameTagViewModel.
/// </summary>
public class ChangeCustomNameTagViewModel : BaseViewModel
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ChangeCustomNameTagViewModel"/> class.
    /// </summary>
    public ChangeCustomNameTagViewModel(IDataContextEvteRia dataContextEvteRia, WelmeTiaLogger logger, Device26002700 device26002700)
        : base(dataContextEvteRia, logger, device26002700)
    {
    }


} // end of class
