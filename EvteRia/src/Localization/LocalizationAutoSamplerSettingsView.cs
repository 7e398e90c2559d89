/*
 * Supplies the auto-sampler settings window's title and combo box label. Each static getter
 * returns the lang entry current at read time and keeps no copy.
 */
namespace EvteRia.Localization
{
    public class LocalizationAutoSamplerSettingsView : BaseLocalization
    {
        public static string Title
        {
            get
            {
                return lang.AutoSamplerSettingsView_Title;
            }
        }

        public static string AutoSamplerComboBoxLabel
        {
            get
            {
                return lang.AutoSamplerSettingsView_AutoSamplerComboBoxLabel;
            }
        }
    }
}
