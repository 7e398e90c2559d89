/*
 * Holds the decoded fields of a license, with serial number and device type kept together in one
 * combined string. SerialNumber and DeviceTypeIdentity each reparse that string through
 * AppTools.ParseInstrumentSerialNumberAndTypeIdentity on every read, giving an empty string or
 * default when it does not parse. Changing InstrumentSerialNumberAndTypeIdentity therefore changes
 * both derived values.
 */
using EvteRia.Utilities;

using static WelmeTia.Devices.Types;

namespace EvteRia.Model
{
    public class LicenseRequiredInformation
    {
        public LicenseRequiredInformation(bool isOfflineLicense, string uniqueIDString, string instrumentSerialNumberAndTypeIdentity, DateTime expirationDate)
        {
            IsOfflineLicense = isOfflineLicense;
            UniqueHardwareIdOrUserIdString = uniqueIDString;
            InstrumentSerialNumberAndTypeIdentity = instrumentSerialNumberAndTypeIdentity;
            ExpirationDate = expirationDate;
        }

        public bool IsOfflineLicense { get; set; }
        public string UniqueHardwareIdOrUserIdString { get; set; }
        
        public string InstrumentSerialNumberAndTypeIdentity { get; set; }

        public DateTime ExpirationDate { get; set; }

        public string SerialNumber
        {
            get
            {
                return AppTools.ParseInstrumentSerialNumberAndTypeIdentity(InstrumentSerialNumberAndTypeIdentity, out string ssn, out _) ? ssn : string.Empty;
            }
        }

        public DeviceTypeIdentity DeviceTypeIdentity
        {
            get
            {
                // A failed parse returns default, the same value LicenseDetailInformation uses
                // when a key cannot be read.
                return AppTools.ParseInstrumentSerialNumberAndTypeIdentity(InstrumentSerialNumberAndTypeIdentity, out _, out DeviceTypeIdentity deviceTypeIdentity) ? deviceTypeIdentity : default;
            }
        }
    }
}
