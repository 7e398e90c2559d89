/*
 * Supplies the placeholder strings shown in the debug panels. Each static getter reads its lang
 * entry on every access and keeps no copy.
 */
namespace EvteRia.Localization
{
    public class LocalizationDebug : BaseLocalization
    {
        public static string SpreadsheetPanelPlaceHolder
        {
            get
            {
                return lang.Debug_SpreadsheetPanelPlaceHolder;
            }
        }

        /// <summary>
        /// Reads Debug_TasksPanePlaceHolder, spelled Pane, so a search for the property name will
        /// not find the key.
        /// </summary>
        public static string TasksPanelPlaceHolder
        {
            get
            {
                return lang.Debug_TasksPanePlaceHolder;
            }
        }

        public static string TraceInformationPanelPlaceHolder
        {
            get
            {
                return lang.Debug_TraceInformationPanelPlaceHolder;
            }
        }

        public static string ChartingPanelOnePlaceHolder
        {
            get
            {
                return lang.Debug_ChartingPanelOnePlaceHolder;
            }
        }

        public static string ChartingPanelTwoPlaceHolder
        {
            get
            {
                return lang.Debug_ChartingPanelOnePlaceHolder;
            }
        }

        public static string SystemStatusPanelPlaceHolder
        {
            get
            {
                return lang.Debug_SystemStatusPanelPlaceHolder;
            }
        }

        public static string SpreadsheetDetailsPanelPlaceHolder
        {
            get
            {
                return lang.Debug_SpreadsheetDetailsPanelPlaceHolder;
            }
        }
    }
}
