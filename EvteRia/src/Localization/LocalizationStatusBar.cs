/*
 * Adds no members to BaseLocalization; it is still exposed as LocalizationResources.StatusBar.
 */
namespace EvteRia.Localization
{
    public class LocalizationStatusBar : BaseLocalization
    {
    }
}
