/*
 * Holds two parallel license snapshots: one for when no instrument is connected and one for the
 * connected instrument. Each has a status value and three expiration dates, and the connected side
 * also has a serial number. The boolean properties each compare one side's status with a single
 * LicenseTypes.LicenseStatus member. The two latest-date properties reduce one side's three dates
 * to the greatest. Every value is settable and nothing is cached, so the derived properties always
 * reflect the current property values rather than those passed at construction.
 */
using System;

namespace EvteRia.Model
{
    /// <summary>
    /// A structure represents the status information of the license for the current instrument.
    /// </summary>
    public class LicenseStatusInformation
    {
        /// <summary>
        /// Arguments come in a fixed order: status, then the out-of-grace, within-grace and
        /// valid-license dates for the side without an instrument, then the same four for the
        /// connected instrument, then the serial number. The two valid-license arguments fill the
        /// properties named OfActiveLicense.
        /// </summary>
        public LicenseStatusInformation(LicenseTypes.LicenseStatus licenseStatusWithoutConnectedInstrument,
            DateTime expirationDateWithoutConnectedInstrumentOutOfGracePeriod,
            DateTime expirationDateWithoutConnectedInstrumentWithInGracePeriod,
            DateTime expirationDateWithoutConnectedInstrumentOfValidLicense,
            LicenseTypes.LicenseStatus licenseStatusOfConnectedInstrument,
            DateTime expirationDateOfConnectedInstrumentOutOfGracePeriod,
            DateTime expirationDateOfConnectedInstrumentWithInGracePeriod,
            DateTime expirationDateOfConnectedInstrumentOfValidLicense,
            string serialNumberOfConnectedInstrument)
        {
            LicenseStatusWithoutConnectedInstrument = licenseStatusWithoutConnectedInstrument;
            ExpirationDateWithoutConnectedInstrumentOutOfGracePeriod = expirationDateWithoutConnectedInstrumentOutOfGracePeriod;
            ExpirationDateWithoutConnectedInstrumentWithInGracePeriod = expirationDateWithoutConnectedInstrumentWithInGracePeriod;
            ExpirationDateWithoutConnectedInstrumentOfActiveLicense = expirationDateWithoutConnectedInstrumentOfValidLicense;
            LicenseStatusOfConnectedInstrument = licenseStatusOfConnectedInstrument;
            ExpirationDateOfConnectedInstrumentOutOfGracePeriod = expirationDateOfConnectedInstrumentOutOfGracePeriod;
            ExpirationDateOfConnectedInstrumentWithInGracePeriod = expirationDateOfConnectedInstrumentWithInGracePeriod;
            ExpirationDateOfConnectedInstrumentOfActiveLicense = expirationDateOfConnectedInstrumentOfValidLicense;
            SerialNumberOfConnectedInstrument = serialNumberOfConnectedInstrument;
        }

        public LicenseTypes.LicenseStatus LicenseStatusWithoutConnectedInstrument { get; set; }
        public DateTime ExpirationDateWithoutConnectedInstrumentOutOfGracePeriod { get; set; }
        public DateTime ExpirationDateWithoutConnectedInstrumentWithInGracePeriod { get; set; }
        public DateTime ExpirationDateWithoutConnectedInstrumentOfActiveLicense { get; set; }
        public LicenseTypes.LicenseStatus LicenseStatusOfConnectedInstrument { get; set; }
        public DateTime ExpirationDateOfConnectedInstrumentOutOfGracePeriod { get; set; }
        public DateTime ExpirationDateOfConnectedInstrumentWithInGracePeriod { get; set; }
        public DateTime ExpirationDateOfConnectedInstrumentOfActiveLicense { get; set; }
        public string SerialNumberOfConnectedInstrument { get; set; }

        /// <summary>
        /// Builds the default state: both sides NoLicense, every date DateTime.MinValue and a null
        /// serial number. As a result, both NoLicense flags are true and both latest-date
        /// properties return MinValue.
        /// </summary>
        public static LicenseStatusInformation CreateEmpty()
        {
            return new LicenseStatusInformation(LicenseTypes.LicenseStatus.NoLicense, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue,
                LicenseTypes.LicenseStatus.NoLicense, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, null);
        }

        /// <summary>
        /// Running maximum of the three dates, starting from DateTime.MinValue. For example, if the
        /// within-grace date is later than both others, it is the one returned. If all three are
        /// MinValue, the strict comparisons never fire and MinValue comes back. On a tie the value
        /// checked first is kept, which is the same date anyway.
        /// </summary>
        public DateTime TheLatestExpirationDateWithoutConnectedInstrument
        {
            get
            {
                var latestExpirationDate = DateTime.MinValue;

                if (ExpirationDateWithoutConnectedInstrumentOutOfGracePeriod > latestExpirationDate)
                {
                    latestExpirationDate = ExpirationDateWithoutConnectedInstrumentOutOfGracePeriod;
                }
                if (ExpirationDateWithoutConnectedInstrumentWithInGracePeriod > latestExpirationDate)
                {
                    latestExpirationDate = ExpirationDateWithoutConnectedInstrumentWithInGracePeriod;
                }
                if (ExpirationDateWithoutConnectedInstrumentOfActiveLicense > latestExpirationDate)
                {
                    latestExpirationDate = ExpirationDateWithoutConnectedInstrumentOfActiveLicense;
                }

                return latestExpirationDate;
            }
        }

        /// <summary>
        /// Same running maximum as TheLatestExpirationDateWithoutConnectedInstrument, taken over
        /// the connected instrument's three dates.
        /// </summary>
        public DateTime TheLatestExpirationDateOfConnectedInstrument
        {
            get
            {
                var latestExpirationDate = DateTime.MinValue;

                if (ExpirationDateOfConnectedInstrumentOutOfGracePeriod > latestExpirationDate)
                {
                    latestExpirationDate = ExpirationDateOfConnectedInstrumentOutOfGracePeriod;
                }
                if (ExpirationDateOfConnectedInstrumentWithInGracePeriod > latestExpirationDate)
                {
                    latestExpirationDate = ExpirationDateOfConnectedInstrumentWithInGracePeriod;
                }
                if (ExpirationDateOfConnectedInstrumentOfActiveLicense > latestExpirationDate)
                {
                    latestExpirationDate = ExpirationDateOfConnectedInstrumentOfActiveLicense;
                }

                return latestExpirationDate;
            }
        }

        /// <summary>
        /// Each flag is true for exactly one status value. So on a given side, when the status is
        /// one of the four defined members, exactly one of the NoLicense,
        /// ExpiredAndOutOfGracePeriod, ExpiredWithinGracePeriod and ActiveLicense flags is true.
        /// </summary>
        public bool NoLicenseOfConnectedInstrument
        {
            get
            {
                return LicenseStatusOfConnectedInstrument == LicenseTypes.LicenseStatus.NoLicense;
            }
        }

        public bool ExpiredAndOutOfGracePeriodOfConnectedInstrument
        {
            get
            {
                return LicenseStatusOfConnectedInstrument == LicenseTypes.LicenseStatus.ExpiredLicenseAndOutOfGracePeriod;
            }
        }

        public bool ExpiredWithinGracePeriodOfConnectedInstrument
        {
            get
            {
                return LicenseStatusOfConnectedInstrument == LicenseTypes.LicenseStatus.ExpiredLicenseButWithinGracePeriod;
            }
        }

        public bool NoLicenseWithoutConnectedInstrument
        {
            get
            {
                return LicenseStatusWithoutConnectedInstrument == LicenseTypes.LicenseStatus.NoLicense;
            }
        }

        public bool ExpiredAndOutOfGracePeriodWithoutConnectedInstrument
        {
            get
            {
                return LicenseStatusWithoutConnectedInstrument == LicenseTypes.LicenseStatus.ExpiredLicenseAndOutOfGracePeriod;
            }
        }

        public bool ExpiredWithinGracePeriodWithoutConnectedInstrument
        {
            get
            {
                return LicenseStatusWithoutConnectedInstrument == LicenseTypes.LicenseStatus.ExpiredLicenseButWithinGracePeriod;
            }
        }

        /// <summary>
        /// The active-license checks sit apart from the other flags but follow the same rule: only
        /// ActiveLicense makes them true.
        /// </summary>
        public bool ActiveLicenseOfConnectedInstrument
        {
            get
            {
                return LicenseStatusOfConnectedInstrument == LicenseTypes.LicenseStatus.ActiveLicense;
            }
        }

        public bool ActiveLicenseWithoutConnectedInstrument
        {
            get
            {
                return LicenseStatusWithoutConnectedInstrument == LicenseTypes.LicenseStatus.ActiveLicense;
            }
        }
    }
}
