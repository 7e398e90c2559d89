/*
 * Shows a modal dialog for the idle-state settings of a connected instrument and reports whether
 * the user confirmed it. ShowAndSetupIdleSettings stores the device, sizes the property grid and
 * window for the device type, brings the theme up to date, and asks the view model to re-raise its
 * idle-state and visibility notifications before blocking in ShowDialog. The OK and Cancel
 * handlers set the shared result flag that the method returns afterwards. The grid's
 * item-generation handler reads the stored device to rename or drop rows, so the device must be
 * stored before the grid builds its items.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using Syncfusion.Windows.PropertyGrid;
using EvteRia.Localization;
using EvteRia.ViewModel;
using WelmeTia.Devices;
using static WelmeTia.Devices.Types;

namespace EvteRia.Views;

/// <summary>
///     Interaction logic for IdleSettingsView.xaml
/// </summary>
public partial class IdleSettingsView : BaseView
{
    /// <summary>
    /// Replaced on every call of ShowAndSetupIdleSettings and read by the grid handler to decide
    /// which rows to rename or hide.
    /// </summary>
    private Device26002700 currentDevice;
    /// <summary>
    /// Reset to false on each show and set true only by ButtonOk_Click, so any other way of leaving
    /// the dialog returns false.
    /// </summary>
    private bool result;

    #region Constructors

    public IdleSettingsView(IdleSettingsViewModel viewModel)
    {
        DataContext = viewModel;
        InitializeComponent();
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Returns false without showing anything when the device is null or not connected;
    /// extraInformation is always empty.
    /// </summary>
    public bool ShowAndSetupIdleSettings(Device26002700 device26002700, string currentTheme, out string extraInformation)
    {
        result = false;
        extraInformation = string.Empty;
        currentDevice = device26002700;

        if (currentDevice is not null && currentDevice.IsInstrumentConnected())
        {
            if (currentDevice.CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600Legacy)
            {
                // Both 2600 device types use the 2600 grid and the 2700 type uses the 2700 grid;
                // any other type keeps whatever sizes the previous call left.
                propertyGridForIdleSettings2600.Height = 355;
                Height = 450;
            }
            else if (currentDevice.CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600HMI)
            {
                propertyGridForIdleSettings2600.Height = 375;
                Height = 470;
            }
            else if (currentDevice.CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2700Legacy)
            {
                propertyGridForIdleSettings2700.Height = 479;
                Height = 590;
            }

            //无论在哪里调用此方法都要开始确认主题颜色是否改变，如果改变则更新界面的背景
            var themeChanged = !CurrentTheme.Equals(currentTheme);
            // The comparison above must run before this assignment, otherwise the change could not
            // be detected; when the window is not loaded yet, OnLoaded applies the theme instead.
            CurrentTheme = currentTheme;
            //view显示出来时（执行OnLoad方法）需要调用一次SwitchTheme方法才能正确显示已选择的主题颜色
            if (IsLoaded && themeChanged) SwitchTheme(CurrentTheme);

            // The same view instance is shown again for each device, so bindings are told to
            // re-read these properties for the current device.
            if (DataContext is IdleSettingsViewModel vm)
            {
                vm.NotifyPropertyChangedFromView(nameof(IdleSettingsViewModel.CurrentIdleStateLegacy2600or2600H));
                vm.NotifyPropertyChangedFromView(nameof(IdleSettingsViewModel.CurrentIdleState2700));
                vm.NotifyPropertyChangedFromView(nameof(IdleSettingsViewModel.VisibilityForInstrumentLegacy2600));
                vm.NotifyPropertyChangedFromView(nameof(IdleSettingsViewModel.VisibilityForInstrumentLegacy2600or2600HMI));
                vm.NotifyPropertyChangedFromView(nameof(IdleSettingsViewModel.VisibilityForInstrument2600HMI));
                vm.NotifyPropertyChangedFromView(nameof(IdleSettingsViewModel.VisibilityForInstrument2700));
            }

            // Blocks until OK or Cancel sets DialogResult or the window is hidden.
            ShowDialog();
        }

        return result;
    }

    #endregion

    #region Event handlers

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        SwitchTheme(CurrentTheme);
    }

    private void OnClosing(object sender, CancelEventArgs e)
    {
        // Unless the application is exiting, closing only hides the window so the same instance
        // can be shown again.
        if (!IsExitAppClosing)
        {
            //取消关闭事件，窗口不关闭
            e.Cancel = true;
            //之后进行隐藏窗体操作
            Hide();
        }
    }

    /// <summary>
    /// The set operation runs on a thread-pool thread so the dialog stays responsive; it does not
    /// touch result.
    /// </summary>
    private async void ButtonSet_Click(object sender, RoutedEventArgs e)
    {
        if (DataContext is IdleSettingsViewModel viewModel)
        {
            await Task.Run(() => viewModel._SetIdleSettings_MustEnterLockFirst());
        }
    }

    private void ButtonOk_Click(object sender, RoutedEventArgs e)
    {
        result = true;
        // Assigning DialogResult ends the modal ShowDialog call.
        DialogResult = true;
    }

    private void ButtonCancel_Click(object sender, RoutedEventArgs e)
    {
        result = false;
        DialogResult = false;
    }

    #endregion

    /// <summary>
    /// For the legacy 2600 type, relabels the Opt rows and hides the Buzzer row; for both 2600
    /// types, hides the DAC 1 pump row. A null device matches none of the checks, so every row is
    /// kept.
    /// </summary>
    private void propertyGridForIdleSettings2600_AutoGeneratingPropertyGridItem(
        object sender, AutoGeneratingPropertyGridItemEventArgs e)
    {
        if (currentDevice?.CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600Legacy)
        {
            if (e.DisplayName == "Opt 1")
            {
                e.DisplayName = "Opt 1 Aux";
            }
            else if (e.DisplayName == "Opt 2")
            {
                e.DisplayName = "Opt 2 Beep";
            }
        }

        if (currentDevice?.CurrentDeviceTypeIdentity is DeviceTypeIdentity.Instrument2600Legacy
            or DeviceTypeIdentity.Instrument2600HMI)
        {
            if (e.DisplayName == "DAC 1 Pump (0 - 100%)")
                //如果显示名称是DAC 1泵速，则取消显示
            {
                e.Cancel = true;
            }
        }

        if (currentDevice?.CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600Legacy)
        {
            if (e.DisplayName == "Buzzer")
            {
                e.Cancel = true;
            }
        }
    }
}
