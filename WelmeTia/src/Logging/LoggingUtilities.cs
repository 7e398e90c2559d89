/*
 * Turns a LogLevel into display text by indexing a fixed name list with the level's integer value.
 */
using System.Collections.Generic;

namespace WelmeTia.Logging
{
    public static class LoggingUtilities
    {
        private static List<string> _FriendNamesOfLogLevel { get; } = ["TRACE", "DEBUG", "INFO", "WARNING", "ERROR", "FATAL", "AUDIT", "NONE"];
        public static string GetFriendlyName_LogLevel(this LogLevel logLevel)
        {
            return _FriendNamesOfLogLevel[(int)logLevel];
        }
    }
}
