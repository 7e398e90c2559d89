/*
 * Supplies the worksheet print preview title, read from lang on every get.
 */
namespace EvteRia.Localization
{
    public class LocalizationWorksheetPrintPreviewView : BaseLocalization
    {
        public static string Title { get { return lang.WorksheetPrintPreviewView_Title;} }
    }
}
