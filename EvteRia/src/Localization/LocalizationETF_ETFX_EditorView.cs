/*
 * Supplies the ETF/ETFX editor's captions: window title, file and method labels, the command
 * sequence grid's column headers, watermarks, import and export texts, and context menu items.
 * Every member is a static getter that reads lang at call time and keeps no copy, so a read always
 * reflects lang's current entry.
 */
namespace EvteRia.Localization
{
    public class LocalizationETF_ETFX_EditorView : BaseLocalization
    {
        /// <summary>
        /// Shares Menu_Tools_ETFEditor with ToolsSubMenu.ETFEditor, so this window title cannot
        /// differ from that menu caption without a new key.
        /// </summary>
        public static string Title
        {
            get
            {
                return lang.Menu_Tools_ETFEditor;
            }
        }
        public static string LabelChooseAETF_ETFX_File
        {
            get
            {
                return lang.ETF_ETFX_EditorView_ChooseAETF_ETFX_File;
            }
        }
        /// <summary>
        /// Reads EPA_MethodSettingsView_ChooseAMethod, the key behind
        /// LocalizationEPA_MethodSettingsView.LabelChooseAMethod, so both windows show one wording.
        /// </summary>
        public static string LabelChooseAEPA_Method
        {
            get
            {
                return lang.EPA_MethodSettingsView_ChooseAMethod;
            }
        }
        public static string LabelCurrentMethodName
        {
            get
            {
                return lang.ETF_ETFX_EditorView_LabelCurrentMethodName;
            }
        }
        public static string LabelCurrentETF_ETFX_FileName
        {
            get
            {
                return lang.ETF_ETFX_EditorView_LabelCurrentETF_ETFX_FileName;
            }
        }
        /// <summary>
        /// LabelCurrentDescription, LabelCurrentRevisedBy and LabelCurrentRevisedDate read keys
        /// without the Current part: LabelDescription, LabelRevisedBy and LabelRevisedDate.
        /// </summary>
        public static string LabelCurrentDescription
        {
            get
            {
                return lang.ETF_ETFX_EditorView_LabelDescription;
            }
        }
        public static string LabelCurrentRevisedBy
        {
            get
            {
                return lang.ETF_ETFX_EditorView_LabelRevisedBy;
            }
        }
        public static string LabelCurrentRevisedDate
        {
            get
            {
                return lang.ETF_ETFX_EditorView_LabelRevisedDate;
            }
        }
        public static string LabelInputShiftStartTime
        {
            get
            {
                return lang.ETF_ETFX_EditorView_LabelInputShiftStartTime;
            }
        }
        /// <summary>
        /// The seven Column* headers read keys with a SequenceColumn prefix, one key per column, so
        /// adding a grid column needs both a new key and a new getter.
        /// </summary>
        public static string ColumnCommandType
        {
            get
            {
                return lang.ETF_ETFX_EditorView_SequenceColumnCommandType;
            }
        }
        public static string ColumnCommandValue
        {
            get
            {
                return lang.ETF_ETFX_EditorView_SequenceColumnCommandValue;
            }
        }
        public static string ColumnCommandUnit
        {
            get
            {
                return lang.ETF_ETFX_EditorView_SequenceColumnCommandUnit;
            }
        }
        public static string ColumnCommandStartTime
        {
            get
            {
                return lang.ETF_ETFX_EditorView_SequenceColumnCommandStartTime;
            }
        }
        public static string ColumnCommandDuration
        {
            get
            {
                return lang.ETF_ETFX_EditorView_SequenceColumnCommandDuration;
            }
        }
        public static string ColumnCommandNote
        {
            get
            {
                return lang.ETF_ETFX_EditorView_SequenceColumnCommandNote;
            }
        }
        public static string ColumnCommandTimeSpan
        {
            get
            {
                return lang.ETF_ETFX_EditorView_SequenceColumnCommandTimeSpan;
            }
        }
        /// <summary>
        /// Reads ETF_ETFX_EditorView_EnterFileNameForSaveAsETF_File, whose name has no WaterMark
        /// part, unlike the key behind WaterMarkOfNewFile below.
        /// </summary>
        public static string WaterMarkOfEnterFilenameForSaveAsETF_File
        {
            get
            {
                return lang.ETF_ETFX_EditorView_EnterFileNameForSaveAsETF_File;
            }
        }
        public static string WaterMarkOfNewFile
        {
            get
            {
                return lang.ETF_ETFX_EditorView_WaterMarkNewFile;
            }
        }
        /// <summary>
        /// Import and export captions use separate keys, so each can be worded on its own.
        /// </summary>
        public static string ImportAETF_ETFX_File
        {
            get
            {
                return lang.ETF_ETFX_EditorView_ImportAETF_ETFX_File;
            }
        }
        public static string ExportAETF_ETFX_File
        {
            get
            {
                return lang.ETF_ETFX_EditorView_ExportAETF_ETFX_File;
            }
        }
        /// <summary>
        /// The three ContextMenu* items read ETF_ETFX_EditorView_ContextMenu* keys with the same
        /// suffix, apart from the LabelInputShiftStartTime key above.
        /// </summary>
        public static string ContextMenuShiftStartTime
        {
            get
            {
                return lang.ETF_ETFX_EditorView_ContextMenuShiftStartTime;
            }
        }
        public static string ContextMenuInsertNewCommand
        {
            get
            {
                return lang.ETF_ETFX_EditorView_ContextMenuInsertNewCommand;
            }
        }
        public static string ContextMenuDeleteCommands
        {
            get
            {
                return lang.ETF_ETFX_EditorView_ContextMenuDeleteCommands;
            }
        }
    }
}
