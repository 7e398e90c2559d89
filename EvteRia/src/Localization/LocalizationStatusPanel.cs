/*
 * Supplies the status panel's instrument-not-online text, read from lang on every get.
 */
namespace EvteRia.Localization
{

    public class LocalizationStatusPanel : BaseLocalization
    {
        public static string InstrumentIsNotOnline {get { return lang.StatusPanel_InstrumentIsNotOnline;} }
    }
}
