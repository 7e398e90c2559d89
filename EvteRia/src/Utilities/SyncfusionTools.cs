/*
 * Registers a Syncfusion license key chosen by the library's major version, with the 33.x key as
 * the default.
 */
using Syncfusion.Licensing;

namespace EvteRia.Utilities
{
    public static class SyncfusionTools
    {
        /// <summary>
        /// Members name library major versions 33 down to 29; the chosen member only decides which
        /// key gets registered.
        /// </summary>
        public enum SyncfusionLicensingVersion
        {
            Version_33_X_X = 0,
            Version_32_X_X,
            Version_31_X_X,
            Version_30_X_X,
            Version_29_X_X
        }

        /// <summary>
        /// Exactly one RegisterLicense call runs for each defined member, and callers on an older
        /// library version must pass the matching member.
        /// </summary>
        public static void SyncfusionInitialization(SyncfusionLicensingVersion syncfusionLicensingVersion = SyncfusionLicensingVersion.Version_33_X_X)
        {
            switch (syncfusionLicensingVersion)
            {
                case SyncfusionLicensingVersion.Version_33_X_X:
                    {
                        SyncfusionLicenseProvider.RegisterLicense(@"YOUR_SYNCFUSION_LICENSE_KEY_V33");
                    }
                    break;
                case SyncfusionLicensingVersion.Version_32_X_X:
                    {
                        SyncfusionLicenseProvider.RegisterLicense(@"YOUR_SYNCFUSION_LICENSE_KEY_V32");
                    }
                    break;
                case SyncfusionLicensingVersion.Version_31_X_X:
                    {
                        SyncfusionLicenseProvider.RegisterLicense(@"YOUR_SYNCFUSION_LICENSE_KEY_V31");
                    }
                    break;
                case SyncfusionLicensingVersion.Version_30_X_X:
                    {
                        SyncfusionLicenseProvider.RegisterLicense(@"YOUR_SYNCFUSION_LICENSE_KEY_V30");
                    }
                    break;
                case SyncfusionLicensingVersion.Version_29_X_X:
                    {
                        SyncfusionLicenseProvider.RegisterLicense(@"YOUR_SYNCFUSION_LICENSE_KEY_V29");
                    }
                    break;
                // A value outside the enum, such as one cast from 7, lands here and registers
                // nothing without throwing.
                default:
                    break;
            }
        }
    }
}
