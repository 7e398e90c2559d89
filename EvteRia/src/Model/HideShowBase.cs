/*
 * Holds string flags: "1" means hide, "0" means show.
 */
namespace EvteRia.Model
{
    public abstract class HideShowBase
    {
        public const string HideString = "1";
        public const string ShowString = "0";
    }
}
