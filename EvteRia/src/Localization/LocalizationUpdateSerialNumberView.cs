/*
 * Supplies the update serial number dialog's title and the label for its serial number input.
 */
namespace EvteRia.Localization
{
    public class LocalizationUpdateSerialNumberView : BaseLocalization
    {
        public static string Title { get { return lang.UpdateSerialNumberView_Title; } }

        public static string InputSerialNumberLabel { get { return lang.UpdateSerialNumberView_InputSerialNumberLabel;} }
    }
}
