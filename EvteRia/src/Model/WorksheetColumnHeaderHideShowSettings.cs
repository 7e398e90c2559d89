/*
 * Keeps one hidden flag per worksheet column for two worksheet kinds: aqueous with 20 columns and
 * gaseous with 11. Each flag list runs parallel to a fixed list of header names. Callers read and
 * write flags by header name. The flags persist as a string of one '1' or '0' per column, in
 * header-list order. Every constructor and SetToDefault goes through
 * SetWorksheetColumnHeaderHideShowSettings. That method sizes each flag list to its column count
 * before parsing, and a string that fails to parse leaves that kind with every column shown.
 * Update copies another instance through its serialized strings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace EvteRia.Model
{
    public class WorksheetColumnHeaderHideShowSettings : HideShowBase
    {
        #region Constants
        public const string AqueousLocation = "Location";
        public const string AqueousSampleGroup = "Sample Group";
        public const string AqueousSampleType = "Sample Type";
        public const string AqueousBrCl = "BrCl";
        public const string AqueousAliquot = "Aliquot";
        public const string AqueousExternalDilutionFactor = "External Dilution Factor";
        public const string AqueousAnalysisVolume = "Analysis Volume";
        public const string AqueousDigest = "Digest";
        public const string AqueousSampleMass = "Sample Mass";
        public const string AqueousPeakArea = "Peak Area";
        public const string AqueousRawResult = "Raw Result";
        public const string AqueousGrossResult = "Gross Result";
        public const string AqueousFinalResult = "Final Result";
        public const string AqueousSolidConcentration1 = "Solid Concentration 1";
        public const string AqueousSolidConcentration2 = "Solid Concentration 2";
        public const string AqueousRecovery = "Recovery";
        public const string AqueousETF = "ETF";
        public const string AqueousFlags = "Flags";
        public const string AqueousAudit = "Audit";
        public const string AqueousStartDT = "Start Date and Time";
        public const string AqueousEndDT = "End Date and Time";
        public const string AqueousComment = "Comment";

        public const string GaseousTrapID = "Trap ID";
        public const string GaseousSampleType = "Sample Type";
        public const string GaseousSampleVolume = "Sample Volume";
        public const string GaseousPeakArea = "Peak Area";
        public const string GaseousRawResult = "Raw Result";
        public const string GaseousGrossConcentration = "Gross Concentration";
        public const string GaseousRecovery = "Recovery";
        public const string GaseousETF = "ETF";
        public const string GaseousFlags = "Flags";
        public const string GaseousAudit = "Audit";
        public const string GaseousStartDT = "Start Date and Time";
        public const string GaseousEndDT = "End Date and Time";
        public const string GaseousComment = "Comment";

        /// <summary>
        /// A new list is built on each get, so callers never share or mutate it. The order here
        /// fixes each column's position in the serialized string, so reordering it changes how
        /// stored strings are read. Flags and Audit are not included, so lookups for them read as
        /// shown and writes are ignored.
        /// </summary>
        private static List<string> AqueousColumnHeaderList
        {
            get
            {
                return new List<string>
                {
                    AqueousLocation,
                    AqueousSampleGroup,
                    AqueousSampleType,
                    AqueousBrCl,
                    AqueousAliquot,
                    AqueousAnalysisVolume,
                    AqueousExternalDilutionFactor,
                    AqueousDigest,
                    AqueousSampleMass,
                    AqueousPeakArea,
                    AqueousRawResult,
                    AqueousGrossResult,
                    AqueousFinalResult,
                    AqueousSolidConcentration1,
                    AqueousSolidConcentration2,
                    AqueousRecovery,
                    AqueousETF,
                    AqueousStartDT,
                    AqueousEndDT,
                    AqueousComment,
                };
            }
        }
        /// <summary>
        /// Defines the 11 gaseous positions; Flags and Audit are left out here as well.
        /// </summary>
        private static List<string> GaseousColumnHeaderList
        {
            get
            {
                return new List<string>
                {
                    GaseousTrapID,
                    GaseousSampleType,
                    GaseousSampleVolume,
                    GaseousPeakArea,
                    GaseousRawResult,
                    GaseousGrossConcentration,
                    GaseousRecovery,
                    GaseousETF,
                    GaseousStartDT,
                    GaseousEndDT,
                    GaseousComment,
                };
            }
        }
        #endregion Constants

        #region Fields
        // True means Hiding, False means Showing.
        private List<bool> _AqueousColumnHeaderHiddenSettings { get; set; } = new List<bool>();
        /// <summary>
        /// Same convention as the aqueous list; it holds one entry per GaseousColumnHeaderList item
        /// once construction finishes.
        /// </summary>
        private List<bool> _GaseousColumnHeaderHiddenSettings { get; set; } = new List<bool>();
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Starts with every column shown for both kinds.
        /// </summary>
        public WorksheetColumnHeaderHideShowSettings()
        {
            SetToDefault();
        }
        /// <summary>
        /// Each string is validated on its own, so a bad aqueous string does not stop a valid
        /// gaseous string from applying.
        /// </summary>
        public WorksheetColumnHeaderHideShowSettings(string aqueousSettingString, string gaseousSettingString)
        {
            SetWorksheetColumnHeaderHideShowSettings(aqueousSettingString, gaseousSettingString);
        }
        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// Returns a copy, so changes by the caller do not affect this class.
        /// </summary>
        public static List<string> GetAqueousColumnHeaderList()
        {
            return new List<string>(AqueousColumnHeaderList);
        }
        public static List<string> GetGaseousColumnHeaderList()
        {
            return new List<string>(GaseousColumnHeaderList);
        }

        #region Aqueous
        /// <summary>
        /// Twenty false values, meaning every aqueous column is shown.
        /// </summary>
        private List<bool> DefaultAqueousColumnHeaderHiddenSettings
        {
            get
            {
                List<bool> rv = new();
                rv.AddRange(Enumerable.Repeat(false, AqueousColumnHeaderList.Count));

                return rv;
            }
        }
        /// <summary>
        /// Get the value of the specified column.
        /// True -> Hiding, False -> Showing
        /// </summary>
        /// <param name="colName"></param>
        /// <returns></returns>
        public bool GetAqueousHideShowSettingByColumnName(string colName)
        {
            int ctSettings = _AqueousColumnHeaderHiddenSettings.Count;
            // The match is exact and case-sensitive; an unknown name gives -1.
            int idx = AqueousColumnHeaderList.FindIndex(a => a == colName);

            // An unknown name or an index past the flag list reads as shown (false) instead of
            // throwing.
            return idx >= 0 && idx < ctSettings && _AqueousColumnHeaderHiddenSettings[idx];
        }
        public void SetAqueousSettingByColumnName(string colName, bool isHiding)
        {
            int ctSettings = _AqueousColumnHeaderHiddenSettings.Count;

            int idx = AqueousColumnHeaderList.FindIndex(a => a == colName);
            // An unknown column name is ignored without error.
            if (idx >= 0 && idx < ctSettings)
            {
                _AqueousColumnHeaderHiddenSettings[idx] = isHiding;
            }
        }
        #endregion Aqueous

        #region Gaseous
        private List<bool> DefaultGaseousColumnHeaderHiddenSettings
        {
            get
            {
                List<bool> rv = new();
                rv.AddRange(Enumerable.Repeat(false, GaseousColumnHeaderList.Count));

                return rv;
            }
        }
        public bool GetGaseousHideShowSettingByColumnName(string colName)
        {
            int ctSettings = _GaseousColumnHeaderHiddenSettings.Count;
            int idx = GaseousColumnHeaderList.FindIndex(a => a == colName);

            return idx >= 0 && idx < ctSettings && _GaseousColumnHeaderHiddenSettings[idx];
        }
        public void SetGaseousSettingByColumnName(string colName, bool isHiding)
        {
            int ctSettings = _GaseousColumnHeaderHiddenSettings.Count;

            int idx = GaseousColumnHeaderList.FindIndex(a => a == colName);
            if (idx >= 0 && idx < ctSettings)
            {
                _GaseousColumnHeaderHiddenSettings[idx] = isHiding;
            }
        }
        #endregion Gaseous
        #region Serialization
        public string AqueousColumnHeaderHiddenSettingsString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // For example, with only Location and Comment hidden, the result is "1" followed
                // by eighteen "0" characters and then "1".
                for (int i = 0; i < _AqueousColumnHeaderHiddenSettings.Count; i++)
                {
                    sb.Append(_AqueousColumnHeaderHiddenSettings[i] ? "1" : "0");
                }

                return sb.ToString();
            }
        }
        public bool GetAqueousColumnHeaderHiddenSettingsFromString(string settingsString)
        {
            // The length check uses the trimmed text. Any character other than '1' at a position
            // reads as shown, so '0' is not strictly required.
            if (!string.IsNullOrWhiteSpace(settingsString) && settingsString.Trim().Length == AqueousColumnHeaderList.Count)
            {
                // This writes in place and assumes the flag list already holds one entry per
                // column, which the constructors ensure.
                for (int i = 0; i < _AqueousColumnHeaderHiddenSettings.Count; i++)
                {
                    _AqueousColumnHeaderHiddenSettings[i] = settingsString.Substring(i, 1) == "1";
                }

                return true;
            }
            else
            {
                // On rejection the current flags stay unchanged.
                return false;
            }
        }
        public string GaseousColumnHeaderHiddenSettingsString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < _GaseousColumnHeaderHiddenSettings.Count; i++)
                {
                    sb.Append(_GaseousColumnHeaderHiddenSettings[i] ? "1" : "0");
                }

                return sb.ToString();
            }
        }
        public bool GetGaseousColumnHeaderHiddenSettingsFromString(string settingsString)
        {
            if (!string.IsNullOrWhiteSpace(settingsString) && settingsString.Trim().Length == GaseousColumnHeaderList.Count)
            {
                // The loop bound is the header count, which matches the flag list length after
                // construction.
                for (int i = 0; i < GaseousColumnHeaderList.Count; i++)
                {
                    _GaseousColumnHeaderHiddenSettings[i] = settingsString.Substring(i, 1) == "1";
                }

                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion Serialization

        /// <summary>
        /// Passing null makes both parses fail, so each kind resets to all shown.
        /// </summary>
        public void SetToDefault()
        {
            SetWorksheetColumnHeaderHideShowSettings(null, null);
        }
        #endregion Public Methods

        #region Private Methods
        private void SetWorksheetColumnHeaderHideShowSettings(string aqueousSettingString, string gaseousSettingString)
        {
            // The defaults are loaded first so the parse has a correctly sized list to write into.
            _AqueousColumnHeaderHiddenSettings.Clear();
            _AqueousColumnHeaderHiddenSettings.AddRange(DefaultAqueousColumnHeaderHiddenSettings);
            if(!GetAqueousColumnHeaderHiddenSettingsFromString(aqueousSettingString))
            {
                _AqueousColumnHeaderHiddenSettings.Clear();
                _AqueousColumnHeaderHiddenSettings.AddRange(DefaultAqueousColumnHeaderHiddenSettings);
            }

            _GaseousColumnHeaderHiddenSettings.Clear();
            _GaseousColumnHeaderHiddenSettings.AddRange(DefaultGaseousColumnHeaderHiddenSettings);
            if(!GetGaseousColumnHeaderHiddenSettingsFromString(gaseousSettingString))
            {
                _GaseousColumnHeaderHiddenSettings.Clear();
                _GaseousColumnHeaderHiddenSettings.AddRange(DefaultGaseousColumnHeaderHiddenSettings);
            }
        }
        #endregion Private Methods
        /// <summary>
        /// A null argument is ignored. Another instance has the same column counts, so its strings
        /// always pass the length check and replace every flag here.
        /// </summary>
        public void Update(WorksheetColumnHeaderHideShowSettings settings)
        {
            if (settings != null)
            {
                GetAqueousColumnHeaderHiddenSettingsFromString(settings.AqueousColumnHeaderHiddenSettingsString);
                GetGaseousColumnHeaderHiddenSettingsFromString(settings.GaseousColumnHeaderHiddenSettingsString);
            }
        }
    }
}
