/*
 * Holds one log record and turns it into text. CreateInstance fills the fields, and LogBody builds
 * the level, the optional logger name, the parameters and the message, which follow the timestamp.
 * ToString uses the end-user form, which leaves out the logger name. Clone gives a copy whose
 * parameter list can be changed without touching the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelmeTia.Utilities;


namespace WelmeTia.Logging
{
    public class LoggingEvent<T> : ICloneable
    {
        public static LoggingEvent<T> CreateInstance(DateTimeOffset dts, string loggerName, LogLevel level, string message, IList<object>? parameters = null)
        {
            var loggingEvent = new LoggingEvent<T> { LogTime = dts, Message = message, Level = level, LoggerName = loggerName };
            // Elements are copied into the event's own list, so later edits to the caller's list
            // don't reach the event; null or empty leaves the list empty.
            if (parameters != null && parameters.Count > 0)
            {
                loggingEvent.Parameters.Clear();
                loggingEvent.Parameters.AddRange(parameters);
            }
            return loggingEvent;
        }
        public DateTimeOffset LogTime { get; set; } = DateTimeOffset.Now;
        public LogLevel Level { get; set; }
        public required string LoggerName { get; init; }
        public string Message { get; set; } = string.Empty;
        public List<object> Parameters { get; set; } = [];
        public string LogTimeString => SystemTools.LogDateTimeMillisecond_DTS(LogTime);
        /// <summary>
        /// With toEndUser false, logger "Main", parameters 1 and 2 and message "Started", the
        /// result is " - &lt;level&gt; - Logger - Main - Parameters: 1 2  - Started", with two
        /// spaces before the last dash because each parameter adds a trailing space.
        /// </summary>
        public string LogBody(bool toEndUser = false)
        {
            StringBuilder sb = new();
            sb.Append(" - ");
            sb.Append(LoggingUtilities.GetFriendlyName_LogLevel(Level));
            sb.Append(" - ");
            if (!toEndUser)
            {
                sb.Append("Logger - ");
                sb.Append(LoggerName);
                sb.Append(" - ");
            }
            if (Parameters.Count > 0)
            {
                sb.Append("Parameters: ");
                foreach (var param in Parameters) sb.Append($"{param} ");
                sb.Append(" - ");
            }
            sb.Append(Message);
            return sb.ToString();
        }

        public override string ToString()
        {
            return ToEndUser();
        }

        protected string ToEndUser()
        {
            return LogTimeString + LogBody(toEndUser: true);
        }

        protected string ToDeveloper()
        {
            return LogTimeString + LogBody(toEndUser: false);
        }
        /// <summary>
        /// Creates a shallow copy that holds its own copy of the parameter list.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            var ret = MemberwiseClone();
            var cloned = ret as LoggingEvent<T>;
            if (cloned != null)
                cloned.Parameters = Parameters.ToList();

            return ret;
        }
    }
}
