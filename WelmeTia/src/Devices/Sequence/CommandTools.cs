/*
 * Converts sequence commands between numeric type codes, display names, script names and stored
 * ETF value strings for the 2600 family (legacy and HMI) and the 2700 legacy instruments. Each
 * method switches on the device identity first. Both 2600 identities use Sequence2600CommandType
 * and the 2700 identity uses Sequence2700CommandType, while any other device gets an empty string,
 * -1, or a description with an empty body. Name and type lookups come in pairs that work in
 * opposite directions. UserFriendlyValueToETFValue clamps and scales an entered value into the
 * stored string, and the description builder scales stored values back for display. The class
 * keeps no state, so calls may come in any order.
 */
using System;
using static WelmeTia.Devices.Types;
using WelmeTia.Utilities;

namespace WelmeTia.Devices.Sequence
{
    public static class CommandTools
    {
        #region Constructor

        /// <summary>
        /// None and 2600HMI share the 2600 names, but only 2600HMI shortens "Opt 1 Aux" and "Opt 2
        /// Beep" to "Opt 1" and "Opt 2". Unknown devices or names give an empty string.
        /// </summary>
        public static string GetCommandName_Command(this DeviceTypeIdentity deviceTypeIdentity, int cmdType)
        {
            string? ret = null;

            switch (deviceTypeIdentity)
            {
                case DeviceTypeIdentity.Instrument2600Legacy:
                case DeviceTypeIdentity.Instrument2600HMI:
                    // The int is cast to the 2600 enum without a range check, so the named lookup
                    // alone decides what an undefined number produces.
                    ret = Sequence2600GetCommandNameByCommandType((Sequence2600CommandType)cmdType);
                    // The HMI test sits inside the shared 2600 case, so both identities use one
                    // lookup and only the HMI result is rewritten afterwards. The comparisons are
                    // exact, so any other spelling passes through unchanged.
                    if (deviceTypeIdentity == DeviceTypeIdentity.Instrument2600HMI)
                    {
                        if (ret == "Opt 1 Aux")
                        {
                            ret = "Opt 1";
                        }
                        else if (ret == "Opt 2 Beep")
                        {
                            ret = "Opt 2";
                        }
                    }

                    break;

                case DeviceTypeIdentity.Instrument2700Legacy:
                    // 2700 names are returned as the lookup gives them, without any shortening.
                    ret = Sequence2700GetCommandNameByCommandType((Sequence2700CommandType)cmdType);
                    break;

                default:
                    break;
            }

            return ret ?? "";
        }

        /// <summary>
        /// Returns -1 for devices outside the handled families.
        /// </summary>
        public static int GetCommandTypeByCommandName(this DeviceTypeIdentity deviceTypeIdentity, string friendlyName)
        {
            // -1 stays for unlisted devices. Within a family, the result is the enum returned by
            // the friendly-name lookup, cast to its number.
            int ret = -1;
            switch (deviceTypeIdentity)
            {
                case DeviceTypeIdentity.Instrument2600Legacy:
                case DeviceTypeIdentity.Instrument2600HMI:
                    // friendlyName is passed untrimmed, unlike GetCommandTypeByScriptName, which
                    // trims its input first.
                    ret = (int)Sequence2600GetCommandTypeByFriendlyName(friendlyName);
                    break;

                case DeviceTypeIdentity.Instrument2700Legacy:
                    ret = (int)Sequence2700GetCommandTypeByFriendlyName(friendlyName);
                    break;

                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Gives the script name for a type code and works in the opposite direction to
        /// GetCommandTypeByScriptName. For example, a 2600 type whose member is Buzz gives "Buzz",
        /// and " Buzz " then maps back to the same number after trimming. Unlisted devices give an
        /// empty string.
        /// </summary>
        public static string GetScriptNameByCommandType(this DeviceTypeIdentity deviceTypeIdentity, int cmdType)
        {
            string ret = "";

            switch (deviceTypeIdentity)
            {
                case DeviceTypeIdentity.Instrument2600Legacy:
                case DeviceTypeIdentity.Instrument2600HMI:
                    // Script names are the enum member names; a number with no member returns its
                    // digits.
                    ret = ((Sequence2600CommandType)cmdType).ToString();
                    break;

                case DeviceTypeIdentity.Instrument2700Legacy:
                    ret = ((Sequence2700CommandType)cmdType).ToString();
                    break;

                default:
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Matching is exact and case-sensitive after trimming the input; no match or an unknown
        /// device gives -1. Enum.GetNames and GetValues use the same member order, so index i pairs
        /// each name with its value.
        /// </summary>
        public static int GetCommandTypeByScriptName(this DeviceTypeIdentity deviceTypeIdentity, string scriptName)
        {
            int cmdType = -1;
            // Trim runs before the device switch, so a null scriptName throws
            // NullReferenceException even for an unlisted device. Surrounding spaces are removed,
            // so " AD24Start " matches AD24Start.
            scriptName = scriptName.Trim();
            switch (deviceTypeIdentity)
            {
                case DeviceTypeIdentity.Instrument2600Legacy:
                case DeviceTypeIdentity.Instrument2600HMI:
                    {
                        string[] scripts = Enum.GetNames(typeof(Sequence2600CommandType));
                        int[] types = (int[])Enum.GetValues(typeof(Sequence2600CommandType));

                        // This is a linear scan. The first equal name wins and its break leaves
                        // only the loop, and the break after the loop then leaves the switch.
                        for (int i = 0; i < scripts.Length; i++)
                        {
                            if (scripts[i] == scriptName)
                            {
                                cmdType = types[i]; break;
                            }
                        }
                        break;
                    }

                case DeviceTypeIdentity.Instrument2700Legacy:
                    {
                        string[] scripts = Enum.GetNames(typeof(Sequence2700CommandType));
                        int[] types = (int[])Enum.GetValues(typeof(Sequence2700CommandType));

                        for (int i = 0; i < scripts.Length; i++)
                        {
                            if (scripts[i] == scriptName)
                            {
                                cmdType = types[i];
                                break;
                            }
                        }
                        break;
                    }

                default:
                    break;
            }

            return cmdType;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Extension overload that reads the device, type, ETF value and both times from the
        /// Command and forwards them with the same outputs and move behavior. moveBehavior only
        /// affects auto-sampler move commands.
        /// </summary>
        public static string GetAutoGeneratedETFCommandDescription(this Command cmd, out string friendlyValueOutput, out string valueUnitOutput, AutoSampleMoveBehavior moveBehavior = AutoSampleMoveBehavior.ToSample)
        {
            return GetAutoGeneratedETFCommandDescription(cmd.DeviceTypeIdentity, cmd.SequenceCommandType, cmd.CommandETFValue, cmd.CommandStartTime, cmd.CommandEndTime, out friendlyValueOutput, out valueUnitOutput, moveBehavior);
        }

        /// <summary>
        /// Builds the timeline text "&lt;name&gt; - (&lt;details&gt;)" and also returns the
        /// displayed value and unit separately. Every case rounds times half up. For example, a
        /// 2600 FanA step with value "1", start 10.2 and end 20.7 gives "&lt;name&gt; - (ON from 10
        /// to 21 sec.)", with friendlyValueOutput "ON" and valueUnitOutput "-".
        /// </summary>
        public static string GetAutoGeneratedETFCommandDescription(DeviceTypeIdentity deviceTypeIdentity, int cmdType, string cmdETFValue,
            double cmdStartTime, double cmdEndTime, out string friendlyValueOutput, out string valueUnitOutput, AutoSampleMoveBehavior moveBehavior = AutoSampleMoveBehavior.ToSample)
        {
            // Both outputs start as "-" and only value-carrying cases replace them. Time-only
            // commands such as Done therefore report "-" for both, and ON/OFF commands set the
            // value but leave the unit as "-".
            friendlyValueOutput = "-"; valueUnitOutput = "-";

            string retDescription = "";
            // The type number is compared against both command sets without checking the device,
            // so a numeric overlap with either AlphaMoveAdvanced value also adds the move behavior
            // text.
            if ((cmdType == (int)Sequence2600CommandType.AS_Move) || (cmdType == (int)Sequence2700CommandType.AutoSamplerMove))
            {
                // The inserted piece already begins with a space, so the text reads name, space,
                // behavior text, then two spaces before "- (".
                retDescription = $"{GetCommandName_Command(deviceTypeIdentity, cmdType)} {AutoSampleMoveBehaviorStr(moveBehavior)} {" - ("}";
            }
            else
            {
                // An unlisted device yields an empty name, so its text starts with " - (".
                retDescription = GetCommandName_Command(deviceTypeIdentity, cmdType) + " - (";
            }

            double tempD;
            // The parse result is ignored; if the value cannot be parsed tempD is left by the
            // helper and shown as is.
            WelmeTia.Utilities.StringTools.TryParseDoubleWithOrWithoutCulture(cmdETFValue, out tempD);

            switch (deviceTypeIdentity)
            {
                #region For Instrument_2600_Legacy
                case DeviceTypeIdentity.Instrument2600Legacy:
                case DeviceTypeIdentity.Instrument2600HMI:
                    switch (cmdType)
                    {
                        case (int)Sequence2600CommandType.Reset:
                        case (int)Sequence2600CommandType.AD12_ProcessValueScan:
                        case (int)Sequence2600CommandType.Done:
                            // Math.Floor(x + 0.5) rounds halves up, so 12.5 s shows 13 and 12.4
                            // shows 12. Unlike the default of Math.Round, 2.5 gives 3, not 2.
                            retDescription += "at " + (Math.Floor(cmdStartTime + 0.5)).ToString() + " sec.";
                            break;

                        case (int)Sequence2600CommandType.AD24Start:
                            // Ranged commands add both times, so a start of 0.2 and an end of 59.6
                            // give "from 0 to 60 sec.".
                            retDescription += "from " + (Math.Floor(cmdStartTime + 0.5)).ToString() + " to " + (Math.Floor(cmdEndTime + 0.5)).ToString() + " sec.";
                            break;

                        case (int)Sequence2600CommandType.FanA:
                        case (int)Sequence2600CommandType.FanB:
                        case (int)Sequence2600CommandType.V1Vent:
                        case (int)Sequence2600CommandType.V2LoadA:
                        case (int)Sequence2600CommandType.V3Gas:
                        case (int)Sequence2600CommandType.V4WashPmp:
                        case (int)Sequence2600CommandType.Opt1Aux:
                        case (int)Sequence2600CommandType.Opt2Beep:
                        case (int)Sequence2600CommandType.Buzz:
                            // Only the exact string "1" reads as ON; any other value, including
                            // "1.0", shows OFF.
                            friendlyValueOutput = (cmdETFValue == "1") ? "ON" : "OFF";
                            // The ON/OFF word goes first with no "at", giving for example "ON from
                            // 10 to 21 sec.".
                            retDescription += (friendlyValueOutput + " from " + Math.Floor(cmdStartTime + 0.5) + " to " + (Math.Floor(cmdEndTime + 0.5)).ToString() + " sec.");
                            break;

                        case (int)Sequence2600CommandType.HeaterA:
                        case (int)Sequence2600CommandType.HeaterB:
                            // Values that round to zero or below are shown unconverted. The device
                            // scale 0..254 maps to 0..100 %, so 127 shows 50.0%.
                            if (Convert.ToInt32(Math.Floor(tempD + 0.5)) > 0)
                            {
                                // tempD is reused, so the percentage replaces the raw reading. For
                                // example, 254 becomes 100.0, and raw values above the maximum
                                // give more than 100.
                                tempD = (tempD / Constants.MaxSetting2600HeaterValue) * 100;
                            }
                            // F1 formatting uses the current culture, so the decimal separator
                            // follows the UI culture ("50,0" in some cultures). The 2700 values
                            // written by UserFriendlyValueToETFValue use the invariant culture
                            // instead.
                            friendlyValueOutput = tempD.ToString("F1");
                            valueUnitOutput = "%";
                            // The percent sign follows the value with no space, as in "at 50.0%
                            // from 0 to 60 sec.".
                            retDescription += "at " + friendlyValueOutput + valueUnitOutput + " from " + Math.Floor(cmdStartTime + 0.5) + " to " + (Math.Floor(cmdEndTime + 0.5)).ToString() + " sec.";
                            break;

                        case (int)Sequence2600CommandType.MFC:
                            // Convert.ToInt32 throws OverflowException when the rounded value lies
                            // outside the int range or is NaN. The heater and pump tests behave
                            // the same way.
                            if (Convert.ToInt32(Math.Floor(tempD + 0.5)) > 0)
                            {
                                // Flow is converted only when positive; otherwise the raw value is
                                // shown.
                                tempD = DeviceTools.ETF_MFC_Value_To_FriendlyValue(tempD);
                            }
                            friendlyValueOutput = tempD.ToString("F1"); valueUnitOutput = "ml/min";
                            // Unlike the percent cases, a space separates the value from "ml/min".
                            retDescription += "at " + friendlyValueOutput + " " + valueUnitOutput + " from " + Math.Floor(cmdStartTime + 0.5) + " to " + (Math.Floor(cmdEndTime + 0.5)).ToString() + " sec.";
                            break;

                        case (int)Sequence2600CommandType.Pump:
                            // A raw 0.4 rounds to 0 in this test and is shown as "0.4" without
                            // conversion.
                            if (Convert.ToInt32(Math.Floor(tempD + 0.5)) > 0)
                            {
                                // The device scale 0..4095 maps to 0..100 %, so 2048 shows 50.0%.
                                tempD = ((tempD / Constants.MaxSetting26002700DACValue) * 100);
                            }
                            friendlyValueOutput = tempD.ToString("F1"); valueUnitOutput = "%";
                            retDescription += "at " + friendlyValueOutput + valueUnitOutput + " from " + Math.Floor(cmdStartTime + 0.5) + " to " + (Math.Floor(cmdEndTime + 0.5)).ToString() + " sec.";
                            break;

                        case (int)Sequence2600CommandType.AD24Stop:
                            retDescription += "at " + (Math.Floor(cmdStartTime + 0.5)).ToString() + " sec.";
                            break;

                        case (int)Sequence2600CommandType.AS_UP:
                        case (int)Sequence2600CommandType.AS_Reset:
                        case (int)Sequence2600CommandType.AS_Down:
                        case (int)Sequence2600CommandType.AS_Move:
                            // Auto-sampler steps show only their start time. For AS_Move, the
                            // behavior text was already placed in the prefix.
                            retDescription += "at " + (Math.Floor(cmdStartTime + 0.5)).ToString() + " sec.";
                            break;

                        case (int)Sequence2600CommandType.ScreenStringOut:
                            // This case starts with a space, so the text has a double space after
                            // the opening parenthesis.
                            retDescription += " at " + (Math.Floor(cmdStartTime + 0.5)).ToString() + " sec.";
                            break;

                        // Any other 2600 type adds nothing, so the text ends as "<name> - ()".
                        default:
                            break;
                    }
                    break;
                #endregion

                #region For Instrument_2700_Legacy
                case DeviceTypeIdentity.Instrument2700Legacy:
                    // 2700 commands take three shapes: start time only, temperature with a time
                    // range, or an ON/OFF output with a time range.
                    switch (cmdType)
                    {
                        case (int)Sequence2700CommandType.AD24Start:
                            retDescription += "from " + (Math.Floor(cmdStartTime + 0.5)).ToString() + " to " + (Math.Floor(cmdEndTime + 0.5)).ToString() + " sec.";
                            break;

                        case (int)Sequence2700CommandType.ScreenStringOut:
                            retDescription += " at " + (Math.Floor(cmdStartTime + 0.5)).ToString() + " sec.";
                            break;

                        case (int)Sequence2700CommandType.SystemReset:
                            retDescription += "at " + (Math.Floor(cmdStartTime + 0.5)).ToString() + " sec.";
                            break;

                        case (int)Sequence2700CommandType.Input4:
                            retDescription += "at " + (Math.Floor(cmdStartTime + 0.5)).ToString() + " sec.";
                            break;

                        case (int)Sequence2700CommandType.Input5:
                            retDescription += "at " + (Math.Floor(cmdStartTime + 0.5)).ToString() + " sec.";
                            break;

                        case (int)Sequence2700CommandType.AutoSamplerUp:
                        case (int)Sequence2700CommandType.AutoSamplerDown:
                        case (int)Sequence2700CommandType.AutoSamplerWashPump:
                        case (int)Sequence2700CommandType.AutoSamplerMove:
                            // For AutoSamplerMove, the behavior text was added to the prefix
                            // before this switch.
                            retDescription += "at " + Math.Floor(cmdStartTime + 0.5) + " sec.";
                            break;

                        case (int)Sequence2700CommandType.AD24Stop:
                            retDescription += "at " + (Math.Floor(cmdStartTime + 0.5)).ToString() + " sec.";
                            break;

                        case (int)Sequence2700CommandType.DDECapture:
                            retDescription += "at " + (Math.Floor(cmdStartTime + 0.5)).ToString() + " sec.";
                            break;

                        case (int)Sequence2700CommandType.Done:
                        case (int)Sequence2700CommandType.AD12_ProcessValueScan:
                        case (int)Sequence2700CommandType.ValveStateScan:
                        case (int)Sequence2700CommandType.StatusBits:
                            retDescription += "at " + (Math.Floor(cmdStartTime + 0.5)).ToString() + " sec.";
                            break;

                        case (int)Sequence2700CommandType.TrapOvenTemp:
                        case (int)Sequence2700CommandType.GCOvenTemp:
                        case (int)Sequence2700CommandType.PyroTemp:
                        case (int)Sequence2700CommandType.HotPlateHeater:
                            // These values are shown as stored, with one decimal and the unit °C;
                            // no scaling is applied.
                            friendlyValueOutput = tempD.ToString("F1");
                            valueUnitOutput = "°C";
                            retDescription += "at " + friendlyValueOutput + valueUnitOutput + " from " + Math.Floor(cmdStartTime + 0.5) + " to " + (Math.Floor(cmdEndTime + 0.5)).ToString() + " sec.";
                            break;

                        case (int)Sequence2700CommandType.V01:
                        case (int)Sequence2700CommandType.V02:
                        case (int)Sequence2700CommandType.V03:
                        case (int)Sequence2700CommandType.V04:
                        case (int)Sequence2700CommandType.V05:
                        case (int)Sequence2700CommandType.V06:
                        case (int)Sequence2700CommandType.V07:
                        case (int)Sequence2700CommandType.V08:
                        case (int)Sequence2700CommandType.V09:
                        case (int)Sequence2700CommandType.V10:
                        case (int)Sequence2700CommandType.V11:
                        case (int)Sequence2700CommandType.UserOut0:
                        case (int)Sequence2700CommandType.UserOut1:
                        case (int)Sequence2700CommandType.UserOut2:
                        case (int)Sequence2700CommandType.UserOut3:
                        case (int)Sequence2700CommandType.UserOut4:
                        case (int)Sequence2700CommandType.UserOut5:
                            // Same rule as the 2600 outputs: only the exact text "1" is ON, and
                            // valueUnitOutput keeps "-".
                            friendlyValueOutput = (cmdETFValue == "1") ? "ON" : "OFF"; retDescription += friendlyValueOutput + " from " + Math.Floor(cmdStartTime + 0.5) + " to " + (Math.Floor(cmdEndTime + 0.5)).ToString() + " sec.";
                            break;

                        // Unlisted 2700 types add nothing between the parentheses.
                        default:
                            break;
                    }
                    break;
                #endregion

                default:
                    break;
            }

            // Every path ends the text with the parenthesis opened above, even for unknown types
            // where nothing was added in between.
            return retDescription + ")";
        }

        /// <summary>
        /// Turns text typed by the user into the stored ETF string for one command, using the
        /// opposite conversion to the display in GetAutoGeneratedETFCommandDescription. strValue
        /// must not be null, because Equals is called on it before anything else.
        /// </summary>
        public static string UserFriendlyValueToETFValue(string strValue, DeviceTypeIdentity deviceTypeIdentity, int commandType)
        {
            string retVal = "";

            double tempD;

            // ON and OFF are accepted case-insensitively as 1 and 0, matching the ON/OFF text the
            // description builder shows.
            if (strValue.Equals("ON", StringComparison.OrdinalIgnoreCase))
            {
                tempD = 1;
            }
            else if (strValue.Equals("OFF", StringComparison.OrdinalIgnoreCase))
            {
                tempD = 0;
            }
            else
            {
                // Any other text goes through the culture-tolerant parser. Its success flag is
                // ignored, so the value used is whatever the helper leaves in tempD.
                StringTools.TryParseDoubleWithOrWithoutCulture(strValue, out tempD);
            }

            switch (deviceTypeIdentity)
            {
                #region For Sequence_2600
                case DeviceTypeIdentity.Instrument2600Legacy:
                case DeviceTypeIdentity.Instrument2600HMI:
                    // Negative input is clamped to 0 for every 2600 command before type-specific
                    // limits.
                    if (tempD < 0) { tempD = 0; }
                    switch (commandType)
                    {
                        case (int)Sequence2600CommandType.HeaterA:
                        case (int)Sequence2600CommandType.HeaterB:
                            // Input above 100 % is capped, so 150 stores the same value as 100,
                            // namely 254.
                            if (tempD > 100) { tempD = 100; }
                            // 0..100 % maps to 0..254 with half-up rounding, so 50 becomes 127.
                            retVal = (Math.Floor((tempD / 100) * Constants.MaxSetting2600HeaterValue + 0.5)).ToString();
                            break;

                        case (int)Sequence2600CommandType.Pump:
                            if (tempD > 100) { tempD = 100; }
                            // 0..100 % maps to 0..4095, so 50 becomes 2048 (2047.5 rounded up).
                            retVal = (Math.Floor((tempD / 100) * Constants.MaxSetting26002700DACValue + 0.5)).ToString();
                            break;

                        case (int)Sequence2600CommandType.MFC:
                            // MFC input is clamped only at zero here. Any scaling or upper limit
                            // comes from DeviceTools.FriendlyValue_To_ETF_MFC_Value, and the
                            // result is converted with the default ToString.
                            retVal = DeviceTools.FriendlyValue_To_ETF_MFC_Value(tempD).ToString();
                            break;

                        // ON/OFF outputs store the number itself, since "ON" and "OFF" arrive here
                        // as 1 and 0. No upper clamp applies, so 3 is stored as "3".
                        case (int)Sequence2600CommandType.FanA:
                        case (int)Sequence2600CommandType.FanB:
                        case (int)Sequence2600CommandType.V1Vent:
                        case (int)Sequence2600CommandType.V2LoadA:
                        case (int)Sequence2600CommandType.V3Gas:
                        case (int)Sequence2600CommandType.Opt2Beep:
                        case (int)Sequence2600CommandType.Opt1Aux:
                        case (int)Sequence2600CommandType.V4WashPmp:
                        case (int)Sequence2600CommandType.Buzz:
                            // "F0" rounds to a whole number, so 0.6 becomes "1" and is then shown
                            // as ON.
                            retVal = tempD.ToString("F0");
                            break;

                        case (int)Sequence2600CommandType.ScreenStringOut:
                            // User message steps store "-" as their value.
                            retVal = "-";
                            break;

                        default:
                            break;
                    }
                    break;
                #endregion

                #region For Sequence_2700

                case DeviceTypeIdentity.Instrument2700Legacy:
                    // Negative input becomes 0; each following case applies its own upper limit
                    // and keeps one decimal.
                    if (tempD < 0) { tempD = 0; }
                    switch (commandType)
                    {
                        case (int)Sequence2700CommandType.TrapOvenTemp:
                            // Each temperature has its own cap: 250 for the trap oven, 300 for the
                            // GC oven, 990 for the pyro and 60 for the hot plate. For example, 275
                            // for TrapOvenTemp stores "250.0".
                            if (tempD > 250) { tempD = 250; }
                            // The invariant culture always writes "." as the separator, so 72.34
                            // is stored as "72.3" whatever the UI culture.
                            retVal = tempD.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
                            break;

                        case (int)Sequence2700CommandType.GCOvenTemp:
                            if (tempD > 300) { tempD = 300; }
                            retVal = tempD.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
                            break;

                        case (int)Sequence2700CommandType.PyroTemp:
                            if (tempD > 990) { tempD = 990; }
                            retVal = tempD.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
                            break;

                        case (int)Sequence2700CommandType.HotPlateHeater:
                            if (tempD > 60) { tempD = 60; }
                            retVal = tempD.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
                            break;

                        case (int)Sequence2700CommandType.V01:
                        case (int)Sequence2700CommandType.V02:
                        case (int)Sequence2700CommandType.V03:
                        case (int)Sequence2700CommandType.V04:
                        case (int)Sequence2700CommandType.V05:
                        case (int)Sequence2700CommandType.V06:
                        case (int)Sequence2700CommandType.V07:
                        case (int)Sequence2700CommandType.V08:
                        case (int)Sequence2700CommandType.V09:
                        case (int)Sequence2700CommandType.V10:
                        case (int)Sequence2700CommandType.V11:
                        case (int)Sequence2700CommandType.UserOut0:
                        case (int)Sequence2700CommandType.UserOut1:
                        case (int)Sequence2700CommandType.UserOut2:
                        case (int)Sequence2700CommandType.UserOut3:
                        case (int)Sequence2700CommandType.UserOut4:
                        case (int)Sequence2700CommandType.UserOut5:
                            // F0 is called without a culture, but a clamped whole number has no
                            // separator or sign, so the text is the same in any culture.
                            retVal = tempD.ToString("F0");
                            break;

                        case (int)Sequence2700CommandType.ScreenStringOut:
                            // The value "-" is the same marker stored for 2600 user message steps.
                            retVal = "-";
                            break;

                        default:
                            break;
                    }
                    break;

                    #endregion
            }

            // Unknown devices or command types return an empty string.
            return retVal;
        }

        #endregion Methods
    }
}
