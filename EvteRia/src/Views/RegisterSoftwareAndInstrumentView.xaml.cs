/*
 * Lets the user manage offline licenses and instrument serial numbers in one modal window. Callers
 * open it through ShowAndRegisterEvteRiaAndInstrument, which picks the instrument to register: the
 * connected device if there is one, otherwise the first device type with a serial number typed in
 * by hand. From that instrument the user can generate a License Application String and copy or
 * email it. The same window also activates or deletes license keys and applies a serial-number
 * update code to the connected instrument. Most values shown are computed properties that read the
 * main window view model on each access. After a change, RefreshView raises PropertyChanged for
 * each of them by name and then tells the main view model that the license status changed.
 */
using CommunityToolkit.Mvvm.Input;
using Syncfusion.Windows.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using EvteRia.Model;
using EvteRia.ViewModel;
using WelmeTia.Devices;
using WelmeTia.Devices.DataFrame;
using WelmeTia.Utilities;
using static EvteRia.Views.RegisterSoftwareAndInstrumentView;
using static WelmeTia.Devices.Types;

namespace EvteRia.Views
{
    /// <summary>
    /// Interaction logic for RegisterSoftwareAndInstrumentView.xaml
    /// </summary>
    public partial class RegisterSoftwareAndInstrumentView : BaseView
    {
        public int GeneralFontSize => BaseViewModel.GeneralFontSize;
        /// <summary>
        /// The default and minimum sizes are equal, so the window opens at the smallest size it
        /// allows.
        /// </summary>
        public int DefaultWindowWidth { get; } = 1050;
        public int DefaultWindowHeight { get; } = 550;
        public int MinWindowWidth { get; } = 1050;
        public int MinWindowHeight { get; } = 550;
        public Brush BorderBrushColor { get; } = System.Windows.Media.Brushes.Gray;
        public Thickness BorderBrushThickness { get; } = new Thickness(0.2);
        /// <summary>
        /// Empty until btnGenerateLicenseApplicationString_Click fills it, and cleared each time
        /// the dialog is shown. The copy and email buttons read it.
        /// </summary>
        public string CurrentLicenseApplicationString { get; set; } = string.Empty;

        // 设置字段长度限制
        [StringLength(4, MinimumLength = 0, ErrorMessage = "The serial number must be a 4 digits number")]
        // 设置正则表达式验证
        [RegularExpression("0-9")]
        public string CurrentRegisteringInstrumentSerialNumberString { get; set; } = string.Empty;

        #region Private Members
        /// <summary>
        /// Set once by the constructor. It supplies CurrentDevice and the license status that most
        /// properties below read on every access.
        /// </summary>
        private EvteRia.ViewModel.MainWindowViewModel CurrentMainWindowViewModel { get; init; }
        /// <summary>
        /// Reads the connected device's type each time, so the value follows whatever CurrentDevice
        /// currently reports.
        /// </summary>
        private string CurrentConnectedInstrumentTypeIdentityFriendlyName
        {
            get
            {
                return Types.GetFriendlyName(CurrentMainWindowViewModel.CurrentDevice.CurrentDeviceTypeIdentity);
            }
        }

        private string CurrentConnectedDeviceSerialNumber
        {
            get
            {
                return CurrentMainWindowViewModel.CurrentDevice.SerialNumber;
            }
        }
        /// <summary>
        /// Starts on the first device type (BeginFlag), which is also the fallback chosen when no
        /// instrument is connected.
        /// </summary>
        private string _currentSelectedDeviceTypeIdentityFriendlyName = Types.GetFriendlyName(Types.DeviceTypeIdentity.BeginFlag); 
        #endregion Private Members
        /// <summary>
        /// The view model is assigned before InitializeComponent because properties such as
        /// IsDeviceConnected dereference it, and any binding evaluated during initialization would
        /// need it.
        /// </summary>
        public RegisterSoftwareAndInstrumentView(MainWindowViewModel viewModel)
        {
            CurrentMainWindowViewModel = viewModel;
            InitializeComponent();
        }

        public string CurrentTitle
        {
            get
            {
                return EvteRia.Localization.lang.Menu_Help_RegisterEvteRiaAndInstrument;
            }
        }


        /// <summary>
        /// Builds a new collection from AppTools on every read. Raising PropertyChanged for this
        /// name in RefreshView therefore reloads the grid from the stored licenses. A null or empty
        /// list becomes an empty collection, never null.
        /// </summary>
        public ObservableCollection<LicenseDetailInformation> CurrentExistingLicenseDetails
        {
            get
            {
                var licenseDetailList = Utilities.AppTools.GetLicenseDetailInformationList();
                if (licenseDetailList == null || licenseDetailList.Count == 0)
                {
                    return new ObservableCollection<LicenseDetailInformation>();
                }
                var existingLicenseDetails = new ObservableCollection<LicenseDetailInformation>(licenseDetailList);
                return existingLicenseDetails;
            }
        }
        public string CurrentInputLicenseKey { get; set; } = string.Empty;

        /// <summary>
        /// Set by the CurrentSelectedDeviceTypeIdentityFriendlyName setter, which maps the chosen
        /// friendly name to this value.
        /// </summary>
        public DeviceTypeIdentity CurrentRegisteringInstrumentDeviceTypeIdentityForEvteRia { get; set; }

        /// <summary>
        /// Returns a new list on each read, built from the type list for this application.
        /// </summary>
        public List<string> CurrentAvailableDeviceTypes
        {
            get
            {
                return Types.DeviceTypeIdentityFriendlyNameForEvteRia_EnumList.ToList();
            }
        }

        private bool _useCurrentConnectedDevice = false;
        /// <summary>
        /// Setting this property also copies the connected device's type name and serial number
        /// into the registering fields, then refreshes every binding.
        /// </summary>
        public bool UseCurrentConnectedDevice
        {
            get
            {
                return _useCurrentConnectedDevice;
            }
            set
            {
                _useCurrentConnectedDevice = value;
                CurrentSelectedDeviceTypeIdentityFriendlyName = CurrentConnectedInstrumentTypeIdentityFriendlyName;
                CurrentRegisteringInstrumentSerialNumberString = CurrentConnectedDeviceSerialNumber;
                this.RefreshView();
            }
        }

        /// <summary>
        /// The setter converts the friendly name into a DeviceTypeIdentity, searching from
        /// BeginFlag, and refreshes the view. Picking a type in the UI and setting it from code
        /// both go through this path.
        /// </summary>
        public string CurrentSelectedDeviceTypeIdentityFriendlyName
        {
            get
            {
                return _currentSelectedDeviceTypeIdentityFriendlyName;
            }
            set
            {
                _currentSelectedDeviceTypeIdentityFriendlyName = value;

                CurrentRegisteringInstrumentDeviceTypeIdentityForEvteRia = Types.FindDeviceIdentityOf26002700ByFriendlyName(DeviceTypeIdentity.BeginFlag, value);
                this.RefreshView();
            }
        }

        /// <summary>
        /// Asks the device on each read. The checkbox and serial-correction options below follow
        /// it.
        /// </summary>
        private bool IsDeviceConnected
        {
            get
            {
                return CurrentMainWindowViewModel.CurrentDevice.IsInstrumentConnected();
            }
        }

        /// <summary>
        /// Manual type and serial entry is enabled only while the connected device is not being
        /// used.
        /// </summary>
        public bool AllowManuallyInputDeviceTypeAndSerialNumber
        {
            get
            {
                return !UseCurrentConnectedDevice;
            }
        }

        public bool AllowCheckBoxUseCurrentConnectedDevice
        {
            get
            {
                return IsDeviceConnected;
            }
        }

        public bool AllowUpdateSerialNumberViaCorrectionCode
        {
            get
            {
                return IsDeviceConnected;
            }
        }

        /// <summary>
        /// Builds the text in two parts. The first part describes the computer as a whole and uses
        /// the first true flag in this order: no license, expired past grace, expired within grace,
        /// active. If no flag is true, this part is empty. The second part is appended, starting
        /// with a space, only while an instrument is connected, and checks the same four cases for
        /// that instrument. Example: "No license is registered on this computer. The license for
        /// the connected &lt;type&gt;(S/N:&lt;serial&gt;) is valid until &lt;date&gt;."
        /// </summary>
        public string CurrentGeneralLicenseStatusString
        {
            get
            {
                var currentStatus = CurrentMainWindowViewModel.GetGeneralOfflineLicenseStatus();

                var builder = new StringBuilder();
                // Status when not consider the connected instrument
                if (currentStatus.NoLicenseWithoutConnectedInstrument)
                {
                    builder.Append("No license is registered on this computer.");
                }
                else if (currentStatus.ExpiredAndOutOfGracePeriodWithoutConnectedInstrument)
                {
                    var expirationDate = SystemTools.LogDate_DT(currentStatus.TheLatestExpirationDateWithoutConnectedInstrument);
                    builder.Append($"The license on this computer has expired on {expirationDate}.");
                }
                else if (currentStatus.ExpiredWithinGracePeriodWithoutConnectedInstrument)
                {
                    var expirationDate = SystemTools.LogDate_DT(currentStatus.TheLatestExpirationDateWithoutConnectedInstrument);
                    builder.Append($"The license on this computer has expired on {expirationDate}.");
                }
                else if (currentStatus.ActiveLicenseWithoutConnectedInstrument)
                {
                    var expirationDate = SystemTools.LogDate_DT(currentStatus.TheLatestExpirationDateWithoutConnectedInstrument);
                    builder.Append($"The license on this computer is valid until {expirationDate}.");
                }

                // When an instrument is connected, consider the status regarding that conencted instrument
                if (IsDeviceConnected)
                {
                    if (currentStatus.NoLicenseOfConnectedInstrument)
                    {
                        builder.Append($" No license is registered for the current connected {CurrentConnectedInstrumentTypeIdentityFriendlyName} (S/N:{CurrentConnectedDeviceSerialNumber}).");
                    }
                    else if (currentStatus.ExpiredAndOutOfGracePeriodOfConnectedInstrument)
                    {
                        var expirationDate = SystemTools.LogDate_DT(currentStatus.TheLatestExpirationDateOfConnectedInstrument);
                        builder.Append($" The license for the connected {CurrentConnectedInstrumentTypeIdentityFriendlyName}(S/N:{CurrentConnectedDeviceSerialNumber}) has expired on {expirationDate}.");
                    }
                    else if (currentStatus.ExpiredWithinGracePeriodOfConnectedInstrument)
                    {
                        var expirationDate = SystemTools.LogDate_DT(currentStatus.TheLatestExpirationDateOfConnectedInstrument);
                        builder.Append($" The license for the connected {CurrentConnectedInstrumentTypeIdentityFriendlyName}(S/N:{CurrentConnectedDeviceSerialNumber}) will expire on {expirationDate}.");
                    }
                    else if (currentStatus.ActiveLicenseOfConnectedInstrument)
                    {
                        var expirationDate = SystemTools.LogDate_DT(currentStatus.TheLatestExpirationDateOfConnectedInstrument);
                        builder.Append($" The license for the connected {CurrentConnectedInstrumentTypeIdentityFriendlyName}(S/N:{CurrentConnectedDeviceSerialNumber}) is valid until {expirationDate}.");
                    }
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// The email address comes from AppTools, so this text and the email handler use the same
        /// address.
        /// </summary>
        public string SendLicenseApplicationStringHint
        {
            get
            {
                return $"Please send the License Application String" + $" to {Utilities.AppTools.SyrelorSoftwareRegisterEmail}" + $" to apply for a license.";
            }
        }

        public string SendSerialNumberCorrectionApplicationHint
        {
            get
            {
                return $"If the serial number of your instrument doesn't match your purchase record." +
               $"\n\n" +
               $"Please send" +
               $"\n\n" +
               $"    1. Instrument Type (e.g. 2600, 2700 or 2600H)" +
               $"\n" +
               $"    2. The incorrect serial number in the instrument" +
               $"\n" +
               $"    3. The correct serial number on the purchase record" +
               $"\n\n" +
               $"to {Utilities.AppTools.SyrelorSoftwareRegisterEmail} " +
               $"to apply for an update code of the instrument serial number.";
            }
        }

        /// <summary>
        /// Unlike most members, this setter raises its own change notification, so pasting or
        /// clearing the code updates the box without calling RefreshView.
        /// </summary>
        private string _serialNumberCorrectCode;
        public string SerialNumberCorrectCode
        {
            get => _serialNumberCorrectCode;
            set
            {
                _serialNumberCorrectCode = value;
                this.OnPropertyChanged("SerialNumberCorrectCode");
            }
        }

        /// <summary>
        /// Main entry point for callers. The theme is switched here only if the window is already
        /// loaded; otherwise OnLoaded applies CurrentTheme when the window first loads.
        /// </summary>
        public void ShowAndRegisterEvteRiaAndInstrument(string currentTheme)
        {
            var themeChanged = !CurrentTheme.Equals(currentTheme);
            CurrentTheme = currentTheme;
            if (this.IsLoaded && themeChanged)
            {
                this.SwitchTheme(CurrentTheme);
            }

            // Clears the application string from the last session so an old string isn't shown for
            // a new instrument.
            this.CurrentLicenseApplicationString = string.Empty;

            // With an instrument connected, the dialog starts on that instrument. Without one, the
            // selection resets to the first device type.
            if (IsDeviceConnected)
            {
                UseCurrentConnectedDevice = true;
            }
            else
            {
                CurrentSelectedDeviceTypeIdentityFriendlyName = Types.GetFriendlyName(DeviceTypeIdentity.BeginFlag);
                UseCurrentConnectedDevice = false;
            }

            this.RefreshView();
            // Blocks until OnClosing hides the window.
            this.ShowDialog();
        }

        /// <summary>
        /// Property names are passed as strings, so each one must match its property name exactly,
        /// or that binding will stay stale. The final call tells the main view model about license
        /// changes made in this window.
        /// </summary>
        private void RefreshView()
        {
            this.OnPropertyChanged("CurrentInputLicenseKey");
            this.OnPropertyChanged("CurrentExistingLicenseDetails");
            this.OnPropertyChanged("CurrentLicenseApplicationString");
            this.OnPropertyChanged("CurrentRegisteringInstrumentDeviceTypeIdentityForEvteRia");
            this.OnPropertyChanged("CurrentRegisteringInstrumentSerialNumberString");

            this.OnPropertyChanged("UseCurrentConnectedDevice");
            this.OnPropertyChanged("CurrentSelectedDeviceTypeIdentityFriendlyName");
            this.OnPropertyChanged("AllowManuallyInputDeviceTypeAndSerialNumber");
            this.OnPropertyChanged("AllowCheckBoxUseCurrentConnectedDevice");

            this.OnPropertyChanged("AllowUpdateSerialNumberViaCorrectionCode");
            this.OnPropertyChanged("CurrentGeneralLicenseStatusString");
            this.OnPropertyChanged("SerialNumberCorrectCode");
            this.GloballyNotifyLicenseStatusChanged();
        }

        /// <summary>
        /// The actual rule lives in the device's ValidateSerialNumber; the error message shown by
        /// the caller describes it as a 4-digit number.
        /// </summary>
        private bool IsSerialNumberValid(string serialNumber)
        {
            return CurrentMainWindowViewModel.CurrentDevice.ValidateSerialNumber(serialNumber);
        }

        private string FormatSerialNumber(string serialNumber)
        {
            // Formatting is delegated to StatusReturn; the caller writes the result back into the
            // serial field before using it.
            return StatusReturn.FormatSerialNumber(serialNumber);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.SwitchTheme(CurrentTheme);
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // When close the form, hide it instead of disposing it
            if (!this.IsExitAppClosing)
            {
                // Cancelling the close keeps this instance alive for the next
                // ShowAndRegisterEvteRiaAndInstrument call. Only a close flagged as application
                // exit is let through.
                e.Cancel = true;
                this.Hide();
            }
        }

        private void btnCopyToClipboard_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(this.CurrentLicenseApplicationString);
        }

        private void btnSendByEmail_Click(object sender, RoutedEventArgs e)
        {
            // Passes the current application string together with the type and serial now in the
            // fields; AppTools builds the email from them.
            Utilities.AppTools.SendEmailToApplyForLicense(CurrentLicenseApplicationString,
                                                          CurrentSelectedDeviceTypeIdentityFriendlyName,
                                                          CurrentRegisteringInstrumentSerialNumberString);
        }

        /// <summary>
        /// If the clipboard holds no text, the key is left unchanged and no message is shown.
        /// </summary>
        private void btnPasteLicense_Click(object sender, RoutedEventArgs e)
        {
            if (Clipboard.ContainsText())
            {
                var clipboardText = Clipboard.GetText();
                CurrentInputLicenseKey = clipboardText.Trim();
                OnPropertyChanged("CurrentInputLicenseKey");
            }
        }

        /// <summary>
        /// Steps: validate the serial, format it, ask the user to confirm, merge the serial and
        /// type into one identity, then generate the string. If validation fails, the serial field
        /// is cleared, focus moves to the serial box, and nothing is generated.
        /// </summary>
        private void btnGenerateLicenseApplicationString_Click(object sender, RoutedEventArgs e)
        {
            // Validate input
            if (!IsSerialNumberValid(CurrentRegisteringInstrumentSerialNumberString))
            {
                MessageBox.Show("Serial number must be a 4 digits number.",
                               "Invalid Serial Number",
                               MessageBoxButton.OK,
                               MessageBoxImage.Error);
                this.CurrentRegisteringInstrumentSerialNumberString = string.Empty;
                this.textBoxSerialNumber.Focus();
                return;
            }

            // Format and confirm
            this.CurrentRegisteringInstrumentSerialNumberString = FormatSerialNumber(CurrentRegisteringInstrumentSerialNumberString);
            var message = $"Please confirm the following instrument information:\n\n" +
                         $"Serial Number: {CurrentRegisteringInstrumentSerialNumberString}\n" +
                         $"Instrument Type: {Types.GetFriendlyName(CurrentRegisteringInstrumentDeviceTypeIdentityForEvteRia)}" +
                         $"\n\nIs the instrument information correct for generating License Application String on this computer?";

            // The default button is Yes. Any other answer stops here; by then only the formatted
            // serial has changed.
            if (MessageBox.Show(message, "Confirm Instrument Information",
                              MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) != MessageBoxResult.Yes)
                return;

            // Generate application string
            var serialNumberAndType = Utilities.AppTools.GenerateInstrumentSerialNumberAndTypeIdentity(
                                                    CurrentRegisteringInstrumentSerialNumberString,
                                                    CurrentRegisteringInstrumentDeviceTypeIdentityForEvteRia);

            // Only this property is re-announced, because nothing else in the view depends on the
            // new string.
            CurrentLicenseApplicationString = Utilities.AppTools.GenerateOfflineLicenseApplicationString(serialNumberAndType);
            OnPropertyChanged("CurrentLicenseApplicationString");
        }

        /// <summary>
        /// Order of checks: the key must not be empty or whitespace, then it is trimmed, then
        /// ParseLicenseKey must succeed and return non-null information. Only after that is the key
        /// stored.
        /// </summary>
        private void btnActivateLicense_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(CurrentInputLicenseKey))
            {
                MessageBox.Show("Please input a valid license key.",
                               "Empty License Key",
                               MessageBoxButton.OK,
                               MessageBoxImage.Error);
                return;
            }

            CurrentInputLicenseKey = CurrentInputLicenseKey.Trim();

            if (!Utilities.AppTools.ParseLicenseKey(CurrentInputLicenseKey,
                                                    out Model.LicenseRequiredInformation? parsedInformation,
                                                    out DateTimeOffset timestamp) || parsedInformation == null)
            {
                MessageBox.Show("Please input a valid license key.",
                               "Invalid License Key",
                               MessageBoxButton.OK,
                               MessageBoxImage.Error);
                return;
            }

            // The key is stored first. alreadyExist then chooses between a success message and a
            // warning, and both messages decode the type and serial from the key's combined
            // identity.
            Utilities.AppTools.AddLicense(CurrentInputLicenseKey, out bool alreadyExist);
            string instrumentSN_Type = parsedInformation.InstrumentSerialNumberAndTypeIdentity;
            if (!alreadyExist)
            {
                MessageBox.Show($"Succeeded to activate license key for" +
               $"\n\n{CurrentMainWindowViewModel.GetInstrumentTypeFromAndInstrumentSerialNumberAndTypeIdentity(instrumentSN_Type)}" +
               $" (S/N: {CurrentMainWindowViewModel.GetSerialNumberFromAndInstrumentSerialNumberAndTypeIdentity(instrumentSN_Type)})" +
               $" on this computer." +
               $"\n\n" +
               $"The expiration date is {SystemTools.LogDate_DT(parsedInformation.ExpirationDate)}",
               "Succeeded",
               MessageBoxButton.OK,
               MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show($"The license key is already registered for" +
                               $"\n\n{CurrentMainWindowViewModel.GetInstrumentTypeFromAndInstrumentSerialNumberAndTypeIdentity(instrumentSN_Type)}" +
                               $" (S/N: {CurrentMainWindowViewModel.GetSerialNumberFromAndInstrumentSerialNumberAndTypeIdentity(instrumentSN_Type)})" +
                               $" on this computer." +
                               $"\n\n" +
                               $"The expiration date is {SystemTools.LogDate_DT(parsedInformation.ExpirationDate)}",
                               "License Already Registered",
                               MessageBoxButton.OK,
                               MessageBoxImage.Warning);
            }

            // Clear input and refresh view
            CurrentInputLicenseKey = string.Empty;
            // Reloads the license grid from storage, clears the key box, and updates the status
            // text.
            this.RefreshView();
        }

        /// <summary>
        /// Called at the end of every RefreshView, so each refresh also informs the main view
        /// model.
        /// </summary>
        private void GloballyNotifyLicenseStatusChanged()
        {
            CurrentMainWindowViewModel.SafeGloballyNotifyLicenseStatusChanged();
        }

        /// <summary>
        /// Bound from each grid row's Delete button through the generated DeleteLicenseCommand,
        /// with the row's LicenseString as the parameter. A value that parses to an empty item is
        /// ignored without asking. The confirmation defaults to No.
        /// </summary>
        [RelayCommand]
        private void DeleteLicense(string licenseValue)
        {
            // The value is parsed only to fill in the confirmation text; the removal itself uses
            // the original string.
            var newItem = new LicenseDetailInformation(licenseValue);
            if (!newItem.IsEmpty)
            {
                var confirmResult = System.Windows.MessageBox.Show($"Are you sure you want to delete the license from this computer?" +
                    $"\n" +
                    $"\nInstrument Type: {newItem.DeviceTypeIdentityString}\nSerial Number: {newItem.SerialNumber}\nExpiration Date: {newItem.ExpirationDateString}" +
                    $"\n\nYou can re-register this license later with the issued license key.",
                    "Delete License",
                    System.Windows.MessageBoxButton.YesNo,
                    System.Windows.MessageBoxImage.Question,
                    System.Windows.MessageBoxResult.No);
                // Answers other than Yes, including closing the box, leave the license in place.
                if (confirmResult == System.Windows.MessageBoxResult.Yes)
                {
                    EvteRia.Utilities.AppTools.RemoveLicense(licenseValue);
                    this.RefreshView();
                }
            }
        }

        private void sfDataGridLicensesDetails_ItemsSourceChanged(object sender, Syncfusion.UI.Xaml.Grid.GridItemsSourceChangedEventArgs e)
        {

        }

        /// <summary>
        /// The text is trimmed. If the clipboard holds no text or only whitespace, an error is
        /// shown and the current code is kept.
        /// </summary>
        private void btnPasteCorrectionCodeFromClipboard_Click(object sender, RoutedEventArgs e)
        {
            var clipboardText = Clipboard.ContainsText() ? Clipboard.GetText().Trim() : string.Empty;
            if (string.IsNullOrEmpty(clipboardText))
            {
                MessageBox.Show("Clipboard does not contain any text.",
                              "Error",
                              MessageBoxButton.OK,
                              MessageBoxImage.Error);
                return;
            }
            this.SerialNumberCorrectCode = clipboardText;
        }

        /// <summary>
        /// Guards run in this order: an instrument is connected, no worksheet is running, the code
        /// parses, the type and expected serial match the device, and the code has not expired.
        /// Each failed guard shows an error and returns before the button is disabled.
        /// </summary>
        private async void btnCorrectWrongSerialNumber_Click(object sender, RoutedEventArgs e)
        {
            if (!IsDeviceConnected)
            {
                MessageBox.Show("No instrument is connected.\n\nPlease connect the instrument first.",
                               "Error",
                               MessageBoxButton.OK,
                               MessageBoxImage.Error);
                return;
            }

            // Check if a worksheet is running
            if (CurrentMainWindowViewModel.IsAnyWorksheetRunning)
            {
                MessageBox.Show("The instrument is currently running a sequence.\n\nPlease stop the sequence and try again.",
                               "Error",
                               MessageBoxButton.OK,
                               MessageBoxImage.Error);
                return;
            }

            // Decode the update code
            var inputCode = this.SerialNumberCorrectCode;
            if (!Utilities.AppTools.ParseSerialNumberUpdateCode(inputCode,
                                                                out string? instrumentTypeUniqueName,
                                                                out string? expectedSerialNumber,
                                                                out string? desiredSerialNumber,
                                                                out DateTimeOffset timestamp))
            {
                MessageBox.Show("The update code is invalid.\n\nPlease check the code and try again.",
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                return;
            }

            // Check if device type matches
            if (instrumentTypeUniqueName != Types.GetConstantUniqueName(CurrentMainWindowViewModel.CurrentDevice.CurrentDeviceTypeIdentity) ||
                expectedSerialNumber != CurrentMainWindowViewModel.CurrentDevice.SerialNumber)
            {
                MessageBox.Show("The update code doesn't match the connected instrument's type or serial number.\n\nPlease check the code and try again.",
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                return;
            }

            // Check if code is expired
            if (timestamp + Utilities.AppTools.SerialNumberUpdateCodeExpirationInDays < DateTimeOffset.Now)
            {
                MessageBox.Show("The update code has expired.\n\nPlease apply for a new code and try again.",
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                return;
            }
            // The button is disabled only after every check has passed, so a second click can't
            // start another update while this one runs. It is enabled again at the end whatever
            // the answer or result.
            this.btnCorrectWrongSerialNumber.IsEnabled = false;
            // Show confirmation dialog
            var instrumentTypeFriendlyName = Types.GetFriendlyName(CurrentMainWindowViewModel.CurrentDevice.CurrentDeviceTypeIdentity);
            // The default button is No, so pressing Enter does not change the instrument.
            var confirmResult = MessageBox.Show($"Are you sure you want to update the serial number of the connected '{instrumentTypeFriendlyName}'" +
                $"\n\n" +
                $"from {expectedSerialNumber}" +
                $"\n\n" +
                $"to {desiredSerialNumber} ?",
                               "Update Serial Number",
                               MessageBoxButton.YesNo,
                               MessageBoxImage.Question,
                               MessageBoxResult.No);

            if (confirmResult == MessageBoxResult.Yes)
            {
                // The device write runs on a thread-pool thread, so the window stays responsive.
                // The await resumes on the UI thread, so the message boxes and property updates
                // after it run on the dispatcher.
                var result = await Task.Run(() =>
                {
                    var updated = CurrentMainWindowViewModel.CurrentDevice.UpdateSerialNumber(desiredSerialNumber);
                    return updated;
                });
                if (result)
                {
                    MessageBox.Show($"The serial number has been successfully updated to {desiredSerialNumber}." + 
                        $"\n\n" +
                        $"Please re-connect to the instrument.",
                                    "Success",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Information);
                    this.SerialNumberCorrectCode = string.Empty;
                    // Disconnects right after success, in line with the prompt to reconnect.
                    // RefreshView then reads IsDeviceConnected again for the connected-device
                    // options and the status text.
                    CurrentMainWindowViewModel.CurrentDevice.Disconnect();
                    this.RefreshView();
                }
                else
                {
                    MessageBox.Show("Failed to update the serial number.\n\nPlease try again.",
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                }
            }
            this.btnCorrectWrongSerialNumber.IsEnabled = true;
        }
    }
}
