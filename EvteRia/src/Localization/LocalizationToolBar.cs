/*
 * Supplies the toolbar's texts: stopping a run, opening spreadsheet views, recalculating
 * calibration, three send-to-Excel variants, and the connection area's labels, refresh, connect
 * and disconnect buttons and the external auto sampler check box. Each getter reads lang on every
 * call.
 */
namespace EvteRia.Localization
{
    public class LocalizationToolBar : BaseLocalization
    {
        public static string StopRunFinishCurrentRowAndStop { get { return lang.ToolBar_StopRun_FinishCurrentRowAndStop; } }

        public static string OpenSingleSampleSpreadSheet {get { return lang.ToolBar_OpenSingleSampleSpreadSheet;} }

        public static string OpenSpecialNamesListForThisWorksheet {get { return lang.ToolBar_OpenSpecialNamesListForThisWorksheet;} }

        public static string RecalculateCalibration {get { return lang.ToolBar_RecalculateCalibration;} }

        /// <summary>
        /// The three send-to-Excel entries are rows only, rows with column names, and the complete
        /// header with QC and QA.
        /// </summary>
        public static string SendToExcelRowsOnly {get { return lang.ToolBar_SendToExcelRowsOnly; } }

        public static string SendToExcelRowsWithColumnNames { get { return lang.ToolBar_SendToExcelRowsWithColumnNames; } }

        public static string SendToExcelCompleteHeaderAndQCQA { get { return lang.ToolBar_SendToExcelCompleteHeaderAndQCQA; } }

        public static string LabelComPortsList { get { return lang.ToolBar_Label_ComPortsList;} }

        public static string LabelInstrumentTypeList { get { return lang.ToolBar_Label_InstrumentTypeList; } }

        public static string LabelExternalASComPortsList { get { return lang.ToolBar_Label_ExternalASComPortsList; } }

        public static string ButtonRefreshComPortsList { get { return lang.ToolBar_Button_RefreshComPortsList;} }

        /// <summary>
        /// Connect and Disconnect read shared Constant_ keys rather than ToolBar_ keys, so editing
        /// those texts changes every place that reads the same keys.
        /// </summary>
        public static string ButtonConnect { get { return lang.Constant_Connect; } }

        public static string ButtonDisconnect { get { return lang.Constant_Disconnect; } }

        public static string CheckBoxUseExternalAS { get { return lang.ToolBar_CheckBox_UseExternalASComPortsList; } }
    }
}
