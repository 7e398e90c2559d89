/*
 * Provides the header captions for the docking manager's panels, each a static getter that reads
 * lang at call time. Placeholder text for panels with similar names sits in LocalizationDebug
 * under separate Debug_* keys, so changing a header does not change a placeholder.
 */
namespace EvteRia.Localization
{
    public class LocalizationDockingManager : BaseLocalization
    {
        public static string TasksPanelHeader
        {
            get
            {
                return lang.DockingManager_TasksPanelHeader;
            }
        }

        public static string SystemStatusPanelHeader
        {
            get
            {
                return lang.DockingManager_SystemStatusPanelHeader;
            }
        }

        public static string TraceInformationPanelHeader
        {
            get
            {
                return lang.DockingManager_TraceInformationPanelHeader;
            }
        }

        public static string SpreadsheetPanelHeader
        {
            get
            {
                return lang.DockingManager_SpreadsheetPanelHeader;
            }
        }

        public static string ChartingPanelOneHeader
        {
            get
            {
                return lang.DockingManager_ChartingPanelOneHeader;
            }
        }
    }
}
