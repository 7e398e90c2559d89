/*
 * Builds a LoggingEvent for each call, may keep it in a concurrent queue, passes it to a set of
 * callbacks and then raises OnNewLogComing. Every level method calls Logging with a fixed
 * LogLevel, so Logging alone decides queueing, which callbacks run and the order of steps. A
 * non-empty callback list given to one call replaces the stored Actions for that call only.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;



namespace WelmeTia.Logging
{
    /// <summary>
    /// Named logger: creates logging events, optionally queues them, invokes the actions and raises OnNewLogComing
    /// </summary>
    public class ILogger<T>
    {
        public required string LoggerName { get; init; }
        /// <summary>
        /// Filled only while SaveLogsIntoQueue is true; GetLogQueue hands out this same queue
        /// object, not a copy.
        /// </summary>
        private readonly ConcurrentQueue<LoggingEvent<T>> LoggingEvents = new();
        private readonly List<Action<LoggingEvent<T>>> Actions = [];
        public event EventHandler<LoggingEventArgs<T>>? OnNewLogComing;

        public ILogger() { }
        /// <summary>
        /// A null list keeps the empty default; otherwise the caller's list object itself is
        /// stored, so later edits to it change which callbacks run.
        /// </summary>
        public ILogger(List<Action<LoggingEvent<T>>> actions)
        {
            if (actions != null) Actions = actions;
        }

        /// <summary>
        /// An empty list is ignored and the current callbacks stay. A non-empty one clears and
        /// refills the stored list in place, so if that list came from the list constructor, the
        /// caller's own list changes.
        /// </summary>
        public virtual void SetActions(IList<Action<LoggingEvent<T>>> actions)
        {
            if (actions.Count > 0)
            {
                Actions.Clear();
                Actions.AddRange(actions);
            }
        }

        public virtual bool SaveLogsIntoQueue { get; set; }

        /// <summary>
        /// Events queued while the flag was on cannot be reached through this method once the flag
        /// is turned off.
        /// </summary>
        public virtual ConcurrentQueue<LoggingEvent<T>>? GetLogQueue()
        {
            if(SaveLogsIntoQueue) return LoggingEvents;
            return null;
        }

        /// <summary>
        /// A null timestamp becomes the local time of the call. Callbacks run synchronously before
        /// the event fires, and an exception from one stops the rest, including the event.
        /// </summary>
        public virtual void Logging(LogLevel logLevel, string message, DateTimeOffset? dateTimeStamp = default, IList<object>? parameters = null, IList<Action<LoggingEvent<T>>>? actions = null)
        {
            LoggingEvent<T> loggingEvent = LoggingEvent<T>.CreateInstance(dateTimeStamp ?? DateTimeOffset.Now, LoggerName, logLevel, message, parameters);
            // Queue
            if (SaveLogsIntoQueue) LoggingEvents.Enqueue(loggingEvent);
            // invoke action
            if ( actions != null && actions.Count > 0)
            {
                // Null entries are skipped; an empty or null per-call list falls back to the
                // stored Actions.
                foreach (var action in actions) action?.Invoke(loggingEvent);
            }
            else if (Actions.Count > 0)
            {
                foreach (var action in Actions) action?.Invoke(loggingEvent);
            }

            // The queue, the callbacks and the handlers all receive the same event object, so a
            // change made by one is visible to the others.
            LoggingEventArgs<T> eventArgs = new() { LoggingEvent = loggingEvent };
            OnNewLogComing?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// More details than the INFO. Do not turn on in the common cases
        /// </summary>
        /// <param name="message"></param>
        /// <param name="dateTimeStamp"></param>
        /// <param name="parameters"></param>
        /// <param name="actions"></param>
        public virtual void TRACE(string message, DateTimeOffset? dateTimeStamp = default, IList<object>? parameters = null, IList<Action<LoggingEvent<T>>>? actions = null)
        {
            Logging(LogLevel.TRACE, message, dateTimeStamp, parameters, actions);
        }

        /// <summary>
        /// DEBUG through AUDIT differ from TRACE only in the LogLevel they pass.
        /// </summary>
        public virtual void DEBUG(string message, DateTimeOffset? dateTimeStamp = default, IList<object>? parameters = null, IList<Action<LoggingEvent<T>>>? actions = null)
        {
            Logging(LogLevel.DEBUG, message, dateTimeStamp, parameters, actions);
        }

        public virtual void INFO(string message, DateTimeOffset? dateTimeStamp = default, IList<object>? parameters = null, IList<Action<LoggingEvent<T>>>? actions = null)
        {
            Logging(LogLevel.INFO, message, dateTimeStamp, parameters, actions);
        }

        public virtual void WARN(string message, DateTimeOffset? dateTimeStamp = default, IList<object>? parameters = null, IList<Action<LoggingEvent<T>>>? actions = null)
        {
            Logging(LogLevel.WARN, message, dateTimeStamp, parameters, actions);
        }

        public virtual void ERROR(string message, DateTimeOffset? dateTimeStamp = default, IList<object>? parameters = null, IList<Action<LoggingEvent<T>>>? actions = null)
        {
            Logging(LogLevel.ERROR, message, dateTimeStamp, parameters, actions);
        }

        public virtual void FATAL(string message, DateTimeOffset? dateTimeStamp = default, IList<object>? parameters = null, IList<Action<LoggingEvent<T>>>? actions = null)
        {
            Logging(LogLevel.FATAL, message, dateTimeStamp, parameters, actions);
        }

        public virtual void AUDIT(string message, DateTimeOffset? dateTimeStamp = default, IList<object>? parameters = null, IList<Action<LoggingEvent<T>>>? actions = null)
        {
            Logging(LogLevel.AUDIT, message, dateTimeStamp, parameters, actions);
        }
    }



    public class ILoggerAppender
    {
        public ILoggerAppender() { }
    }
    public class ILoggerFormater
    {
        public ILoggerFormater() { }
    }
}
