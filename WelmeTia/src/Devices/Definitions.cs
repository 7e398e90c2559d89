/*
 * Serves device name tables, passing instrument-type and parameter-name lookups to Types and
 * picking a sequence command-name list by device type. The test-list properties take the full
 * friendly command-name list for one device type and remove names looked up by command number
 * through CommandTools. Each list property builds a new List on every read, so callers can change
 * a result without affecting the stored names or later reads.
 */
using static WelmeTia.Devices.Types;
using WelmeTia.Devices.Sequence;

namespace WelmeTia.Devices;

public static class Definitions
{
    public static IList<string> InstrumentTypeOf26002700EnumList
    {
        get
        {
            return Types.InstrumentTypeOf26002700EnumList;
        }
    }

    /// <summary>
    /// Passes the index to Types and returns its name unchanged; the 2700 overload below works the
    /// same way with its own enum.
    /// </summary>
    public static string ParameterSettingNameFor2600(ParameterListFor2600And2600H index)
    {
        return Types.ParameterNameFor2600(index);
    }

    public static string ParameterSettingNameFor2700(ParameterListFor2700 index)
    {
        return Types.ParameterNameFor2700(index);
    }

    // Event table SequenceSelect: "Method Selection (Sequence Selection)" 
    public static IList<string>? GetSequenceCommandNames(DeviceTypeIdentity deviceTypeIdentity)
    {
        // The legacy 2600 and 2600 HMI identities share one command-name list.
        if (deviceTypeIdentity is DeviceTypeIdentity.Instrument2600Legacy or DeviceTypeIdentity.Instrument2600HMI)
        {
            // The property returns a new copy, so editing the result leaves later calls unchanged.
            return Sequence2600CommandNames;
        }
        else
        {
            if (deviceTypeIdentity == DeviceTypeIdentity.Instrument2700Legacy)
            {
                return Sequence2700CommandNames;
            }
        }

        // Any identity not matched above gives null, so callers must check before using the list.
        return null;
    }

    // Event table SequenceSelect: "Method Selection (Sequence Selection)" 
    public static List<string> Sequence2600CommandNames => [.. _Sequence2600CommandNames];

    // Event table SequenceSelect: "Method Selection (Sequence Selection)" 
    public static List<string> Sequence2700CommandNames => [.. _Sequence2700CommandNames];

    // Auto Sampler
    public static readonly string[] AutoSamplerMoveListFor2700 = ["WashStation", "Rinse", "Sample", "NextSample"];

    /// <summary>
    /// Full 2600 command list minus the commands numbered below; List.Remove drops only the first
    /// match and ignores names that are absent.
    /// </summary>
    public static List<string> Sequence2600CommandNamesForTest
    {
        get
        {
            var currentCommandType = DeviceTypeIdentity.Instrument2600Legacy;
            // The spread copies the friendly names into a new List, so the removals below leave
            // the source untouched.
            List<string> commandNames = [.. Types.GetSequenceOf2600_2700FriendlyCommandNameList(DeviceTypeIdentity.Instrument2600Legacy)];

            // Each name is looked up by command number for the same device type as the list; if
            // that name is not in the list, Remove returns false and the list stays as it was.
            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandType, 11));

            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandType, 21));
            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandType, 22));
            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandType, 23));
            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandType, 24));
            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandType, 30));

            return commandNames;
        }
    }

    /// <summary>
    /// Same exclusions as the 2600 test list, but names are looked up for the 2600 HMI type.
    /// </summary>
    public static List<string> Sequence2600HCommandNamesForTest
    {
        get
        {
            var currentCommandType = DeviceTypeIdentity.Instrument2600HMI;
            // Both the list and the names to remove come from the HMI type, so the names are
            // matched against HMI wording.
            List<string> commandNames = [.. Types.GetSequenceOf2600_2700FriendlyCommandNameList(DeviceTypeIdentity.Instrument2600HMI)];

            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandType, 11));

            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandType, 21));
            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandType, 22));
            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandType, 23));
            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandType, 24));
            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandType, 30));

            return commandNames;
        }
    }

    /// <summary>
    /// Full legacy 2700 command list minus the command numbers removed below.
    /// </summary>
    public static List<string> Sequence2700CommandNamesForTest
    {
        get
        {
            // The list and the removal lookups both use the legacy 2700 type, matching names the
            // same way as the 2600 test lists.
            List<string> commandNames = [.. Types.GetSequenceOf2600_2700FriendlyCommandNameList(DeviceTypeIdentity.Instrument2700Legacy)];

            var currentCommandTypeID = DeviceTypeIdentity.Instrument2700Legacy;

            // Twelve command numbers are removed in all, from 5 up to 400.
            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandTypeID, 5));
            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandTypeID, 6));
            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandTypeID, 7));

            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandTypeID, 18));
            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandTypeID, 19));

            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandTypeID, 21));
            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandTypeID, 22));

            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandTypeID, 24));

            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandTypeID, 25));

            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandTypeID, 35));

            // Numbers such as 100 and 400 still go through the same name lookup; a name that
            // matches nothing leaves the list unchanged.
            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandTypeID, 100));
            commandNames.Remove(CommandTools.GetCommandName_Command(currentCommandTypeID, 400));

            return commandNames;
        }
    }
}
