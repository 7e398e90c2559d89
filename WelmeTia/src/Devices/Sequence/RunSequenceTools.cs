/*
 * Extension methods that edit a BaseRunSequence's CommandList. Every insert or replacement first
 * passes IsValidCommandItem, and every successful change is followed by target.Sort(), so list
 * positions refer to the sorted order. Exceptions from list access or validation are caught,
 * handed to DebugTools.HandleException and reported as false.
 */
using System;
using System.Collections.Generic;

using WelmeTia.Devices.Sequence;
using WelmeTia.Utilities;

namespace WelmeTia.Devices.Sequence;

public static class RunSequenceTools
{
    public static bool AddASequence(this BaseRunSequence target, BaseRunSequence input)
    {
        if (target != null && input != null)
        {
            // Replaces the target's commands with the input's through AddACommandList; its result
            // is discarded.
            _ = target.AddACommandList(input.CommandList);
        }

        return false;
    }

    public static bool AddACommandList(this BaseRunSequence target, IList<Command> cmdList)
    {
        if (cmdList != null && cmdList.Count > 0 &&target!=null)
        {
            // Clearing first makes this a replacement rather than an append. Items that fail
            // validation are skipped silently and the method still returns true, while a null or
            // empty list leaves the target untouched.
            target.CommandList.Clear();
           
            for (int cmdCounter=0, cmdNumber = cmdList.Count; 
                cmdCounter < cmdNumber; 
                cmdCounter++)
            {
                _ = target.AddACommand(cmdList[cmdCounter]);
            }

            return true;
        }
        return false;
    }

    public static bool AddACommand(this BaseRunSequence target, Command cmd)
    {
        if (target != null && cmd != null)
        {
            try
            {
                if (target.IsValidCommandItem(cmd))
                {
                    target.CommandList.Add(cmd);
                    // Sorting after every insert keeps the list ordered, at the cost of one sort
                    // per command when a whole list is copied in.
                    target.Sort();
                    return true;
                }
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
            }
        }
        return false;
    }

    /// <summary>
    /// The index refers to the sorted position; if RemoveAt throws for a bad index, the method
    /// returns false.
    /// </summary>
    public static bool DeleteACommand(this BaseRunSequence target, int index)
    {
        if (target != null)
        {
            try
            {
                target.CommandList.RemoveAt(index);
                target.Sort();
                return true;
            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
            }
        }
        return false;
    }

    public static bool UpdateACommand(this BaseRunSequence target, int index, Command cmd)
    {
        if (target != null)
        {
            try
            {
                // The replacement is validated before it is written, and the list is re-sorted
                // afterwards, so the command may end up at a different index.
                if (target.IsValidCommandItem(cmd))
                {
                    target.CommandList[index] = cmd;
                    target.Sort();
                    return true;
                }

            }
            catch (Exception ex)
            {
                DebugTools.HandleException(ex);
            }
        }
        return false;
    }

    public static bool IsValidCommandItem(this BaseRunSequence target, Command cmd)
    {
        // The start time must be no later than the end time (DblEqualOrLower with tolerance 0.1).
        // The command type must then fall in its device's range: 1–32 for both 2600 identities and
        // 1–401 for Instrument2700Legacy, and any other device type is rejected.
        if (NumericTools.DblEqualOrLower(cmd.CommandStartTime, cmd.CommandEndTime, 0.1))
        {
            var SequenceCommandTypeInt = cmd.SequenceCommandType;

            if (cmd.DeviceTypeIdentity == WelmeTia.Devices.Types.DeviceTypeIdentity.Instrument2600Legacy)
            {
                if (SequenceCommandTypeInt > 0
                    && SequenceCommandTypeInt < 33)
                {
                    return true;
                }
            }
            else if (cmd.DeviceTypeIdentity ==WelmeTia.Devices.Types.DeviceTypeIdentity.Instrument2600HMI
                && SequenceCommandTypeInt > 0
                && SequenceCommandTypeInt < 33)
            {
                return true;
            }
            else if (cmd.DeviceTypeIdentity == WelmeTia.Devices.Types.DeviceTypeIdentity.Instrument2700Legacy
                && SequenceCommandTypeInt > 0
                && SequenceCommandTypeInt < 402)
            {
                return true;
            }
        }
        return false;
    }

}
