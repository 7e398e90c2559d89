/*
 * Supplies the captions of the method settings window: its title, tab headers, labels, input
 * watermarks and the column headers of the sample pattern editor. Each member is a static getter
 * that reads lang on every access, so no text is held between reads. Two of these keys are also
 * read elsewhere, which ties those texts to other parts of the interface.
 */
namespace EvteRia.Localization
{
    public class LocalizationEPA_MethodSettingsView : BaseLocalization
    {
        /// <summary>
        /// Reads Menu_Tools_ConfigureMethod, the same key as ToolsSubMenu.ConfigureMethod, so the
        /// window title and that menu item always show the same text; a separate key is needed for
        /// them to differ.
        /// </summary>
        public static string Title
        {
            get
            {
                return lang.Menu_Tools_ConfigureMethod;
            }
        }
        public static string DefaultTextOfChooseMethodToMoveWorksheets
        {
            get
            {
                return lang.EPA_MethodSettingsView_ChooseAMethodToMoveWorksheet;
            }
        }
        /// <summary>
        /// The three watermarks below each use a key containing WaterMark, distinct from the Label*
        /// captions beside them, so hint text and label text are translated separately.
        /// </summary>
        public static string WaterMarkOfInputNameForSaveAsSamplePattern
        {
            get
            {
                return lang.EPA_MethodSettingsView_WaterMarkSaveAsSamplePattern;
            }
        }
        public static string WaterMarkOfInputNameForCurrentSamplePattern
        {
            get
            {
                return lang.EPA_MethodSettingsView_WaterMarkCurrentSamplePatternName;
            }
        }
        public static string WaterMarkOfInputDescriptionForCurrentSamplePattern
        {
            get
            {
                return lang.EPA_MethodSettingsView_WaterMarkCurrentSamplePatternDescription;
            }
        }
        /// <summary>
        /// LocalizationETF_ETFX_EditorView.LabelChooseAEPA_Method reads the same key, so a change
        /// of wording here shows in both windows.
        /// </summary>
        public static string LabelChooseAMethod
        {
            get
            {
                return lang.EPA_MethodSettingsView_ChooseAMethod;
            }
        }
        public static string TabGeneralTitle
        {
            get
            {
                return lang.EPA_MethodSettingsView_TabGeneralTitle;
            }
        }
        /// <summary>
        /// The key reads EPA_MethodSettingsView_TabCalibrationlTitle, which differs from the
        /// property name, so search for it by that exact spelling.
        /// </summary>
        public static string TabCalibrationTitle
        {
            get
            {
                return lang.EPA_MethodSettingsView_TabCalibrationlTitle;
            }
        }
        public static string TabQualityControlTitle
        {
            get
            {
                return lang.EPA_MethodSettingsView_TabQualityControlTitle;
            }
        }

        public static string TabSystemFlushTitle
        {
            get
            {
                return lang.EPA_MethodSettingsView_TabSystemFlushTitle;
            }
        }

        public static string TabPeakAnalysisTitle
        {
            get
            {
                return lang.EPA_MethodSettingsView_TabPeakAnalysisTitle;
            }
        }

        public static string TabDefaultETF_ETFX_Title
        {
            get
            {
                return lang.EPA_MethodSettingsView_TabDefaultETF_ETFX_Title;
            }
        }
        public static string TabSamplePatternTitle
        {
            get
            {
                return lang.EPA_MethodSettingsView_TabSamplePatternTitle;
            }
        }
        public static string LabelSamplePatternList
        {
            get
            {
                return lang.EPA_MethodSettingsView_LabelSamplePatternList;
            }
        }
        public static string LabelCurrentSamplePatternName
        {
            get
            {
                return lang.EPA_MethodSettingsView_LabelCurrentSamplePatternName;
            }
        }
        public static string LabelCurrentSamplePatternDescription
        {
            get
            {
                return lang.EPA_MethodSettingsView_LabelCurrentSamplePatternDescription;
            }
        }
        /// <summary>
        /// The three column headers read keys with a SamplePatternEditor part that the property
        /// names leave out.
        /// </summary>
        public static string SamplePatternSampleNameColumn
        {
            get
            {
                return lang.EPA_MethodSettingsView_SamplePatternEditorSampleNameColumn;
            }
        }
        public static string SamplePatternSamplePositionColumn
        {
            get
            {
                return lang.EPA_MethodSettingsView_SamplePatternEditorSamplePositionColumn;
            }
        }
        public static string SamplePatternRinsePositionColumn
        {
            get
            {
                return lang.EPA_MethodSettingsView_SamplePatternEditorRinsePositionColumn;
            }
        }
    }
}
