/*
 * Supplies the run worksheet dialog's texts, fetched from lang on every read: title, first and
 * last row labels, clean and sample ETF labels, two group boxes, the override ETF and flush check
 * boxes, and the run button.
 */
namespace EvteRia.Localization
{
    public class LocalizationStartRunWorksheetView : BaseLocalization
    {
        public static string Title { get { return lang.StartRunWorksheetView_Title; } }

        public static string LabelFirstRow { get { return lang.StartRunWorksheetView_LabelFirstRow; } }

        public static string LabelLastRow { get { return lang.StartRunWorksheetView_LabelLastRow; } }

        public static string LabelCleanETF { get { return lang.StartRunWorksheetView_LabelCleanETF; } }

        public static string LabelSampleETF { get { return lang.StartRunWorksheetView_LabelSampleETF; } }

        public static string GroupBoxSelectETF { get { return lang.StartRunWorksheetView_GroupBoxSelectETF; } }

        public static string GroupBoxRunWorksheet { get { return lang.StartRunWorksheetView_GroupBoxRunWorksheet; } }

        public static string CheckBoxOverrideETF { get { return lang.StartRunWorksheetView_CheckBoxOverrideETF; } }

        /// <summary>
        /// Bindings use CheckBoxEnableFlush, while its key carries the longer name ending in
        /// EnableFlushTrigger.
        /// </summary>
        public static string CheckBoxEnableFlush { get { return lang.StartRunWorksheetView_CheckBoxEnableFlushTrigger; } }

        public static string ButtonRun { get { return lang.StartRunWorksheetView_ButtonRun; } }
    }
}
