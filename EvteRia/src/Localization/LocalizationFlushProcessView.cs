/*
 * Supplies the flush process window's title and its two interrupt button captions, each read from
 * lang on every access.
 */
namespace EvteRia.Localization
{
    public class LocalizationFlushProcessView : BaseLocalization
    {
        public static string Title
        {
            get
            {
                return lang.FlushProcessView_Title;
            }
        }
        public static string ButtonInterruptFlush
        {
            get
            {
                return lang.FlushProcessView_Button_InterruptFlushProcess;
            }
        }
        /// <summary>
        /// Reads FlushProcessView_Button_InterruptFlushProcessAndSequence; the key says Sequence
        /// where the property name says StopRun.
        /// </summary>
        public static string ButtonInterruptFlushAndStopRun
        {
            get
            {
                return lang.FlushProcessView_Button_InterruptFlushProcessAndSequence;
            }
        }
    }
}
