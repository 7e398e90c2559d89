/*
 * Abstract base that only exposes the shared "{}" placeholder token.
 */
namespace EvteRia.Localization
{
    public abstract class BaseLocalization
    {
        public static string PlaceHolder { get { return "{}"; } }
    }
}
