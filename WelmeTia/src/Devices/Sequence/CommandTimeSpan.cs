/*
 * Holds a command's start and end times with its sequence end time, and can be shallow-copied and
 * sorted by command end time.
 */
using System;

namespace WelmeTia.Devices.Sequence
{
    /// <summary>
    /// This class provides specific command properties.
    /// </summary>
    public class CommandTimeSpan : IComparable, ICloneable
    {
        public double CommandStartTime { set; get; }

        public double CommandEndTime { set; get; }

        public double SequenceEndTime { set; get; }

        /// <summary>
        /// Starts at double.MaxValue until a caller sets it.
        /// </summary>
        public double CurrentCountingTime { set; get; } = double.MaxValue;

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public int CompareTo(object? obj)
        {
            var c = obj as CommandTimeSpan;
            if (c != null)
            {
                // Orders by CommandEndTime only; for example, 2.0 against 5.0 gives a negative
                // result.
                return CommandEndTime.CompareTo(c.CommandEndTime);
            }

            // Null or any object that is not a CommandTimeSpan counts as equal.
            return 0;
        }
    }
}
