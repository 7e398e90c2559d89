/*
 * Supplies the sequence string output view's title, read from lang on every get.
 */
namespace EvteRia.Localization
{
    public class LocalizationShowSequenceStringOutView : BaseLocalization
    {
        public static string Title { get { return lang.ShowSequenceStringOutView_Title; } }
    }
}
