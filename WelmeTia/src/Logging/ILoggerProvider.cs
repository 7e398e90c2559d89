/*
 * Keeps one shared ILogger per name for each type argument T, since a generic class's static
 * dictionary is separate for each closed type. CreateLogger returns the registered instance, or
 * creates and registers one under a lock. The two-argument overload then sets queueing on
 * whichever instance it got.
 */
using System.Collections.Concurrent;

namespace WelmeTia.Logging
{
    public sealed class ILoggerProvider<T>
    {
        private static readonly ConcurrentDictionary<string, ILogger<T>> ProviderContainer = new();

        /// <summary>
        /// Default lock obj for concurent operation
        /// </summary>
        private static readonly object lockObj = new();

        /// <summary>
        /// Get Logger
        /// </summary>
        /// <param name="loggerName"></param>
        /// <returns></returns>
        public static ILogger<T>? CreateLogger(string loggerName)
        {
            if (string.IsNullOrWhiteSpace(loggerName)) return null;

            lock (lockObj)
            {
                if (ProviderContainer.TryGetValue(loggerName, out var logger) && logger != null) return logger;

                var newLogger = new ILogger<T>() { LoggerName = loggerName };

                ProviderContainer.TryAdd(loggerName, newLogger);
                return newLogger;
            }
        }

        public static bool IsLoggerExisted(string loggerName)
        {
            return (!string.IsNullOrWhiteSpace(loggerName)) && ProviderContainer.ContainsKey(loggerName);
        }

        /// <summary>
        /// The flag is written on the shared instance, so it changes queueing for every holder of
        /// that name.
        /// </summary>
        public static ILogger<T>? CreateLogger(string loggerName, bool saveLogsIntoQueue)
        {
            var logger = CreateLogger(loggerName);
            if (logger != null) logger.SaveLogsIntoQueue = saveLogsIntoQueue;
            return logger;
        }
    }
}
