/*
 * Gives the custom name tag window its title, description, input label and watermark text. Each is
 * a static getter that reads lang on every access.
 */
namespace EvteRia.Localization
{
    public class LocalizationChangeCustomNameTagView : BaseLocalization
    {
        public static string Title
        {
            get
            {
                return lang.ChangeCustomNameTagView_Title;
            }
        }

        public static string LabelDescription
        {
            get
            {
                return lang.ChangeCustomNameTagView_Description;
            }
        }

        /// <summary>
        /// The backing key is ChangeCustomNameTagView_LabelWorkstationName, which differs from this
        /// property's name, so search for that key when editing the translation.
        /// </summary>
        public static string LabelInputWorkstationName
        {
            get
            {
                return lang.ChangeCustomNameTagView_LabelWorkstationName;
            }
        }

        public static string WaterMarkOfWorkstationName
        {
            get
            {
                return lang.ChangeCustomNameTagView_WaterMarkOfWorkstationName;
            }
        }
    }
}
