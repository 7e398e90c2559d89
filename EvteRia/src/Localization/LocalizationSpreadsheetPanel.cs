/*
 * Supplies the spreadsheet panel's localized texts: the worksheet list tab and its columns, the
 * context menus of the list and of an open worksheet, and the create and rename worksheet dialogs.
 * Every member is a static get-only property that fetches its string from lang on each read, with
 * nothing cached, so a read after LocalizationResources raises its refresh gets whatever lang
 * returns then. Because they are static, the values are the same for every instance of this class.
 */
namespace EvteRia.Localization
{

    public class LocalizationSpreadsheetPanel : BaseLocalization
    {
        /// <summary>
        /// Header of the tab that lists worksheets; the next four give that list's column headers
        /// for method friendly name, file name, and created and modified time.
        /// </summary>
        public static string TabControlWorksheetList {get { return lang.SpreadsheetPanel_TabControl_TabPageHeader_WorksheetList;} }

        public static string TabControlWorksheetListColumnMethodFriendlyName { get { return lang.SpreadsheetPanel_TabControl_WorksheetList_MethodFriendlyName;} }

        public static string TabControlWorksheetListColumnWorksheetFileName { get { return lang.SpreadsheetPanel_TabControl_WorksheetList_WorksheetFileName; } }

        public static string TabControlWorksheetListColumnCreatedDateTime { get { return lang.SpreadsheetPanel_TabControl_WorksheetList_WorksheetCreatedDateTime; } }

        public static string TabControlWorksheetListColumnModifiedDateTime { get { return lang.SpreadsheetPanel_TabControl_WorksheetList_WorksheetModifiedDateTime; } }

        /// <summary>
        /// Entries of the worksheet list's context menu: delete, open, import calibration and
        /// rename.
        /// </summary>
        public static string WorksheetListContextMenuItemDeleteWorksheet {get { return lang.SpreadsheetPanel_WorksheetList_ContextMenuItem_DeleteWorksheet;} }

        public static string WorksheetListContextMenuItemOpenWorksheet {get { return lang.SpreadsheetPanel_WorksheetList_ContextMenuItem_OpenWorksheet;} }

        /// <summary>
        /// Its key sits in the SpreadsheetPanel_Worksheet_ group used by the open worksheet's menu,
        /// not the WorksheetList group that its neighbours read.
        /// </summary>
        public static string WorksheetListContextMenuItemImportCalibration { get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_ImportCalibration;} }

        public static string WorksheetListContextMenuItemRenameWorksheet { get { return lang.SpreadsheetPanel_WorksheetList_ContextMenuItem_RenameWorksheet; } }



        /// <summary>
        /// The open worksheet's context menu starts here with chart and data entries; the property
        /// says Open while its key says Show, so bindings must use OpenRowsOnQCChart.
        /// </summary>
        public static string WorksheetContextMenuItemOpenRowsOnQCChart {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_ShowRowsOnQCChart;} }

        public static string WorksheetContextMenuItemOpenRowsDetails {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_OpenRowDetails;} }

        public static string WorksheetContextMenuItemPeakChart {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_PeakChart;} }

        public static string WorksheetContextMenuItemPrintPeakChartForMultipleSelectedSampleRows {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_PrintPeakChartForMultipleSampleRows;} }

        public static string WorksheetContextMenuItemPeakChartOverlapTwoRows {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_PeakChartOverlapTwoRows;} }

        public static string WorksheetContextMenuItemPeakData {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_PeakData; } }

        public static string WorksheetContextMenuItemStandardCurve {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_StandardCurve;} }



        /// <summary>
        /// Row insertion entries: a single row, several rows, and rows taken from the clipboard,
        /// whose tooltip comes from its own key just below.
        /// </summary>
        public static string WorksheetContextMenuItemInsertRow {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_InsertRow;} }

        public static string WorksheetContextMenuItemInsertRows {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_InsertRows;} }

        public static string WorksheetContextMenuItemInsertRowsFromClipboard { get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_InsertRowsFromClipboard;} }

        /// <summary>
        /// Tooltip for InsertRowsFromClipboard; the two keys differ only by the ToolTip suffix.
        /// </summary>
        public static string WorksheetContextMenuItemInsertRowsFromClipboardToolTip { get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_InsertRowsFromClipboardToolTip; } }

        

        /// <summary>
        /// Clipboard entries come in three copy and paste pairs: sample with mass, sample with
        /// volume, and all row data, with each copy entry followed by its paste entry.
        /// </summary>
        public static string WorksheetContextMenuItemCopySampleAndSampleMassToClipBoard {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_CopySampleAndSampleMassToClipBoard;} }

        public static string WorksheetContextMenuItemPasteSampleAndSampleMassFromClipBoard {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_PasteSampleAndSampleMassFromClipBoard;} }

        public static string WorksheetContextMenuItemCopySampleAndSampleVolumeToClipBoard {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_CopySampleAndSampleVolumeToClipBoard;} }

        public static string WorksheetContextMenuItemPasteSampleAndSampleVolumeFromClipBoard {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_PasteSampleAndSampleVolumeFromClipBoard;} }

        public static string WorksheetContextMenuItemCopyAllRowDataToClipBoard { get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_CopyAllRowDataToClipBoard;} }

        /// <summary>
        /// Bindings must use this property name exactly as written, which is spelled differently
        /// from its key.
        /// </summary>
        public static string WorksheetContextMenuItemPasteOverriteAllRowDataFromClipBoard {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_PasteOverwriteAllRowDataFromClipBoard;} }

        /// <summary>
        /// Pattern insertion comes in two variants here, with and without sample positions, plus
        /// the plain InsertFromPattern and SaveToPattern entries below.
        /// </summary>
        public static string WorksheetContextMenuItemInsertFromPatternWithPos {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_InsertFromPatternWithPostion; } }

        public static string WorksheetContextMenuItemInsertFromPatternWithoutPos {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_InsertFromPatternWithoutPostion;} }

        /// <summary>
        /// Row maintenance: deleting rows, and one shared entry that both invalidates and
        /// revalidates them.
        /// </summary>
        public static string WorksheetContextMenuItemDeleteRows {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_DeleteRows;} }

        public static string WorksheetContextMenuItemInvalidateRevalidateRows {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_InvalidateRevalidateRows;} }

        public static string WorksheetContextMenuItemInsertFromPattern {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_InsertFromPattern;} }

        public static string WorksheetContextMenuItemSaveToPattern {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_SaveToPattern;} }



        /// <summary>
        /// Sample position entries: auto-fill following the first position, auto-fill by picking
        /// positions, and removing positions.
        /// </summary>
        public static string WorksheetContextMenuItemAutoFillSamplePosFollowTheFirstPosition {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_AutoFillSamplePosFollowTheFirstPosition;} }

        public static string WorksheetContextMenuItemAutoFillSamplePosByPickingPosition {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_AutoFillSamplePosByPickingPosition;} }

        public static string WorksheetContextMenuItemRemoveSamplePos {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_RemoveSamplePos;} }



        /// <summary>
        /// Audit entries: records for selected rows, all records of the current worksheet, and
        /// resetting modified selected rows to their original values.
        /// </summary>
        public static string WorksheetContextMenuItemShowAuditRecordsForSelectedRows {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_ShowAuditRecordsForSelectedRows;} }

        public static string WorksheetContextMenuItemShowAllAuditRecordsForCurrentWorksheet {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_ShowAllAuditRecordsForCurrentWorksheet;} }

        public static string WorksheetContextMenuItemResetSelectedModifiedRowsToOriginal {get { return lang.SpreadsheetPanel_Worksheet_ContextMenuItem_ResetSelectedModifiedRowsToOriginal;} }



        /// <summary>
        /// Texts for the create new worksheet dialog: a title, a hints text, and label and
        /// watermark pairs for the name, operator and description inputs.
        /// </summary>
        public static string CreateNewWorksheetTitle { get { return lang.SpreadsheetPanel_CreateNewWorksheet_Title; } }

        public static string CreateNewWorksheetInputWorksheetName { get { return lang.SpreadsheetPanel_CreateNewWorksheet_LabelInputWorksheetName; } }

        public static string CreateNewWorksheetWaterMark {get { return lang.SpreadsheetPanel_CreateNewWorksheet_WaterMark;} }

        public static string CreateNewWorksheetHints { get { return lang.SpreadsheetPanel_CreateNewWorksheet_Hints; } }

        public static string CreateNewWorksheetInputOperatorLabel { get { return lang.SpreadsheetPanel_CreateNewWorksheet_InputOperatorLabel; } }

        public static string CreateNewWorksheetInputOperatorWaterMark { get { return lang.SpreadsheetPanel_CreateNewWorksheet_InputOperatorWaterMark; } }

        public static string CreateNewWorksheetInputWorksheetDescriptionLabel { get { return lang.SpreadsheetPanel_CreateNewWorksheet_InputWorksheetDescriptionLabel; } }

        public static string CreateNewWorksheetInputWorksheetDescriptionWaterMark { get { return lang.SpreadsheetPanel_CreateNewWorksheet_InputWorksheetDescriptionWaterMark; } }

        /// <summary>
        /// The rename dialog has only its title here, read from its own RenameWorksheet key.
        /// </summary>
        public static string RenameWorksheetTitle { get { return lang.SpreadsheetPanel_RenameWorksheet_Title; } }
    }
}
