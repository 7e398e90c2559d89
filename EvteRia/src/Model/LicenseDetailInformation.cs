/*
 * Parses a license key string into its details and derives a status from them. ParseLicenseString
 * passes the text to AppTools.ParseLicenseKey; if that yields information, its fields are copied,
 * otherwise every field is reset and LicenseString is cleared, so an unparsable key looks the same
 * as no license. LicenseStatus checks emptiness first, then expiry against the system clock, then
 * the grace period. LicenseEntryForJson is a separate pair of a UID and license text.
 */
using EvteRia.Utilities;

using WelmeTia.Utilities;

using static WelmeTia.Devices.Types;

namespace EvteRia.Model
{

    public class LicenseDetailInformation
    {
        /// <summary>
        /// Outside code must supply a license string to create an instance.
        /// </summary>
        private LicenseDetailInformation() { }

        public LicenseDetailInformation(string license)
        {
            ParseLicenseString(license);
        }

        /// <summary>
        /// May be called again on an existing instance; each call overwrites every field, on
        /// success and on failure.
        /// </summary>
        public void ParseLicenseString(string license)
        {
            LicenseString = license;
            AppTools.ParseLicenseKey(license, out LicenseRequiredInformation? licenseRequiredInformation, out DateTimeOffset issueTimeStamp);

            if (licenseRequiredInformation != null)
            {
                ExpirationDate = licenseRequiredInformation.ExpirationDate;
                SerialNumber = licenseRequiredInformation.SerialNumber;
                DeviceTypeIdentity = licenseRequiredInformation.DeviceTypeIdentity;
                UniqueHardwareIdOrUserIdString = licenseRequiredInformation.UniqueHardwareIdOrUserIdString;
                IsOfflineLicense = licenseRequiredInformation.IsOfflineLicense;
                IssueTimeStamp = issueTimeStamp;
            }
            else
            {
                // Clearing the text makes IsEmpty true, so a non-empty but unparsable input
                // reports NoLicense.
                LicenseString = string.Empty;

                SerialNumber = string.Empty;
                DeviceTypeIdentity = default;
                UniqueHardwareIdOrUserIdString = string.Empty;
                ExpirationDate = DateTime.MinValue;

                // Matches the property initializers, so a failed parse restores the same state as
                // a fresh object.
                IsOfflineLicense = true;
                IssueTimeStamp = DateTimeOffset.MinValue;
            }
        }

        public bool IsEmpty { get { return string.IsNullOrEmpty(LicenseString); } }

        /// <summary>
        /// Only expiration, serial number and device type are compared; license text, hardware or
        /// user id, offline flag and issue time are ignored, so two different keys can be equal.
        /// </summary>
        public bool IsEqualTo(LicenseDetailInformation? other)
        {
            if (other == null)
            {
                return false;
            }

            return ExpirationDate == other.ExpirationDate &&
                   SerialNumber == other.SerialNumber &&
                   DeviceTypeIdentity == other.DeviceTypeIdentity;
        }
        
        public string LicenseString { get; private set; } = string.Empty;

        public DateTime ExpirationDate { get; private set; } = DateTime.MinValue;

        public DeviceTypeIdentity DeviceTypeIdentity { get; private set; } = default;

        public string SerialNumber { get; private set; } = string.Empty;

        public string UniqueHardwareIdOrUserIdString { get; private set; } = string.Empty;

        public bool IsOfflineLicense { get; private set; } = true;

        public DateTimeOffset IssueTimeStamp { get; private set; } = DateTimeOffset.MinValue;

        /// <summary>
        /// MinValue marks a missing date and is shown as an empty string.
        /// </summary>
        public string ExpirationDateString { get { return ExpirationDate == DateTime.MinValue ? string.Empty : SystemTools.LogDate_DT(ExpirationDate); } }

        public string DeviceTypeIdentityString { get { return DeviceTypeIdentity.GetFriendlyName(); } }

        /// <summary>
        /// Evaluated against the system clock on every read, so the result can change while the
        /// object stays the same.
        /// </summary>
        public bool IsExpiredButWithinGracePeriod { get { return AppTools.IsExpirationDateWithinGracePeriod(ExpirationDate, TimeProvider.System); } }

        public bool IsExpired { get { return AppTools.IsLicenseDateExpired(ExpirationDate, TimeProvider.System); } }

        /// <summary>
        /// Emptiness is checked first, so a missing license yields NoLicense whatever the expiry
        /// helpers say about its MinValue date.
        /// </summary>
        public LicenseTypes.LicenseStatus LicenseStatus
        {
            get
            {
                if (IsEmpty)
                {
                    return LicenseTypes.LicenseStatus.NoLicense;
                }

                if (IsExpired)
                {
                    // The grace period is consulted only once the license counts as expired.
                    return IsExpiredButWithinGracePeriod ? LicenseTypes.LicenseStatus.ExpiredLicenseButWithinGracePeriod : LicenseTypes.LicenseStatus.ExpiredLicenseAndOutOfGracePeriod;
                }

                return LicenseTypes.LicenseStatus.ActiveLicense;
            }
        }

        public string LicenseStatusString
        {
            get { return LicenseStatus.GetFriendlyName(); }
        }
    }


    public class LicenseEntryForJson
    {
        public string UID { get; set; } = string.Empty;
        public string License { get; set; } = string.Empty;
    }
}
