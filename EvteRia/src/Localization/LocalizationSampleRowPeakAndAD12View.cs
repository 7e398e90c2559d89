/*
 * Supplies one title text from lang; unlike its neighbours it has no base class.
 */
namespace EvteRia.Localization
{
    public class LocalizationSampleRowPeakAndAD12View
    {
        public static string Title { get { return lang.SampleRowPeakAndAD12View_Title; } }
    }
}
