/*
 * Builds the localized text tree for the main menu. LocalizationMenu holds the top-level captions
 * and one object per submenu, and some of those objects hold further nested submenu objects.
 * Captions are static getters that read lang on each access, except the two help captions that
 * contain the application name, which are built once when HelpSubMenu is initialized. The objects,
 * created by get-only property initializers, hold only further submenu objects, and every string
 * here is static. Two System captions fill a placeholder token with the Online or Offline word at
 * read time.
 */
using System;

namespace EvteRia.Localization
{
    /// <summary>
    /// Top-level captions are static and read lang on each access. The submenu properties below
    /// belong to each instance, are created with the LocalizationMenu and are never replaced, since
    /// they have no setter.
    /// </summary>
    public class LocalizationMenu : BaseLocalization
    {
        /// <summary>
        /// File through Help read Menu_&lt;name&gt; keys, and the submenu classes read keys
        /// prefixed by their parent's key, such as Menu_File_New under Menu_File.
        /// </summary>
        public static string File
        {
            get
            {
                return lang.Menu_File;
            }
        }

        public static string Edit
        {
            get
            {
                return lang.Menu_Edit;
            }
        }

        public static string View
        {
            get
            {
                return lang.Menu_View;
            }
        }

        public static string Insert
        {
            get
            {
                return lang.Menu_Insert;
            }
        }

        public static string Format
        {
            get
            {
                return lang.Menu_Format;
            }
        }

        public static string Tools
        {
            get
            {
                return lang.Menu_Tools;
            }
        }

        /// <summary>
        /// Inside LocalizationMenu the simple name System binds to this string property before the
        /// System namespace, so a qualified name such as System.String written in this class fails
        /// to compile; use global::System there instead.
        /// </summary>
        public static string System
        {
            get
            {
                return lang.Menu_System;
            }
        }

        public static string Window
        {
            get
            {
                return lang.Menu_Window;
            }
        }

        public static string Help
        {
            get
            {
                return lang.Menu_Help;
            }
        }
        /// <summary>
        /// SwitchTheme and SwitchLanguage sit with the top-level captions but read Menu_SwitchTheme
        /// and Menu_SwitchLanguage, keys with no submenu part.
        /// </summary>
        public static string SwitchTheme
        {
            get
            {
                return lang.Menu_SwitchTheme;
            }
        }
        public static string SwitchLanguage
        {
            get
            {
                return lang.Menu_SwitchLanguage;
            }
        }

        /// <summary>
        /// Each get-only property is set once by its initializer when a LocalizationMenu is
        /// constructed. Two LocalizationMenu instances hold separate submenu objects, though all
        /// their strings come from the same static getters.
        /// </summary>
        public FileSubMenu FileMenu { get; } = new FileSubMenu();
        public EditSubMenu EditMenu { get; } = new EditSubMenu();
        public ViewSubMenu ViewMenu { get; } = new ViewSubMenu();
        public InsertSubMenu InsertMenu { get; } = new InsertSubMenu();
        public FormatSubMenu FormatMenu { get; } = new FormatSubMenu();
        public ToolsSubMenu ToolsMenu { get; } = new ToolsSubMenu();
        public SystemSubMenu SystemMenu { get; } = new SystemSubMenu();
        public HelpSubMenu HelpMenu { get; } = new HelpSubMenu();
    }

    /// <summary>
    /// Captions for the File menu, read from Menu_File_* keys on each access. Its one instance
    /// member leads to the maintenance submenu.
    /// </summary>
    public class FileSubMenu : BaseLocalization
    {
        public static string New
        {
            get
            {
                return lang.Menu_File_New;
            }
        }

        public static string Open
        {
            get
            {
                return lang.Menu_File_Open;
            }
        }

        public static string Save
        {
            get
            {
                return lang.Menu_File_Save;
            }
        }

        public static string PrintWorksheet
        {
            get
            {
                return lang.Menu_File_PrintWorksheet;
            }
        }

        public static string PrinterSetup
        {
            get
            {
                return lang.Menu_File_PrinterSetup;
            }
        }

        public static string RunWorksheet
        {
            get
            {
                return lang.Menu_File_RunWorksheet;
            }
        }

        public static string CloseWorksheet
        {
            get
            {
                return lang.Menu_File_CloseWorksheet;
            }
        }

        public static string CloseAllWorksheet
        {
            get
            {
                return lang.Menu_File_CloseAllWorksheet;
            }
        }

        public static string SendWorksheetToExcel
        {
            get
            {
                return lang.Menu_File_SendWorksheetToExcel;
            }
        }

        public static string ExploreWorksheetDirectory
        {
            get
            {
                return lang.Menu_File_ExploreWorksheetDirectory;
            }
        }

        /// <summary>
        /// This is the caption of the maintenance entry itself; the entries inside it come from
        /// FileMaintenanceSubMenu through MaintenanceSubMenu below.
        /// </summary>
        public static string Maintenance
        {
            get
            {
                return lang.Menu_File_Maintenance;
            }
        }

        /// <summary>
        /// Created once per FileSubMenu, so the FileMenu of each LocalizationMenu owns its own
        /// maintenance object.
        /// </summary>
        public FileMaintenanceSubMenu MaintenanceSubMenu { get; } = new FileMaintenanceSubMenu();

        public static string Exit
        {
            get
            {
                return lang.Menu_File_Exit;
            }
        }
    }


    /// <summary>
    /// Maintenance captions read keys under Menu_File_Maintenance_, one level deeper than
    /// FileSubMenu's keys, in line with how this object is reached through
    /// FileSubMenu.MaintenanceSubMenu.
    /// </summary>
    public class FileMaintenanceSubMenu : BaseLocalization
    {
        public static string ExportWorksheet
        {
            get
            {
                return lang.Menu_File_Maintenance_ExportWorksheet;
            }
        }

        public static string ImportWorksheet
        {
            get
            {
                return lang.Menu_File_Maintenance_ImportWorksheet;
            }
        }

        public static string ExportMethod
        {
            get
            {
                return lang.Menu_File_Maintenance_ExportMethod;
            }
        }

        public static string ImportMethod
        {
            get
            {
                return lang.Menu_File_Maintenance_ImportMethod;
            }
        }

        public static string RebuildWorksheetSearchIndex
        {
            get
            {
                return lang.Menu_File_Maintenance_RebuildWorksheetSearchIndex;
            }
        }

        public static string ArchiveThisWorksheet
        {
            get
            {
                return lang.Menu_File_Maintenance_ArchiveThisWorksheet;
            }
        }

        public static string ArchiveOldWorksheets
        {
            get
            {
                return lang.Menu_File_Maintenance_ArchiveOldWorksheets;
            }
        }
    }


    /// <summary>
    /// Edit captions, each a static getter over a Menu_Edit_* key whose suffix equals the property
    /// name.
    /// </summary>
    public class EditSubMenu : BaseLocalization
    {
        public static string Cut
        {
            get
            {
                return lang.Menu_Edit_Cut;
            }
        }

        public static string Copy
        {
            get
            {
                return lang.Menu_Edit_Copy;
            }
        }

        public static string Paste
        {
            get
            {
                return lang.Menu_Edit_Paste;
            }
        }

        public static string SelectAll
        {
            get
            {
                return lang.Menu_Edit_SelectAll;
            }
        }

        public static string Undo
        {
            get
            {
                return lang.Menu_Edit_Undo;
            }
        }

        public static string Delete
        {
            get
            {
                return lang.Menu_Edit_Delete;
            }
        }

        public static string Redo
        {
            get
            {
                return lang.Menu_Edit_Redo;
            }
        }

        public static string Find
        {
            get
            {
                return lang.Menu_Edit_Find;
            }
        }
        public static string CopyWithoutFormulas
        {
            get
            {
                return lang.Menu_Edit_CopyWithoutFormulas;
            }
        }
    }

    /// <summary>
    /// View captions over Menu_View_* keys; the key suffix matches the property name for all but
    /// QCQACharting.
    /// </summary>
    public class ViewSubMenu : BaseLocalization
    {
        public static string ViewTaskPane
        {
            get
            {
                return lang.Menu_View_ViewTaskPane;
            }
        }

        public static string ViewFormatToolbar
        {
            get
            {
                return lang.Menu_View_ViewFormatToolbar;
            }
        }

        public static string ViewStandardToolbar
        {
            get
            {
                return lang.Menu_View_ViewStandardToolbar;
            }
        }

        public static string ViewTrayLayout
        {
            get
            {
                return lang.Menu_View_ViewTrayLayout;
            }
        }

        public static string ViewTraceLog
        {
            get
            {
                return lang.Menu_View_ViewTraceLog;
            }
        }

        public static string ViewSystemStatus
        {
            get
            {
                return lang.Menu_View_ViewSystemStatus;
            }
        }

        public static string MoveAllWindowsToTabs
        {
            get
            {
                return lang.Menu_View_MoveAllWindowsToTabs;
            }
        }

        public static string PeakChart
        {
            get
            {
                return lang.Menu_View_PeakChart;
            }
        }

        public static string StandardCurve
        {
            get
            {
                return lang.Menu_View_StandardCurve;
            }
        }
        public static string SpecialSampleNames
        {
            get
            {
                return lang.Menu_View_SpecialSampleNames;
            }
        }
        /// <summary>
        /// Reads Menu_View_QCCharting; the key lacks the QA part that the property name has.
        /// </summary>
        public static string QCQACharting
        {
            get
            {
                return lang.Menu_View_QCCharting;
            }
        }
    }

    /// <summary>
    /// Insert captions for rows and functions, read from Menu_Insert_* keys on each access.
    /// </summary>
    public class InsertSubMenu : BaseLocalization
    {

        public static string InsertRow
        {
            get
            {
                return lang.Menu_Insert_InsertRow;
            }
        }

        public static string InsertFunction
        {
            get
            {
                return lang.Menu_Insert_InsertFunction;
            }
        }
    }

    /// <summary>
    /// Formatting captions over Menu_Format_* keys. Each key suffix equals its property name,
    /// Centre included, so the property name gives the key to search for.
    /// </summary>
    public class FormatSubMenu : BaseLocalization
    {
        public static string Bold
        {
            get
            {
                return lang.Menu_Format_Bold;
            }
        }

        public static string Italic
        {
            get
            {
                return lang.Menu_Format_Italic;
            }
        }

        public static string Underline
        {
            get
            {
                return lang.Menu_Format_Underline;
            }
        }

        public static string AlignLeft
        {
            get
            {
                return lang.Menu_Format_AlignLeft;
            }
        }

        public static string AlignRight
        {
            get
            {
                return lang.Menu_Format_AlignRight;
            }
        }

        public static string Centre
        {
            get
            {
                return lang.Menu_Format_Centre;
            }
        }

        public static string MoreDecimalPlaces
        {
            get
            {
                return lang.Menu_Format_MoreDecimalPlaces;
            }
        }

        public static string LessDecimalPlaces
        {
            get
            {
                return lang.Menu_Format_LessDecimalPlaces;
            }
        }

        public static string FormatCells
        {
            get
            {
                return lang.Menu_Format_FormatCells;
            }
        }
    }

    /// <summary>
    /// Tools captions over Menu_Tools_* keys. ConfigureMethod and ETFEditor share their keys with
    /// the titles of the method settings window and the ETF/ETFX editor, so those titles follow any
    /// change made to these keys.
    /// </summary>
    public class ToolsSubMenu : BaseLocalization
    {
        public static string Options
        {
            get
            {
                return lang.Menu_Tools_Options;
            }
        }

        public static string ConfigureMethod
        {
            get
            {
                return lang.Menu_Tools_ConfigureMethod;
            }
        }

        public static string ImportCalibration
        {
            get
            {
                return lang.Menu_Tools_ImportCalibration;
            }
        }

        public static string ETFEditor
        {
            get
            {
                return lang.Menu_Tools_ETFEditor;
            }
        }

        public static string ExtraTraceInformation
        {
            get
            {
                return lang.Menu_Tools_ExtraTraceInformation;
            }
        }

        public static string ExtraTraceInformationLogTime
        {
            get
            {
                return lang.Menu_Tools_ExtraTraceInformationLogTime;
            }
        }

        public static string DebugOptions
        {
            get
            {
                return lang.Menu_Tools_DebugOptions;
            }
        }
    }

    /// <summary>
    /// System menu captions, plus three instance properties that lead to the auto-sampler, carrier
    /// gas and hardware configuration submenus. Each of those properties is paired with a caption
    /// getter for its own entry.
    /// </summary>
    public class SystemSubMenu : BaseLocalization
    {
        public static string InitializeSystem
        {
            get
            {
                return lang.Menu_System_InitializeSystem;
            }
        }

        public static string ChangeWorkstationName
        {
            get
            {
                return lang.Menu_System_ChangeWorkstationName;
            }
        }

        public static string ResetInstrument
        {
            get
            {
                return lang.Menu_System_ResetInstrument;
            }
        }

        public static string StopRun
        {
            get
            {
                return lang.Menu_System_StopRun;
            }
        }

        /// <summary>
        /// Fills PlaceHolder in Menu_System_SetCommunicationOnOff with the Offline word, and the
        /// Offlined variant below fills it with Online. string.Replace swaps every occurrence and
        /// returns the text unchanged when the token is absent. For a template of the form "text
        /// TOKEN", where TOKEN is PlaceHolder's value, the result is "text " followed by the
        /// Offline word.
        /// </summary>
        public static string SetCommunicationOnOff_Onlined
        {
            get
            {
                return lang.Menu_System_SetCommunicationOnOff.Replace(PlaceHolder, lang.Constant_Offline);
            }
        }

        /// <summary>
        /// Uses the same template as the Onlined variant, and only the substituted word differs, so
        /// both texts change together when the template's translation changes.
        /// </summary>
        public static string SetCommunicationOnOff_Offlined
        {
            get
            {
                return lang.Menu_System_SetCommunicationOnOff.Replace(PlaceHolder, lang.Constant_Online);
            }
        }

        public static string ShowToolTipSampleName
        {
            get
            {
                return lang.Menu_System_ShowToolTipSampleName;
            }
        }

        public static string PrintScanResultsWhenPrintPeakChart
        {
            get
            {
                return lang.Menu_System_PrintScanResultsWhenPrintPeakChart;
            }
        }

        public static string SetCustomSampleNamePrefix
        {
            get
            {
                return lang.Menu_System_SetCustomSampleNamePrefix;
            }
        }

        public static string IgnoreAutoSampler
        {
            get
            {
                return lang.Menu_System_IgnoreAutoSampler;
            }
        }

        /// <summary>
        /// AutoSamplerMenu, CarrierGasMenu and HardwareConfigurationMenu are each created once per
        /// SystemSubMenu by their initializers and have no setter, so a SystemSubMenu keeps the
        /// same three objects for its lifetime.
        /// </summary>
        public SystemAutoSamplerSubMenu AutoSamplerMenu { get; } = new SystemAutoSamplerSubMenu();

        public static string AutoSampler
        {
            get
            {
                return lang.Menu_System_AutoSampler;
            }
        }

        /// <summary>
        /// The property is named CarrierGasMenu while its type is SystemCarrieGasSubMenu; search by
        /// the type name to find the carrier gas captions.
        /// </summary>
        public SystemCarrieGasSubMenu CarrierGasMenu { get; } = new SystemCarrieGasSubMenu();

        public static string CarrierGas
        {
            get
            {
                return lang.Menu_System_CarrierGas;
            }
        }

        public static string HardwareConfiguration
        {
            get
            {
                return lang.Menu_System_HardwareConfiguration;
            }
        }

        public SystemHardwareConfigurationSubMenu HardwareConfigurationMenu { get; } = new SystemHardwareConfigurationSubMenu();   

        public static string LampWizard
        {
            get
            {
                return lang.Menu_System_LampWizard;
            }
        }

        public static string LampAndDetectorSetup
        {
            get
            {
                return lang.Menu_System_LampAndDetectorSetup;
            }
        }

        public static string NeedleDownHeight
        {
            get
            {
                return lang.Menu_System_NeedleDownHeight;
            }
        }

        public static string Calibrate4X6RackForAIM3300
        {
            get
            {
                return lang.Menu_System_Calibrate4X6RackForAIM3300;
            }
        }
    }

    /// <summary>
    /// Auto-sampler command captions over Menu_System_AutoSampler_* keys. WashPumpOn and
    /// WashPumpOff read keys ending in ON and OFF, spelled in capitals unlike the property names.
    /// </summary>
    public class SystemAutoSamplerSubMenu : BaseLocalization
    {
        public static string Settings
        {
            get
            {
                return lang.Menu_System_AutoSampler_Settings;
            }
        }

        public static string Reset
        {
            get
            {
                return lang.Menu_System_AutoSampler_Reset;
            }
        }

        public static string Home
        {
            get
            {
                return lang.Menu_System_AutoSampler_Home;
            }
        }

        public static string MoveToWashStation
        {
            get
            {
                return lang.Menu_System_AutoSampler_MoveToWashStation;
            }
        }

        public static string Down
        {
            get
            {
                return lang.Menu_System_AutoSampler_Down;
            }
        }

        public static string Up
        {
            get
            {
                return lang.Menu_System_AutoSampler_Up;
            }
        }

        public static string Move
        {
            get
            {
                return lang.Menu_System_AutoSampler_Move;
            }
        }

        public static string WashPumpOn
        {
            get
            {
                return lang.Menu_System_AutoSampler_WashPumpON;
            }
        }

        public static string WashPumpOff
        {
            get
            {
                return lang.Menu_System_AutoSampler_WashPumpOFF;
            }
        }
    }

    /// <summary>
    /// Carrier gas captions: a single Off entry from Menu_System_CarrierGas_Off, and On entries for
    /// 5, 15 and 45 minutes in a V4 set and a V11 set. Each On entry has its own key, so the two
    /// sets can be translated independently.
    /// </summary>
    public class SystemCarrieGasSubMenu : BaseLocalization
    {
        public static string Off
        {
            get
            {
                return lang.Menu_System_CarrierGas_Off;
            }
        }
        /// <summary>
        /// The V4 and V11 keys put the version before the On part, as in
        /// Menu_System_CarrierGasV4_On5min, while the property names put it last, as in On5MinV4.
        /// </summary>
        public static string On5MinV4
        {
            get
            {
                return lang.Menu_System_CarrierGasV4_On5min;
            }
        }
        public static string On15MinV4
        {
            get
            {
                return lang.Menu_System_CarrierGasV4_On15min;
            }
        }
        public static string On45MinV4
        {
            get
            {
                return lang.Menu_System_CarrierGasV4_On45min;
            }
        }
        public static string On5MinV11
        {
            get
            {
                return lang.Menu_System_CarrierGasV11_On5min;
            }
        }
        public static string On15MinV11
        {
            get
            {
                return lang.Menu_System_CarrierGasV11_On15min;
            }
        }
        public static string On45MinV11
        {
            get
            {
                return lang.Menu_System_CarrierGasV11_On45min;
            }
        }
    }

    /// <summary>
    /// Hardware configuration captions over Menu_System_HardwareConfiguration_* keys. IdleSettings
    /// and EEPROMSettings here are menu captions, separate from the window titles in
    /// LocalizationIdleSettingsView and LocalizationEEPROMSettingsView, which read their own keys.
    /// </summary>
    public class SystemHardwareConfigurationSubMenu : BaseLocalization
    {
        public static string IdleSettings
        {
            get
            {
                return lang.Menu_System_HardwareConfiguration_IdleSettings;
            }
        }

        public static string EEPROMSettings
        {
            get
            {
                return lang.Menu_System_HardwareConfiguration_EEPROMSettings;
            }
        }

        public static string HardwareTesting
        {
            get
            {
                return lang.Menu_System_HardwareConfiguration_HardwareTesting;
            }
        }

        public static string DrainSparger
        {
            get
            {
                return lang.Menu_System_HardwareConfiguration_DrainSparger;
            }
        }

        public static string EmptySyringe
        {
            get
            {
                return lang.Menu_System_HardwareConfiguration_EmptySyringe;
            }
        }
    }

    /// <summary>
    /// Most help captions are getters that read lang on each access. EvteRiaHelp and AboutEvteRia
    /// are static auto-properties, so once set they keep their text and do not follow later changes
    /// in what lang or AppName return.
    /// </summary>
    public class HelpSubMenu : BaseLocalization
    {
        public static string ReadMeFirst
        {
            get
            {
                return lang.Menu_Help_ReadMeFirst;
            }
        }

        /// <summary>
        /// Built from Menu_Help_EvteRiaHelp by replacing the {AppName} token with
        /// LocalizationConstant.AppName; for a translation "{AppName} Help" the result is the
        /// display name followed by " Help". A null translation would make Replace throw during
        /// type initialization, which surfaces as a TypeInitializationException when HelpSubMenu's
        /// statics are accessed.
        /// </summary>
        public static string EvteRiaHelp { get; } = lang.Menu_Help_EvteRiaHelp.Replace(LocalizationConstant.AppNameLangPlaceHolder, LocalizationConstant.AppName);
        public static string TechnicalSupport
        {
            get
            {
                return lang.Menu_Help_TechnicalSupport;
            }
        }

        /// <summary>
        /// Reads Menu_Help_OpenLogsFolder, with Logs plural, unlike the property name.
        /// </summary>
        public static string OpenLogFolder
        {
            get
            {
                return lang.Menu_Help_OpenLogsFolder;
            }
        }

        /// <summary>
        /// This value is computed once at type initialization, like EvteRiaHelp. The application
        /// name replaces the {AppName} token in the translated text.
        /// </summary>
        public static string AboutEvteRia { get; } = lang.Menu_Help_AboutEvteRia.Replace(LocalizationConstant.AppNameLangPlaceHolder, LocalizationConstant.AppName);

        /// <summary>
        /// Reads Menu_Help_RegisterEvteRiaAndInstrument. Unlike EvteRiaHelp and AboutEvteRia, this
        /// text gets no {AppName} substitution, so any name it shows must be in the translation
        /// itself.
        /// </summary>
        public static string RegisterSoftwareAndInstrument
        {
            get
            {
                return lang.Menu_Help_RegisterEvteRiaAndInstrument;
            }
        }
    }


}
