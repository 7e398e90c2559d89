/*
 * Holds the EEPROM settings window's title, fetched from lang each time it is read.
 */
namespace EvteRia.Localization
{
    public class LocalizationEEPROMSettingsView : BaseLocalization
    {
        public static string Title
        {
            get
            {
                return lang.EEPROMSettingsView_Title;
            }
        }
    }
}
