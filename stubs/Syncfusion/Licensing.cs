// Stand-in for Syncfusion's licence registration (no registry serves it).
namespace Syncfusion.Licensing;

public static class SyncfusionLicenseProvider
{
    /// <summary>Takes the vendor key the program registers; the stand-in has no use for it.</summary>
    public static void RegisterLicense(string licenseKey)
    {
    }
}
