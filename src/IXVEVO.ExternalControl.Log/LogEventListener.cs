/*
 * An EventSource that exposes one event per severity, each raised under its id from Constants. Its
 * constructor is private and its single instance is built lazily, so every logger raises events on
 * the same source.
 */
using System;
using System.Diagnostics.Tracing;

namespace IXVEVO.ExternalControl.Log
{
    internal sealed class LogEventListener : EventSource
    {
        public static LogEventListener Instance => _log.Value;
         private LogEventListener()
        {
        }

       /// <summary>
       /// Each Event attribute id must match the id passed to WriteEvent in the same method. The
       /// level set here is what listeners filter on.
       /// </summary>
       [Event(Constants.Debug, Level = EventLevel.Verbose)]
        public void Debug(string message)
        {
            WriteEvent(Constants.Debug, message);
        }

        [Event(Constants.Informational, Level = EventLevel.Informational)]
        public void Info(string message)
        {
            WriteEvent(Constants.Informational, message);
        }

        [Event(Constants.Warning, Level = EventLevel.Warning)]
        public void Warn(string message)
        {
            WriteEvent(Constants.Warning, message);
        }

        [Event(Constants.Error, Level = EventLevel.Error)]
        public void Error(string message)
        {
            WriteEvent(Constants.Error, message);
        }

        [Event(Constants.Critical, Level = EventLevel.Critical)]
        public void Critical(string message)
        {
            WriteEvent(Constants.Critical, message);
        }

        [Event(Constants.LogAlways, Level = EventLevel.LogAlways)]
        public void LogAlways(string message)
        {
            WriteEvent(Constants.LogAlways, message);
        }

        /// <summary>
        /// The Lazy wrapper builds the single source on first use of Instance.
        /// </summary>
        private static Lazy<LogEventListener> _log = new Lazy<LogEventListener>(() => new LogEventListener());
    }
}
