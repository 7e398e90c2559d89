/*
 * Hands out shared named loggers and writes what they log to text files. Create sets the path
 * base. Every GetLogger overload goes through _GetLogger, which takes the logger from
 * ILoggerProvider<WelmeTiaLogger>, subscribes Logger_OnNewLogComing the first time this manager
 * sees the name, and resets the path base. Each logged event is rendered in its end-user form,
 * routed by level to a TRACE, DEBUG or general file, passed to TextFileWriter, and then re-raised
 * through this manager's own event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelmeTia.Data;
using WelmeTia.Data.DataOps;
using WelmeTia.Utilities;

namespace WelmeTia.Logging
{
    /// <summary>
    /// Log manager: hands out loggers and writes their logs into text files
    /// </summary>
    public class WelmeTiaLogger : IDisposable
    {
        protected const string DefaultLoggerName = "WelmeTiaLogger";
        public const string DefaultLogFileExt = "log";
        /// <summary>
        /// Evaluated once per instance and used whenever a blank path base is given.
        /// </summary>
        protected string DefaultLogPath { get; } = Path.Combine(SystemTools.GetPathOfMyDocuments(), "Logs");

        protected DataWriteToFileText TextFileWriter { get; } = new();
        public string LogFileExt{ get; protected set; } = DefaultLogFileExt;
        private string _LogWritePathBase { get; set; } = string.Empty;

        private WelmeTiaLogger() { }

        /// <summary>
        /// Get a logger manager object with its LogWritePathBase set from logWritePath
        /// </summary>
        /// <param name="logWritePath"></param>
        /// <returns></returns>
        public static WelmeTiaLogger Create(string logWritePath)
        {
            var logger = new WelmeTiaLogger();
            logger.InitializeLogger(logWritePath);
            return logger;
        }


        private readonly object accessLock = new();
        private readonly HashSet<string> attachedLoggerNames = new();

        public event EventHandler<LoggingEventArgs<WelmeTiaLogger>>? OnNewLogComing;

        private void InitializeLogger(string logWritePath)
        {
            SetLogWritePathBase(logWritePath);
        }

        public ILogger<WelmeTiaLogger>? GetLogger(Type type, string logWritePath)
        {
            return _GetLogger(type.Name, logWritePath);
        }

        public ILogger<WelmeTiaLogger>? GetLogger(string loggerName, string logWritePath)
        {
            return _GetLogger(loggerName, logWritePath);
        }

        /// <summary>
        /// Only the type's short Name is used, so same-named types in different namespaces share
        /// one logger.
        /// </summary>
        public ILogger<WelmeTiaLogger>? GetLogger(Type type)
        {
            return _GetLogger(type.Name, _LogWritePathBase);
        }

        public ILogger<WelmeTiaLogger>? GetLogger(string loggerName)
        {
            return _GetLogger(loggerName, _LogWritePathBase);
        }

        public ILogger<WelmeTiaLogger>? GetLogger()
        {
            return _GetLogger(DefaultLoggerName, _LogWritePathBase);
        }


        /// <summary>
        /// The handler is attached only when this manager first fetches the logger, so each logger writes to
        /// the files once, even if it is fetched again. This call also changes the shared path base
        /// for every logger.
        /// </summary>
        protected ILogger<WelmeTiaLogger>? _GetLogger(string loggerName, string logWritePathBase)
        {
            ILogger<WelmeTiaLogger>? logger = null;
            lock (accessLock)
            {
                // if not existing, create a new one && adding trigger
                bool NewOne = !attachedLoggerNames.Contains(loggerName);

                // Passing false switches queueing off on the shared logger each time it is
                // fetched, even if another holder turned it on.
                logger = ILoggerProvider<WelmeTiaLogger>.CreateLogger(loggerName, false);
                // A blank name yields a null logger and is never recorded.
                if (NewOne && logger != null && attachedLoggerNames.Add(loggerName)) logger.OnNewLogComing += Logger_OnNewLogComing;
                SetLogWritePathBase(logWritePathBase);
            }

            return logger;
        }



        private void Logger_OnNewLogComing(object? sender, LoggingEventArgs<WelmeTiaLogger> e)
        {
            var loggingEvent = e.LoggingEvent;

            if (loggingEvent != null)
            {
                // Interpolation calls ToString, so the file line is the end-user form without the
                // logger name, ended with CR LF.
                string savedLog = $"{loggingEvent}\r\n";
                WriteToTextFile(savedLog, loggingEvent.Level);
            }

            // Raised even when the incoming event is null, after the write call returns.
            OnNewLogComing?.Invoke(this, e);
        }

        /// <summary>
        /// Paths are rebuilt on every write, so a change in the date-based filename moves later
        /// lines to a new file. TRACE and DEBUG each get their own file, and every other level goes
        /// to the general one.
        /// </summary>
        protected void WriteToTextFile(string savedLog, LogLevel logLevel)
        {
            WriteItemTextToFile writerItem;
            if (logLevel == LogLevel.TRACE) writerItem = new WriteItemTextToFile(savedLog, TraceLogFileFullPath, "");
            else if (logLevel == LogLevel.DEBUG) writerItem = new WriteItemTextToFile(savedLog, DebugLogFileFullPath, "");
            else writerItem = new WriteItemTextToFile(savedLog, GeneralLogFileFullPath, "");

            TextFileWriter.Write(writerItem);
        }

        public void SetLogWriteFileExtension(string extension)
        {
            // Every dot is removed, not just a leading one: ".log" becomes "log" and "tar.gz"
            // becomes "targz". A blank result falls back to "log".
            extension = extension.Replace(".", ""); // Protection for reduancy "."
            LogFileExt = string.IsNullOrWhiteSpace(extension) ? DefaultLogFileExt : extension;
        }

        public virtual string LogWritePathBase => _LogWritePathBase;

        public void SetLogWritePathBase(string logWritePathBase)
        {
            // Because blank input becomes DefaultLogPath, the base is never blank after Create
            // unless LogWritePathBase is overridden.
            _LogWritePathBase = string.IsNullOrWhiteSpace(logWritePathBase) ? DefaultLogPath : logWritePathBase.Trim();
        }

        /// <summary>
        /// If the date text is D and the extension is log, the three names are D.log, D_TRACE.log
        /// and D_DEBUG.log.
        /// </summary>
        public virtual string GeneralLoggerFilename => SystemTools.LogDateAsFilename_DTS() + "." + LogFileExt;

        public virtual string TraceLoggerFilename => SystemTools.LogDateAsFilename_DTS() + "_TRACE." + LogFileExt;
        public virtual string DebugLoggerFilename => SystemTools.LogDateAsFilename_DTS() + "_DEBUG." + LogFileExt;

        public virtual string GeneralLogFileFullPath => GenerateLogFileFullPath(GeneralLoggerFilename);
        public virtual string TraceLogFileFullPath => GenerateLogFileFullPath(TraceLoggerFilename);
        public virtual string DebugLogFileFullPath => GenerateLogFileFullPath(DebugLoggerFilename);

        private string GenerateLogFileFullPath(string loggerFilename)
        {
            if(!string.IsNullOrWhiteSpace(LogWritePathBase))
                return Path.Combine(LogWritePathBase, loggerFilename);
            else return loggerFilename;
        }
        #region IDisposable Support
        private bool disposedValue;
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // If Stop reports failure, wait one second and then force the writer down.
                    // With disposing false, the writer is left alone.
                    if (!TextFileWriter.Stop())
                    {
                        ThreadingTools.TakeADelay(1000);
                        TextFileWriter.ForceStop();
                    }
                }
                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
