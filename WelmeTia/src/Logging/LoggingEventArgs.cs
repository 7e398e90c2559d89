/*
 * Carries one logging event, which may be null, to OnNewLogComing handlers.
 */
using System;

namespace WelmeTia.Logging
{
    public class LoggingEventArgs<T> : EventArgs
    {
        public LoggingEvent<T>? LoggingEvent { get; set; }
    }
}
