/*
 * Keeps per-item hide/show flags for the status panel of three device families (Legacy 2600,
 * 2600-H and 2700) and converts them to and from compact strings of "0" and "1", one character per
 * item, with "1" meaning hidden. Each family has static display names built from a parameter name
 * plus a bracketed unit, a static ordered name list that fixes each item's position, a default
 * flag list of the same length, and an instance flag list. The get/set-by-name methods and the
 * per-item Visibility and Visible properties all reach that instance list through the name list.
 * The constructors fill every flag list with defaults first and then, per family, overwrite it
 * from a stored string only when that string has exactly the right length. The String properties
 * write text in the same order the parse methods accept, so a value written out can be read back.
 * IsAllCurvesShareSameUnit walks the shown items of one family and compares their bracketed units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using WelmeTia.Devices.DataFrame;
using WelmeTia.Devices.DataFrame.StatusReturnResults;
using static WelmeTia.Devices.Types;


namespace EvteRia.Model
{
    /// <summary>
    /// Each instance owns only its three flag lists. The names, name lists and defaults are static
    /// and rebuilt on every access, so two instances differ only in which items are hidden.
    /// </summary>
    public class StatusPanelItemsHideShowSettings : HideShowBase
    {
        /// <summary>
        /// Gives every family its default flags. Legacy 2600 and 2600-H start with every item
        /// shown. 2700 starts with every item hidden except PMT Signal and the valves. The matching
        /// strings are 5, 11 and 18-plus-valve-count characters long.
        /// </summary>
        public StatusPanelItemsHideShowSettings()
        {
            // Params of 2600 Legacy models 
            _HideShowSettings_Legacy2600 = new List<bool>();
            // Each family list starts with one flag per name so that later index access by name
            // position cannot go out of range.
            _HideShowSettings_Legacy2600.AddRange(DefaultHideShowSettings_Legacy2600);

            // Params of 2700 
            _HideShowSettings_2700 = new List<bool>();
            // The 2700 default list is sized from the full name list including valves, so its
            // length follows the valve count that is read when the type is first used.
            _HideShowSettings_2700.AddRange(DefaultHideShowSettings_2700);

            // Params of 2600-H models
            _HideShowSettings_2600H = new List<bool>();
            _HideShowSettings_2600H.AddRange(DefaultHideShowSettings_2600H);
        }

        /// <summary>
        /// Each string is parsed on its own; a missing or wrong-length string resets only its
        /// family to defaults, and the other families still load.
        /// </summary>
        public StatusPanelItemsHideShowSettings(string hideShowSettingString_Legacy2600, string hideShowSettingString_2700, string hideShowSettingString_2600H)
        {
            // Params of 2600 Legacy models 
            _HideShowSettings_Legacy2600 = new List<bool>();
            // Defaults go in first because the parser loops over the current flag count. With an
            // empty list it would accept a valid string yet set no flag at all.
            _HideShowSettings_Legacy2600.AddRange(DefaultHideShowSettings_Legacy2600);
            // A false result covers null, blank and wrong-length strings. For example, a
            // 4-character Legacy string is rejected and all five Legacy items stay shown.
            if (!GetHideShowSettings_Legacy2600_FromRegisterString(hideShowSettingString_Legacy2600))
            {
                // The parser rejects the string before writing any flag, so this reset only
                // restores the defaults already loaded above.
                _HideShowSettings_Legacy2600.Clear();
                _HideShowSettings_Legacy2600.AddRange(DefaultHideShowSettings_Legacy2600);
            }


            // Params of 2700 
            _HideShowSettings_2700 = new List<bool>();
            _HideShowSettings_2700.AddRange(DefaultHideShowSettings_2700);
            // For 2700 the expected length is 18 plus the valve count, e.g. 22 with four valves. A
            // string of any other length leaves the default pattern in place.
            if (!GetHideShowSettings_2700_FromRegisterString(hideShowSettingString_2700))
            {
                _HideShowSettings_2700.Clear();
                _HideShowSettings_2700.AddRange(DefaultHideShowSettings_2700);
            }


            // Params of 2600-H models
            _HideShowSettings_2600H = new List<bool>();
            _HideShowSettings_2600H.AddRange(DefaultHideShowSettings_2600H);
            // Expects exactly 11 characters. For example, "00000000001" hides only the status item
            // at position 10 and leaves the ten numeric items shown.
            if (!GetHideShowSettings_2600H_FromRegisterString(hideShowSettingString_2600H))
            {
                _HideShowSettings_2600H.Clear();
                _HideShowSettings_2600H.AddRange(DefaultHideShowSettings_2600H);
            }
        }




        #region =================== [ 2600 Legacy ] show/hide settings region  =========================



        // hide show name list (for UI binding)
        // Legacy2600, 2600S, 2600S-NG, 2600-NG
        public static string HideShowName_Legacy2600_MFC => AD12DetailsForSampleRowDetail.MFC_ParameterName_2600Legacy + " (ml/min)";
        /// <summary>
        /// Hidden when the stored flag is true; a name that is not found counts as shown.
        /// </summary>
        public string Visibility_Legacy2600_MFC
        {
            // Recomputed on every read, so a change made through
            // SetHideShowSetting_Legacy2600_ByColumnName appears on the next access. MFC sits at
            // position 0, the first character of the Legacy string.
            get
            {
                if (GetHideShowSetting_Legacy2600_ByItemName(HideShowName_Legacy2600_MFC))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        /// <summary>
        /// Boolean counterpart of Visibility_Legacy2600_MFC. The two always agree because both
        /// negate the same lookup.
        /// </summary>
        public bool Visible_Legacy2600_MFC
        {
            get
            {
                return !GetHideShowSetting_Legacy2600_ByItemName(HideShowName_Legacy2600_MFC);
            }
        }

        /// <summary>
        /// This name has no position in the Legacy name list.
        /// SetHideShowSetting_Legacy2600_ByColumnName therefore ignores it, and the Legacy string
        /// carries no character for it.
        /// </summary>
        public static string HideShowName_Legacy2600_PumpSpeed => AD12DetailsForSampleRowDetail.PumpSpeed_ParameterName_2600Legacy + " (rpm)";
        public string Visibility_Legacy2600_PumpSpeed
        {
            get
            {
                if (GetHideShowSetting_Legacy2600_ByItemName(HideShowName_Legacy2600_PumpSpeed))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        /// <summary>
        /// Always true, whatever string was loaded, because the lookup for this name falls through
        /// to false.
        /// </summary>
        public bool Visible_Legacy2600_PumpSpeed
        {
            get
            {
                return !GetHideShowSetting_Legacy2600_ByItemName(HideShowName_Legacy2600_PumpSpeed);
            }
        }

        /// <summary>
        /// Its "(amp)" unit appears nowhere else. IsAllCurvesShareSameUnit never reaches it,
        /// because that method walks only the Legacy name list.
        /// </summary>
        public static string HideShowName_Legacy2600_PumpCurrent => AD12DetailsForSampleRowDetail.PumpCurrent_ParameterName_2600Legacy + " (amp)";
        public string Visibility_Legacy2600_PumpCurrent
        {
            get
            {
                if (GetHideShowSetting_Legacy2600_ByItemName(HideShowName_Legacy2600_PumpCurrent))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_Legacy2600_PumpCurrent
        {
            get
            {
                return !GetHideShowSetting_Legacy2600_ByItemName(HideShowName_Legacy2600_PumpCurrent);
            }
        }

        /// <summary>
        /// Position 1 in the Legacy string. Its "(°C)" unit is unique in this family, so showing it
        /// alongside any other shown item makes IsAllCurvesShareSameUnit return false.
        /// </summary>
        public static string HideShowName_Legacy2600_LampTemperature => AD12DetailsForSampleRowDetail.LampTemperature_ParameterName_2600Legacy + " (°C)";
        public string Visibility_Legacy2600_LampTemperature
        {
            get
            {
                if (GetHideShowSetting_Legacy2600_ByItemName(HideShowName_Legacy2600_LampTemperature))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_Legacy2600_LampTemperature
        {
            get
            {
                return !GetHideShowSetting_Legacy2600_ByItemName(HideShowName_Legacy2600_LampTemperature);
            }
        }

        /// <summary>
        /// Position 2. It shares "(V.)" with Lamp Drive Voltage and Baseline, so those three can be
        /// shown together and still report one common unit.
        /// </summary>
        public static string HideShowName_Legacy2600_LampIntensity => AD12DetailsForSampleRowDetail.LampIntensity_ParameterName_2600Legacy + " (V.)";
        public string Visibility_Legacy2600_LampIntensity
        {
            get
            {
                if (GetHideShowSetting_Legacy2600_ByItemName(HideShowName_Legacy2600_LampIntensity))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_Legacy2600_LampIntensity
        {
            get
            {
                return !GetHideShowSetting_Legacy2600_ByItemName(HideShowName_Legacy2600_LampIntensity);
            }
        }

        /// <summary>
        /// Position 3. For example, the Legacy string "00010" hides only this item.
        /// </summary>
        public static string HideShowName_Legacy2600_LampDriveVoltage => AD12DetailsForSampleRowDetail.LampDriveVoltage_ParameterName_2600Legacy + " (V.)";
        public string Visibility_Legacy2600_LampDriveVoltage
        {
            get
            {
                if (GetHideShowSetting_Legacy2600_ByItemName(HideShowName_Legacy2600_LampDriveVoltage))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_Legacy2600_LampDriveVoltage
        {
            get
            {
                return !GetHideShowSetting_Legacy2600_ByItemName(HideShowName_Legacy2600_LampDriveVoltage);
            }
        }

        /// <summary>
        /// The label is a fixed string rather than taken from the parameter-name source, yet it
        /// still holds the last position in the stored string.
        /// </summary>
        public static string HideShowName_Legacy2600_TheLastAD24ReadingVoltage => "Baseline (V.)";
        /// <summary>
        /// Position 4, the last character of the Legacy string. Any Legacy string ending in "1"
        /// hides this item.
        /// </summary>
        public string Visibility_Legacy2600_TheLastAD24ReadingVoltage
        {
            get
            {
                if (GetHideShowSetting_Legacy2600_ByItemName(HideShowName_Legacy2600_TheLastAD24ReadingVoltage))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_Legacy2600_TheLastAD24ReadingVoltage
        {
            get
            {
                return !GetHideShowSetting_Legacy2600_ByItemName(HideShowName_Legacy2600_TheLastAD24ReadingVoltage);
            }
        }






        // 1. static ==> Return the all item name list of "StatusPanelItemsHideShowSettings (2600 Model)"
        public static List<string> GetHideShowSettingsNameList_Legacy2600()
        {
            // Returns a new list on each call, so a caller can sort or edit it without changing
            // the order that the flags depend on.
            return new List<string>(HideShowSettingsNameList_Legacy2600);
        }
        // 2. static private function to get the item name list
        private static List<string> HideShowSettingsNameList_Legacy2600
        {
            // Order sets the position of each item in the stored "0/1" string. Pump Speed and Pump
            // Current are not in this list, so their lookups always return false and those items
            // always show.
            get
            {
                int nameCount = 5;
                var result = new List<string>(nameCount);
                // SetCount sizes the list to 5 so the span can be filled by index. The size must
                // equal the number of assignments below, or the extra slots stay null.
                CollectionsMarshal.SetCount(result, nameCount);
                var span = CollectionsMarshal.AsSpan(result);
                // The index here equals both the character position in
                // HideShowSettings_Legacy2600_String and the flag index in
                // _HideShowSettings_Legacy2600.
                span[0] = HideShowName_Legacy2600_MFC;
                span[1] = HideShowName_Legacy2600_LampTemperature;
                span[2] = HideShowName_Legacy2600_LampIntensity;
                span[3] = HideShowName_Legacy2600_LampDriveVoltage;
                span[4] = HideShowName_Legacy2600_TheLastAD24ReadingVoltage;

                return result;
            }
        }

        // 3. static private function to get the default value for hiding info of each item in StatusPanelItemsHideShowSettings (2600 Model)
        private static List<bool> DefaultHideShowSettings_Legacy2600
        {
            // Built fresh on each access. The constructors copy its values into their own lists,
            // so nothing later written to a flag list can change the defaults.
            get
            {
                // Legacy default: every item is shown.
                var results = new List<bool>();
                // for 2600 Legacy Models
                results.AddRange(Enumerable.Repeat(false, HideShowSettingsNameList_Legacy2600.Count));
                return results;
            }
        }
        // 4. private property to get "isHiding" settings value mapping to 'HideShowSettingsNameList'
        private List<bool> _HideShowSettings_Legacy2600 { get; set; }



        //  5. public function to get/set the value to '_HideShowSettings'
        // 5.1 public function to get single value
        public bool GetHideShowSetting_Legacy2600_ByItemName(string itemName)
        {
            // The name list is rebuilt on every call, so each lookup is a fresh linear search.
            // Names that are absent return false, which means shown.
            int itemIndex = HideShowSettingsNameList_Legacy2600.FindIndex(a => a == itemName);
            // The flag list is sized from the same name count, so a found index is always valid
            // for _HideShowSettings_Legacy2600 too. If a name occurs more than once, only its
            // first position is read.
            if ((itemIndex >= 0) && (itemIndex < HideShowSettingsNameList_Legacy2600.Count))
            {
                return _HideShowSettings_Legacy2600[itemIndex];
            }
            return false;
        }
        // 5.2 public function to set a single valu
        public void SetHideShowSetting_Legacy2600_ByColumnName(string itemName, bool isHiding)
        {
            // Names that are not in the list are ignored without error.
            int itemIndex = HideShowSettingsNameList_Legacy2600.FindIndex(a => a == itemName);
            // If a name occurs more than once, only its first position is written, and the later
            // copy keeps its old flag.
            if ((itemIndex >= 0) && (itemIndex < HideShowSettingsNameList_Legacy2600.Count))
            {
                // Only the in-memory flag changes. HideShowSettings_Legacy2600_String must be read
                // afterwards to get text that reflects it.
                _HideShowSettings_Legacy2600[itemIndex] = isHiding;
                return;
            }
        }

        // 5.3 get settings string (to be written into register)
        public string HideShowSettings_Legacy2600_String
        {
            // One character per item in name-list order, "1" meaning hidden, e.g. hiding only MFC
            // gives "10000".
            get
            {
                // "0000011..."
                var sb = new StringBuilder();
                // The output length equals the flag count, 5 for this family. That is exactly the
                // length GetHideShowSettings_Legacy2600_FromRegisterString accepts, so the text
                // can be fed straight back in.
                for (int i = 0; i < _HideShowSettings_Legacy2600.Count; i++)
                {
                    sb.Append(_HideShowSettings_Legacy2600[i] ? "1" : "0");
                }
                return sb.ToString();
            }
        }
        // 5.4 set settings list by setting string (read from register)
        public bool GetHideShowSettings_Legacy2600_FromRegisterString(string settingsString)
        {
            // "0000011..."
            if (!string.IsNullOrWhiteSpace(settingsString))
            {
                // The trimmed length must equal the item count exactly, e.g. 5 for Legacy 2600.
                if (settingsString.Trim().Length == HideShowSettingsNameList_Legacy2600.Count)
                {
                    // Flags are overwritten only after the length test passes, so a rejected
                    // string leaves every existing flag unchanged.
                    for (int i = 0; i < _HideShowSettings_Legacy2600.Count; i++)
                    {
                        // Any character other than "1", such as "0" or "x", is read as shown. For
                        // example, "10000" hides MFC only.
                        _HideShowSettings_Legacy2600[i] = settingsString.Substring(i, 1) == "1";
                    }
                    return true;
                }
            }

            // Null, empty, all-whitespace and wrong-length strings all end here without touching
            // the flags.
            return false;
        }
        #endregion region





        #region =================== [ 2600-H ] show/hide settings region  =========================



        // hide show name list (for UI binding)
        // 2600-H
        public static string HideShowName_2600H_MFC => AD12DetailsForSampleRowDetail.MFC_ParameterName_2600H + " (ml/min)";
        public string Visibility_2600H_MFC
        {
            // Position 0 of the 2600-H string. The read goes through
            // GetHideShowSetting_2600H_ByItemName, which rebuilds the 11-name list on each call.
            get
            {
                if (GetHideShowSetting_2600H_ByItemName(HideShowName_2600H_MFC))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2600H_MFC
        {
            get
            {
                return !GetHideShowSetting_2600H_ByItemName(HideShowName_2600H_MFC);
            }
        }

        /// <summary>
        /// Position 1. It is one of four 2600-H flow items with "(ml/min)", so showing only these
        /// four lets IsAllCurvesShareSameUnit return "(ml/min)".
        /// </summary>
        public static string HideShowName_2600H_SpargeFlow => AD12DetailsForSampleRowDetail.SpargeFlow_ParameterName_2600H + " (ml/min)";
        public string Visibility_2600H_SpargeFlow
        {
            get
            {
                if (GetHideShowSetting_2600H_ByItemName(HideShowName_2600H_SpargeFlow))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2600H_SpargeFlow
        {
            get
            {
                return !GetHideShowSetting_2600H_ByItemName(HideShowName_2600H_SpargeFlow);
            }
        }

        /// <summary>
        /// Position 2. For example, "00100000000" hides only this item.
        /// </summary>
        public static string HideShowName_2600H_PurgeFlow => AD12DetailsForSampleRowDetail.PurgeFlow_ParameterName_2600H + " (ml/min)";
        public string Visibility_2600H_PurgeFlow
        {
            get
            {
                if (GetHideShowSetting_2600H_ByItemName(HideShowName_2600H_PurgeFlow))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2600H_PurgeFlow
        {
            get
            {
                return !GetHideShowSetting_2600H_ByItemName(HideShowName_2600H_PurgeFlow);
            }
        }

        /// <summary>
        /// Position 3, the last of the four "(ml/min)" items that open the 2600-H list.
        /// </summary>
        public static string HideShowName_2600H_SpareFlow => AD12DetailsForSampleRowDetail.SpareFlow_ParameterName_2600H + " (ml/min)";
        public string Visibility_2600H_SpareFlow
        {
            get
            {
                if (GetHideShowSetting_2600H_ByItemName(HideShowName_2600H_SpareFlow))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2600H_SpareFlow
        {
            get
            {
                return !GetHideShowSetting_2600H_ByItemName(HideShowName_2600H_SpareFlow);
            }
        }

        /// <summary>
        /// Position 4. The unit is written "(v.)" in lower case, and the ordinal comparison in
        /// IsAllCurvesShareSameUnit treats that as different from "(V.)".
        /// </summary>
        public static string HideShowName_2600H_PMTHighVoltage => AD12DetailsForSampleRowDetail.PMTHighVoltage_ParameterName_2600H + " (v.)";
        public string Visibility_2600H_PMTHighVoltage
        {
            get
            {
                if (GetHideShowSetting_2600H_ByItemName(HideShowName_2600H_PMTHighVoltage))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2600H_PMTHighVoltage
        {
            get
            {
                return !GetHideShowSetting_2600H_ByItemName(HideShowName_2600H_PMTHighVoltage);
            }
        }

        /// <summary>
        /// Position 5. It is the only "(°C)" item in this family, so showing it with any other
        /// numeric item ends the unit match.
        /// </summary>
        public static string HideShowName_2600H_LampTemperature => AD12DetailsForSampleRowDetail.LampTemperature_ParameterName_2600H + " (°C)";
        public string Visibility_2600H_LampTemperature
        {
            get
            {
                if (GetHideShowSetting_2600H_ByItemName(HideShowName_2600H_LampTemperature))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2600H_LampTemperature
        {
            get
            {
                return !GetHideShowSetting_2600H_ByItemName(HideShowName_2600H_LampTemperature);
            }
        }

        /// <summary>
        /// Position 6. It shares "(v.)" with PMT High Voltage, Lamp Drive Voltage and Baseline
        /// Voltage.
        /// </summary>
        public static string HideShowName_2600H_LampIntensity => AD12DetailsForSampleRowDetail.LampIntensity_ParameterName_2600H + " (v.)";
        public string Visibility_2600H_LampIntensity
        {
            get
            {
                if (GetHideShowSetting_2600H_ByItemName(HideShowName_2600H_LampIntensity))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2600H_LampIntensity
        {
            get
            {
                return !GetHideShowSetting_2600H_ByItemName(HideShowName_2600H_LampIntensity);
            }
        }

        /// <summary>
        /// Position 7, another "(v.)" item in the 2600-H list.
        /// </summary>
        public static string HideShowName_2600H_LampDriveVoltage => AD12DetailsForSampleRowDetail.LampDriveVoltage_ParameterName_2600H + " (v.)";
        public string Visibility_2600H_LampDriveVoltage
        {
            get
            {
                if (GetHideShowSetting_2600H_ByItemName(HideShowName_2600H_LampDriveVoltage))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2600H_LampDriveVoltage
        {
            get
            {
                return !GetHideShowSetting_2600H_ByItemName(HideShowName_2600H_LampDriveVoltage);
            }
        }

        /// <summary>
        /// Position 8. It is the only "(mA.)" item in this family.
        /// </summary>
        public static string HideShowName_2600H_LampCurrent => AD12DetailsForSampleRowDetail.LampCurrent_ParameterName_2600H + " (mA.)";
        public string Visibility_2600H_LampCurrent
        {
            get
            {
                if (GetHideShowSetting_2600H_ByItemName(HideShowName_2600H_LampCurrent))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2600H_LampCurrent
        {
            get
            {
                return !GetHideShowSetting_2600H_ByItemName(HideShowName_2600H_LampCurrent);
            }
        }

        /// <summary>
        /// Position 9, the last numeric item before the status entry.
        /// </summary>
        public static string HideShowName_2600H_BaselineVoltage => AD12DetailsForSampleRowDetail.BaselineVoltage_ParameterName_2600H + " (v.)";
        public string Visibility_2600H_BaselineVoltage
        {
            get
            {
                if (GetHideShowSetting_2600H_ByItemName(HideShowName_2600H_BaselineVoltage))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2600H_BaselineVoltage
        {
            get
            {
                return !GetHideShowSetting_2600H_ByItemName(HideShowName_2600H_BaselineVoltage);
            }
        }

        /// <summary>
        /// Falls back to an empty name when no title is available; blank names are skipped by the
        /// unit check.
        /// </summary>
        public static string HideShowName_2600H_StatusOf2600H => AD12DetailsForSampleRowDetail.StatusNamesOf2600_Title_2600H ?? "";
        /// <summary>
        /// Position 10, the last character. If the title source yields null, this name is "", and
        /// the lookup matches the empty entry at position 10, so the flag still applies.
        /// </summary>
        public string Visibility_2600H_StatusOf2600H
        {
            get
            {
                if (GetHideShowSetting_2600H_ByItemName(HideShowName_2600H_StatusOf2600H))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2600H_StatusOf2600H
        {
            get
            {
                return !GetHideShowSetting_2600H_ByItemName(HideShowName_2600H_StatusOf2600H);
            }
        }

        // 1. static ==> Return the all item name list of "StatusPanelItemsHideShowSettings (2600 Model)"
        public static List<string> GetHideShowSettingsNameList_2600H()
        {
            // Returns a copy, like the Legacy version, so changes made by the caller do not touch
            // the order.
            return new List<string>(HideShowSettingsNameList_2600H);
        }
        // 2. static private function to get the item name list
        private static List<string> HideShowSettingsNameList_2600H
        {
            get
            {
                // Must equal the 11 assignments below; changing the order changes the meaning of
                // saved 2600-H strings.
                int nameCount = 11;
                var result = new List<string>(nameCount);
                CollectionsMarshal.SetCount(result, nameCount);
                var span = CollectionsMarshal.AsSpan(result);
                // The index here is the character position in HideShowSettings_2600H_String and
                // the flag index in _HideShowSettings_2600H.
                span[0] = HideShowName_2600H_MFC;
                span[1] = HideShowName_2600H_SpargeFlow;
                span[2] = HideShowName_2600H_PurgeFlow;
                span[3] = HideShowName_2600H_SpareFlow;
                span[4] = HideShowName_2600H_PMTHighVoltage;
                span[5] = HideShowName_2600H_LampTemperature;
                span[6] = HideShowName_2600H_LampIntensity;
                span[7] = HideShowName_2600H_LampDriveVoltage;
                span[8] = HideShowName_2600H_LampCurrent;
                span[9] = HideShowName_2600H_BaselineVoltage;
                span[10] = HideShowName_2600H_StatusOf2600H;

                return result;
            }
        }

        // 3. static private function to get the default value for hiding info of each item in StatusPanelItemsHideShowSettings (2600 Model)
        private static List<bool> DefaultHideShowSettings_2600H
        {
            get
            {
                // 2600-H default: every item is shown.
                var results = new List<bool>();
                // default not hide status for all item in 2600H
                results.AddRange(Enumerable.Repeat(false, HideShowSettingsNameList_2600H.Count));
                return results;
            }
        }
        // 4. private property to get "isHiding" settings value mapping to 'HideShowSettingsNameList'
        private List<bool> _HideShowSettings_2600H { get; set; }

        //  5. public function to get/set the value to '_HideShowSettings'
        // 5.1 public function to get single value
        public bool GetHideShowSetting_2600H_ByItemName(string itemName)
        {
            int itemIndex = HideShowSettingsNameList_2600H.FindIndex(a => a == itemName);
            // Same lookup rules as the Legacy family: the first match wins, and a missing name
            // reads as not hidden.
            if ((itemIndex >= 0) && (itemIndex < HideShowSettingsNameList_2600H.Count))
            {
                return _HideShowSettings_2600H[itemIndex];
            }
            return false;
        }
        // 5.2 public function to set a single valu
        public void SetHideShowSetting_2600H_ByColumnName(string itemName, bool isHiding)
        {
            int itemIndex = HideShowSettingsNameList_2600H.FindIndex(a => a == itemName);
            if ((itemIndex >= 0) && (itemIndex < HideShowSettingsNameList_2600H.Count))
            {
                // Changes only the flag. Read HideShowSettings_2600H_String afterwards to get the
                // updated 11-character text.
                _HideShowSettings_2600H[itemIndex] = isHiding;
                return;
            }
        }

        // 5.3 get settings string (to be written into register)
        public string HideShowSettings_2600H_String
        {
            get
            {
                // "0000011..."
                var sb = new StringBuilder();
                // Emits 11 characters. For example, hiding PMT High Voltage (position 4) and Lamp
                // Current (position 8) gives "00001000100".
                for (int i = 0; i < _HideShowSettings_2600H.Count; i++)
                {
                    sb.Append(_HideShowSettings_2600H[i] ? "1" : "0");
                }
                return sb.ToString();
            }
        }
        // 5.4 set settings list by setting string (read from register)
        public bool GetHideShowSettings_2600H_FromRegisterString(string settingsString)
        {
            // "0000011..."
            if (!string.IsNullOrWhiteSpace(settingsString))
            {
                // Expects exactly 11 characters after trimming.
                if (settingsString.Trim().Length == HideShowSettingsNameList_2600H.Count)
                {
                    // Flags are written only after the length check passes, so a rejected string
                    // changes nothing.
                    for (int i = 0; i < _HideShowSettings_2600H.Count; i++)
                    {
                        // Only "1" marks an item hidden; every other character reads as shown.
                        _HideShowSettings_2600H[i] = settingsString.Substring(i, 1) == "1";
                    }
                    return true;
                }
            }

            return false;
        }
        #endregion region





        #region =================== [ 2700 ] show/hide settings region  =========================
        /// <summary>
        /// Has no unit in brackets, which is why the unit check excludes it explicitly.
        /// </summary>
        public static string HideShowName2700_CurrentStatus => @"Current Status"; // don't create resource for this
        /// <summary>
        /// Position 0 of the 2700 string and hidden by default. A freshly built instance returns
        /// the hidden value here until the flag is cleared or a stored string puts "0" in that
        /// place.
        /// </summary>
        public string Visibility_2700_CurrentStatus
        {
            get
            {
                if (GetHideShowSetting_2700_ByItemName(HideShowName2700_CurrentStatus))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2700_CurrentStatus
        {
            get
            {
                return !GetHideShowSetting_2700_ByItemName(HideShowName2700_CurrentStatus);
            }
        }



        /// <summary>
        /// Position 2. It is hidden by default, like every fixed 2700 item except PMT Signal.
        /// </summary>
        public static string HideShowName2700_TrapHeater => AD12DetailsForSampleRowDetail.TrapHeater_ParameterName_2700 + " (°C)";
        public string Visibility_2700_TrapHeater
        {
            get
            {
                if (GetHideShowSetting_2700_ByItemName(HideShowName2700_TrapHeater))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2700_TrapHeater
        {
            get
            {
                return !GetHideShowSetting_2700_ByItemName(HideShowName2700_TrapHeater);
            }
        }


        /// <summary>
        /// Position 3, one of the "(°C)" items of the 2700 list.
        /// </summary>
        public static string HideShowName2700_GCOven => AD12DetailsForSampleRowDetail.GCOvenHeater_ParameterName_2700 + " (°C)";
        public string Visibility_2700_GCOven
        {
            get
            {
                if (GetHideShowSetting_2700_ByItemName(HideShowName2700_GCOven))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2700_GCOven
        {
            get
            {
                return !GetHideShowSetting_2700_ByItemName(HideShowName2700_GCOven);
            }
        }

        /// <summary>
        /// Position 4, also "(°C)".
        /// </summary>
        public static string HideShowName2700_Pyrolyzer => AD12DetailsForSampleRowDetail.PyroHeater_ParameterName_2700 + " (°C)";
        public string Visibility_2700_Pyrolyzer
        {
            get
            {
                if (GetHideShowSetting_2700_ByItemName(HideShowName2700_Pyrolyzer))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2700_Pyrolyzer
        {
            get
            {
                return !GetHideShowSetting_2700_ByItemName(HideShowName2700_Pyrolyzer);
            }
        }

        /// <summary>
        /// Position 5, also "(°C)". Trap Heater, GC Oven, Pyrolyzer, Heated Plate, Lamp Block
        /// Temperature and Cold Junction Temperature are the six items that can share "(°C)".
        /// </summary>
        public static string HideShowName2700_HeatedPlate => AD12DetailsForSampleRowDetail.HeatedPlate_ParameterName_2700 + " (°C)";
        public string Visibility_2700_HeatedPlate
        {
            get
            {
                if (GetHideShowSetting_2700_ByItemName(HideShowName2700_HeatedPlate))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2700_HeatedPlate
        {
            get
            {
                return !GetHideShowSetting_2700_ByItemName(HideShowName2700_HeatedPlate);
            }
        }

        /// <summary>
        /// Position 6. Its "(°)" unit is unique, so showing it with any other numeric item ends the
        /// unit match.
        /// </summary>
        public static string HideShowName2700_FlapAngle => AD12DetailsForSampleRowDetail.FlapAngle_ParameterName_2700 + " (°)";
        public string Visibility_2700_FlapAngle
        {
            get
            {
                if (GetHideShowSetting_2700_ByItemName(HideShowName2700_FlapAngle))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2700_FlapAngle
        {
            get
            {
                return !GetHideShowSetting_2700_ByItemName(HideShowName2700_FlapAngle);
            }
        }

        /// <summary>
        /// Position 1, and the only fixed 2700 item shown by default. Its "(mV.)" unit matches Lamp
        /// Drive Voltage, Water Detect Voltage and Water Detect Change Value.
        /// </summary>
        public static string HideShowName2700_PMTSignal => AD12DetailsForSampleRowDetail.PMTSignal_ParameterName_2700 + " (mV.)";
        public string Visibility_2700_PMTSignal
        {
            get
            {
                if (GetHideShowSetting_2700_ByItemName(HideShowName2700_PMTSignal))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2700_PMTSignal
        {
            get
            {
                return !GetHideShowSetting_2700_ByItemName(HideShowName2700_PMTSignal);
            }
        }

        /// <summary>
        /// May be an empty name; it is excluded from the unit check by name as well as by the
        /// blank-name filter.
        /// </summary>
        public static string HideShowName2700_DetectorState => AD12DetailsForSampleRowDetail.DetectorState_ParameterName_2700 ?? "";
        /// <summary>
        /// Position 7. When the name is "", lookups match the empty entry at position 7, so the
        /// flag still takes effect.
        /// </summary>
        public string Visibility_2700_DetectorState
        {
            get
            {
                if (GetHideShowSetting_2700_ByItemName(HideShowName2700_DetectorState))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2700_DetectorState
        {
            get
            {
                return !GetHideShowSetting_2700_ByItemName(HideShowName2700_DetectorState);
            }
        }

        /// <summary>
        /// Position 8. The unit is "(mV.)" here, while the Legacy lamp drive voltage uses "(V.)"
        /// and the 2600-H one "(v.)". Units are only compared within one family.
        /// </summary>
        public static string HideShowName2700_LampDriveVoltage => AD12DetailsForSampleRowDetail.LampDriveVoltage_ParameterName_2700 + " (mV.)";
        public string Visibility_2700_LampDriveVoltage
        {
            get
            {
                if (GetHideShowSetting_2700_ByItemName(HideShowName2700_LampDriveVoltage))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2700_LampDriveVoltage
        {
            get
            {
                return !GetHideShowSetting_2700_ByItemName(HideShowName2700_LampDriveVoltage);
            }
        }

        /// <summary>
        /// Position 9. It is the only "(mA.)" item in the 2700 list.
        /// </summary>
        public static string HideShowName2700_LampCurrent => AD12DetailsForSampleRowDetail.LampCurrent_ParameterName_2700 + " (mA.)";
        public string Visibility_2700_LampCurrent
        {
            get
            {
                if (GetHideShowSetting_2700_ByItemName(HideShowName2700_LampCurrent))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2700_LampCurrent
        {
            get
            {
                return !GetHideShowSetting_2700_ByItemName(HideShowName2700_LampCurrent);
            }
        }

        /// <summary>
        /// Position 10, a "(°C)" item.
        /// </summary>
        public static string HideShowName2700_LampBlockTemperature => AD12DetailsForSampleRowDetail.LampBlockTemperature_ParameterName_2700 + " (°C)";
        public string Visibility_2700_LampBlockTemperature
        {
            get
            {
                if (GetHideShowSetting_2700_ByItemName(HideShowName2700_LampBlockTemperature))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2700_LampBlockTemperature
        {
            get
            {
                return !GetHideShowSetting_2700_ByItemName(HideShowName2700_LampBlockTemperature);
            }
        }

        /// <summary>
        /// Position 11. It shares "(psi)" with the two other pressure items at positions 12 and 13.
        /// </summary>
        public static string HideShowName2700_PG1_TenaxPressure => AD12DetailsForSampleRowDetail.PG1_TenaxPressure_ParameterName_2700 + " (psi)";
        public string Visibility_2700_PG1_TenaxPressure
        {
            get
            {
                if (GetHideShowSetting_2700_ByItemName(HideShowName2700_PG1_TenaxPressure))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2700_PG1_TenaxPressure
        {
            get
            {
                return !GetHideShowSetting_2700_ByItemName(HideShowName2700_PG1_TenaxPressure);
            }
        }

        /// <summary>
        /// Position 12, "(psi)".
        /// </summary>
        public static string HideShowName2700_PG2_GCPressure => AD12DetailsForSampleRowDetail.PG2_GCPressure_ParameterName_2700 + " (psi)";
        public string Visibility_2700_PG2_GCPressure
        {
            get
            {
                if (GetHideShowSetting_2700_ByItemName(HideShowName2700_PG2_GCPressure))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2700_PG2_GCPressure
        {
            get
            {
                return !GetHideShowSetting_2700_ByItemName(HideShowName2700_PG2_GCPressure);
            }
        }

        /// <summary>
        /// Position 13, the last of the three "(psi)" items.
        /// </summary>
        public static string HideShowName2700_PG3_InletPressure => AD12DetailsForSampleRowDetail.PG3_InletPressure_ParameterName_2700 + " (psi)";
        public string Visibility_2700_PG3_InletPressure
        {
            get
            {
                if (GetHideShowSetting_2700_ByItemName(HideShowName2700_PG3_InletPressure))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2700_PG3_InletPressure
        {
            get
            {
                return !GetHideShowSetting_2700_ByItemName(HideShowName2700_PG3_InletPressure);
            }
        }

        /// <summary>
        /// Position 14, "(mV.)".
        /// </summary>
        public static string HideShowName2700_WaterDetectVoltage => AD12DetailsForSampleRowDetail.WaterDetectVoltage_ParameterName_2700 + " (mV.)";
        public string Visibility_2700_WaterDetectVoltage
        {
            get
            {
                if (GetHideShowSetting_2700_ByItemName(HideShowName2700_WaterDetectVoltage))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2700_WaterDetectVoltage
        {
            get
            {
                return !GetHideShowSetting_2700_ByItemName(HideShowName2700_WaterDetectVoltage);
            }
        }

        /// <summary>
        /// Position 15. It is the only "(V.)" item in the 2700 list.
        /// </summary>
        public static string HideShowName2700_ACVoltage => AD12DetailsForSampleRowDetail.ACVoltage_ParameterName_2700 + " (V.)";
        public string Visibility_2700_ACVoltage
        {
            get
            {
                if (GetHideShowSetting_2700_ByItemName(HideShowName2700_ACVoltage))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2700_ACVoltage
        {
            get
            {
                return !GetHideShowSetting_2700_ByItemName(HideShowName2700_ACVoltage);
            }
        }

        /// <summary>
        /// Position 16, "(°C)".
        /// </summary>
        public static string HideShowName2700_ColdJunctionTemperature => AD12DetailsForSampleRowDetail.ColdJunctionTemperature_ParameterName_2700 + " (°C)";
        public string Visibility_2700_ColdJunctionTemperature
        {
            get
            {
                if (GetHideShowSetting_2700_ByItemName(HideShowName2700_ColdJunctionTemperature))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2700_ColdJunctionTemperature
        {
            get
            {
                return !GetHideShowSetting_2700_ByItemName(HideShowName2700_ColdJunctionTemperature);
            }
        }

        /// <summary>
        /// Position 17, the last fixed item. Valve flags start right after it, at position 18.
        /// </summary>
        public static string HideShowName2700_WaterDetectChangeValue => AD12DetailsForSampleRowDetail.WaterDetectChangeValue_ParameterName_2700 + " (mV.)";
        public string Visibility_2700_WaterDetectChangeValue
        {
            get
            {
                if (GetHideShowSetting_2700_ByItemName(HideShowName2700_WaterDetectChangeValue))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
        }
        public bool Visible_2700_WaterDetectChangeValue
        {
            get
            {
                return !GetHideShowSetting_2700_ByItemName(HideShowName2700_WaterDetectChangeValue);
            }
        }



        /// <summary>
        /// Valve numbers are one-based. Out-of-range numbers report Visible here, while
        /// GetVisible_2700_Valve reports false for the same input.
        /// </summary>
        public string GetVisibility_2700_Valve(int valveNumberOneBased)
        {
            // Example: valve 1 reads the name at index 0 of the valve list, which sits at position
            // 18 of the full 2700 list and string.
            if ((valveNumberOneBased > 0) && (valveNumberOneBased <= HideShowName2700_Valves.Count))
            {
                if (GetHideShowSetting_2700_ByItemName(HideShowName2700_Valves[valveNumberOneBased - 1]))
                {
                    return UIConstants.VisibilityHidden;
                }
                else
                {
                    return UIConstants.VisibilityVisible;
                }
            }
            else
            {
                return UIConstants.VisibilityVisible;
            }
        }


        /// <summary>
        /// Returns false for valve numbers outside 1 to the valve count.
        /// </summary>
        public bool GetVisible_2700_Valve(int valveNumberOneBased)
        {
            // Same range test as GetVisibility_2700_Valve. Zero and negative numbers fail the
            // first condition.
            if ((valveNumberOneBased > 0) && (valveNumberOneBased <= HideShowName2700_Valves.Count))
            {
                return !GetHideShowSetting_2700_ByItemName(HideShowName2700_Valves[valveNumberOneBased - 1]);
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Built once, when the type is first used; the valve count fixes the 2700 string length as
        /// 18 plus the number of valves.
        /// </summary>
        protected static List<string> HideShowName2700_Valves { get; } = StatusReturn2700_26_ValveState.GetValveFullNameList();

        /// <summary>
        /// Full 2700 order that the stored string follows: 18 fixed items, then the valve names.
        /// Reordering or inserting entries shifts the meaning of every saved character after that
        /// point.
        /// </summary>
        private static List<string> HideShowAllSettingsNameList_2700
        {
            get
            {
                // A new list is built on every access, so the 18 fixed names and the valve names
                // are recomputed each time a 2700 flag is looked up.
                List<string> results = new List<string>()
                {
                    HideShowName2700_CurrentStatus,
                    HideShowName2700_PMTSignal,
                    HideShowName2700_TrapHeater,
                    HideShowName2700_GCOven,
                    HideShowName2700_Pyrolyzer,
                    HideShowName2700_HeatedPlate,
                    HideShowName2700_FlapAngle,
                    HideShowName2700_DetectorState,
                    HideShowName2700_LampDriveVoltage,
                    HideShowName2700_LampCurrent,
                    HideShowName2700_LampBlockTemperature,
                    HideShowName2700_PG1_TenaxPressure,
                    HideShowName2700_PG2_GCPressure,
                    HideShowName2700_PG3_InletPressure,
                    HideShowName2700_WaterDetectVoltage,
                    HideShowName2700_ACVoltage,
                    HideShowName2700_ColdJunctionTemperature,
                    HideShowName2700_WaterDetectChangeValue,
                };

                // Valves follow the fixed items, so the one-based valve k sits at position 17 + k,
                // e.g. valve 3 at position 20.
                results.AddRange(HideShowName2700_Valves);
                return results;
            }
        }

        /// <summary>
        /// Returns a copy, so callers can change it without affecting the stored order.
        /// </summary>
        public static List<string> GetHideShowAllSettingsNameList_2700_WithoutValves()
        {
            return new List<string>(HideShowSettingsNameList_2700_WithoutValves);
        }
        /// <summary>
        /// Must hold the same 18 items in the same order as the start of
        /// HideShowAllSettingsNameList_2700.
        /// </summary>
        private static List<string> HideShowSettingsNameList_2700_WithoutValves
        {
            get
            {
                // IsAllCurvesShareSameUnit walks this list but looks each entry up by name in the
                // full list. A name missing from the full list would therefore read as shown.
                int nameCount = 18;
                var result = new List<string>(nameCount);
                CollectionsMarshal.SetCount(result, nameCount);
                var span = CollectionsMarshal.AsSpan(result);
                // For the fixed items, the index here equals the character position in
                // HideShowSettings_2700_String.
                span[0] = HideShowName2700_CurrentStatus;
                span[1] = HideShowName2700_PMTSignal;
                span[2] = HideShowName2700_TrapHeater;
                span[3] = HideShowName2700_GCOven;
                span[4] = HideShowName2700_Pyrolyzer;
                span[5] = HideShowName2700_HeatedPlate;
                span[6] = HideShowName2700_FlapAngle;
                span[7] = HideShowName2700_DetectorState;
                span[8] = HideShowName2700_LampDriveVoltage;
                span[9] = HideShowName2700_LampCurrent;
                span[10] = HideShowName2700_LampBlockTemperature;
                span[11] = HideShowName2700_PG1_TenaxPressure;
                span[12] = HideShowName2700_PG2_GCPressure;
                span[13] = HideShowName2700_PG3_InletPressure;
                span[14] = HideShowName2700_WaterDetectVoltage;
                span[15] = HideShowName2700_ACVoltage;
                span[16] = HideShowName2700_ColdJunctionTemperature;
                span[17] = HideShowName2700_WaterDetectChangeValue;

                return result;
            }
        }



        public static List<string> GetHideShowAllSettingsNameList_2700_OnlyValves()
        {
            // Both this method and the private getter produce copies, so the static valve list
            // itself is not handed out for modification.
            return new List<string>(HideShowSettingsNameList_2700_OnlyValves);
        }
        private static List<string> HideShowSettingsNameList_2700_OnlyValves
        {
            get
            {
                // ToList copies the static valve list on each access.
                return HideShowName2700_Valves.ToList();
            }
        }

        /// <summary>
        /// 2700 default: every item hidden except PMT Signal and all valves. The list is built in
        /// the same order as HideShowAllSettingsNameList_2700, so each flag lines up with its name
        /// by index.
        /// </summary>
        private static List<bool> DefaultHideShowSettings_2700
        {
            get
            {
                var results = new List<bool>();
                results.AddRange(Enumerable.Repeat(true, HideShowAllSettingsNameList_2700.Count)); // default hide all items

                // show some inner settings
                List<int> shownItemIndexList = new List<int>();
                int itemIndex = 0;
                // show PMTSignal
                itemIndex = HideShowAllSettingsNameList_2700.FindIndex(a => (a == HideShowName2700_PMTSignal));
                // FindIndex returns -1 if the name is absent; that index is skipped by the range
                // check further down rather than throwing.
                shownItemIndexList.Add(itemIndex);

                // Each valve is located by name in the full list. With duplicate names FindIndex
                // returns the first occurrence, so only that position is switched to shown.
                foreach (string valveName in HideShowName2700_Valves)
                {
                    itemIndex = HideShowAllSettingsNameList_2700.FindIndex(a => (a == valveName));
                    shownItemIndexList.Add(itemIndex);
                }

                // Example with four valves: the list holds 22 true flags, then indices 1 and 18 to
                // 21 are set to false. The resulting string is "10", then sixteen "1", then
                // "0000".
                for (int listIndex = 0; listIndex < shownItemIndexList.Count; listIndex++)
                {
                    itemIndex = shownItemIndexList[listIndex];
                    if ((itemIndex >= 0) && (itemIndex < results.Count))
                        results[itemIndex] = false;
                }

                return results;
            }
        }
        // 4. private property to get "isHiding" settings value mapping to 'HideShowAllSettingsNameList'
        private List<bool> _HideShowSettings_2700 { get; set; }

        //  5. public function to get/set the value to '_HideShowSettings'
        // 5.1 public function to get single value
        public bool GetHideShowSetting_2700_ByItemName(string itemName)
        {
            // The full list is built twice per call, once for the search and once for the bound. A
            // found index always fits the flag list, which was sized from the same list.
            int itemIndex = HideShowAllSettingsNameList_2700.FindIndex(a => a == itemName);
            if ((itemIndex >= 0) && (itemIndex < HideShowAllSettingsNameList_2700.Count))
            {
                return _HideShowSettings_2700[itemIndex];
            }
            return false;
        }
        // 5.2 public function to set a single valu
        public void SetHideShowSetting_2700_ByColumnName(string itemName, bool isHiding)
        {
            int itemIndex = HideShowAllSettingsNameList_2700.FindIndex(a => a == itemName);
            // Valves can be set through this method too, using their full names from the valve
            // list.
            if ((itemIndex >= 0) && (itemIndex < HideShowAllSettingsNameList_2700.Count))
            {
                // Only the in-memory flag changes. Read HideShowSettings_2700_String to get the
                // text to store.
                _HideShowSettings_2700[itemIndex] = isHiding;
                return;
            }
        }

        // 5.3 get settings string (to be written into register)
        public string HideShowSettings_2700_String
        {
            get
            {
                // "0000011..."
                var sb = new StringBuilder();
                // Produces 18 plus the valve count characters, the same length that
                // GetHideShowSettings_2700_FromRegisterString requires.
                for (int i = 0; i < _HideShowSettings_2700.Count; i++)
                {
                    sb.Append(_HideShowSettings_2700[i] ? "1" : "0");
                }
                return sb.ToString();
            }
        }
        // 5.4 set settings list by setting string (read from register)
        public bool GetHideShowSettings_2700_FromRegisterString(string settingsString)
        {
            // "0000011..."
            if (!string.IsNullOrWhiteSpace(settingsString))
            {
                // A string whose length differs from the full name list, e.g. one saved before the
                // valve count changed, is rejected so the caller keeps the defaults.
                if (settingsString.Trim().Length == HideShowAllSettingsNameList_2700.Count)
                {
                    // Flags are written only after the length check passes, so a rejected string
                    // leaves every flag as it was.
                    for (int i = 0; i < _HideShowSettings_2700.Count; i++)
                    {
                        // Any character other than "1" reads as shown. Leading whitespace is not
                        // removed before indexing, even though the length test used the trimmed
                        // string.
                        _HideShowSettings_2700[i] = settingsString.Substring(i, 1) == "1";
                    }
                    return true;
                }
            }

            return false;
        }

        #endregion region


        /// <summary>
        /// Returns true only when every visible, non-blank item of the chosen family carries the
        /// same bracketed unit; curveUnit then holds that unit, e.g. "(ml/min)". Any mismatch, or
        /// no visible items, leaves curveUnit empty and returns false.
        /// </summary>
        public bool IsAllCurvesShareSameUnit(DeviceTypeIdentity deviceTypeIdentity, out string curveUnit)
        {
            // An empty value marks "no unit chosen yet". The result at the end is simply whether
            // this value is still non-empty.
            curveUnit = string.Empty;

            switch (deviceTypeIdentity)
            {
                case DeviceTypeIdentity.Instrument2600HMI:
                    {
                        // Hidden items and blank names are filtered out before any unit is read,
                        // so a hidden item with a different unit never causes a mismatch.
                        foreach (string hideShowName in HideShowSettingsNameList_2600H.Where(itemName => !GetHideShowSetting_2600H_ByItemName(itemName) && !string.IsNullOrWhiteSpace(itemName)))
                        {
                            // With the 2600-H defaults every item is shown. The four flow items
                            // give "(ml/min)", then PMT High Voltage gives "(v.)", and the loop
                            // ends with false.
                            string unit = GetUnitFromHideShowName(hideShowName);
                            // An empty unit from an item without brackets counts as "not set yet",
                            // so such items do not break the match; the next item's unit is taken
                            // instead.
                            if (curveUnit == string.Empty)
                            {
                                curveUnit = unit;
                            }
                            else
                            {
                                // Units are compared with ordinal string equality, so "(v.)" and
                                // "(V.)" differ. An item without brackets, reached after a unit is
                                // set, yields "" and also counts as a mismatch.
                                if (curveUnit != unit)
                                {
                                    // Clearing the unit on the first mismatch is what makes the
                                    // method return false, so it must happen before the break.
                                    curveUnit = string.Empty;
                                    break;
                                }
                            }
                        }
                        break;
                    }
                case DeviceTypeIdentity.Instrument2700Legacy:
                    {
                        // Current Status and Detector State are skipped here because they are not
                        // numeric curves. Valves are never considered, since only the list without
                        // valves is walked.
                        foreach (string hideShowName in HideShowSettingsNameList_2700_WithoutValves.Where(itemName => !(itemName == HideShowName2700_CurrentStatus || itemName == HideShowName2700_DetectorState) && !GetHideShowSetting_2700_ByItemName(itemName) && !string.IsNullOrWhiteSpace(itemName)))
                        {
                            // Example: with only PG1, PG2 and PG3 shown, the loop sets "(psi)" and
                            // finds no mismatch, so the method returns true with "(psi)".
                            string unit = GetUnitFromHideShowName(hideShowName);
                            if (curveUnit == string.Empty)
                            {
                                curveUnit = unit;
                            }
                            else
                            {
                                if (curveUnit != unit)
                                {
                                    curveUnit = string.Empty;
                                    break;
                                }
                            }
                        }
                        break;
                    }
                // Any device type other than 2600-H and 2700 falls back to the Legacy 2600 list.
                default:
                    {
                        // Pump Speed and Pump Current are never examined here, because only the
                        // five-item Legacy list is walked.
                        foreach (string hideShowName in HideShowSettingsNameList_Legacy2600.Where(itemName => !GetHideShowSetting_Legacy2600_ByItemName(itemName) && !string.IsNullOrWhiteSpace(itemName)))
                        {
                            // With the Legacy defaults every item is shown. "(ml/min)" is taken
                            // from MFC, the next item's "(°C)" ends the loop, and the method
                            // returns false.
                            string unit = GetUnitFromHideShowName(hideShowName);
                            if (curveUnit == string.Empty)
                            {
                                curveUnit = unit;
                            }
                            else
                            {
                                if (curveUnit != unit)
                                {
                                    curveUnit = string.Empty;
                                    break;
                                }
                            }
                        }
                        break;
                    }
            }

            return curveUnit != string.Empty;
        }

        /// <summary>
        /// Extracts the first bracketed text including the brackets, e.g. "Lamp Temperature (°C)"
        /// gives "(°C)". Returns empty for a blank name, or when there is no "(" before the first
        /// ")".
        /// </summary>
        private static string GetUnitFromHideShowName(string hideShowName)
        {
            if (!string.IsNullOrWhiteSpace(hideShowName))
            {
                // Only the first "(" and the first ")" are used. A parameter name that itself
                // contains brackets yields those brackets instead of the unit suffix.
                int startIndex = hideShowName.IndexOf(@"(");
                int endIndex = hideShowName.IndexOf(@")");

                // IndexOf returns -1 when a bracket is missing, so startIndex < endIndex with
                // startIndex >= 0 covers both missing brackets and a ")" that comes first.
                if ((startIndex < endIndex) && (startIndex >= 0) && (endIndex < hideShowName.Length))
                {
                    // The length includes both brackets. For "Flow (ml/min)" the indices are 5 and
                    // 12, so Substring(5, 8) returns "(ml/min)".
                    return hideShowName.Substring(startIndex, endIndex - startIndex + 1);
                }
            }
            return string.Empty;
        }
    }
}
