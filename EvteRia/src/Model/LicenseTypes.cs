/*
 * Defines the four license states as an enum, plus an extension method that maps each state to
 * display text.
 */
namespace EvteRia.Model
{
    /// <summary>
    /// Licensing types and functions to help implement licensing while keeping code clean and readable.
    /// </summary>
    public static class LicenseTypes
    {
        public enum LicenseStatus
        {
            NoLicense,
            ExpiredLicenseAndOutOfGracePeriod,
            ExpiredLicenseButWithinGracePeriod,
            ActiveLicense
        }

        /// <summary>
        /// Being an extension method, it is called as status.GetFriendlyName(). Any value outside
        /// the four members, such as a cast integer, falls to the default text instead of throwing.
        /// </summary>
        public static string GetFriendlyName(this LicenseStatus licenseStatus)
        {
            switch (licenseStatus)
            {
                case LicenseStatus.NoLicense:
                    return "No License";
                case LicenseStatus.ExpiredLicenseAndOutOfGracePeriod:
                    // Both expired-state texts state the grace period as 30 days directly in the
                    // string.
                    return $"Expired License and Out of {30} days Grace Period";
                case LicenseStatus.ExpiredLicenseButWithinGracePeriod:
                    return $"Expired License but Within {30} days Grace Period";
                case LicenseStatus.ActiveLicense:
                    return "Active License";
                default:
                    return "Unknown License Status";
            }
        }
    }
}
