using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using WelmeTia.Devices.DataFrame;
using WelmeTia.Devices.Sequence;
using WelmeTia.Utilities;

namespace WelmeTia.Devices;

#region BaseTypes

/// <summary>
/// All type enums used in the app belong here
/// </summary>
public static class Types
{
    #region New and Old Definitions
    /// <summary>
    /// The old captions are what the 2600 command list stores and what parsing compares against.
    /// The new ones are shown only for the HMI 2600.
    /// </summary>
    public const string Opt1_OldName = "Opt 1 Aux";
    public const string Opt2_OldName = "Opt 2 Beep";
    public const string Opt1_NewName = "Opt 1";
    public const string Opt2_NewName = "Opt 2";
    public static string InsertCommandName => "[Insert Command]";
    public static string BuzzCommandName => "Buzz";
    #endregion

    #region Types_OnOff
    public enum OnOff
    {
        OFF = 0,
        ON,
    }

    public static bool ToBoolean(this OnOff input)
    {
        return input == OnOff.ON;
    }

    public static OnOff ToOnOff(this bool input)
    {
        return input ? OnOff.ON : OnOff.OFF;
    }
    #endregion

    #region Types_DeviceType_Identity

    /// <summary>
    /// A list of friendly names of instruments
    /// </summary>
    private static readonly List<string> _DeviceTypeIdentityFriendlyNameForEvteRia_EnumList = [
        "2600 Instrument",
        "2600H Instrument",
        "2700 Instrument"
    ];

    /// <summary>
    /// this returns a ‘new’ list. All methods returning collections like this clone so they can’t accidentally be modified.
    /// </summary>
    public static List<string> DeviceTypeIdentityFriendlyNameForEvteRia_EnumList =>
        [.. _DeviceTypeIdentityFriendlyNameForEvteRia_EnumList];

    /// <summary>
    /// A list of names of instruments which are designed to be Constant Unique
    /// </summary>
    private static readonly List<string> _DeviceTypeIdentityConstantUniqueNameForEvteRia_EnumList =
        ["2600Original", "2600HmiVer01", "2700Original"];

    public static List<string> DeviceTypeIdentityConstantUniqueNameForEvteRia_EnumList =>
        [.. _DeviceTypeIdentityConstantUniqueNameForEvteRia_EnumList];

    /// <summary>
    /// This returns the friendly device name of the identity
    /// </summary>
    /// <param name="deviceTypeIdentity"></param>
    /// <returns></returns>
    public static string
    GetFriendlyName(this DeviceTypeIdentity deviceTypeIdentity)
    {
        // Casting to int lets a value outside the declared members fall back to the first entry
        // instead of throwing.
        int index = (int)deviceTypeIdentity;
        if (index > (int)DeviceTypeIdentity.EndFlag || index < (int)DeviceTypeIdentity.BeginFlag)
        {
            index = (int)DeviceTypeIdentity.BeginFlag;
        }
        // Index positions of the friendly-name list must follow the DeviceTypeIdentity values 0,
        // 1, 2.
        return DeviceTypeIdentityFriendlyNameForEvteRia_EnumList[index];
    }

    /// <summary>
    /// Returns the constant unique device name of the identity
    /// </summary>
    /// <param name="deviceTypeIdentity"></param>
    /// <returns></returns>
    public static string
    GetConstantUniqueName(this DeviceTypeIdentity deviceTypeIdentity)
    {
        int index = (int)deviceTypeIdentity;
        if (index > (int)DeviceTypeIdentity.EndFlag || index < (int)DeviceTypeIdentity.BeginFlag)
        {
            index = (int)DeviceTypeIdentity.BeginFlag;
        }
        return DeviceTypeIdentityConstantUniqueNameForEvteRia_EnumList[index];
    }

    /// <summary>
    /// Finds the device type identity, works only for 2600s
    /// </summary>
    /// <param name="deviceTypeIdentity"></param>
    /// <param name="typeName">Type index name</param>
    /// <returns></returns>
    public static DeviceTypeIdentity FindDeviceIdentityOf26002700ByName
        (this DeviceTypeIdentity deviceTypeIdentity, string typeName)
    {
        // An unknown or blank name defaults to the legacy 2700, unlike the friendly-name lookups,
        // which default to BeginFlag.
        DeviceTypeIdentity deviceType2600And2700 = DeviceTypeIdentity.Instrument2700Legacy;
        if (!string.IsNullOrWhiteSpace(typeName))
        {
            typeName = typeName.Trim();
            foreach (DeviceTypeIdentity type in Enum.GetValues<DeviceTypeIdentity>())
            {
                // Compares with the enum member name, exactly and case-sensitively. Aliases such
                // as "BeginFlag" and "EndFlag" also match, and resolve to their aliased members.
                if (type.ToString().Equals(typeName))
                {
                    return type;
                }
            }
        }
        return deviceType2600And2700;
    }

    /// <summary>
    /// Finds the device type identity, works only for 2600s
    /// </summary>
    /// <param name="deviceTypeIdentity"></param>
    /// <param name="friendlyName">Type friendly name</param>
    /// <returns>DeviceTypeIdentity.BeginFlag for invalid friendlyName</returns>
    public static DeviceTypeIdentity FindDeviceIdentityOf26002700ByFriendlyName
        (this DeviceTypeIdentity deviceTypeIdentity, string friendlyName)
    {
        if (!string.IsNullOrWhiteSpace(friendlyName))
        {
            friendlyName = friendlyName.Trim();
            int indexFound = _DeviceTypeIdentityFriendlyNameForEvteRia_EnumList
                                 .FindIndex(a => a.Equals(friendlyName));
            if (indexFound > -1 && indexFound < _InstrumentTypeOf26002700EnumList.Count)
            {
                return (DeviceTypeIdentity)indexFound;
            }
        }
        // BeginFlag is the same value as Instrument2600Legacy, so an invalid name cannot be told
        // apart from a real legacy 2600.
        return DeviceTypeIdentity.BeginFlag; //represent invalid
    }

    /// <summary>
    /// Find the type by constant unique type name
    /// </summary>
    /// <param name="deviceTypeIdentity"></param>
    /// <param name="constantUniqueName">Type constant unique equipment name</param>
    /// <returns>DeviceTypeIdentity.BeginFlag for invalid constantUniqueName</returns>
    public static DeviceTypeIdentity FindDeviceIdentityOf26002700ByConstantUniqueName
        (this DeviceTypeIdentity deviceTypeIdentity, string constantUniqueName)
    {
        if (!string.IsNullOrWhiteSpace(constantUniqueName))
        {
            constantUniqueName = constantUniqueName.Trim();
            int indexFound = DeviceTypeIdentityConstantUniqueNameForEvteRia_EnumList
                                 .FindIndex(a => a.Equals(constantUniqueName));
            if (indexFound > -1 && indexFound < _DeviceTypeIdentityConstantUniqueNameForEvteRia_EnumList.Count)
            {
                return (DeviceTypeIdentity)indexFound;
            }
        }
        // As above, the "invalid" result is indistinguishable from Instrument2600Legacy.
        return DeviceTypeIdentity.BeginFlag; //represent invalid
    }

    /// <summary>
    /// Check if the activate channel is compatible with the device of the identity
    /// </summary>
    /// <param name="channel"></param>
    /// <param name="deviceTypeIdentity"></param>
    /// <returns></returns>
    public static bool IsActivateChannel2600CompatibleWithDevice
        (this ActivateChannelListOf2600 channel, DeviceTypeIdentity deviceTypeIdentity)
    {
        // The HMI 2600 accepts every channel. The legacy 2600 accepts only channels below Buzzer,
        // that is PMW1 (1) through DAC2MFC (12). The 2700 accepts none.
        return deviceTypeIdentity is DeviceTypeIdentity.Instrument2600HMI
            ? true
            : deviceTypeIdentity is DeviceTypeIdentity.Instrument2600Legacy &&
               (int)channel is < (int)ActivateChannelListOf2600.Buzzer;
    }

    #endregion

    #region Types_Instruments
    /// <summary>
    /// A list of the friendlyName(s) of 2600 and 2700-legacy instrument types for EvteRia
    /// </summary>
    public static List<string> InstrumentTypeOf26002700EnumListForEvteRia
    {
        get
        {
            // The result holds only the 2600 and 2700 names, at positions 0 and 1. The detector
            // entries of the full list are left out.
            int outputListCapacity = 2;
            var result = new List<string>(outputListCapacity);
            // SetCount makes the list two items long so that the span can be written by index.
            // Without it the span would be empty.
            CollectionsMarshal.SetCount(result, outputListCapacity);
            var resultSpan = CollectionsMarshal.AsSpan(result);
            resultSpan[(int)LegacyInstrumentTypeOf26002700.Instrument2600] = _InstrumentTypeOf26002700EnumList[(int)LegacyInstrumentTypeOf26002700.Instrument2600];
            resultSpan[(int)LegacyInstrumentTypeOf26002700.Instrument2700] = _InstrumentTypeOf26002700EnumList[(int)LegacyInstrumentTypeOf26002700.Instrument2700];
            return result;
        }
    }

    /// <summary>
    /// All listed instruments (that we know)
    /// </summary>
    private static readonly List<string> _InstrumentTypeOf26002700EnumList =
        ["2600 Instrument", "2700 Instrument", "2700/2537 Detector", "UDM/New Universal Detector"];

    /// <summary>
    /// A new 'code/function' clone of the list that (if modified) won't change the originals
    /// </summary>
    public static List<string> InstrumentTypeOf26002700EnumList => [.. _InstrumentTypeOf26002700EnumList];

    /// <summary>
    /// Gets the firendlyName of instrument type
    /// </summary>
    /// <param name="instrumentType"></param>
    /// <returns></returns>
    public static string GetFriendlyName(this LegacyInstrumentTypeOf26002700 instrumentType)
    {
        int index = (int)instrumentType;
        // Out-of-range values fall back to "2600 Instrument".
        if (index > (int)LegacyInstrumentTypeOf26002700.InstrumentUDMDetector || index < (int)LegacyInstrumentTypeOf26002700.Instrument2600)
        {
            index = (int)LegacyInstrumentTypeOf26002700.Instrument2600;
        }
        return _InstrumentTypeOf26002700EnumList[index];
    }

    /// <summary>
    /// Finds the instrumenttype by name, works only for 2600s
    /// </summary>
    /// <param name="type"></param>
    /// <param name="typeName">Instrument Type name</param>
    /// <returns></returns>
    public static LegacyInstrumentTypeOf26002700 FindInstrumentTypeOf26002700ByName
        (this LegacyInstrumentTypeOf26002700 type, string typeName)
    {
        // An unknown or blank name returns Instrument2600.
        LegacyInstrumentTypeOf26002700 instrumentType = LegacyInstrumentTypeOf26002700.Instrument2600;
        if (!string.IsNullOrWhiteSpace(typeName))
        {
            typeName = typeName.Trim();
            foreach (LegacyInstrumentTypeOf26002700 ty in Enum.GetValues<LegacyInstrumentTypeOf26002700>())
            {
                if (ty.ToString().Equals(typeName))
                {
                    return ty;
                }
            }
        }
        return instrumentType;
    }

    /// <summary>
    /// Finds the instrumenttype by friendly name, works only for 2600s
    /// </summary>
    /// <param name="type"></param>
    /// <param name="friendlyName">Instrument Type friendly name</param>
    /// <returns>Instrument2600 for invalid friendlyName</returns>
    public static LegacyInstrumentTypeOf26002700 FindInstrumentTypeOf26002700ByFriendlyName
        (this LegacyInstrumentTypeOf26002700 type, string friendlyName)
    {
        if (!string.IsNullOrWhiteSpace(friendlyName))
        {
            friendlyName = friendlyName.Trim();
            int indexFound = _InstrumentTypeOf26002700EnumList.FindIndex(a => a.Equals(friendlyName));
            if (indexFound > -1 && indexFound < _InstrumentTypeOf26002700EnumList.Count)
            {
                return (LegacyInstrumentTypeOf26002700)indexFound;
            }
        }
        return LegacyInstrumentTypeOf26002700.Instrument2600; //represent invalid
    }

    #endregion

    #region Types_Versions

    /// <summary>
    /// A list of version firmware names of 2600
    /// </summary>
    private static List<string> _Instrument2600VersionPresetFirmwareVersionEnumList { get; } =
    [
        "3.04",
        "4.03"
    ];

    /// <summary>
    /// A list of version firmware names of 2700
    /// </summary>
    private static List<string> _Instrument2700VersionPresetFirmwareVersionEnumList { get; } = ["1.42"];

    /// <summary>
    /// A list of the friendlyNames of 2600's numerical versions of firmware
    /// </summary>
    private static List<string> _Instrument2600VersionEnumList { get; } = ["Version 1", "Version 2"];

    /// <summary>
    /// A list of the friendlyNames of 2700's numerical versions of firmware
    /// </summary>
    private static List<string> _Instrument2700VersionEnumList { get; } = ["Version 1"];

    /// <summary>
    /// Gets the firendlyName of 2600's version
    /// </summary>
    /// <param name="version"></param>
    /// <returns></returns>
    public static string GetFriendlyName(this Instrument2600Version version)
    {
        int index = (int)version;
        if (index > (int)Instrument2600Version.EndFlag || index < (int)Instrument2600Version.BeginFlag)
        {
            index = (int)Instrument2600Version.BeginFlag;
        }
        return _Instrument2600VersionEnumList[index];
    }

    /// <summary>
    /// Gets the firendlyName of 2700's version
    /// </summary>
    /// <param name="version"></param>
    /// <returns></returns>
    public static string GetFriendlyName(this Instrument2700Version version)
    {
        int index = (int)version;
        if (index > (int)Instrument2700Version.EndFlag || index < (int)Instrument2700Version.BeginFlag)
        {
            index = (int)Instrument2700Version.BeginFlag;
        }
        return _Instrument2700VersionEnumList[index];
    }

    /// <summary>
    /// Gets the 2600 firmware version by version numeral
    /// </summary>
    /// <param name="version"></param>
    /// <returns></returns>
    public static string GetPresetFirmwareVersion(this Instrument2600Version version)
    {
        int index = (int)version;
        if (index > (int)Instrument2600Version.EndFlag || index < (int)Instrument2600Version.BeginFlag)
        {
            index = (int)Instrument2600Version.BeginFlag;
        }
        // The preset firmware list must stay index-aligned with Instrument2600Version: Version1 is
        // at position 0 and Version2 at position 1.
        return _Instrument2600VersionPresetFirmwareVersionEnumList[index];
    }

    /// <summary>
    /// Gets the 2700 firmware version by version numeral
    /// </summary>
    /// <param name="version"></param>
    /// <returns></returns>
    public static string GetPresetFirmwareVersion(this Instrument2700Version version)
    {
        int index = (int)version;
        if (index > (int)Instrument2700Version.EndFlag || index < (int)Instrument2700Version.BeginFlag)
        {
            index = (int)Instrument2700Version.BeginFlag;
        }
        return _Instrument2700VersionPresetFirmwareVersionEnumList[index];
    }

    /// <summary>
    /// Returns the version based in the integer
    /// </summary>
    /// <param name="instrument2600Version"></param>
    /// <param name="value"></param>
    /// <returns>Instrument2600Version.BeginFlag if invalid</returns>
    public static Instrument2600Version ConvertFromInt
        (this Instrument2600Version instrument2600Version, int value)
    {
        // Integers outside BeginFlag..EndFlag (0..1) map to Version1 rather than throwing.
        return value > (int)Instrument2600Version.EndFlag || value < (int)Instrument2600Version.BeginFlag
            ? Instrument2600Version.BeginFlag
            : (Instrument2600Version)value;
    }

    /// <summary>
    /// Returns the version based in the integer
    /// </summary>
    /// <param name="instrument2600Version"></param>
    /// <param name="value"></param>
    /// <returns>Instrument2700Version.BeginFlag if invalid</returns>
    public static Instrument2700Version ConvertFromInt
        (this Instrument2700Version instrument2600Version, int value)
    {
        // Only 0 is valid for the 2700, so any other integer maps to Version1.
        return value > (int)Instrument2700Version.EndFlag || value < (int)Instrument2700Version.BeginFlag
            ? Instrument2700Version.BeginFlag
            : (Instrument2700Version)value;
    }
    #endregion

    #region Types_Input_ParameterSetting

    /// <summary>
    /// A list of parameter friendly names
    /// </summary>
    private static List<string> _ParameterSettingListFor2600Names { get; } =
    [
        "General Device Characteristics",
        "Main Port Characteristics",
        "Aux Port Characteristics",
        "Main Port Misc Characteristics",
        "PWM Heater Max Limits",
        "WatchDog And H/W DAC Calibration",
        "Reset String For AuxPort",
        "Output Channel Idle State",
        "AD24 Power Up Condition",
        "AD24 Current Condition",
        "Setpoint - Pmt",
        "Setpoint - Lamp",
        "HMI Flow Diagram Select",
        "Return Current Low Resolution AD Value",
        "Return Current Output Channel Setpoint",
        "Current Status Of 2600",
        "Hardware Serial Number"
    ];

    /// <summary>
    /// A list of 2700 parameter names
    /// </summary>
    private static List<string> _ParameterSettingListFor2700Names { get; } =
    [
        "GeneralDeviceCharacteristics",
        "MainPortCharacteristics",
        "AuxPortCharacteristics",
        "MainPortMiscCharacteristics",
        "HeaterTemperatureLimit",
        "DetectorAndLampLimits",
        "ResetStringForAUXPort",
        "IdleState",
        "PressureSensorParameters",
        "WaterDetectParameter",
        "WaterDetectAlarmAction",
        "FaultSafeAction",
        "ReturnAllCurrentProcessValue",
        "CurrentControlSetpoint",
        "CurrentPIDStateAndValue",
        "PIDParameterSetting",
        "CurrentStatus",
        "ValveState",
        "DetectorFrameRead",
        "DetectorFrameWrite",
        "Hardware Serial Number"
    ];

    /// <summary>
    /// Returns 2600N / 2600H's parameter friendlyName based on the parameter number
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public static string ParameterNameFor2600(this ParameterListFor2600And2600H index)
    {
        string result = "";
        // Parameter numbers 1 to 13 are contiguous and map to list positions 0 to 12.
        if ((int)index is >= (int)ParameterListFor2600And2600H.GeneralDeviceCharacteristics
                       and <= (int)ParameterListFor2600And2600H.HMIFlowDiagramSelect)
        {
            result = _ParameterSettingListFor2600Names[(int)index - 1];
        }
        else if ((int)index is >= (int)ParameterListFor2600And2600H.ReturnCurrentLowResolutionADValue
                            and <= (int)ParameterListFor2600And2600H.CurrentStatusOf2600)
        {
            int portionToAdd = 13;
            int portionToSubtract = 20;
            int indexMid = (int)index - portionToSubtract + portionToAdd;
            result = _ParameterSettingListFor2600Names[indexMid];
        }
        else if (index is ParameterListFor2600And2600H.HardwareSerialNumber)
        {
            var lastIndex = _ParameterSettingListFor2600Names.Count - 1;
            result = _ParameterSettingListFor2600Names[lastIndex];
        }
        // Numbers outside the mapped ranges (for example 14 to 19) return an empty string, not
        // null.
        return result;
    }

    /// <summary>
    /// works only for 2600 and 2600H
    /// </summary>
    /// <param name="parameter"></param>
    /// <param name="deviceTypeIdentity"></param>
    /// <returns></returns>
    public static bool IsParameterFor2600CompatibleWithDevice
        (this ParameterListFor2600And2600H parameter, DeviceTypeIdentity deviceTypeIdentity)
    {
        // The HMI 2600 accepts every parameter. The legacy 2600 rejects the two setpoints and the
        // flow-diagram select. The 2700 is rejected entirely.
        return deviceTypeIdentity == DeviceTypeIdentity.Instrument2600HMI
            ? true
            : deviceTypeIdentity == DeviceTypeIdentity.Instrument2600Legacy &&
             parameter != ParameterListFor2600And2600H.SetpointPmt &&
             parameter != ParameterListFor2600And2600H.SetpointLamp &&
             parameter != ParameterListFor2600And2600H.HMIFlowDiagramSelect;
    }

    /// <summary>
    /// Returns 2600N / 2600H's parameter number as a 'int ToString'
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    public static string ParameterNumberStr(this ParameterListFor2600And2600H num)
    {
        return ((int)num).ToString();
    }

    /// <summary>
    /// Returns 2700's parameter friendlyName based on the parameter number
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public static string ParameterNameFor2700(ParameterListFor2700 index)
    {
        string result = "";
        if ((int)index is >= (int)ParameterListFor2700.GeneralDeviceCharacteristics
                       and <= (int)ParameterListFor2700.WaterDetectParameter)
        {
            // Numbers 1 to 10 map to list positions 0 to 9.
            result = _ParameterSettingListFor2700Names[Convert.ToInt32(index) - 1];
        }
        else if ((int)index is >= (int)ParameterListFor2700.AD12_ReturnAllCurrentProcessValue
                            and <= (int)ParameterListFor2700.CurrentStatusOf2700)
        {
            // Numbers 20 to 24 map to positions 12 to 16. For example CurrentStatusOf2700 24 - 8 =
            // 16 ("CurrentStatus").
            int portionToSubtract = 8;
            result = _ParameterSettingListFor2700Names[Convert.ToInt32(index) - portionToSubtract];
        }
        else if (index is ParameterListFor2700.WaterDetectAlarmAction)
        {
            // WaterDetectAlarmAction is number 12 but list position 10 (12 - 2).
            int portionToSubtract = 2;
            result = _ParameterSettingListFor2700Names[Convert.ToInt32(index) - portionToSubtract];
        }
        else if (index is ParameterListFor2700.FaultSafeAction)
        {
            // FaultSafeAction is number 14 but list position 11 (14 - 3).
            int portionToSubtract = 3;
            result = _ParameterSettingListFor2700Names[Convert.ToInt32(index) - portionToSubtract];
        }
        else if (index is ParameterListFor2700.ValveState)
        {
            // ValveState is number 26 but list position 17 (26 - 9).
            int portionToSubtract = 9;
            result = _ParameterSettingListFor2700Names[Convert.ToInt32(index) - portionToSubtract];
        }
        else if (index is ParameterListFor2700.DetectorFrameRead ||
            index is ParameterListFor2700.DetectorFrameWrite)
        {
            // DetectorFrameRead 30 and DetectorFrameWrite 31 map to positions 18 and 19 (minus
            // 12).
            int portionToSubtract = 12;
            result = _ParameterSettingListFor2700Names[Convert.ToInt32(index) - portionToSubtract];
        }
        else if (index is ParameterListFor2700.HardwareSerialNumber)
        {
            var lastIndex = _ParameterSettingListFor2700Names.Count - 1;
            result = _ParameterSettingListFor2700Names[lastIndex];
        }
        return result;
    }

    /// <summary>
    /// Returns 2700's parameter number as a 'int ToString'
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    public static string ParameterNumberStr(this ParameterListFor2700 num)
    {
        return ((int)num).ToString();
    }

    #endregion

    #region Types_Sequence

    /// <summary>
    /// A list of Sequence2600CommandType friendly names
    /// </summary>
    public static List<string> _Sequence2600CommandNames { get; } =
    [
        "Heater A",
        "Heater B",
        "Fan A",
        "Fan B",
        "V1 Vent",
        "V2 Load A",
        "V3 Sparge",
        "V4 Backflush",
        Opt1_OldName,
        Opt2_OldName,
        "Spare1",
        "MFC",
        "Reset",
        "AD24 Start",
        "AD24 Stop",
        "Process Valve Scan",
        "Done",
        "Autosampler Up",
        "Autosampler Move",
        "Autosampler Reset",
        "Autosampler Down",
        "Screen StringOut",
        BuzzCommandName,        //Command_Name_Buzz
        InsertCommandName,      //Command_Name_InsertCommand
    ];

    /// <summary>
    /// Checks if the sequence command of 2600 is an auto sampler command
    /// </summary>
    /// <param name="sequence2600CommandType"></param>
    /// <returns></returns>
    public static bool IsAutoSamplerCommand(this Sequence2600CommandType sequence2600CommandType)
    {
        return sequence2600CommandType == Sequence2600CommandType.AS_Down ||
               sequence2600CommandType == Sequence2600CommandType.AS_Move ||
               sequence2600CommandType == Sequence2600CommandType.AS_Reset ||
               sequence2600CommandType == Sequence2600CommandType.AS_UP;
    }

    /// <summary>
    /// Replacement of the strings required for backwards-compatibility
    /// </summary>
    /// <param name="commandName"></param>
    /// <returns></returns>
    public static string Sequence2600CommandFriendlyNamesReplaceForParsingToCommandType(string commandName)
    {
        // Maps the short HMI captions back to the stored legacy captions. Any other name is
        // returned unchanged.
        if (commandName.Equals(Opt1_NewName))
        {
            return Opt1_OldName;
        }
        else if (commandName.Equals(Opt2_NewName))
        {
            return Opt2_OldName;
        }
        else return commandName;
    }

    /// <summary>
    /// A list of valve control commands
    /// </summary>
    public static List<Sequence2700CommandType> All2700ValvesCommandTypeList =>
    [
        Sequence2700CommandType.V01,
        Sequence2700CommandType.V02,
        Sequence2700CommandType.V03,
        Sequence2700CommandType.V04,
        Sequence2700CommandType.V05,
        Sequence2700CommandType.V06,
        Sequence2700CommandType.V07,
        Sequence2700CommandType.V08,
        Sequence2700CommandType.V09,
        Sequence2700CommandType.V10,
        Sequence2700CommandType.V11
    ];

    /// <summary>
    /// A list of obsolete 2700-Sequence CommandType friendly names
    /// </summary>
    internal static readonly List<string> _Obsolete2700CommandNames = [
        "Valve 01 Spare",
        "Valve 02 Spare",
        "Valve 03 Spare",
        "Input 4 (not in use)",
        "Input 5 (not in use)"
    ];

    /// <summary>
    /// Checks if the type is an obsolete 2700-Sequence CommandType
    /// </summary>
    /// <param name="sequence2700CommandType"></param>
    /// <returns></returns>
    public static bool IsObsolete2700CommandType(this Sequence2700CommandType sequence2700CommandType)
    {
        // These five codes are kept in the enum so that old sequences still parse; their names are
        // in _Obsolete2700CommandNames.
        return sequence2700CommandType is
                Sequence2700CommandType.V01 or
                Sequence2700CommandType.V02 or
                Sequence2700CommandType.V03 or
                Sequence2700CommandType.Input4 or
                Sequence2700CommandType.Input5;
    }

    /// <summary>
    /// Checks if the command name matches Obsolete2700CommandTypeFriendlyNames
    /// </summary>
    /// <param name="commandName"></param>
    /// <returns></returns>
    public static bool IsObsolete2700CommandName(string commandName)
    {
        return _Obsolete2700CommandNames.Contains(commandName);
    }

    /// <summary>
    /// A list of Sequence CommandType friendly names for 2700
    /// </summary>
    internal static readonly List<string> _Sequence2700CommandNames = [

        "Trap Oven Temp",
        "GC Oven Temp",
        "Pyro Temp",
        "Hot Plate Heater",
        _Obsolete2700CommandNames[0],
        _Obsolete2700CommandNames[1],
        _Obsolete2700CommandNames[2],
        "Valve 04 Sparger Supply",
        "Valve 05 Sparger Outlet (3-way)",
        "Valve 06 Sparger Bypass (3-way)",
        "Valve 07 Trap Load Vent",
        "Valve 08 Trap Backflush (HPR)",
        "Valve 09 Trap Backflush Vent",
        "Valve 10 Load/Inject",
        "Valve 11 Auto-Gas Shutoff",
        _Obsolete2700CommandNames[3],
        _Obsolete2700CommandNames[4],
        "Done",
        "Autosampler Up",
        "Autosampler Move",
        "Autosampler Down",
        "Autosampler Spare",
        "System Reset",
        "AD24 Start",
        "AD24 Stop",
        "Process Value Scan",
        "Valve State Scan",
        "StatusBits",
        "UserOut 0",
        "UserOut 1",
        "UserOut 2",
        "UserOut 3",
        "UserOut 4",
        "UserOut 5",
        "Screen String Out",
        "DDE Capture",
        InsertCommandName               //InsertCommand
    ];     //Do not modify the order, AutoSvr TableCreator/EvteRia uses values based on index of this enum

    /// <summary>
    /// Checks if the sequence command name is auto sampler
    /// </summary>
    /// <param name="sequence2700CommandType"></param>
    /// <returns></returns>
    public static bool IsAutoSamplerCommand(this Sequence2700CommandType sequence2700CommandType)
    {
        return sequence2700CommandType == Sequence2700CommandType.AutoSamplerDown ||
               sequence2700CommandType == Sequence2700CommandType.AutoSamplerMove ||
               sequence2700CommandType == Sequence2700CommandType.AutoSamplerUp;
    }

    /// <summary>
    /// The movement types of the autosampler
    /// </summary>
    public enum AutoSampleMoveBehavior
    {
        ToSample = 0,
        ToRinse,
        ToWashStation,
        DoNothing,
    }

    /// <summary>
    /// A list of auto-sampler move command types
    /// </summary>
    private static List<string> AutosamplerMoveBehaviorStringList { get; } =
        ["[To Sample]", "[To Rinse]", "[To Wash Station]"];

    /// <summary>
    /// Gets the string representation of the autosampler move behavior
    /// </summary>
    /// <param name="moveBehavior"></param>
    /// <returns></returns>
    public static string AutoSampleMoveBehaviorStr(AutoSampleMoveBehavior moveBehavior)
    {
        int index = (int)moveBehavior;
        // DoNothing (3) is a valid enum member but has no string in the list, so it falls back to
        // "[To Sample]", the same as any out-of-range value.
        if (index > -1 && index < Enum.GetValues(typeof(AutoSampleMoveBehavior)).Length &&
            index < AutosamplerMoveBehaviorStringList.Count)
        {
            return AutosamplerMoveBehaviorStringList[(int)moveBehavior];
        }
        else
        {
            return AutosamplerMoveBehaviorStringList[0];
        }
    }

    /// <summary>
    /// Gets the movement of autosampler by looking at the Not-DoNothing movements of autosampler on the (SampleRow)Sequence
    /// </summary>
    /// <param name="sequence"></param>
    /// <param name="sequenceCmdZeroBasedIndex"></param>
    /// <returns>Types.AutoSampleMoveBehavior.DoNothing if it is not an autosampler move command</returns>
    public static AutoSampleMoveBehavior GetAutoSampleMoveBehavior
        (this BaseRunSequence sequence, int sequenceCmdZeroBasedIndex)
    {
        // A null or empty sequence, or an index outside it, yields DoNothing rather than throwing.
        if (sequence is not null &&
            sequence.Count > 0 &&
            sequenceCmdZeroBasedIndex > -1 &&
            sequenceCmdZeroBasedIndex < sequence.Count)
        {
            // Sequence2600CommandType.AS_Move and Sequence2700CommandType.AutoSamplerMove are both
            // 22, so this one integer test covers both instrument families. Renumbering either
            // enum member would break the shared test here and in AutosamplerCommandIndexList.
            if (sequence[sequenceCmdZeroBasedIndex].SequenceCommandType == (int)Sequence2600CommandType.AS_Move ||
                sequence[sequenceCmdZeroBasedIndex].SequenceCommandType == (int)Sequence2700CommandType.AutoSamplerMove)
            {
                // The behaviour of a move depends on its rank among all move commands in the
                // sequence, not on its own content. Every call therefore rescans the whole
                // sequence.
                List<int> asMoveCmdIndexList = AutosamplerCommandIndexList(sequence);
                int asCmdOrderIndexInTheList = GetAsMoveCmdOrder(asMoveCmdIndexList, sequenceCmdZeroBasedIndex);
                // The first move always goes to the sample. For example, with moves at command
                // positions 3, 7 and 12, position 3 is ToSample, 7 is ToRinse and 12 is
                // ToWashStation.
                if (asCmdOrderIndexInTheList == 0)
                {
                    return AutoSampleMoveBehavior.ToSample;
                }
                else if (asCmdOrderIndexInTheList == 1 && asMoveCmdIndexList.Count > 2)
                {
                    return AutoSampleMoveBehavior.ToRinse; //The Second Move Would be after Rinse, if there are 3 moves
                }
                else
                {
                    return AutoSampleMoveBehavior.ToWashStation;
                }
            }
        }
        return AutoSampleMoveBehavior.DoNothing;
    }

    /// <summary>
    /// Gets the list of autosampler index where it contains the type Autosampler move
    /// </summary>
    /// <param name="sequence"></param>
    /// <returns></returns>
    internal static List<int> AutosamplerCommandIndexList(BaseRunSequence sequence)
    {
        var asMoveCmdIndexList = new List<int>();
        for (int i = 0; i < sequence.Count; i++)
        {
            // Matches on the raw integer 22, which both the 2600 and 2700 move commands use.
            if (sequence[i].SequenceCommandType == (int)Sequence2600CommandType.AS_Move ||
                sequence[i].SequenceCommandType == (int)Sequence2700CommandType.AutoSamplerMove)
            {
                asMoveCmdIndexList.Add(i);
            }
        }
        return asMoveCmdIndexList;
    }

    /// <summary>
    /// Get order of (autosampler move command) of (sequence command) from autosamper move index list
    /// </summary>
    /// <param name="asMoveCmdIndexList"></param>
    /// <param name="currentCmdIndex"></param>
    /// <returns>-1 for not found</returns>
    internal static int GetAsMoveCmdOrder(IList<int> asMoveCmdIndexList, int currentCmdIndex)
    {
        // Returns the rank of the command among the move commands. It returns -1 for a null or
        // empty list, a negative index, or an index that is not a move.
        if (asMoveCmdIndexList is not null && asMoveCmdIndexList.Count > 0 && currentCmdIndex > -1)
        {
            for (int i = 0; i < asMoveCmdIndexList.Count; i++)
            {
                if  (currentCmdIndex == asMoveCmdIndexList[i])
                {
                    return i;
                }
            }
        }
        return -1;
    }

    #endregion

    #region Types_Unit_Conversion

    /// <summary>
    /// The units of calibration and QC samples
    /// </summary>
    public enum SampleUnitForCalibrationAndQC
    {
        /// <summary>
        /// The Begin/End members alias real units so that range checks (IsWeightUnit and the like)
        /// work by comparison. Codes 0 to 5 must stay contiguous and in the same order as
        /// CalibrationUnitFriendlyNames and CalibrationUnitConvertingCoefficient, which are indexed
        /// by the enum value.
        /// </summary>
        ValidUnitBegin = 0,
        WeightUnitBegin = 0,
        ng = 0,             // Nanogram (1e-9 gram)
        pg = 1,             // picogram (1e-12 gram)
        WeightUnitEnd = 1,
        LiquidConcentrationUnitBegin = 2,
        ngPerL = 2,         // Nanogram (1e-9 gram) per liter
        LiquidConcentrationUnitEnd = 2,
        SolidConcentrationUnitBegin = 3,
        ngPerGram = 3,      // Nanogram (1e-9 gram) per gram
        mcgPerGram = 4,     // Microgram (1e-6 gram) per gram
        SolidConcentrationUnitEnd = 4,
        VolumeUnitBegin = 5,
        microliter = 5,     // Microliter (1e-6 liter)
        VolumeUnitEnd = 5,
        ValidUnitEnd = 5,
        /// <summary>
        /// InValidUnit is far outside 0 to 5 so that every range check rejects it. The
        /// friendly-name and coefficient lookups map it to the last list entry.
        /// </summary>
        InValidUnit = 10000,
    }

    /// <summary>
    /// Gets the symbol of the unit type
    /// </summary>
    /// <param name="calibrationUnit"></param>
    /// <returns>"In Valid Unit" if calibrationUnit is not valid</returns>
    public static string FriendlyName(this SampleUnitForCalibrationAndQC calibrationUnit)
    {
        if (calibrationUnit.IsValidUnit() == false)
        {
            var last = CalibrationUnitFriendlyNames.Count - 1;
            return CalibrationUnitFriendlyNames[last];
        }
        else
        {
            return CalibrationUnitFriendlyNames[(int)calibrationUnit];
        }
    }

    /// <summary>
    /// Gets the list of supported friendly names of units
    /// </summary>
    /// <returns></returns>
    private static List<string> CalibrationUnitFriendlyNames { get; } =
    [
        "ng - Nanogram (1e-9 gram)",
        "pg - picogram (1e-12 gram)",
        "ng/L - Nanogram (1e-9 gram) per liter",
        "ng/g - Nanogram (1e-9 gram) per gram",
        "μg/g - Microgram (1e-6 gram) per gram",
        "μL - Microliter (1e-6 liter)",
        "In Valid Unit"
    ];

    /// <summary>
    /// Tries to get the converting coefficient for the unit
    /// </summary>
    /// <param name="calibrationUnit"></param>
    /// <param name="convertingCoefficient">-1.0 if calibrationUnit is not valid</param>
    /// <returns></returns>
    public static bool TryGetConvertingCoefficient
        (this SampleUnitForCalibrationAndQC calibrationUnit, out double convertingCoefficient)
    {
        if (calibrationUnit.IsValidUnit())
        {
            // Coefficients are relative to nanograms, indexed by the unit's value. For example 250
            // pg × 0.001 = 0.25 ng, and 0.5 µg/g × 1000 = 500 ng/g.
            convertingCoefficient = CalibrationUnitConvertingCoefficient[(int)calibrationUnit];
            return true;
        }

        // An invalid unit returns the trailing -1.0 sentinel together with false. Callers that
        // ignore the return value would multiply by a negative number.
        var lastIndexOfDefaultReturn = CalibrationUnitConvertingCoefficient.Count - 1;
        convertingCoefficient = CalibrationUnitConvertingCoefficient[lastIndexOfDefaultReturn];
        
        return false;
    }

    /// <summary>
    /// Gets the list of supported converting coefficient of units
    /// </summary>
    /// <returns></returns>
    private static List<double> CalibrationUnitConvertingCoefficient { get; } =
    [
        1.0,                           // ng - Nanogram (1e-9 gram)
        0.001,                         // pg - picogram (1e-12 gram)
        1.0,                           // ng/L - Nanogram (1e-9 gram) per liter
        1.0,                           // ng/g - Nanogram (1e-9 gram) per gram
        1000.0,                        // μg/g - Microgram (1e-6 gram) per gram
        1.0,                           // μL - Microliter (1e-6 liter)
        -1.0                           // In Valid Unit
    ];

    /// <summary>
    /// Checks if a unit is a gaseous unit
    /// </summary>
    /// <param name="unit"></param>
    /// <returns></returns>
    public static bool IsGaseousUnit(this SampleUnitForCalibrationAndQC unit)
    {
        // Weight units (ng, pg) count as both gaseous and aqueous, so
        // IsMethodTypeAndSampleUnitMatching accepts them for every method. Microliter is gaseous
        // only, and the concentration units are aqueous only.
        return (unit.IsWeightUnit() || unit.IsVolumeUnit());
    }

    /// <summary>
    /// Checks if a unit is a liquid unit
    /// </summary>
    /// <param name="unit"></param>
    /// <returns></returns>
    public static bool IsAqueousUnit(this SampleUnitForCalibrationAndQC unit)
    {
        return (unit.IsWeightUnit() || unit.IsLiquidConcentrationUnit() || unit.IsSolidConcentrationUnit());
    }

    /// <summary>
    /// Checks if a unit is a weight unit
    /// </summary>
    /// <param name="unit"></param>
    /// <returns></returns>
    public static bool IsWeightUnit(this SampleUnitForCalibrationAndQC unit)
    {
        return (unit >= SampleUnitForCalibrationAndQC.WeightUnitBegin &&
                unit <= SampleUnitForCalibrationAndQC.WeightUnitEnd);
    }

    /// <summary>
    /// Checks if a unit is a liquid concentration unit
    /// </summary>
    /// <param name="unit"></param>
    /// <returns></returns>
    public static bool IsLiquidConcentrationUnit(this SampleUnitForCalibrationAndQC unit)
    {
        return (unit >= SampleUnitForCalibrationAndQC.LiquidConcentrationUnitBegin &&
                unit <= SampleUnitForCalibrationAndQC.LiquidConcentrationUnitEnd);
    }

    /// <summary>
    /// Checks if a unit is a solid concentration unit
    /// </summary>
    /// <param name="unit"></param>
    /// <returns></returns>
    public static bool IsSolidConcentrationUnit(this SampleUnitForCalibrationAndQC unit)
    {
        return (unit >= SampleUnitForCalibrationAndQC.SolidConcentrationUnitBegin &&
                unit <= SampleUnitForCalibrationAndQC.SolidConcentrationUnitEnd);
    }

    /// <summary>
    /// Checks if a unit is a volume unit
    /// </summary>
    /// <param name="unit"></param>
    /// <returns></returns>
    public static bool IsVolumeUnit(this SampleUnitForCalibrationAndQC unit)
    {
        return (unit >= SampleUnitForCalibrationAndQC.VolumeUnitBegin &&
                unit <= SampleUnitForCalibrationAndQC.VolumeUnitEnd);
    }

    /// <summary>
    /// Checks if a unit is a valid unit
    /// </summary>
    /// <param name="unit"></param>
    /// <returns></returns>
    public static bool IsValidUnit(this SampleUnitForCalibrationAndQC unit)
    {
        return (unit >= SampleUnitForCalibrationAndQC.ValidUnitBegin &&
                unit <= SampleUnitForCalibrationAndQC.ValidUnitEnd);
    }

    /// <summary>
    /// Checks if a MethodType matches to a sample unit
    /// </summary>
    /// <param name="methodType"></param>
    /// <param name="sampleUnitForCalibration"></param>
    /// <returns></returns>
    public static bool IsMethodTypeAndSampleUnitMatching(MethodType methodType, SampleUnitForCalibrationAndQC sampleUnitForCalibration)
    {
        // && binds tighter than ||, so this reads as (gaseous method and gaseous unit) or (aqueous
        // method and aqueous unit).
        return (IsGaseousMethod(methodType) && IsGaseousUnit(sampleUnitForCalibration) ||
                 IsAqueousMethod(methodType) && IsAqueousUnit(sampleUnitForCalibration));
    }

    /// <summary>
    /// Returns true if the str is converibale to calibration unit, false if not
    /// </summary>
    /// <param name="str"></param>
    /// <param name="labeledValue">Calibration Sample Value per Unit, only valid if this method returns true</param>
    /// <param name="sampleUnit">Unit of the calibration sample, only valid if this method returns true</param>
    /// <returns>false if input string was not contained units</returns>
    public static bool ParseLabeledValueAndUnitTypeFromString(string str,
        out double labeledValue, out SampleUnitForCalibrationAndQC sampleUnit)
    {
        // Both outputs are set before any parsing, so they hold InValidUnit and 0.0 when no suffix
        // is recognised. str is trimmed without a null check, so a null input throws.
        sampleUnit = SampleUnitForCalibrationAndQC.InValidUnit;
        labeledValue = 0.0;

        // Clean the input
        string currentString = str.Trim().ToLowerInvariant();

        // Extract into a string which consists of only sampleUnit word
        string? extractedUnitWord = NamesOfUnitNanogram.FirstOrDefault(a => currentString.EndsWith(a));
        // Suffixes are tried in a fixed order: ng, µL, ng/L, pg, ng/g, µg/g. "ng" cannot match
        // "ng/l" or "ng/g" because EndsWith looks at the final characters. The input has been
        // lowercased, so "5 µL" is found as "µl".
        if (extractedUnitWord is not null)
        {
            // ValidUnitBegin, VolumeUnitBegin, LiquidConcentrationUnitBegin and
            // SolidConcentrationUnitBegin are aliases of ng, microliter, ngPerL and ngPerGram
            // respectively.
            sampleUnit = SampleUnitForCalibrationAndQC.ValidUnitBegin;
            // Replace removes every occurrence of the suffix, not only the trailing one. For "12.5
            // ng/g", the suffix "ng/g" leaves "12.5 " for the number parse, giving ngPerGram and
            // 12.5.
            currentString = currentString.Replace(extractedUnitWord, string.Empty);
        }
        else
        {
            extractedUnitWord = NamesOfUnitMicroliter.FirstOrDefault(a => currentString.EndsWith(a));
            if (extractedUnitWord is not null)
            {
                sampleUnit = SampleUnitForCalibrationAndQC.VolumeUnitBegin;
                currentString = currentString.Replace(extractedUnitWord, string.Empty);
            }
            else
            {
                extractedUnitWord = NamesOfUnitNanogramPerLiter.FirstOrDefault(a => currentString.EndsWith(a));
                if (extractedUnitWord is not null)
                {
                    sampleUnit = SampleUnitForCalibrationAndQC.LiquidConcentrationUnitBegin;
                    currentString = currentString.Replace(extractedUnitWord, string.Empty);
                }
                else
                {
                    extractedUnitWord = NamesOfUnitPicogram.FirstOrDefault(a => currentString.EndsWith(a));
                    if (extractedUnitWord is not null)
                    {
                        sampleUnit = SampleUnitForCalibrationAndQC.pg;
                        currentString = currentString.Replace(extractedUnitWord, string.Empty);
                    }
                    else
                    {
                        extractedUnitWord = NamesOfUnitNanogramPerGram.FirstOrDefault(a => currentString.EndsWith(a));
                        if (extractedUnitWord is not null)
                        {
                            sampleUnit = SampleUnitForCalibrationAndQC.SolidConcentrationUnitBegin;
                            currentString = currentString.Replace(extractedUnitWord, string.Empty);
                        }
                        else
                        {
                            extractedUnitWord = NamesOfUnitMicrogramPerGram.FirstOrDefault(a => currentString.EndsWith(a));
                            if (extractedUnitWord is not null)
                            {
                                sampleUnit = SampleUnitForCalibrationAndQC.mcgPerGram;
                                currentString = currentString.Replace(extractedUnitWord, string.Empty);
                            }
                        }
                    }
                }
            }
        }

        // Success requires both a recognised unit suffix and a numeric remainder. A string with no
        // unit, or with a unit but no number, returns false.
        return sampleUnit is not SampleUnitForCalibrationAndQC.InValidUnit &&
               StringTools.TryParseDoubleWithOrWithoutCulture(currentString, out labeledValue);
    }

    /// <summary>
    /// A list of names explaining each unit types
    /// </summary>
    private static ReadOnlyCollection<string> NamesOfUnitNanogram { get; } =
            new(["ng"]);

    private static ReadOnlyCollection<string> NamesOfUnitPicogram { get; } =
            new(["pg"]);

    private static ReadOnlyCollection<string> NamesOfUnitNanogramPerGram { get; } =
            new(["ng/g"]);

    /// <summary>
    /// Several spellings are accepted for micrograms: "mcg", ASCII "u", Greek mu and the micro
    /// sign, which are different characters.
    /// </summary>
    private static ReadOnlyCollection<string> NamesOfUnitMicrogramPerGram { get; } =
            new(["mcg/g", "ug/g", "μg/g", "µg/g"]);

    /// <summary>
    /// Both Greek mu and the micro sign are listed because they look alike but compare unequal.
    /// </summary>
    private static ReadOnlyCollection<string> NamesOfUnitMicroliter { get; } =
            new(["ul", "μl", "µl"]);

    private static ReadOnlyCollection<string> NamesOfUnitNanogramPerLiter { get; } =
            new(["ng/l"]);

    /// <summary>
    /// Checks if a ReportUnit is an gaseous unit
    /// </summary>
    /// <param name="unit"></param>
    /// <returns></returns>
    public static bool IsGaseousUnit(this ReportUnit unit)
    {
        return unit >= ReportUnit.GaseousUnitBegin &&
               unit <= ReportUnit.GaseousUnitEnd;
    }

    /// <summary>
    /// Checks if a report unit is a liquid unit
    /// </summary>
    /// <param name="unit"></param>
    /// <returns></returns>
    public static bool IsAqueousUnit(this ReportUnit unit)
    {
        return unit >= ReportUnit.AqueousUnitBegin &&
               unit <= ReportUnit.AqueousUnitEnd;
    }

    /// <summary>
    /// A list of the converting coefficients between the target report unit and the converting/source unit
    /// </summary>
    private static List<double> ReportUnitConvertingCoefficient { get; } =
    [
        1.0,                           // ng/m3 - Nanogram (1e-9 gram) per cubic meter
        1.0,                           // ng/g - Nanogram (1e-9 gram) per gram
    ];

    /// <summary>
    /// A list indicating the converting coefficient when the targetUnit belongs to gases
    /// </summary>
    /// <param name="targetUnit">Target unit after conversion</param>
    /// <param name="convertingCoefficient">Multiply by this coefficient to convert from calculated samplingness unit to reporting unit. 1.0 if targetUnit is outside the enum defined unit types for gas and/or liquids or, if the type is different for the targetUnit and convertingUnit.</param>
    /// <param name="sourceUnit">The product/result unit of sampling starts with a reference concentration of calibration unit (IPR and etc) and does calculations until the final one is reached. This is source unit</param>
    /// <returns></returns>
    public static bool TryGetConvertingCoefficient
        (this ReportUnit targetUnit, ReportUnit sourceUnit, out double convertingCoefficient)
    {
        // When both units are in the same family, the coefficient is looked up by the target's
        // index. When the families differ, it returns 1.0 with false.
        if (targetUnit.IsAqueousUnit() && sourceUnit.IsAqueousUnit() ||
            targetUnit.IsGaseousUnit() && sourceUnit.IsGaseousUnit())
        {
            // Both entries are 1.0 because each family has a single unit, so a matched conversion
            // never changes a value.
            convertingCoefficient = ReportUnitConvertingCoefficient[(int)targetUnit];
            return true;
        }

        convertingCoefficient = 1.0;
        return false;
    }

    #endregion

    #region Types_Calibration

    /// <summary>
    /// The type of concentration recorded in Workbook
    /// </summary>
    public enum CalibrationType
    {
        Calibration_Factor = 0,
        LinearLeastSquare_Without_YIntercept,
    }

    /// <summary>
    /// Gets the string representation of the calibration type
    /// </summary>
    /// <param name="calibrationType"></param>
    /// <returns></returns>
    public static string GetFriendlyName_CalibrationType(this CalibrationType calibrationType)
    {
        // There is no range check, so an undefined CalibrationType value throws an index
        // exception.
        return CalibrationTypeFriendlyNames[(int)calibrationType];
    }

    /// <summary>
    /// Get the list of names of CalibrationType in a ReadOnlyCollection
    /// </summary>
    /// <returns></returns>
    public static ReadOnlyCollection<string> GetCalibrationTypeFriendlyNameList()
    {
        return CalibrationTypeFriendlyNames.AsReadOnly();
    }

    /// <summary>
    /// Get the list of names of CalibrationType in a ReadOnlyCollection
    /// </summary>
    /// <param name="calibrationType"> - An enum member of CalibrationType (not used)</param>
    /// <returns></returns>
    public static ReadOnlyCollection<string> GetCalibrationTypeFriendlyNameList(this CalibrationType calibrationType)
    {
        return GetCalibrationTypeFriendlyNameList();
    }

    /// <summary>
    /// A list of friendlyNames of calibrationType
    /// </summary>
    private static List<string> CalibrationTypeFriendlyNames { get; } =
    [
        "Calibration Factor (With Blank Subtraction)",          // CalibrationTypeFriendlyNameList[(int)CalibrationType.Calibration_Factor]
        "Linear Least Square (With Blank Subtraction)"          // CalibrationTypeFriendlyNameList[(int)CalibrationType.LinearLeastSquare_Without_YIntercept]
    ];

    /// <summary>
    /// Finds the calibration type by friendly name
    /// </summary>
    /// <param name="calibrationType"> - An enum member of CalibrationType (not used)</param>
    /// <param name="friendlyName"></param>
    /// <returns></returns>
    public static CalibrationType FindCalibrationTypeByFriendlyName(this CalibrationType calibrationType, string friendlyName)
    {
        return FindCalibrationTypeByFriendlyName(friendlyName);
    }

    /// <summary>
    /// Finds the calibration type by friendly name
    /// </summary>
    /// <param name="friendlyName"></param>
    /// <returns></returns>
    public static CalibrationType FindCalibrationTypeByFriendlyName(string friendlyName)
    {
        if (!string.IsNullOrWhiteSpace(friendlyName))
        {
            for (int i = 0; i < CalibrationTypeFriendlyNames.Count; i++)
            {
                if (friendlyName.Trim() == CalibrationTypeFriendlyNames[i])
                {
                    return (CalibrationType)i;
                }
            }
        }
        // Unknown, blank or null names fall back to Calibration_Factor.
        return CalibrationType.Calibration_Factor;
    }

    /// <summary>
    /// Gets names of all calibration type
    /// </summary>
    /// <returns>a new list</returns>
    public static List<string> GetCalibrationTypeFriendlyNames()
    {
        var result = new List<string>();
        for (int i = 0; i < CalibrationTypeFriendlyNames.Count; i++)
        {
            result.Add(CalibrationTypeFriendlyNames[i]);
        }
        return result;
    }

    #endregion
    #region Types_SampleType

    /// <summary>
    /// A ‘new ’list of sampleTypes
    /// </summary>
    public static List<SampleTypeOf26002700> ListOfSampleTypes =>
        new List<SampleTypeOf26002700>(Enum.GetValues<SampleTypeOf26002700>());

    /// <summary>
    /// A ‘new ’list of sampleTypes excluding the RegularSample
    /// </summary>
    public static List<SampleTypeOf26002700> ListOfSampleTypesExceptRegularSample
    {
        get
        {
            var result = new List<SampleTypeOf26002700>(Enum.GetValues<SampleTypeOf26002700>());
            // Removes RegularSample, the only member with value 10. The remaining ten types keep
            // declaration order.
            result.Remove(SampleTypeOf26002700.RegularSample);
            return result;
        }
    }

    /// <summary>
    /// The type of samples in Workbook
    /// </summary>
    public enum SampleTypeOf26002700
    {
        Clean = 0,
        Blank_Calibration,
        Blank_Prepared,
        Standard,
        IPR,
        OPR,
        MatrixDuplicates,
        MatrixSpike,
        MatrixSpikeDuplicates,
        CRM_LCS,
        RegularSample,
    };

    public static string GetFriendlyName_SampleType(this SampleTypeOf26002700 sampleType)
    {
        // The names list is indexed by the enum value, so SampleTypeOf26002700 members and names
        // must stay in the same order.
        return SampleTypeFriendlyNames[(int)sampleType];
    }

    /// <summary>
    /// The string of each sample types
    /// </summary>
    private static List<string> SampleTypeFriendlyNames { get; } =
    [
        "Clean",
        "Blank (Calibration)",
        "Blank (Prepared)",
        "Standard",
        "Initial Precision and Recovery (IPR)",
        "Ongoing Precision and Recovery (OPR)",
        "Matrix Duplicates (MD)",
        "Matrix Spike (MS)",
        "Matrix Spike Duplicates (MSD)",
        "Certified Reference Materials/Laboratory Control Samples (CRM/LCS)",
        "Regular Sample"
    ];

    /// <summary>
    /// A list of Shortcut Input Characters such as 'underscore' and 'dash'
    /// </summary>
    public static ReadOnlyCollection<string> PunctuationsOfInputShortcutOfSampleType { get; } =
        new(["_", "-"]);

    /// <summary>
    /// Gets the enum value of SampleType corresponding to a user composed SampleNamePrefixList
    /// </summary>
    /// <param name="prefixOfSampleName"></param>
    /// <param name="customSampleNamePrefixList"></param>
    /// <returns>The sample type found by customSampleNamePrefixList</returns>
    public static SampleTypeOf26002700 GetSampleTypeFromString
        (string prefixOfSampleName, SampleNamePrefixList customSampleNamePrefixList)
    {
        // A null prefix list is replaced by a new default list. A null prefix string throws on
        // Trim.
        customSampleNamePrefixList ??= new SampleNamePrefixList();
        string str = prefixOfSampleName.Trim().ToLowerInvariant();
        return customSampleNamePrefixList.GetSampleTypeByPrefix(str);
    }

    #endregion
    #region Types_Methods

    /// <summary>
    /// New methods in the last positions.
    /// </summary>
    public enum MethodType
    {
        EPA_1631 = 0,
        EPA_2457,
        EPA_IO5,
        ASTM_D6350_NaturalGas,
        EPA_1630,
        EPA_1631_V2, /* newVal 1632: HMI UI */
        EPA_2457_V2, /* newVal 1633: HMI UI */
        EPA_IO5_V2, /* newVal 1634: HMI UI */
        ASTM_D6350_NaturalGas_V2, /* newVal 1635: HMI UI */
    };

    /// <summary>
    /// Checks if the method type and deviceType identity values matches
    /// </summary>
    /// <param name="ePA_MethodType"></param>
    /// <param name="deviceTypeIdentity"></param>
    /// <returns></returns>
    public static bool IsMatchingDeviceTypeIdentity
        (this MethodType ePA_MethodType, DeviceTypeIdentity deviceTypeIdentity)
    {
        return GetSupportedDeviceTypeIdentity(ePA_MethodType) == deviceTypeIdentity;
    }

    /// <summary>
    /// Checks if the medthod type is based on a liquid sample
    /// </summary>
    /// <param name="ePA_MethodType"></param>
    /// <returns></returns>
    public static bool IsAqueousMethod(this MethodType ePA_MethodType)
    {
        // The 2600 and HMI versions of IO-5 and D6350 are gaseous. All listed aqueous methods,
        // including EPA 1630, are liquid-based.
        return ePA_MethodType switch
        {
            MethodType.EPA_1630 or
            MethodType.EPA_1631 or
            MethodType.EPA_2457 or
            MethodType.EPA_1631_V2 or       /* newVal 1632: HMI UI */
            MethodType.EPA_2457_V2 => true, /* newVal 1633: HMI UI */
            _ => false,
        };
    }

    /// <summary>
    /// Checks if the medthod type is based on a gas sample
    /// </summary>
    /// <param name="ePA_MethodType"></param>
    /// <returns></returns>
    public static bool IsGaseousMethod(this MethodType ePA_MethodType)
    {
        // Any method not listed as aqueous counts as gaseous, including future additions that are
        // not added to the switch above.
        return !ePA_MethodType.IsAqueousMethod();
    }

    /// <summary>
    /// Checks whether a method is supported for a 2600
    /// </summary>
    /// <param name="methodType"></param>
    /// <returns></returns>
    public static bool Is2600Method(this MethodType methodType)
    {
        // Covers every code from 0 to 8 except EPA_1630, so the HMI (_V2) methods also count as
        // 2600 methods.
        return methodType >= MethodType.EPA_1631 &&
               methodType <= MethodType.ASTM_D6350_NaturalGas_V2 &&
               methodType != MethodType.EPA_1630;
    }

    /// <summary>
    /// Checks whether a method is supported for a 2600H
    /// </summary>
    /// <param name="methodType"></param>
    /// <returns></returns>
    public static bool Is2600HMethod(this MethodType methodType)
    {
        return methodType >= MethodType.EPA_1631_V2 &&
               methodType <= MethodType.ASTM_D6350_NaturalGas_V2;
    }

    /// <summary>
    /// Checks if the method type is supported in 2700
    /// </summary>
    /// <param name="methodType"></param>
    /// <returns></returns>
    public static bool Is2700Method(this MethodType methodType)
    {
        return methodType == MethodType.EPA_1630;
    }

    /// <summary>
    /// A list of method type friendly names
    /// </summary>
    private static List<string> EPA_MethodType_FriendlyNames { get; } =
    [
        "[2600] EPA 1631 Rev.E (2002)",
        "[2600] EPA 245.7 Rev.2.0 (2005)",
        "[2600] EPA IO-5 1999",
        "[2600] ASTM D6350-14 Natural Gas (2014)",
        "[2700] EPA 1630 (1998)",
        "[2600H] EPA 1631 Rev.E (2002)",/* newVal 1632: HMI UI */
        "[2600H] EPA 245.7 Rev.2.0 (2005)",/* newVal 1633: HMI UI */
        "[2600H] EPA IO-5 1999",/* newVal 1634: HMI UI */
        "[2600H] ASTM D6350-14 Natural Gas (2014)" /* newVal 1635: HMI UI */
    ];

    /// <summary>
    /// Gets a friendlyName of the method type
    /// </summary>
    public static string GetFriendlyName_MethodType(this MethodType methodType)
    {
        // The friendly-name, type-name and unique-name lists are all indexed by the MethodType
        // value. A new method must be appended to the enum and to each list at the same position.
        return EPA_MethodType_FriendlyNames[(int)methodType];
    }

    /// <summary>
    /// The default primary species peak index, 1 for EPA 1630, 0 otherwise
    /// </summary>
    /// <param name="methodType"></param>
    /// <returns></returns>
    public static int GetDefaultPrimarySpeciesPeakIndex(this MethodType methodType)
    {
        return methodType == MethodType.EPA_1630 ? 1 : 0;
    }

    /// <summary>
    /// This is used to open resource files based on methodType indexes
    /// </summary>
    /// <param name="methodType"></param>
    /// <returns>DeviceTypeIdentity.BeginFlag for invalid</returns>
    public static DeviceTypeIdentity GetSupportedDeviceTypeIdentity(this MethodType methodType)
    {
        // BeginFlag here means the legacy 2600, since it aliases Instrument2600Legacy.
        return methodType switch
        {
            MethodType.EPA_1631 or
            MethodType.EPA_2457 or
            MethodType.EPA_IO5 or
            MethodType.ASTM_D6350_NaturalGas => DeviceTypeIdentity.BeginFlag,
            MethodType.EPA_1631_V2 or
            MethodType.EPA_2457_V2 or
            MethodType.EPA_IO5_V2 or
            MethodType.ASTM_D6350_NaturalGas_V2 => DeviceTypeIdentity.Instrument2600HMI,
            MethodType.EPA_1630 => DeviceTypeIdentity.Instrument2700Legacy,
            _ => DeviceTypeIdentity.BeginFlag,
        };
    }

    //other modules should not get access to internals of the enums, that needs to go througth one method
    public static int MinHMIFlowDiagramSelectIndex
    { get; } = (int)MethodType.EPA_1631;
    public static int MaxHMIFlowDiagramSelectIndex
    { get; } = (int)MethodType.ASTM_D6350_NaturalGas;

    /// <summary>
    /// The IDs/Indexes of the chosen method based on previous methodID selection names ( ex: EPA 1631 Select )
    /// </summary>
    /// <param name="methodType"></param>
    /// <returns></returns>
    public static int GetHMIFlowDiagramSelectIndex(this MethodType methodType)
    {
        // Each HMI (_V2) method reuses the flow-diagram index of its base method, so the index
        // always stays within 0..3 (MinHMIFlowDiagramSelectIndex..MaxHMIFlowDiagramSelectIndex).
        return methodType switch
        {
            MethodType.EPA_1631 or
            MethodType.EPA_1631_V2 => (int)MethodType.EPA_1631,
            MethodType.EPA_2457 or
            MethodType.EPA_2457_V2 => (int)MethodType.EPA_2457,
            MethodType.EPA_IO5 or
            MethodType.EPA_IO5_V2 => (int)MethodType.EPA_IO5,
            MethodType.ASTM_D6350_NaturalGas or
            MethodType.ASTM_D6350_NaturalGas_V2 => (int)MethodType.ASTM_D6350_NaturalGas,
            _ => (int)MethodType.EPA_1631,
        };
    }

    /// <summary>
    /// Gets the HMI flow diagram friendly name by its index
    /// </summary>
    /// <param name="flowDiagramIndex"></param>
    /// <returns></returns>
    public static string GetHMIFlowDiagramFriendlyNameByIndex(int flowDiagramIndex)
    {
        return flowDiagramIndex switch
        {
            (int)MethodType.EPA_1631 => "EPA 1631",
            (int)MethodType.EPA_2457 => "EPA 245.7",
            (int)MethodType.EPA_IO5 => "EPA IO5",
            (int)MethodType.ASTM_D6350_NaturalGas => "ASTM D6350",
            _ => "EPA 1631",
        };
    }

    /// <summary>
    /// A list of method type names
    /// </summary>
    private static List<string> EPA_MethodType_TypeNames { get; } =
    [
        "EPA_1631",
        "EPA_2457",
        "EPA_IO5",
        "ASTM_D6350_NaturalGas",
        "EPA_1630",
        "EPA_1631_V2", /* newVal 1632: HMI UI */
        "EPA_2457_V2", /* newVal 1633: HMI UI */
        "EPA_IO5_V2", /* newVal 1634: HMI UI */
        "ASTM_D6350_NaturalGas_V2" /* newVal 1635: HMI UI */
    ];

    /// <summary>
    /// Get the names of all method types in a ReadOnlyCollection
    /// </summary>
    /// <returns></returns>
    public static ReadOnlyCollection<string> GetAllMethodTypeNames()
    {
        return EPA_MethodType_TypeNames.AsReadOnly();
    }

    /// <summary>
    /// Gets the enum value of the MethodType from a string input
    /// </summary>
    /// <param name="typeName"></param>
    /// <returns></returns>
    public static MethodType GetMethodTypeFromTypeName(string typeName)
    {
        for (int i = 0; i < EPA_MethodType_TypeNames.Count; i++)
        {
            // Case-insensitive after trimming. An unknown name returns EPA_1631, and a null name
            // throws.
            if (typeName.Trim().ToLowerInvariant().Equals(EPA_MethodType_TypeNames[i].ToLowerInvariant()))
            {
                return (MethodType)i;
            }
        }
        return MethodType.EPA_1631;
    }

    /// <summary>
    /// Returns the method type as a string
    /// </summary>
    /// <param name="methodType"></param>
    /// <returns></returns>
    public static string GetMethodName(this MethodType methodType)
    {
        return EPA_MethodType_TypeNames[(int)methodType];
    }

    /// <summary>
    /// This is used to map the path of saved worksheets so the path name is as need for the EvteRia
    /// </summary>
    /// <param name="methodType"></param>
    /// <returns></returns>
    public static string GetSavePath(this MethodType methodType)
    {
        return methodType.GetMethodName();
    }

    /// <summary>
    /// A list of method type firendly and constant unique names, which are supposed not to change in the future
    /// </summary>
    private static List<string> EPA_MethodType_FriendlyAndUniqueTypeNames { get; } =
    [
        "EPA 1631",
        "EPA 245.7",
        "EPA IO5",
        "ASTM D6350",
        "EPA 1630",
        "EPA 1631(H)",/* newVal 1632: HMI UI */
        "EPA 245.7(H)",/* newVal 1633: HMI UI */
        "EPA IO5(H)",/* newVal 1634: HMI UI */
        "ASTM D6350(H)"/* newVal 1635: HMI UI */
    ];

    /// <summary>
    /// Get the friendly and constant-unique names of all method types in a ReadOnlyCollection
    /// </summary>
    /// <returns></returns>
    public static ReadOnlyCollection<string> GetAllMethodTypeFriendlyAndUniqueNames()
    {
        return EPA_MethodType_FriendlyAndUniqueTypeNames.AsReadOnly();
    }

    /// <summary>
    /// Gets the enum value of the MethodType from a string input
    /// </summary>
    /// <param name="typeName"></param>
    /// <returns>EPA_1631 if invalid</returns>
    public static MethodType GetMethodTypeFromFriendlyAndUniqueTypeName(string typeName)
    {
        for (int i = 0; i < EPA_MethodType_FriendlyAndUniqueTypeNames.Count; i++)
        {
            if (typeName.Trim().ToLowerInvariant().Equals(EPA_MethodType_FriendlyAndUniqueTypeNames[i].ToLowerInvariant()))
            {
                return (MethodType)i;
            }
        }
        return MethodType.EPA_1631;
    }

    /// <summary>
    /// Gets the method type as a friendly and constant-unique string
    /// </summary>
    /// <param name="methodType"></param>
    /// <returns></returns>
    public static string GetMethodFriendlyAndUniqueName(this MethodType methodType)
    {
        return EPA_MethodType_FriendlyAndUniqueTypeNames[(int)methodType];
    }

    #endregion
    #region Types_Report

    /// <summary>
    /// The units for Worksheet spreadsheet view, including Concentration Values and Special Columns
    /// </summary>
    public enum ReportUnit
    {
        GaseousUnitBegin = 0,
        ngPerM3 = 0, // Nanogram (1e-9 gram) per cubic meter
        GaseousUnitEnd = 0,

        AqueousUnitBegin = 1,
        ngPerG = 1, // Nanogram (1e-9 gram) per gram
        AqueousUnitEnd = 1,
    };

    /// <summary>
    /// The units for Aqueous Final Result Column and Final Report columns
    /// </summary>
    public enum FinalResultAqueousReportingUnit
    {
        Begin = 0,

        /// <summary>
        /// Default names ngPerL before ngPerL is declared. This is legal because enum members may
        /// refer to each other, and it resolves to 0.
        /// </summary>
        Default = ngPerL,   // to be used for initializing final result unit of any worksheet
        ngPerL = 0, // Nanogram (1e-9 gram) per liter
        ugPerL,     // Microgram (1e-6 gram) per liter
        End = ugPerL,
    }
    /// <summary>
    /// The units for Aqueous Final Result Column and Final Report columns
    /// </summary>
    private static List<string> FinalResultAqueousReportingUnit_FriendlyNames { get; } =
    [
        "ng/L", "μg/L"
    ];

    /// <summary>
    /// Get the friendly name as string of this unit.
    /// This friendly name can be added to the headers of the worksheet
    /// </summary>
    /// <param name="finalResultReportingUnit"></param>
    /// <returns>"ng/L" if the enum member is not defined</returns>
    public static string GetFriendlyName(this FinalResultAqueousReportingUnit finalResultReportingUnit)
    {
        // Only Begin..End index the names list. Any other cast integer falls back to the first
        // name, and GetConvertingCoefficient gives 1.0 for it.
        if (finalResultReportingUnit >= FinalResultAqueousReportingUnit.Begin &&
            finalResultReportingUnit <= FinalResultAqueousReportingUnit.End)
        {
            return FinalResultAqueousReportingUnit_FriendlyNames[(int)finalResultReportingUnit];
        }
        else
        {
            return FinalResultAqueousReportingUnit_FriendlyNames[0];
        }
    }

    /// <summary>
    /// A list of SolidConcentration reporting units
    /// </summary>
    public enum SolidConcentrationAqueousReportingUnit
    {
        Begin = 0,

        Default = ngPerG,   // to be used for initializing final result unit of any worksheet
        ngPerG = 0, // Nanogram (1e-9 gram) per gram
        ugPerG,     // Microgram (1e-6 gram) per gram
        ugPerKg,    // Microgram (1e-6 gram) per kg
        mgPerKg,    // Milligram (1e-3 gram) per kg
        End = mgPerKg,
    };

    /// <summary>
    /// The units for solid concentration columns
    /// </summary>
    private static List<string> SolidConcentrationAqueousReportingUnit_FriendlyNames { get; } =
        ["ng/g", "μg/g", "μg/kg", "mg/kg"];

    /// <summary>
    /// Get the friendly name as string of this unit.
    /// This friendly name can be added to the headers of the worksheet
    /// </summary>
    /// <returns>ng/g for invalid</returns>
    public static string GetFriendlyName(this SolidConcentrationAqueousReportingUnit solidConcentrationReportingUnit)
    {
        if (solidConcentrationReportingUnit >= SolidConcentrationAqueousReportingUnit.Begin &&
            solidConcentrationReportingUnit <= SolidConcentrationAqueousReportingUnit.End)
        {
            return SolidConcentrationAqueousReportingUnit_FriendlyNames[(int)solidConcentrationReportingUnit];
        }
        else
        {
            return SolidConcentrationAqueousReportingUnit_FriendlyNames[0];
        }
    }

    /// <summary>
    /// The units for Gaseous Gross Concentration Column and Final Report columns
    /// </summary>
    public enum GrossConcentrationGaseousReportingUnit
    {
        Begin = 0,

        Default = ngPerM3,   // to be used for initializing final result unit of any worksheet
        ngPerM3 = 0, // Nanogram (1e-9 gram) per cubic meter
        ugPerM3,     // Microgram (1e-6 gram) per cubic meter
        mgPerM3,     // Milligram (1e-3 gram) per cubic meter
        End = mgPerM3,
    }

    /// <summary>
    /// The units for Gaseous Gross Concentration Column and Final Report columns
    /// </summary>
    private static List<string> GrossConcentrationGaseousReportingUnit_FriendlyNames { get; } =
        ["ng/m3", "μg/m3", "mg/m3"];

    /// <summary>
    /// Get the friendly name as string of this unit.
    /// This friendly name can be added to the headers of the worksheet.
    /// </summary>
    /// <param name="grossConcentrationReportingUnit"></param>
    /// <returns>ng/m3 for invalid</returns>
    public static string GetFriendlyName(this GrossConcentrationGaseousReportingUnit grossConcentrationReportingUnit)
    {
        if (grossConcentrationReportingUnit >= GrossConcentrationGaseousReportingUnit.Begin &&
            grossConcentrationReportingUnit <= GrossConcentrationGaseousReportingUnit.End)
        {
            return GrossConcentrationGaseousReportingUnit_FriendlyNames[(int)grossConcentrationReportingUnit];
        }
        else
        {
            return GrossConcentrationGaseousReportingUnit_FriendlyNames[0];
        }
    }

    /// <summary>
    /// The units for Gaseous Result(Raw) Column and Final Report columns
    /// </summary>
    public enum RawResultGaseousReportingUnit
    {
        Begin = 0,

        /// <summary>
        /// Here Default is ngPerTrap (1), not Begin (0). An out-of-range value still gets the
        /// "pg/trap" name from index 0 in GetFriendlyName.
        /// </summary>
        pgPerTrap = 0, // picogram (1e-12 gram) per trap
        ngPerTrap = 1, // Nanogram (1e-9 gram) per trap
        Default = ngPerTrap,   // to be used for initializing final result unit of any worksheet
        ugPerTrap = 2, // Microgram (1e-6 gram) per trap
        End = ugPerTrap,
    }

    /// <summary>
    /// The units for Gaseous Result(Raw) Column and Final Report columns
    /// </summary>
    private static List<string> RawResultGaseousReportingUnit_FriendlyNames { get; } =
        ["pg/trap", "ng/trap", "μg/trap"];

    /// <summary>
    /// Get the friendly name as string of this unit.
    /// This friendly name can be added to the headers of the worksheet.
    /// </summary>
    /// <param name="rawResultGaseousReportingUnit"></param>
    /// <returns>pg/trap for invalid</returns>
    public static string GetFriendlyName(this RawResultGaseousReportingUnit rawResultGaseousReportingUnit)
    {
        if (rawResultGaseousReportingUnit >= RawResultGaseousReportingUnit.Begin &&
            rawResultGaseousReportingUnit <= RawResultGaseousReportingUnit.End)
        {
            return RawResultGaseousReportingUnit_FriendlyNames[(int)rawResultGaseousReportingUnit];
        }
        else
        {
            return RawResultGaseousReportingUnit_FriendlyNames[0];
        }
    }

    /// <summary>
    /// Get the converting coefficient of the FinalReportUnit
    /// </summary>
    /// <param name="finalResultReportingUnit"></param>
    /// <returns>1.0 for invalid</returns>
    public static double GetConvertingCoefficient(this FinalResultAqueousReportingUnit finalResultReportingUnit)
    {
        return finalResultReportingUnit switch
        {
            FinalResultAqueousReportingUnit.ngPerL => 1.0,
            FinalResultAqueousReportingUnit.ugPerL => 1e-3,
            _ => 1.0,
        };
    }

    /// <summary>
    /// Get the converting coefficient of the solid concentration reporting unit
    /// </summary>
    /// <param name="solidConcentrationReportingUnit"></param>
    /// <returns>1.0 for invalid</returns>
    public static double GetConvertingCoefficient(this SolidConcentrationAqueousReportingUnit solidConcentrationReportingUnit)
    {
        return solidConcentrationReportingUnit switch
        {
            SolidConcentrationAqueousReportingUnit.ngPerG => 1.0,
            SolidConcentrationAqueousReportingUnit.ugPerG => 1e-3,
            SolidConcentrationAqueousReportingUnit.ugPerKg => 1.0,
            SolidConcentrationAqueousReportingUnit.mgPerKg => 1e-3,
            _ => 1.0,
        };
    }

    /// <summary>
    /// Get the converting coefficient of the gross concentration reporting unit
    /// </summary>
    /// <param name="grossConcentrationReportingUnit"></param>
    /// <returns>1.0 for invalid</returns>
    public static double GetConvertingCoefficient(this GrossConcentrationGaseousReportingUnit grossConcentrationReportingUnit)
    {
        return grossConcentrationReportingUnit switch
        {
            GrossConcentrationGaseousReportingUnit.ngPerM3 => 1.0,
            GrossConcentrationGaseousReportingUnit.ugPerM3 => 1e-3,
            GrossConcentrationGaseousReportingUnit.mgPerM3 => 1e-6,
            _ => 1.0,
        };
    }

    /// <summary>
    /// Get the converting coefficient of the RawResultUnit
    /// </summary>
    /// <param name="rawResultGaseousReportingUnit"></param>
    /// <returns>1.0 for invalid</returns>
    public static double GetConvertingCoefficient(this RawResultGaseousReportingUnit rawResultGaseousReportingUnit)
    {
        return rawResultGaseousReportingUnit switch
        {
            RawResultGaseousReportingUnit.pgPerTrap => 1000.0,
            RawResultGaseousReportingUnit.ngPerTrap => 1.0,
            RawResultGaseousReportingUnit.ugPerTrap => 1e-3,
            _ => 1.0,
        };
    }

    #endregion

    #region Types_QC

    /// <summary>
    /// The actions taken when a QC check is triggered
    /// </summary>
    public enum QC_Action_Type
    {
        /// <summary>
        /// Default aliases WarningToRunningLog (0). The friendly-name lookups return it when
        /// nothing matches.
        /// </summary>
        Default = 0,
        WarningToRunningLog = 0,
        Mark_SampleRow = 1,
        Flush = 2,
        Suspend_Run = 3,
        WarningWithPopupWindow = 4,
        InvalidateTheSampleRow = 5,
        DoNotCalculateResultForTheSampleRow = 6,
    }

    /// <summary>
    /// The moments when a QC check is done
    /// </summary>
    public enum QC_Checkpoint_Type
    {
        DoNotCheck = 0,
        CheckWhenStartRunningAWorksheet = 1,
        CheckWhenFinishedAndCalculatedASampleRow = 2,
        CheckWhenReCalculatedTheWorksheet = 3,
    }

    /// <summary>
    /// The kinds of QC conditions
    /// </summary>
    public enum QC_Condition_Type
    {
        NotANumericOrDateTimeCondition = 0,
        FloatingValueRange = 1,
        FloatingValue = 2,
        IntegerValueRange = 3,
        IntegerValue = 4,
        TimeSpanRange = 5,
    }

    /// <summary>
    /// The targets of a QC check
    /// </summary>
    public enum QC_Target_Type
    {
        SingleSampleRow = 0,
        MultipleSampleRowsOrTheWholeWorksheet = 1,
    }

    /// <summary>
    /// A list of friendly names of QC actions
    /// </summary>
    private static List<string> QC_Action_TypeFriendlyNames { get; } =
    [
        "Warning to Running Log",
        "Mark The Sample Row",
        "Flush",
        "Suspend Run",
        "Warning with Popup Window",
        "Invalidate The Sample Row",
        "Do Not Calculate Result For The Sample Row"
    ];

    /// <summary>
    /// A new list of friendly names of QC actions
    /// </summary>
    public static List<string> QC_Action_TypeFriendlyNameList => [.. QC_Action_TypeFriendlyNames];

    /// <summary>
    /// Gets the friendly name of the QC action
    /// </summary>
    /// <param name="qC_Action_Type"></param>
    /// <returns></returns>
    public static string GetFriendlyName_QC_Action(this QC_Action_Type qC_Action_Type)
    {
        return QC_Action_TypeFriendlyNames[(int)qC_Action_Type];
    }

    /// <summary>
    /// Finds the QC action by friendly name
    /// </summary>
    /// <param name="qc_action_Type"> - An enum member of QC_Action_Type (not used)</param>
    /// <param name="friendlyName"></param>
    /// <returns></returns>
    public static QC_Action_Type FindQC_Action_TypeByFriendlyName(this QC_Action_Type qc_action_Type, string friendlyName)
    {
        return FindQC_Action_TypeByFriendlyName(friendlyName);
    }

    /// <summary>
    /// Finds the QC action by friendly name
    /// </summary>
    /// <param name="friendlyName"></param>
    /// <returns>QC_Action_Type.Default if not found</returns>
    public static QC_Action_Type FindQC_Action_TypeByFriendlyName(string friendlyName)
    {
        if (!string.IsNullOrWhiteSpace(friendlyName))
        {
            friendlyName = friendlyName.Trim();
            for (int i = 0; i < QC_Action_TypeFriendlyNames.Count; i++)
            {
                if (friendlyName == QC_Action_TypeFriendlyNames[i])
                {
                    return (QC_Action_Type)i;
                }
            }
        }
        return QC_Action_Type.Default;
    }

    /// <summary>
    /// A list of friendly names of QC targets
    /// </summary>
    private static List<string> QC_Target_TypeFriendlyNames { get; } =
    [
        "Single Sample Row",
        "Multiple Sample Rows Or The Whole Worksheet"
    ];

    /// <summary>
    /// Finds the QC target by friendly name
    /// </summary>
    /// <param name="qc_target_Type"> - An enum member of QC_Target_Type (not used)</param>
    /// <param name="friendlyName"></param>
    /// <returns></returns>
    public static QC_Target_Type FindQC_Target_TypeByFriendlyName(this QC_Target_Type qc_target_Type, string friendlyName)
    {
        return FindQC_Target_TypeByFriendlyName(friendlyName);
    }

    /// <summary>
    /// Finds the QC target by friendly name
    /// </summary>
    /// <param name="friendlyName"></param>
    /// <returns>QC_Target_Type.SingleSampleRow if not found</returns>
    public static QC_Target_Type FindQC_Target_TypeByFriendlyName(string friendlyName)
    {
        if (!string.IsNullOrWhiteSpace(friendlyName))
        {
            friendlyName = friendlyName.Trim();
            for (int i = 0; i < QC_Target_TypeFriendlyNames.Count; i++)
            {
                if (friendlyName == QC_Target_TypeFriendlyNames[i])
                {
                    return (QC_Target_Type)i;
                }
            }
        }
        return QC_Target_Type.SingleSampleRow;
    }

    /// <summary>
    /// Gets the QC actions supported at the checkpoint
    /// </summary>
    /// <param name="qc_Checkpoint_Type"></param>
    /// <returns></returns>
    public static IEnumerable<QC_Action_Type> SupportedActionTypes(this QC_Checkpoint_Type qc_Checkpoint_Type)
    {
        return qc_Checkpoint_Type switch
        {
            QC_Checkpoint_Type.DoNotCheck => [],
            QC_Checkpoint_Type.CheckWhenStartRunningAWorksheet =>
                [QC_Action_Type.Default, QC_Action_Type.Suspend_Run, QC_Action_Type.WarningWithPopupWindow],
            QC_Checkpoint_Type.CheckWhenFinishedAndCalculatedASampleRow =>
                [
                    QC_Action_Type.Mark_SampleRow,
                    QC_Action_Type.Default,
                    QC_Action_Type.Flush,
                    QC_Action_Type.Suspend_Run,
                    QC_Action_Type.WarningWithPopupWindow,
                    QC_Action_Type.InvalidateTheSampleRow,
                    QC_Action_Type.DoNotCalculateResultForTheSampleRow
                ],
            QC_Checkpoint_Type.CheckWhenReCalculatedTheWorksheet =>
                [QC_Action_Type.Mark_SampleRow, QC_Action_Type.Default, QC_Action_Type.DoNotCalculateResultForTheSampleRow],
            _ => [],
        };
    }

    /// <summary>
    /// Gets the distinct QC actions supported by any of the checkpoints
    /// </summary>
    /// <param name="checkpointTypes"></param>
    /// <returns></returns>
    public static IEnumerable<QC_Action_Type> GetSupportedActionTypesFromCheckpointTypes(IEnumerable<QC_Checkpoint_Type> checkpointTypes)
    {
        var result = new List<QC_Action_Type>();
        foreach (QC_Checkpoint_Type checkpointType in checkpointTypes)
        {
            result.AddRange(checkpointType.SupportedActionTypes());
        }
        // Checkpoints share actions, so Distinct removes the repeats while keeping the first-seen
        // order.
        return result.Distinct();
    }

    #endregion

    #region Types_ETF_ETFX_Files

    public const string ETF_ETFX_FileExtension_For2600 = "etf";
    public const string ETF_ETFX_FileExtension_For2700 = "etfx";
    public const string ETF_ETFX_FileExtension_For2600H = "etfh";

    private static string DefaultCleanNameFor2600 => "Clean";
    private static string DefaultCleanNameFor2700 => DefaultCleanNameFor2600;
    private static string DefaultSampleETF_ETFX_Name_Short => "Samp";
    private static string DefaultSampleETF_ETFX_Name_Long => "Sample";

    /// <summary>
    /// The original method files of each method type
    /// </summary>
    public static ReadOnlyCollection<string> ETF_List_EPA_1631 { get; } =
        new([
            "Clean.etf",
            "Flush.etf",
            "Sample-LoadOnly.etf",
            "Sample.etf",
            "Alt-240SecCycle.etf",
            "Alt-265SecCycle.etf",
            "Alt-120sLoad+Run.etf",
            "Alt-120sLoadOnly.etf",
            "Alt-180sLoad+Run.etf",
            "Alt-180sLoadOnly.etf"
        ]);

    public static ReadOnlyCollection<string> ETF_List_EPA_2457 { get; } =
        new(["Clean.etf", "Flush.etf", "Samp.etf"]);

    public static ReadOnlyCollection<string> ETF_List_EPA_IO5 { get; } =
        new(["Clean.etf", "Flush.etf", "Samp.etf"]);

    public static ReadOnlyCollection<string> ETF_List_ASTM_D6350_NaturalGas { get; } =
        new(["Clean.etf", "Flush.etf", "Samp.etf"]);

    public static ReadOnlyCollection<string> ETF_List_EPA_1630 { get; } =
        new([
            "Clean.etfx",
            "Flush.etfx",
            "Sample.etfx",
            "Sample-LoadOnly.etfx",
            "Alt-360sLoad+Run.etfx",
            "Alt-360sLoadOnly.etfx",
            "Alt-420sLoad+Run.etfx",
            "Alt-420sLoadOnly.etfx",
            "Alt-600sLoad+Run.etfx",
            "Alt-600sLoadOnly.etfx",
            "Alt-BLTest.etfx",
            "Alt-GCCondition.etfx",
            "Alt-PressureTenax.etfx",
            "Alt-PresureSystem.etfx",
            "Alt-TenaxCondition.etfx"
        ]);

    public static ReadOnlyCollection<string> ETF_List_EPA_1631_V2 { get; } =
        new(["Clean.etfh", "Flush.etfh", "Sample.etfh"]);

    public static ReadOnlyCollection<string> ETF_List_EPA_2457_V2 { get; } =
        new(["Clean.etfh", "Flush.etfh", "Samp.etfh"]);

    public static ReadOnlyCollection<string> ETF_List_EPA_IO5_V2 { get; } =
        new(["Clean.etfh", "Flush.etfh", "Samp.etfh"]);

    public static ReadOnlyCollection<string> ETF_List_ASTM_D6350_NaturalGas_V2 { get; } =
        new(["Clean.etfh", "Flush.etfh", "Samp.etfh"]);

    private static Dictionary<MethodType, ReadOnlyCollection<string>> _systemOriginal_ETF_ETFX_List { get; } = new()
    {
        { MethodType.EPA_1631, ETF_List_EPA_1631 },
        { MethodType.EPA_2457, ETF_List_EPA_2457 },
        { MethodType.EPA_IO5, ETF_List_EPA_IO5 },
        { MethodType.ASTM_D6350_NaturalGas, ETF_List_ASTM_D6350_NaturalGas },
        { MethodType.EPA_1630, ETF_List_EPA_1630 },
        { MethodType.EPA_1631_V2, ETF_List_EPA_1631_V2 },
        { MethodType.EPA_2457_V2, ETF_List_EPA_2457_V2 },
        { MethodType.EPA_IO5_V2, ETF_List_EPA_IO5_V2 },
        { MethodType.ASTM_D6350_NaturalGas_V2, ETF_List_ASTM_D6350_NaturalGas_V2 },
    };

    /// <summary>
    /// Gets the original method files of the method type
    /// </summary>
    /// <param name="methodType"></param>
    /// <returns>null if the method type has no list</returns>
    public static IList<string>? GetOriginal_ETF_ETFX_FileList(this MethodType methodType)
    {
        if (!_systemOriginal_ETF_ETFX_List.TryGetValue(methodType, out var fileList))
        {
            return null;
        }
        return fileList;
    }

    /// <summary>
    /// Gets the method file extension of the method type
    /// </summary>
    /// <param name="methodType"></param>
    /// <returns></returns>
    public static string Get_ETF_ETFX_FileExtension(this MethodType methodType)
    {
        // The HMI check must come first, because Is2600Method is also true for the _V2 methods.
        if (methodType.Is2600HMethod())
        {
            return ETF_ETFX_FileExtension_For2600H;
        }
        if (methodType.Is2700Method())
        {
            return ETF_ETFX_FileExtension_For2700;
        }
        return ETF_ETFX_FileExtension_For2600;
    }

    /// <summary>
    /// Gets the method file extension of the device type
    /// </summary>
    /// <param name="deviceTypeIdentityForEvteRia"></param>
    /// <returns></returns>
    public static string Get_ETF_ETFX_FileExtension(this DeviceTypeIdentity deviceTypeIdentityForEvteRia)
    {
        // BeginFlag and Instrument2600Legacy are the same value, so that arm serves the legacy
        // 2600.
        return deviceTypeIdentityForEvteRia switch
        {
            DeviceTypeIdentity.BeginFlag => ETF_ETFX_FileExtension_For2600,
            DeviceTypeIdentity.Instrument2700Legacy => ETF_ETFX_FileExtension_For2700,
            DeviceTypeIdentity.Instrument2600HMI => ETF_ETFX_FileExtension_For2600H,
            _ => ETF_ETFX_FileExtension_For2600,
        };
    }

    /// <summary>
    /// Checks if the file is one of the original method files of the method type
    /// </summary>
    /// <param name="methodType"></param>
    /// <param name="filename"></param>
    /// <returns></returns>
    public static bool IsOriginal_EFT_ETFX_File(this MethodType methodType, string filename)
    {
        IList<string>? fileList = methodType.GetOriginal_ETF_ETFX_FileList();
        // The comparison is exact and case-sensitive, after trimming only the filename.
        return fileList != null && fileList.Contains(filename.Trim());
    }

    /// <summary>
    /// Gets the default flush file name of the method type
    /// </summary>
    /// <param name="methodType"></param>
    /// <returns></returns>
    public static string GetDefault_Flush_Filename(this MethodType methodType)
    {
        return "Flush." + methodType.Get_ETF_ETFX_FileExtension();
    }

    /// <summary>
    /// Gets the default method file name of a sample row
    /// </summary>
    /// <param name="methodType"></param>
    /// <param name="sampleType"></param>
    /// <returns></returns>
    /// <exception cref="NotImplementedException"></exception>
    public static string GetDefault_ETF_ETFX_FileName_ForSampleRow(this MethodType methodType, SampleTypeOf26002700 sampleType)
    {
        // Method types outside the nine listed ones throw rather than guessing a name.
        string sampleName = methodType switch
        {
            MethodType.EPA_1631 or
            MethodType.EPA_1631_V2 or
            MethodType.EPA_1630 => DefaultSampleETF_ETFX_Name_Long,
            MethodType.EPA_2457 or
            MethodType.EPA_IO5 or
            MethodType.ASTM_D6350_NaturalGas or
            MethodType.EPA_2457_V2 or
            MethodType.EPA_IO5_V2 or
            MethodType.ASTM_D6350_NaturalGas_V2 => DefaultSampleETF_ETFX_Name_Short,
            _ => throw new NotImplementedException(),
        };
        string cleanName = methodType == MethodType.EPA_1630 ? DefaultCleanNameFor2700 : DefaultCleanNameFor2600;
        // Every non-clean sample type from Blank_Calibration to RegularSample shares the method's
        // single sample file. For example EPA_2457_V2 with Standard gives "Samp.etfh".
        string fileName = sampleType switch
        {
            SampleTypeOf26002700.Clean => cleanName,
            >= SampleTypeOf26002700.Blank_Calibration and <= SampleTypeOf26002700.RegularSample => sampleName,
            _ => throw new NotImplementedException(),
        };
        return fileName + "." + methodType.Get_ETF_ETFX_FileExtension();
    }

    #endregion

    #region Types_WorksheetItemFlag

    /// <summary>
    /// The flags of the worksheet items
    /// </summary>
    public enum SyrelorWorksheetItemFlag
    {
        Begin = 0,
        NoPeak = 0,
        OK = 1,
        End = 1,
    }

    /// <summary>
    /// Has one more entry than the enum; the last entry is the fallback for undefined flags.
    /// </summary>
    private static readonly List<string> SyrelorWorksheetItemFlagNames = ["No Peak", "OK", "Invalid"];

    /// <summary>
    /// Gets the name of the worksheet item flag
    /// </summary>
    /// <param name="flag"></param>
    /// <returns>"Invalid" if the flag is not defined</returns>
    public static string GetSyrelorWorksheetItemFlagName(SyrelorWorksheetItemFlag flag)
    {
        // Only NoPeak (0) and OK (1) are defined. Any other value gets the extra "Invalid" name at
        // the end of the list.
        if (flag >= SyrelorWorksheetItemFlag.Begin && flag <= SyrelorWorksheetItemFlag.End)
        {
            return SyrelorWorksheetItemFlagNames[(int)flag];
        }
        var last = SyrelorWorksheetItemFlagNames.Count - 1;
        return SyrelorWorksheetItemFlagNames[last];
    }

    #endregion

    #region Types_Instrument
    /// <summary>
    /// The equations for mercury vapor calculations
    /// </summary>
    public enum Hg_Vapor_Equation_Type
    {
        /// <summary>
        /// c = 1000*d*(2.0586*10^25)*exp(-5461/(Temp+273.15))
        /// </summary>
        Dumarey_Equation = 0,

        /// <summary>
        /// (Wt/Volume) = e^((Pair)A + (B/Temp) + C * Log(Temp) + D * (Temp^1.9) E + F / (Temps^2))
        /// </summary>
        Wagner_Equation,

        New,
    };
    #endregion
    #region Types_Version
    /// <summary>
    /// Emumeartions of instrument types
    /// </summary>
    public enum LegacyInstrumentTypeOf26002700
    {
        Instrument2600 = 0,
        Instrument2700,
        Instrument2700_2537Detector,
        InstrumentUDMDetector,
    }

    /// <summary>
    /// A list of the device types to identify legacy 2600, 2600H and legacy 2700
    /// </summary>
    public enum DeviceTypeIdentity
    {
        /// <summary>
        /// BeginFlag and EndFlag alias real members so that range checks can bound the values. The
        /// names lists are indexed 0..2 to match.
        /// </summary>
        BeginFlag = Instrument2600Legacy,
        Instrument2600Legacy = 0,
        Instrument2600HMI, //2600H ... newVal 1632: HMI UI
        Instrument2700Legacy,
        EndFlag = Instrument2700Legacy,
        /// <summary>No instrument: outside BeginFlag..EndFlag.</summary>
        Unknown = -1,
    }

    /// <summary>
    /// The version enums
    /// </summary>
    public enum Instrument2600Version
    {
        BeginFlag = Version1,
        Version1 = 0,
        Version2,
        EndFlag = Version2,
    }

    /// <summary>
    /// The version enums
    /// </summary>
    public enum Instrument2700Version
    {
        BeginFlag = Version1,
        Version1 = 0,
        EndFlag = Version1,
    }
    #endregion
    #region Types_Connection

    /// <summary>
    /// Different values/types of connection between Instrument(2600N, 2600H, 2700) and Computer
    /// </summary>
    public enum CommunicationDirection
    {
        IN, /* Responses and/or feedback received from hardware */
        OUT, /* Parameters sent to the hardware */
    }
    #endregion
    #region Types_Action_Recording
    /// <summary>
    /// Types of actions recording/loggins
    /// </summary>
    public enum ActionRecordingType
    {
        ActionAddRow,
        ActionDeleteRow,
        ActionUpdateRow,
        ActionStartRunRow,
        ActionSuspendRunRow,
        ActionFinishRunRow,
        ActionTiggerQCRow,
        ActionUpdateInterpolations,
    }

    /// <summary>
    /// A friendly name of the action recording types
    /// </summary>
    /// <param name="actionRecordingType"></param>
    /// <returns></returns>
    /// <exception cref="NotImplementedException"></exception>
    public static string GetFriendlyName_ActionRecordingType(this ActionRecordingType actionRecordingType)
    {
        return actionRecordingType switch
        {
            ActionRecordingType.ActionAddRow => "Added a Sample Row",
            ActionRecordingType.ActionDeleteRow => "Deleted a Sample Row",
            ActionRecordingType.ActionUpdateRow => "Updated a Sample Row",
            ActionRecordingType.ActionStartRunRow => "Started Running a Sample Row",
            ActionRecordingType.ActionSuspendRunRow => "Suspended Running a Sample Row",
            ActionRecordingType.ActionFinishRunRow => "Finished Running a Sample Row",
            ActionRecordingType.ActionTiggerQCRow => "Triggered QC Threshold",
            ActionRecordingType.ActionUpdateInterpolations => "Updated Interpolations",
            _ => throw new NotImplementedException(),
        };
    }
    #endregion

    #region MFCs for 2600 & 2700Legacy
    /// <summary>
    /// The names of the MFCs
    /// </summary>
    public enum MFCType
    {
        MFC200 = 200,
        MFC500 = 500,
    };
    #endregion
    #region MS_Channels and ActivateChannel

    /// <summary>
    /// The indexes of the heater, valves, fans and etc
    /// </summary>
    public enum ActivateChannelListOf2600
    {
        /// <summary>
        /// Channel codes start at 1. Buzzer (13) is the upper bound and is excluded for the legacy
        /// 2600.
        /// </summary>
        BeginFlag = PMW1,
        PMW1 = 1, //csHeaterA
        PMW2, //csHeaterB
        Fan1, //csFanA
        Fan2, //csFanB
        Valve1, //csValveV1Vent
        Valve2, //csValveV2LoadA
        Valve3, //csValveV3Gas
        Valve4, //csValveV4WasA
        ExtOpt1, //cs_Optl_Aux
        ExtOpt2, //cs_Opt2_Beep
        DAC1Pump, //csDAC1_Pump
        DAC2MFC, //csDAC2_MFC
        Buzzer, //csBuzzer
        EndFlag = Buzzer,
    }

    /// <summary>
    /// The indexes of the heater, valves, fans and etc
    /// </summary>
    public enum ActivateChannelListOf2700
    {
        #region Valves01To11
        TrapHeater = 1,
        GCOvenHeater = 2,
        PyroHeater = 3,
        HotPlateHeater = 4,

        Valve1 = 5,
        Valve2 = 6,
        Valve3 = 7,
        Valve4 = 8,
        Valve5 = 9,
        Valve6 = 10,
        Valve7 = 11,
        Valve8 = 12,
        Valve9 = 13,
        Valve10 = 14,
        Valve11 = 15,
        #endregion
        #region ActivateChannel
        AbortSequence = 19,
        GCOwenFan = 20,
        UserOut0 = 40,
        UserOut1,
        UserOut2,
        UserOut3,
        UserOut4,
        UserOut5
        #endregion
    };
    #endregion

    #region Types_HardwareBoard

    /// <summary>
    /// Different types for the boards with different ADC
    /// </summary>
    public enum BoardADCType
    {
        Old,
        UDM,
    };
    #endregion

    #region Types_Obsolete_CommandType
    [Obsolete("e2600N_Enum is the only command type w have been using, to remove.")]
    public enum CommandTypeOf26002700
    {
        StatusReturnCommand = 0,
        ParameterSetCommand = 1,
        ActivateCommand,
        DoneCommand,
        ResetSyrelorInstrumentCommand,
        GoCommand,
        ReadADDataCommand,
        ScreenStringOutCommand,
        AS_UpCommand,
        AS_DownCommand,
        AS_ResetCommand,
        AS_MoveCommand,
        AS_WashStationCommand,
        AS_GetStatusCommand,
        AS_SetMatRackCommands,
        Read2700Detector = 20,
    }
    #endregion
    #region Types_Sequence_Command

    public static Type AD12ScanTypeOf2600 => typeof(StatusReturn2600_20_AD12);
    public static Type AD12ScanTypeOf2700 => typeof(StatusReturn2700_20_AD12ReturnAllProcessValue);

    /// <summary>
    /// A list of supported commands on the top of Sequence of 2600/H
    /// </summary>
    public enum Sequence2600CommandType
    {
        #region V_Commands
        /// <summary>
        /// BeginFlag (0) is no command; the lookups return it for "not found". Reserved (-1) never
        /// maps to a name.
        /// </summary>
        BeginFlag = 0,

        /* dummy commands aren't saved in table */
        Reserved = -1,

        /* Supported commands in 2600N /2600H */

        HeaterA = 1,
        HeaterB = 2,        /* Not Recommended, please push Heater A and Heater B independently */
        FanA = 3,
        FanB = 4,
        V1Vent = 5,
        V2LoadA = 6,
        V3Gas = 7,
        V4WashPmp = 8,
        Opt1Aux = 9,
        Opt2Beep = 10,
        Pump = 11,
        MFC = 12,
        Reset = 13,
        AD24Start = 14,
        AD24Stop = 15,
        AD12_ProcessValueScan = 16,
        #endregion
        #region AS_Commands
        Done = 20,
        AS_UP = 21,
        AS_Move = 22,
        AS_Reset = 23,
        AS_Down = 24,
        ScreenStringOut = 30,
        #endregion
        #region Developer Commands
        Buzz = 31,
        InsertCommand = 32,
        EndFlag = 33,
        #endregion
    }

    #endregion
    #region Types_Sequence_Command_for_TekTurbo2700

    /// <summary>
    /// A new Tek-APP supported list of commands on the top of Sequence of 2700
    /// </summary>
    public enum Sequence2700CommandType
    {
        #region HeaterAndValves
        /// <summary>
        /// Codes are not contiguous. The gaps at 16, 17, 23, 26 to 29, 36 to 39, 46 to 99 and 101
        /// to 399 are why the name lookups subtract different offsets per range.
        /// </summary>
        BeginFlag = 0,
        TrapOvenTemp = 1, //hdlTRAPOVEN
        GCOvenTemp, //hdlGCOVEN
        PyroTemp, //hdlPYRO
        HotPlateHeater, //hdlTRAPPLATE
        /* TekTurbo Obsolete2700CommandTypes */
        V01 = 5,
        V02 = 6,
        V03 = 7,
        Input4 = 18,
        Input5 = 19,
        /* TekTurbo Obsolete2700CommandTypes */
        V04 = 8,
        V05 = 9,
        V06 = 10,
        V07 = 11,
        V08 = 12,
        V09 = 13,
        V10 = 14,
        V11 = 15,
        #endregion
        #region AutoSampler
        Done = 20,
        AutoSamplerUp = 21,
        AutoSamplerMove = 22,
        AutoSamplerDown = 24,
        AutoSamplerWashPump = 25,
        #endregion
        #region HeaterAndValvesAndStatusBits
        SystemReset = 30,
        AD24Start = 31,
        AD24Stop = 32,
        AD12_ProcessValueScan = 33,
        ValveStateScan = 34,
        StatusBits = 35,
        #endregion
        #region UserOut25
        UserOut0 = 40,
        UserOut1,
        UserOut2,
        UserOut3,
        UserOut4,
        UserOut5,
        #endregion
        #region UserScreenOut
        ScreenStringOut = 100,
        #endregion
        #region DevelopementCommands
        DDECapture = 400,
        InsertCommand = 401,
        EndFlag = 402,
        #endregion
    }

    #endregion
    #region Types_Sequence_Commands_on_TOP

    /// <summary>
    /// Get a list of all supported sequence command names of 2600 or 2700. If Any change to list of indexes between 2600 and 2600H, adjust this method!
    /// </summary>
    /// <param name="deviceTypeIdentity">type of instrument requested</param>
    /// <returns>The command names of the instrument</returns>
    public static ReadOnlyCollection<string> GetSequenceOf2600_2700FriendlyCommandNameList
        (this DeviceTypeIdentity deviceTypeIdentity)
    {
        // The 2700 list is returned as is. The 2600 list is copied first so that the edits below
        // do not touch the shared list.
        if (deviceTypeIdentity == DeviceTypeIdentity.Instrument2700Legacy)
        {
            return _Sequence2700CommandNames.AsReadOnly();
        }
        var result = _Sequence2600CommandNames.ToList();
        // The HMI 2600 keeps Buzz and shows the short "Opt 1"/"Opt 2" captions.
        // Sequence2600CommandFriendlyNamesReplaceForParsingToCommandType reverses this rename when
        // parsing.
        if (deviceTypeIdentity == DeviceTypeIdentity.Instrument2600HMI)
        {
            for (int i = 0; i < result.Count; i++)
            {
                if (result[i] == Opt1_OldName)
                {
                    result[i] = Opt1_NewName;
                }
                else if (result[i] == Opt2_OldName)
                {
                    result[i] = Opt2_NewName;
                }
            }
            return result.AsReadOnly();
        }
        else
        {
            // The legacy 2600 drops Buzz. Every later name then shifts one position earlier, so
            // positions in this returned list do not line up with command codes.
            result.Remove(BuzzCommandName); //"Buzz" has no use
            return result.AsReadOnly();
        }
    }

    /// <summary>
    /// Returns the command name for the 2600N Sequence by enum to a friendly caption
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    internal static string? Sequence2600GetCommandNameByCommandType(Sequence2600CommandType index)
    {
        string? result = null;
        // Codes 1 to 16 are contiguous and map to name positions 0 to 15. For example V3Gas 7 - 1
        // = 6.
        if (index is >= Sequence2600CommandType.HeaterA and <= Sequence2600CommandType.AD12_ProcessValueScan)
        {
            result = Definitions.Sequence2600CommandNames[Convert.ToInt32(index) - 1];
        }
        else if (index is >= Sequence2600CommandType.Done and < Sequence2600CommandType.ScreenStringOut)
        {
            // Done 20 through AS_Down 24 map to positions 16 to 20. For example AS_Move 22 - 4 =
            // 18. Codes 17 to 19 and 25 to 29 have no members.
            int portionToSubtract = 4;
            result = Definitions.Sequence2600CommandNames[Convert.ToInt32(index) - portionToSubtract];
        }
        else if (index is >= Sequence2600CommandType.ScreenStringOut and <
                       Sequence2600CommandType.EndFlag)
        {
            // ScreenStringOut 30, Buzz 31 and InsertCommand 32 map to positions 21 to 23 (30 - 9 =
            // 21). EndFlag 33 is excluded and yields null, as does Reserved (-1).
            int portionToSubtract = 9;
            result = Definitions.Sequence2600CommandNames[Convert.ToInt32(index) - portionToSubtract];
        }
        return result;
    }

    /// <summary>
    /// gets the enum value of SupportedCommandTypeOfSequence2600 given the resolved name
    /// </summary>
    /// <param name="friendlyName"></param>
    /// <returns></returns>
    internal static Sequence2600CommandType Sequence2600GetCommandTypeByFriendlyName(string friendlyName)
    {
        // BeginFlag (0) doubles as "not found"; no real command uses code 0.
        var result = Sequence2600CommandType.BeginFlag;
        for (int i = 0; i < Definitions.Sequence2600CommandNames.Count; i++)
        {
            // Names shown to the user with the short HMI captions "Opt 1"/"Opt 2" are first turned
            // back into the stored legacy captions, so either spelling parses to Opt1Aux/Opt2Beep.
            if (Sequence2600CommandFriendlyNamesReplaceForParsingToCommandType(friendlyName.Trim())
                                .Equals(Definitions.Sequence2600CommandNames[i]))
            {
                // Positions 0 to 15 map to codes 1 to 16.
                if (i < (int)Sequence2600CommandType.AD12_ProcessValueScan)
                {
                    result = (Sequence2600CommandType)(i + 1);
                    break;
                }
                else if (i + 3 < (int)Sequence2600CommandType.AS_Down)
                {
                    result = (Sequence2600CommandType)(i + 1 + 3);
                    break;
                }
                else if (i + 3 + 5 < (int)Sequence2600CommandType.InsertCommand)
                {
                    result = (Sequence2600CommandType)(i + 1 + 3 + 5);
                    break;
                }
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Return The Friendly Name Of The 2700 Sequence By enum match
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    internal static string? Sequence2700GetCommandNameByCommandType(Sequence2700CommandType index)
    {
        string? result = null;
        if (index is >= Sequence2700CommandType.TrapOvenTemp and <= Sequence2700CommandType.V11)
        {
            // Codes 1 to 15 (heaters and V01 to V11) are contiguous and map to positions 0 to 14
            // by subtracting one. Input4 and Input5 (18, 19) fall outside this range even though
            // they are declared among the valve codes.
            result = Definitions.Sequence2700CommandNames[Convert.ToInt32(index) - 1];
        }
        else if (index is >= Sequence2700CommandType.Input4 and <= Sequence2700CommandType.AutoSamplerMove)
        {
            // Codes 18 to 22 (Input4, Input5, Done, AutoSamplerUp, AutoSamplerMove) map to
            // positions 15 to 19. The 2700 name list places Input4 and Input5 directly after V11,
            // so 18 - 3 = 15. Code 23 has no member and is never reached by this range.
            result = Definitions.Sequence2700CommandNames[Convert.ToInt32(index) - 3];
        }
        else if (index is >= Sequence2700CommandType.AutoSamplerDown and <= Sequence2700CommandType.AutoSamplerWashPump)
        {
            // AutoSamplerDown 24 and AutoSamplerWashPump 25 map to positions 20 and 21
            // ("Autosampler Down", "Autosampler Spare"). 24 - 4 = 20 skips the unused code 23.
            result = Definitions.Sequence2700CommandNames[Convert.ToInt32(index) - 4];
        }
        else if (index is >= Sequence2700CommandType.SystemReset and <= Sequence2700CommandType.StatusBits)
        {
            // SystemReset 30 through StatusBits 35 map to positions 22 to 27; for example
            // AD24Start 31 - 8 = 23.
            result = Definitions.Sequence2700CommandNames[Convert.ToInt32(index) - 8];
        }
        else if (index is >= Sequence2700CommandType.UserOut0 and <= Sequence2700CommandType.UserOut5)
        {
            // UserOut0 40 through UserOut5 45 map to positions 28 to 33 (40 - 12 = 28).
            result = Definitions.Sequence2700CommandNames[Convert.ToInt32(index) - 12];
        }
        else if (index == Sequence2700CommandType.ScreenStringOut)
        {
            // 100 - 66 = 34, the position of "Screen String Out" in the 2700 name list; this is
            // the only single-value branch because ScreenStringOut stands alone at code 100.
            result = Definitions.Sequence2700CommandNames[Convert.ToInt32(index) - 66];
        }
        else if (index is >= Sequence2700CommandType.DDECapture and < Sequence2700CommandType.EndFlag)
        {
            // Codes 400 and 401 map to positions 35 and 36 (400 - 365 = 35), the last two entries
            // "DDE Capture" and the insert command. EndFlag itself (402) is excluded and yields
            // null.
            result = Definitions.Sequence2700CommandNames[Convert.ToInt32(index) - 365];
        }
        return result;
    }

    /// <summary>
    /// Get the enum value of SupportedCommandTypeOfSequence2700 given the resolved name
    /// </summary>
    /// <param name="friendlyName"></param>
    /// <returns></returns>
    internal static Sequence2700CommandType Sequence2700GetCommandTypeByFriendlyName(string friendlyName)
    {
        // BeginFlag (0) is the "not found" value. No command has code 0, so callers can tell a
        // failed lookup apart from a real command.
        var result = Sequence2700CommandType.BeginFlag;
        for (int i = 0; i < Definitions.Sequence2700CommandNames.Count; i++)
        {
            // The comparison is exact and case-sensitive after trimming, unlike the method-type
            // lookups, which lowercase both sides.
            if (friendlyName.Trim().Equals(Definitions.Sequence2700CommandNames[i]))
            {
                // Each branch undoes one gap in the 2700 code numbering. Positions 0 to 14 map to
                // codes 1 to 15. For example "Valve 07 Trap Load Vent" at position 10 becomes V07
                // = 11.
                if (i < (int)Sequence2700CommandType.V11)
                {
                    result = (Sequence2700CommandType)(i + 1);
                    break;
                }
                else if (i + 2 < (int)Sequence2700CommandType.AutoSamplerMove)
                {
                    result = (Sequence2700CommandType)(i + 1 + 2);
                    break;
                }
                else if (i + 2 + 1 < (int)Sequence2700CommandType.AutoSamplerWashPump)
                {
                    result = (Sequence2700CommandType)(i + 1 + 2 + 1);
                    break;
                }
                else if (i + 2 + 1 + 4 < (int)Sequence2700CommandType.StatusBits)
                {
                    result = (Sequence2700CommandType)(i + 1 + 2 + 1 + 4);
                    break;
                }
                else if (i + 2 + 1 + 4 + 4 < (int)Sequence2700CommandType.UserOut5)
                {
                    result = (Sequence2700CommandType)(i + 1 + 2 + 1 + 4 + 4);
                    break;
                }
                else if (i + 2 + 1 + 4 + 4 + 54 ==
                         (int)Sequence2700CommandType.ScreenStringOut - 1)
                {
                    result = (Sequence2700CommandType)(i + 1 + 2 + 1 + 4 + 4 + 54);
                    break;
                }
                else if (i + 2 + 1 + 4 + 4 + 54 + 299 <
                         (int)Sequence2700CommandType.InsertCommand)
                {
                    result = (Sequence2700CommandType)(i + 1 + 2 + 1 + 4 + 4 + 54 + 299);
                    break;
                }
                // A name that matched but fell through every branch still ends the search, and the
                // result stays BeginFlag.
                break;
            }
        }
        return result;
    }

    #endregion
    #region Types_ParameterSetting

    /// <summary>
    /// e2600N/e2600H's Parameters Number/Line Index
    /// </summary>
    public enum ParameterListFor2600And2600H
    {
        GeneralDeviceCharacteristics = 1,
        MainPortCharacteristics,
        AuxPortCharacteristics,
        MainPortMiscCharacteristics,
        PWMHeaterMaxLimits,
        WatchDogAndHWDACCalibration,
        ResetStringForAuxPort,
        OutputChannelIdleState,
        AD24PowerUpCondition,
        AD24CurrentCondition,
        SetpointPmt,
        SetpointLamp,
        HMIFlowDiagramSelect,
        /// <summary>
        /// Numbers 14 to 19 are unused, and HardwareSerialNumber sits apart at 97.
        /// </summary>
        ReturnCurrentLowResolutionADValue = 20,
        ReturnCurrentOutputChannelSetpoint,
        CurrentStatusOf2600,
        HardwareSerialNumber = 97,
    }

    /// <summary>
    /// 2700's Parameters Number/Line Index
    /// </summary>
    public enum ParameterListFor2700
    {
        GeneralDeviceCharacteristics = 1,
        MainPortCharacteristics,
        AuxPortCharacteristics,
        MainPortMiscCharacteristics,
        HeaterTemperatureLimit,
        DetectorAndLampLimits,
        ResetStringForAUXPort,
        IdleState,
        PressureSensorParameters,
        WaterDetectParameter,
        /// <summary>
        /// Parameter numbers have gaps at 11, 13, 15 to 19, 25 and 27 to 29. ParameterNameFor2700
        /// relies on these exact numbers.
        /// </summary>
        WaterDetectAlarmAction = 12, /* for TurboWithWaterDetect v1.80 & TurboRGA v1.60 */
        FaultSafeAction = 14,
        AD12_ReturnAllCurrentProcessValue = 20,
        CurrentControlSetpoint,
        CurrentPIDStateAndValue,
        PIDParameterSetting,
        CurrentStatusOf2700,
        ValveState = 26,
        DetectorFrameRead = 30,
        DetectorFrameWrite = 31,
        HardwareSerialNumber = 97,
    }

    #region Types_ParameterSettings
    public enum WriteCommandIndexOf2700Board : byte
    {
        SetPmtGain = 1,
        SetPmtOffset = 2,
        SetPmtHV = 3,
        SetLampTemperature = 7,
        SetLampDout = 8,
        SetPmtDataFilter = 10,
    }
    #endregion
    #endregion
}
#endregion
