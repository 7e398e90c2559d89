/*
 * Supplies the rack picker window's title, read from lang each time it is accessed rather than
 * stored here.
 */
namespace EvteRia.Localization
{
    public class LocalizationAutoSamplerRackPickerView
    {
        public static string Title
        {
            get
            {
                return lang.AutoSamplerRackPickerView_Title;
            }
        }
    }
}
