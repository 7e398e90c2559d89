/*
 * Holds the update-check window's title, read from lang on each access rather than stored.
 */
namespace EvteRia.Localization
{
    public class LocalizationCheckForUpdateView : BaseLocalization
    {
        public static string Title
        {
            get
            {
                return lang.CheckForUpdateView_Title;
            }
        }
    }
}
