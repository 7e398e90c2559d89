/*
 * Backs a dialog that writes a new serial number to the current device. The OK command checks
 * SerialNumber with the device, then runs the update synchronously while IsOpsBusy is raised. It
 * stores the outcome in Result and closes CurrentWindow. If there is no device or the number is
 * rejected, it shows a warning box and leaves the window open. Cancel sets Result to false and
 * closes the window.
 */
using CommunityToolkit.Mvvm.Input;
using System.Windows;
using WelmeTia.Devices;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Logging;
using WelmeTia.WinFormsUI;

namespace EvteRia.ViewModel
{
    public partial class UpdateSerialNumberViewModel : BaseViewModel
    {
        private bool IsOpsBusy { get; set; } = false;

        public string SerialNumber { get; set; } = string.Empty;

        public UpdateSerialNumberViewModel(IDataContextEvteRia dataContextEvteRia, WelmeTiaLogger logger, Device26002700 device26002700) : base(dataContextEvteRia, logger, device26002700)
        {

        }

        public bool Result { get; private set; }

        /// <summary>
        /// The toolkit generates ButtonOkCommand from this method, which is why the class is
        /// partial.
        /// </summary>
        [RelayCommand]
        private void ButtonOk()
        {
            var wnd = CurrentWindow;

            if (wnd == null)
                return;

            var result = false;

            if (CurrentDevice != null)
            {
                var device = CurrentDevice;

                // A null device falls through to the same format warning as an invalid number.
                if (device.ValidateSerialNumber(SerialNumber))
                {
                    CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO($"Updating Serial Number...");

                    IsOpsBusy = true;
                    OnPropertyChanged(nameof(IsOpsBusy));

                    if (device.UpdateSerialNumber(SerialNumber))
                    {
                        CurrentLogger?.GetLogger(typeof(Device26002700))?.INFO($"Succeeded to updating Serial Number to {SerialNumber}.");

                        result = true;
                    }
                    else
                    {
                        CurrentLogger?.GetLogger(typeof(Device26002700))?.WARN($"Failed to updating Serial Number to {SerialNumber}.");
                    }

                    IsOpsBusy = false;
                    OnPropertyChanged(nameof(IsOpsBusy));

                    // Result is set before Close, so it already holds the outcome when the window
                    // closes.
                    Result = result;
                    wnd.Close();

                    return;
                }
            }

            System.Windows.Forms.MessageBox.Show("The format of the serial number is not correct.", "Incorrect Format",
                                          System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
        }

        [RelayCommand]
        private void ButtonCancel()
        {
            var wnd = CurrentWindow;

            // Without a window, Result keeps its previous value and nothing is closed.
            if (wnd != null)
            {
                Result = false;
            }

            if (wnd == null)
                return;

            wnd.Close();
        }
    }
}
