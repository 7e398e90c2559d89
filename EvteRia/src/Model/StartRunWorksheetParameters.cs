/*
 * Carries the settings for starting a worksheet run: two file names, the run behavior with its
 * selected row range, and flags, where the flush trigger starts enabled and the override starts
 * off.
 */
namespace EvteRia.Model;

    public class StartRunWorksheetParameters
    {
        public string Clean_ETF_ETFX_Filename { get; set; } = string.Empty;
        public string Sample_ETF_ETFX_Filename { get; set; } = string.Empty;

        public SequenceRunModelTypes.RunBehavior RunBehavior { get; set; }
        public int SelectedRangeLow { get; set; }
        public int SelectedRangeHigh { get; set; }

        public bool IsFlushTriggerEnabled { get; set; } = true;

        public bool OverrideWorksheetItem_ETF_ETFX_Settings { get; set; }
    }
