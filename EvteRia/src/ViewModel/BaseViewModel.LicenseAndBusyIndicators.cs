using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using EvteRia.Localization;
using EvteRia.Model;
using static EvteRia.Model.LicenseTypes;
using EvteRia.Utilities;
using EvteRia.Views;
using static WelmeTia.Devices.Types;
using WelmeTia.Utilities;

namespace EvteRia.ViewModel
{
    public partial class BaseViewModel : ObservableObject
    {
        // Gets a value indicating whether this instance is expired online licenses without connected instrument.
        // The license key can be empty or not empty.
        public bool HasExpiredOnlineLicenseWithoutConnectedInstrumentButWithinGracePeriod
        {
            // Reports the without-instrument online licence as expired but still usable: inactive,
            // at least one licence found, and its expiration date inside the grace period.
            get
            {
                var isExpired =
                    !AppTools.HasActiveOnlineLicenseWithoutConnectedInstrument(UniqueOnlineUserId, out DateTime expirationDate, out bool noLicenseFound);
                // The noLicenseFound check keeps the "never licensed" case out of this state, so
                // that case falls through to NoLicense in GetGeneralLicenseStatus.
                return isExpired && !noLicenseFound && AppTools.IsExpirationDateWithinGracePeriod(expirationDate, TimeProvider.System);
            }
        }

        // Gets a value indicating whether this instance is expired online licenses with connected instrument.
        // The license key can be empty or not empty.
        public bool HasExpiredOnlineLicenseOfConnectedInstrumentButWithinGracePeriod
        {
            get
            {
                // With no instrument connected, the identity below would be empty, so the
                // instrument-specific states are always false.
                if (!CurrentDevice.IsInstrumentConnected())
                {
                    return false;
                }

                var isExpired =
                    !AppTools.HasActiveOnlineLicenseOfParticularInstrument(
                        uniqueOnlineUserId: UniqueOnlineUserId,
                        instrumentSerialNumberAndTypeIdentity: InstrumentSerialNumberAndTypeIdentity,
                        out DateTime expirationDate,
                        out bool noLicenseFound);
                // Same rule as the without-instrument case, but for the licence bound to the
                // connected instrument's serial number and type identity.
                return isExpired && !noLicenseFound && AppTools.IsExpirationDateWithinGracePeriod(expirationDate, TimeProvider.System);
            }
        }

        // Gets a value indicating whether this instance is expired offline licenses without connected instrument.
        // The license key can be empty or not empty.
        public bool HasExpiredOfflineLicenseWithoutConnectedInstrumentButOutOfGracePeriod
        {
            get
            {
                // Out of grace period means inactive, at least one licence found, and the date has
                // left the grace period. An absent licence is never reported here.
                var isExpired = !AppTools.HasActiveOfflineLicenseWithoutConnectedInstrument(out DateTime expirationDate, out bool noLicenseFound);
                return isExpired && !noLicenseFound && !AppTools.IsExpirationDateWithinGracePeriod(expirationDate, TimeProvider.System);
            }
        }

        // Gets a value indicating whether this instance is expired offline licenses with connected instrument.
        // The license key can be empty or not empty.
        public bool HasExpiredOfflineLicenseOfConnectedInstrumentButOutOfGracePeriod
        {
            get
            {
                if (!CurrentDevice.IsInstrumentConnected())
                {
                    return false;
                }

                var isExpired =
                    !AppTools.HasActiveOfflineLicenseOfParticularInstrument(
                        InstrumentSerialNumberAndTypeIdentity, out DateTime expirationDate, out bool noLicenseFound);
                // Together with the within-grace variant, a found but inactive licence lands in
                // exactly one of the two states, decided by IsExpirationDateWithinGracePeriod.
                return isExpired && !noLicenseFound && !AppTools.IsExpirationDateWithinGracePeriod(expirationDate, TimeProvider.System);
            }
        }

        // Gets a value indicating whether this instance is expired online licenses without connected instrument.
        // The license key can be empty or not empty.
        public bool HasExpiredOnlineLicenseWithoutConnectedInstrumentButOutOfGracePeriod
        {
            get
            {
                var isExpired =
                    !AppTools.HasActiveOnlineLicenseWithoutConnectedInstrument(UniqueOnlineUserId, out DateTime expirationDate, out bool noLicenseFound);
                return isExpired && !noLicenseFound && !AppTools.IsExpirationDateWithinGracePeriod(expirationDate, TimeProvider.System);
            }
        }

        // Gets a value indicating whether this instance is expired online licenses with connected instrument.
        // The license key can be empty or not empty.
        public bool HasExpiredOnlineLicenseOfConnectedInstrumentButOutOfGracePeriod
        {
            get
            {
                if (!CurrentDevice.IsInstrumentConnected())
                {
                    return false;
                }

                var isExpired =
                    !AppTools.HasActiveOnlineLicenseOfParticularInstrument(
                        uniqueOnlineUserId: UniqueOnlineUserId,
                        instrumentSerialNumberAndTypeIdentity: InstrumentSerialNumberAndTypeIdentity,
                        out DateTime expirationDate,
                        out bool noLicenseFound);
                // This differs from the within-grace variant only in the negated grace check, so
                // the two stay mutually exclusive for the same date and clock.
                return isExpired && !noLicenseFound && !AppTools.IsExpirationDateWithinGracePeriod(expirationDate, TimeProvider.System);
            }
        }

        // Gets a value indicating whether this instance is in any offline license without connected instrument.
        // The license key can be empty or not empty.
        public bool HasActiveOfflineLicenseWithoutConnectedInstrument => AppTools.HasActiveOfflineLicenseWithoutConnectedInstrument(out _, out _);

        // Gets a value indicating whether this instance is in any online license without connected instrument.
        // The license key can be empty or not empty.
        public bool HasActiveOnlineLicenseWithoutConnectedInstrument => AppTools.HasActiveOnlineLicenseWithoutConnectedInstrument(UniqueOnlineUserId, out _, out _);

        // Gets a value indicating whether this instance is in any offline license with connected instrument.
        // The license key can be empty or not empty.
        public bool HasActiveOfflineLicenseOfConnectedInstrument
        {
            get
            {
                if (!CurrentDevice.IsInstrumentConnected())
                {
                    return false;
                }

                // Guarded like the expired variants, so a disconnected instrument never counts as
                // licensed here.
                return AppTools.HasActiveOfflineLicenseOfParticularInstrument(InstrumentSerialNumberAndTypeIdentity, out _, out _);
            }
        }

        // Gets a value indicating whether this instance is in any online license with connected instrument.
        // The license key can be empty or not empty.
        public bool HasActiveOnlineLicenseOfConnectedInstrument
        {
            get
            {
                if (!CurrentDevice.IsInstrumentConnected())
                {
                    return false;
                }

                return AppTools.HasActiveOnlineLicenseOfParticularInstrument(UniqueOnlineUserId, InstrumentSerialNumberAndTypeIdentity, out _, out _);
            }
        }

        // Gets The Latest Expiration Date Of Offline License Of Connected Instrument.
        // The license key can be empty or not empty.
        public DateTime TheLatestExpirationDateOfOfflineLicenseOfConnectedInstrument
        {
            get
            {
                // The active/inactive result is discarded on purpose. The date is returned whether
                // the licence is active or expired, so the expired and grace messages can show it.
                AppTools.HasActiveOfflineLicenseOfParticularInstrument(InstrumentSerialNumberAndTypeIdentity, out DateTime expirationDate, out _);
                return expirationDate;
            }
        }

        // Gets The Latest Expiration Date Of Online License Of Connected Instrument.
        // The license key can be empty or not empty.
        public DateTime TheLatestExpirationDateOfOnlineLicenseOfConnectedInstrument
        {
            get
            {
                AppTools.HasActiveOnlineLicenseOfParticularInstrument(UniqueOnlineUserId, InstrumentSerialNumberAndTypeIdentity, out DateTime expirationDate, out _);
                return expirationDate;
            }
        }

        // Gets The Latest Expiration Date Of Offline License Without Connected Instrument.
        // The license key can be empty or not empty.
        public DateTime TheLatestExpirationDateOfOfflineLicenseWithoutConnectedInstrument
        {
            get
            {
                AppTools.HasActiveOfflineLicenseWithoutConnectedInstrument(out DateTime expirationDate, out _);
                return expirationDate;
            }
        }

        // Gets The Latest Expiration Date Of Online License Without Connected Instrument.
        // The license key can be empty or not empty.
        public DateTime TheLatestExpirationDateOfOnlineLicenseWithoutConnectedInstrument
        {
            get
            {
                AppTools.HasActiveOnlineLicenseWithoutConnectedInstrument(UniqueOnlineUserId, out DateTime expirationDate, out _);
                return expirationDate;
            }
        }

        // Gets Expiration Date Of Offline License Of Connected Instrument with valid license key.
        // If not found, DateTime.MinValue would be returned.
        public DateTime ExpirationDateOfValidOfflineLicenseOfConnectedInstrument
        {
            get
            {
                // Unlike the TheLatest... properties, these return a date only for an active
                // licence. Otherwise the result is DateTime.MinValue, so callers can test for "no
                // valid licence".
                if (AppTools.HasActiveOfflineLicenseOfParticularInstrument(InstrumentSerialNumberAndTypeIdentity, out DateTime expirationDate, out _))
                {
                    return expirationDate;
                }
                else
                {
                    return DateTime.MinValue;
                }
            }
        }

        // Gets Expiration Date Of Online License Of Connected Instrument with valid license key.
        // If not found, DateTime.MinValue would be returned.
        public DateTime ExpirationDateOfValidOnlineLicenseOfConnectedInstrument
        {
            get
            {
                if (AppTools.HasActiveOnlineLicenseOfParticularInstrument(UniqueOnlineUserId, InstrumentSerialNumberAndTypeIdentity, out DateTime expirationDate, out _))
                {
                    return expirationDate;
                }
                else
                {
                    return DateTime.MinValue;
                }
            }
        }

        // Gets Expiration Date Of Offline License Without Connected Instrument with valid license key.
        // If not found, DateTime.MinValue would be returned.
        public DateTime ExpirationDateOfValidOfflineLicenseWithoutConnectedInstrument
        {
            get
            {
                if (AppTools.HasActiveOfflineLicenseWithoutConnectedInstrument(out DateTime expirationDate, out _))
                {
                    return expirationDate;
                }
                else
                {
                    return DateTime.MinValue;
                }
            }
        }

        // Gets Expiration Date Of Online License Without Connected Instrument with valid license key.
        // If not found, DateTime.MinValue would be returned.
        public DateTime ExpirationDateOfValidOnlineLicenseWithoutConnectedInstrument
        {
            get
            {
                if (AppTools.HasActiveOnlineLicenseWithoutConnectedInstrument(UniqueOnlineUserId, out DateTime expirationDate, out _))
                {
                    return expirationDate;
                }
                else
                {
                    return DateTime.MinValue;
                }
            }
        }

        public string InstrumentSerialNumberAndTypeIdentity
        {
            get
            {
                // Returns an empty identity when nothing is connected. Every lookup for a
                // connected instrument depends on this value.
                if (!CurrentDevice.IsInstrumentConnected())
                {
                    return string.Empty;
                }

                return AppTools.GenerateInstrumentSerialNumberAndTypeIdentity(
                    CurrentDevice.SerialNumber,
                    CurrentDevice.CurrentDeviceTypeIdentity);
            }
        }

        public string GetSerialNumberFromAndInstrumentSerialNumberAndTypeIdentity(string instrumentSerialNumberAndType)
        {
            // An identity that cannot be parsed yields an empty string rather than an exception.
            if (AppTools.ParseInstrumentSerialNumberAndTypeIdentity(instrumentSerialNumberAndType, out string serialNumber, out _))
            {
                return serialNumber;
            }

            return string.Empty;
        }

        public string GetInstrumentTypeFromAndInstrumentSerialNumberAndTypeIdentity(string instrumentSerialNumberAndType)
        {
            if (AppTools.ParseInstrumentSerialNumberAndTypeIdentity(instrumentSerialNumberAndType, out _, out DeviceTypeIdentity deviceTypeIdentity))
            {
                // Returns the display name of the parsed type, not the raw identity.
                return deviceTypeIdentity.GetFriendlyName();
            }

            return string.Empty;
        }

        public string UniqueMachineId
        {
            get
            {
                return AppTools.GetUniqueMachineId();
            }
        }

        // Needs the online licence system library (its licence file model, repository, provider,
        // registration ticket) and its server, which the program lacks and no registry serves.
        // Nothing calls this method; the offline licence checks below stay in force.
#if ONLINE_LICENSE_SYSTEM
        public async Task<bool> GetLicenseOnlineAsync()
        {
            // Rule: a null result means the server returned no licence, and the method then
            // returns false. A non-null but inactive result still leads to a registration ticket
            // below.
            var licenseFileModelFromOnline = AppTools.GetLicenseFromSyrelorServer(UniqueOnlineUserId);
            bool onlineLicenseIsActive = licenseFileModelFromOnline is not null && licenseFileModelFromOnline.IsActive;

            // The server licence replaces local files only when no offline licence is active,
            // either for the software or the connected instrument. An active offline licence is
            // never overwritten here.
            if (!HasActiveOfflineLicenseWithoutConnectedInstrument &&
                !HasActiveOfflineLicenseOfConnectedInstrument &&
                onlineLicenseIsActive)
            {
                // Enabled before the upgrade and again before generating the machine ID below,
                // because both steps draw on it.
                AppTools.EnableCryptoRandomForThisApp();
                AppTools.PerformUpgradeLicenseFile(
                    onlineLicenseIsActive,
                    out List<SyrelorLicenseFileModel> licenseFileModelList,
                    out bool isSuccessful);

                // Update settings
                if (licenseFileModelList?.Count > 0)
                {
                    var licenseRepository = new LicenseIntegrationRepository(EvteRiaLicenseProvider.Instance);
                    foreach (var licenseFileModel in licenseFileModelList)
                    {
                        // Instrument licences are stored under their instrument identity. The
                        // general software licence is stored with an empty identity, so it is not
                        // tied to any instrument.
                        string activationKey = licenseFileModel.InstrumentSerialNumberAndType;
                        if (LicenseFile.IsGeneralSoftwareLicenseActivationKey(licenseFileModel.ActivationKey))
                        {
                            activationKey = string.Empty;
                        }

                        // The active flag is persisted as the text "True" or "False".
                        string isActive = licenseFileModel.IsActive ? "True" : "False";
                        await licenseRepository.SetLicenseFileAsync(licenseFileModel.ActivationKey, activationKey, isActive);
                    }
                }
            }

            // An inactive online licence leads to a registration ticket for the general software
            // licence only, with no instrument serial number and an Unknown device type.
            if (!onlineLicenseIsActive)
            {
                if (licenseFileModelFromOnline is null)
                {
                    return false;
                }

                AppTools.EnableCryptoRandomForThisApp();
                var registrationTicket =
                    new SyrelorLicenseRegistrationTicket(Parameters.MachineIdLength)
                    {
                        UserId = Parameters.UserIDStart + TekSoftwareType + EvteRiaVersion,
                        LicenseKey = string.Empty,
                        ActivationKey = LicenseFile.GeneralSoftwareLicenseActivationKey,
                        InstrumentSerialNumberAndType = string.Empty,
                    };
                // Must run after the ticket is built, because it fills in the machine ID sized by
                // Parameters.MachineIdLength.
                registrationTicket.GenerateMachineID();

                AppTools.PerformLicenseFilesAndRegistrationTicket(
                    licenseFileModelFromOnline,
                    false,
                    registrationTicket,
                    string.Empty,
                    DeviceTypeIdentity.Unknown,
                    false,
                    out bool isSuccessful);
            }

            // True means the server answered, not that a licence is now active.
            return true;
        }
#endif

        // Gets General License Status.
        public LicenseStatusInformation GetGeneralLicenseStatus(bool isOfflineLicense = true)
        {
            // Instrument fields stay at their empty defaults when nothing is connected. Only the
            // without-instrument part is always evaluated.
            var status = LicenseStatusInformation.CreateEmpty();

            if (IsCurrentDeviceConnected)
            {
                status.SerialNumberOfConnectedInstrument = CurrentDevice.SerialNumber;

                // The order matters: active, then within grace, then out of grace, then NoLicense.
                // The first match wins, and each branch fills only its own expiration-date field.
                if ((HasActiveOfflineLicenseOfConnectedInstrument && isOfflineLicense) ||
                    (HasActiveOnlineLicenseOfConnectedInstrument && !isOfflineLicense))
                {
                    status.LicenseStatusOfConnectedInstrument = LicenseStatus.ActiveLicense;
                    status.ExpirationDateOfConnectedInstrumentOfActiveLicense = isOfflineLicense ?
                        TheLatestExpirationDateOfOfflineLicenseOfConnectedInstrument :
                        TheLatestExpirationDateOfOnlineLicenseOfConnectedInstrument;
                }
                else if ((HasExpiredOfflineLicenseOfConnectedInstrumentButWithinGracePeriod && isOfflineLicense) ||
                    (HasExpiredOnlineLicenseOfConnectedInstrumentButWithinGracePeriod && !isOfflineLicense))
                {
                    status.LicenseStatusOfConnectedInstrument = LicenseStatus.ExpiredLicenseButWithinGracePeriod;
                    status.ExpirationDateOfConnectedInstrumentWithInGracePeriod = isOfflineLicense ?
                        TheLatestExpirationDateOfOfflineLicenseOfConnectedInstrument :
                        TheLatestExpirationDateOfOnlineLicenseOfConnectedInstrument;
                }
                else if ((HasExpiredOfflineLicenseOfConnectedInstrumentButOutOfGracePeriod && isOfflineLicense) ||
                    (HasExpiredOnlineLicenseOfConnectedInstrumentButOutOfGracePeriod && !isOfflineLicense))
                {
                    status.LicenseStatusOfConnectedInstrument = LicenseStatus.ExpiredLicenseAndOutOfGracePeriod;
                    status.ExpirationDateOfConnectedInstrumentOutOfGracePeriod = isOfflineLicense ?
                        TheLatestExpirationDateOfOfflineLicenseOfConnectedInstrument :
                        TheLatestExpirationDateOfOnlineLicenseOfConnectedInstrument;
                }
                else
                {
                    status.LicenseStatusOfConnectedInstrument = LicenseStatus.NoLicense;
                }
            }

            // Evaluated regardless of connection state, so a general software licence is reported
            // even with no instrument attached.
            if ((HasActiveOfflineLicenseWithoutConnectedInstrument && isOfflineLicense) ||
                (HasActiveOnlineLicenseWithoutConnectedInstrument && !isOfflineLicense))
            {
                status.LicenseStatusWithoutConnectedInstrument = LicenseStatus.ActiveLicense;
                status.ExpirationDateWithoutConnectedInstrumentOfActiveLicense = isOfflineLicense ?
                    TheLatestExpirationDateOfOfflineLicenseWithoutConnectedInstrument :
                    TheLatestExpirationDateOfOnlineLicenseWithoutConnectedInstrument;
            }
            else if ((HasExpiredOfflineLicenseWithoutConnectedInstrumentButWithinGracePeriod && isOfflineLicense) ||
                (HasExpiredOnlineLicenseWithoutConnectedInstrumentButWithinGracePeriod && !isOfflineLicense))
            {
                status.LicenseStatusWithoutConnectedInstrument = LicenseStatus.ExpiredLicenseButWithinGracePeriod;
                status.ExpirationDateWithoutConnectedInstrumentWithInGracePeriod = isOfflineLicense ?
                    TheLatestExpirationDateOfOfflineLicenseWithoutConnectedInstrument :
                    TheLatestExpirationDateOfOnlineLicenseWithoutConnectedInstrument;
            }
            else if ((HasExpiredOfflineLicenseWithoutConnectedInstrumentButOutOfGracePeriod && isOfflineLicense) ||
                (HasExpiredOnlineLicenseWithoutConnectedInstrumentButOutOfGracePeriod && !isOfflineLicense))
            {
                status.LicenseStatusWithoutConnectedInstrument = LicenseStatus.ExpiredLicenseAndOutOfGracePeriod;
                status.ExpirationDateWithoutConnectedInstrumentOutOfGracePeriod = isOfflineLicense ?
                    TheLatestExpirationDateOfOfflineLicenseWithoutConnectedInstrument :
                    TheLatestExpirationDateOfOnlineLicenseWithoutConnectedInstrument;
            }
            else
            {
                status.LicenseStatusWithoutConnectedInstrument = LicenseStatus.NoLicense;
            }

            return status;
        }

        // Gets General Offline License Status.
        public LicenseStatusInformation GetGeneralOfflineLicenseStatus()
        {
            return GetGeneralLicenseStatus(isOfflineLicense: true);
        }

        // Gets General Online License Status.
        public LicenseStatusInformation GetGeneralOnlineLicenseStatus()
        {
            return GetGeneralLicenseStatus(isOfflineLicense: false);
        }

        // Gets General Offline License Status.
        public LicenseStatusInformation CurrentGeneralOfflineLicenseStatus
        {
            get
            {
                return GetGeneralOfflineLicenseStatus();
            }
        }

        // Gets General Online License Status.
        public LicenseStatusInformation CurrentGeneralOnlineLicenseStatus
        {
            get
            {
                return GetGeneralOnlineLicenseStatus();
            }
        }

        public LicenseStatusInformation CheckLicenseStatus(
            bool isForConnectedInstrument,
            string featureInformation,
            bool allowOutOfGracePeriod,
            string featureLimitationsInformationWhenOutOfGracePeriod,
            bool allowWithinGracePeriod,
            out bool needsToDisableFeature)
        {
            // This always uses the offline status, whatever the online state is.
            var status = GetGeneralOfflineLicenseStatus();
            string expiredInformation = string.Empty;

            // baseCondition is false only for an active licence. In that case no dialog is shown,
            // whatever the allow flags are.
            bool baseCondition =
                isForConnectedInstrument ?
                (status.NoLicenseOfConnectedInstrument ||
                    status.ExpiredAndOutOfGracePeriodOfConnectedInstrument ||
                    status.ExpiredWithinGracePeriodOfConnectedInstrument) :
                (status.NoLicenseWithoutConnectedInstrument ||
                    status.ExpiredAndOutOfGracePeriodWithoutConnectedInstrument ||
                    status.ExpiredWithinGracePeriodWithoutConnectedInstrument);

            // No licence always disables the feature. Expired states disable it only when the
            // matching allow flag is false.
            needsToDisableFeature = isForConnectedInstrument ?
                (status.NoLicenseOfConnectedInstrument ||
                (!allowOutOfGracePeriod && status.ExpiredAndOutOfGracePeriodOfConnectedInstrument) ||
                (!allowWithinGracePeriod && status.ExpiredWithinGracePeriodOfConnectedInstrument)) :
                (status.NoLicenseWithoutConnectedInstrument ||
                (!allowOutOfGracePeriod && status.ExpiredAndOutOfGracePeriodWithoutConnectedInstrument) ||
                (!allowWithinGracePeriod && status.ExpiredWithinGracePeriodWithoutConnectedInstrument));

            // A missing limitations text gets a generic sentence. A supplied text gets a trailing
            // full stop appended.
            if (string.IsNullOrWhiteSpace(featureLimitationsInformationWhenOutOfGracePeriod))
            {
                featureLimitationsInformationWhenOutOfGracePeriod = "Some features will be disabled.";
            }
            else
            {
                featureLimitationsInformationWhenOutOfGracePeriod = $"{featureLimitationsInformationWhenOutOfGracePeriod}.";
            }

            bool expiredWithinGracePeriod =
                isForConnectedInstrument ?
                status.ExpiredWithinGracePeriodOfConnectedInstrument :
                status.ExpiredWithinGracePeriodWithoutConnectedInstrument;

            bool expiredOutOfGracePeriod =
                isForConnectedInstrument ?
                status.ExpiredAndOutOfGracePeriodOfConnectedInstrument :
                status.ExpiredAndOutOfGracePeriodWithoutConnectedInstrument;

            MessageBoxImage messageBoxImage = MessageBoxImage.Error;
            // Disabling takes precedence over both grace messages, so an expired licence whose
            // allow flag is false shows the error text.
            if (needsToDisableFeature)
            {
                expiredInformation =
                    $"There is no active license on this computer. {featureInformation} is disabled." +
                    $"\n\n" +
                    $"Do you want to apply for a license now?";
                messageBoxImage = MessageBoxImage.Error;
            }
            else if (expiredOutOfGracePeriod)
            {
                expiredInformation =
                    $"There is no active license on this computer. {featureLimitationsInformationWhenOutOfGracePeriod}" +
                    $"\n\n" +
                    $"Do you want to apply for a license now?";
                messageBoxImage = MessageBoxImage.Warning;
            }
            else if (expiredWithinGracePeriod)
            {
                var expirationDateValue = isForConnectedInstrument ?
                    status.ExpirationDateOfConnectedInstrumentWithInGracePeriod :
                    status.ExpirationDateWithoutConnectedInstrumentWithInGracePeriod;
                // The shown cut-off is the expiration date plus 30 days. For example, a licence
                // that expired on day 0 is reported as limited after day 30.
                var disabledDate = expirationDateValue.AddDays(30);

                expiredInformation =
                    $"The license has expired on {SystemTools.LogDate_DT(expirationDateValue)}. {featureInformation} will be disabled or limited after {SystemTools.LogDate_DT(disabledDate)}." +
                    $"\n\n" +
                    $"Do you want to apply for a license now?";
                messageBoxImage = MessageBoxImage.Warning;
            }

            // Yes is the default button. Answering Yes opens the registration view. The status is
            // returned either way, and needsToDisableFeature is already set.
            if (baseCondition && MessageBox.Show(CurrentMainWindow, expiredInformation, "No Active License",
            MessageBoxButton.YesNo, messageBoxImage, MessageBoxResult.Yes) == MessageBoxResult.Yes)
            {
                App.GetService<RegisterSoftwareAndInstrumentView>().ShowAndRegisterEvteRiaAndInstrument(CurrentTheme);
            }

            return status;
        }

        public void SafeGloballyNotifyLicenseStatusChanged()
        {
            // Invoke runs the refresh synchronously on the UI thread, so callers on worker threads
            // may use this. During shutdown, when Application.Current is null, nothing happens.
            Application.Current?.Dispatcher.Invoke(() =>
            {
                GloballyNotifyLicenseStatusChanged();
            });
        }

        private void GloballyNotifyLicenseStatusChanged()
        {
            // Worksheet editors are refreshed without reloading samples or saving. The furnace is
            // fully refreshed so licence-gated parts update.
            NotifyAllOpenedWorksheetEditors(notifyShowHideSampleNameToolTip: false, notifyCustomPrefixListOfSampleName: false, notifyLicenseChangeStatus: true);
            NotifyPropertiesChanged();
            CurrentMainWindowViewModel?.NotifyPropertiesChanged();
            App.GetService<SampleRowPeaksWithEvteRiaChartForWPFView>().SafeSwitchFeaturesWithLicenseStatus();
        }

        // Gets a value indicating whether this button can be Enabled.
        public bool EnableForActiveLicenseOrWithinGracePeriod_WithoutConnectedInstrument
        {
            get
            {
                // Uses the offline status through the default argument. Enabled means active or
                // expired but within the grace period.
                var status = GetGeneralLicenseStatus();

                return
                    status.ActiveLicenseWithoutConnectedInstrument ||
                    status.ExpiredWithinGracePeriodWithoutConnectedInstrument;
            }
        }

        // Gets a value indicating whether this button can be Enabled.
        public bool EnableForActiveLicenseOrWithinGracePeriod_OfConnectedInstrument
        {
            get
            {
                var status = GetGeneralLicenseStatus();

                return
                    status.ActiveLicenseOfConnectedInstrument ||
                    status.ExpiredWithinGracePeriodOfConnectedInstrument;
            }
        }

        public string CarrierGasMenuOn5Min
        {
            get
            {
                // Legacy 2600 and 2600 HMI instruments get the V4 menu text. Every other
                // instrument, including when none is recognised, gets the V11 text.
                if (!IsCurrentInstrumentLegacy2600Or2600HMI)
                {
                    return lang.Menu_System_CarrierGasV11_On5min;
                }
                else
                {
                    return lang.Menu_System_CarrierGasV4_On5min;
                }
            }
        }

        public string CarrierGasMenuOn15Min
        {
            get
            {
                if (!IsCurrentInstrumentLegacy2600Or2600HMI)
                {
                    return lang.Menu_System_CarrierGasV11_On15min;
                }
                else
                {
                    return lang.Menu_System_CarrierGasV4_On15min;
                }
            }
        }

        public string CarrierGasMenuOn45Min
        {
            get
            {
                if (!IsCurrentInstrumentLegacy2600Or2600HMI)
                {
                    return lang.Menu_System_CarrierGasV11_On45min;
                }
                else
                {
                    return lang.Menu_System_CarrierGasV4_On45min;
                }
            }
        }

        public string OnlineDetailedStatus
        {
            get
            {
                StringBuilder statusBuilder = new();

                // A serial number is shown only for a connected 2600 or 2700. Any other case shows
                // the offline text.
                if (CurrentDevice is not null && CurrentDevice.IsInstrumentConnected() && (CurrentDevice.IsDevice2600 || CurrentDevice.IsDevice2700))
                {
                    statusBuilder.Append($"{CurrentDevice.CurrentDeviceTypeIdentity.GetFriendlyName()} - ");
                    statusBuilder.Append("Online SN:");
                    statusBuilder.Append(CurrentDevice.SerialNumber);
                }
                else
                {
                    statusBuilder.Append(OfflineDetailedStatus);
                }

                return statusBuilder.ToString();
            }
        }

        public static string OfflineDetailedStatus => "Instrument Offline";

        private static readonly object _busyIndicatorLockObj = new();
        /// <summary>
        /// The queue works as a shared counter. Each true call adds an entry and each false call
        /// removes one, so the indicator stays up until every busy caller has finished. A false
        /// call on an empty queue does nothing.
        /// </summary>
        private static readonly ConcurrentQueue<bool> busyIndicatorQueue = [];

        public static void SetWorksheetLoadingBusyIndicator(bool isBusy)
        {
            // Without a MainWindow the call is ignored entirely and nothing is counted.
            if (CurrentMainWindowStatic is MainWindow mainWindow)
            {
                // The lock makes the count change and the IsEmpty check one step, so two callers
                // cannot leave the indicator in the wrong state.
                lock (_busyIndicatorLockObj)
                {
                    if (isBusy)
                    {
                        busyIndicatorQueue.Enqueue(true);
                    }
                    else
                    {
                        busyIndicatorQueue.TryDequeue(out _);
                    }

                    mainWindow.SetBusyIndicator(!busyIndicatorQueue.IsEmpty, Syncfusion.Windows.Controls.Notification.AnimationTypes.Up, "Loading...");
                }
            }
        }

        public static void SetAutosamplerSettingBusyIndicator(bool isBusy)
        {
            if (CurrentMainWindowStatic is MainWindow mainWindow)
            {
                lock (_busyIndicatorLockObj)
                {
                    if (isBusy)
                    {
                        busyIndicatorQueue.Enqueue(true);
                    }
                    else
                    {
                        busyIndicatorQueue.TryDequeue(out _);
                    }

                    // This shares the queue with worksheet loading. Whichever caller changes the
                    // count last sets the animation and text.
                    mainWindow.SetBusyIndicator(!busyIndicatorQueue.IsEmpty, Syncfusion.Windows.Controls.Notification.AnimationTypes.AntiClockWise, "Setting Autosampler...");
                }
            }
        }

        public static RunningWorksheetControlPage CurrentControlPageOfRunningWorksheet { get; private set; }

        public bool IsAnyWorksheetRunning => CurrentControlPageOfRunningWorksheet.IsRunning;

        public bool IsWorksheetNotRunning => !IsAnyWorksheetRunning;

        // For the ComboBox of observable preset sample names.
        public static string PresetNameBlank { get; } = "[Blank]";

        public static int PresetSampleNameCount
        {
            get
            {
                // The shortest of the three lists bounds any index that is valid for all of them.
                // Each currently has 9 entries, so this is 9.
                return Math.Min(
                    Math.Min(
                        PresetSampleNamesFor_2700.Count,
                        PresetSampleNamesFor_2600_Gas.Count),
                    PresetSampleNamesFor_2600_Liquid.Count);
            }
        }

        /// <summary>
        /// Expression-bodied, so every access builds a new list. Changes made by a caller are not
        /// seen by later readers. The first entry is always PresetNameBlank.
        /// </summary>
        public static List<string> PresetSampleNamesFor_2700 =>
        [
            PresetNameBlank,
            "Clean",
            "CalBlank",
            "Std_0.02ng/L",
            "Std_0.05ng/L",
            "Std_0.1ng/L",
            "Std_0.5ng/L",
            "Std_2ng/L",
            "Std_4ng/L",
        ];

        public static List<string> PresetSampleNamesFor_2600_Gas =>
        [
            PresetNameBlank,
            "Clean",
            "CalBlank",
            "Std_5μL",
            "Std_10μL",
            "Std_25μL",
            "Std_50μL",
            "Std_100μL",
            "Std_200μL",
        ];

        public static List<string> PresetSampleNamesFor_2600_Liquid =>
        [
            PresetNameBlank,
            "Clean",
            "CalBlank",
            "Std_0.5ng/L",
            "Std_1ng/L",
            "Std_5ng/L",
            "Std_25ng/L",
            "Std_100ng/L",
            "Std_200ng/L"
        ];

        private static WorksheetColumnHeaderHideShowSettings _CurrentWorksheetColumnHeaderHideShowSettings
        {
            get
            {
                // Every read goes to the registry and every set writes it, with no caching in this
                // class.
                return AppTools.GetWorksheetColumnsHideShowFromRegistry();
            }

            set
            {
                AppTools.SaveWorksheetColumnsHideShowSettingsToRegistry(value);
            }
        }

        public static WorksheetColumnHeaderHideShowSettings CurrentWorksheetColumnHeaderHideShowSettings
        {
            get { return _CurrentWorksheetColumnHeaderHideShowSettings; }
            set { _CurrentWorksheetColumnHeaderHideShowSettings = value; }
        }
    }
}
