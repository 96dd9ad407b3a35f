/*
 * Writes log lines to a file by routing them through an in-process event source. The public write
 * methods format a line and raise an event on the shared LogEventListener. Because this class is
 * also an EventListener enabled on that source, OnEventWritten receives each event and appends its
 * message to the file. The enabled flag gates every write method, and the level given to the
 * constructor filters which events reach the listener. A lazily built shared instance writes to
 * the per-user local application data folder.
 */
using System;
using System.Diagnostics.Tracing;
using System.IO;

namespace IXVEVO.ExternalControl.Log
{
    public sealed class FileLogger : EventListener, ILogger
    {
        private readonly string _fileName;
        private readonly string _filePath;
        private readonly bool _isLogEnabled;

        public static FileLogger FileLoggerInstance => _fileLoggerInstance.Value;

        /// <summary>
        /// The directory is created before subscribing, so the first event can be appended.
        /// EnableEvents delivers events at logLevel and more severe; the default Verbose receives
        /// every level.
        /// </summary>
        public FileLogger(string filePath, string fileName, EventLevel logLevel = EventLevel.Verbose, bool logEnable = true )
        {
            _fileName = fileName;
            _filePath = filePath;
            _isLogEnabled = logEnable;
            if (Directory.Exists(filePath) == false)
            {
                Directory.CreateDirectory(filePath);
            }

            // If logging is disabled, the subscription still happens; only the write methods below
            // skip raising events.
            EnableEvents(LogEventListener.Instance, logLevel);
        }

        protected override void OnEventWritten(EventWrittenEventArgs eventData)
        {
            if (_filePath == null)
            {
                return;
            }
            try
            {
                // Each event method on the source passes exactly one string, so the first payload
                // item is the whole formatted line, newline included.
                WriteToFile(eventData.Payload[0].ToString());
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected override void OnEventSourceCreated(EventSource eventSource)
        {
        }


        public void WriteLog(string source, EventLevel logType, string message)
        {
            if (_isLogEnabled)
                WriteEventLog(logType, message, source);
        }

        public void LogException(string source, Exception ex)
        {
            if (_isLogEnabled)
                WriteEventLog(EventLevel.Error, ex.ToString(), source);
        }

        public void WriteLog( EventLevel logType, string message)
        {
            if (_isLogEnabled)
                WriteEventLog(logType, message);
        }

        public void LogException(Exception ex)
        {
            if (_isLogEnabled)
                WriteEventLog(EventLevel.Error, ex.ToString());
        }

        /// <summary>
        /// The event source is shared by every FileLogger, so disposing it affects all instances,
        /// not just this one.
        /// </summary>
        public void Clean()
        {
            LogEventListener.Instance.Dispose();
        }

        /// <summary>
        /// The lock is static, so writes from different instances are serialized, even when they
        /// target the same file.
        /// </summary>
        private static readonly object _writeLock = new object();

        /// <summary>
        /// The file is opened in append mode and closed again on each call, so nothing stays
        /// buffered between writes.
        /// </summary>
        private void WriteToFile(string lines)
        {
            lock (_writeLock)
            using (var writer = new StreamWriter(LogUtilities.CreatePath(_filePath, _fileName), true))
            {
                writer.Write(lines);
            }
        }

        /// <summary>
        /// Each event method carries the matching level in its Event attribute, so the listener's
        /// level filter applies. For example, Warning formats the line and calls Warn, which raises
        /// event id 3. LogAlways, and any value not listed, goes to LogAlways.
        /// </summary>
        private void WriteEventLog(EventLevel logType, string message, string source = "")
        {
            switch (logType)
            {
                case EventLevel.Verbose:
                    LogEventListener.Instance.Debug(LogUtilities.FormatLogMessage(logType, message, source));
                    break;
                case EventLevel.Informational:
                    LogEventListener.Instance.Info(LogUtilities.FormatLogMessage(logType, message, source));
                    break;
                case EventLevel.Error:
                    LogEventListener.Instance.Error(LogUtilities.FormatLogMessage(logType, message, source));
                    break;
                case EventLevel.Warning:
                    LogEventListener.Instance.Warn(LogUtilities.FormatLogMessage(logType, message, source));
                    break;
                case EventLevel.Critical:
                    LogEventListener.Instance.Critical(LogUtilities.FormatLogMessage(logType, message, source));
                    break;
                default:
                    LogEventListener.Instance.LogAlways(LogUtilities.FormatLogMessage(logType, message, source));
                    break;
            }
        }

        /// <summary>
        /// Built on first access to FileLoggerInstance, with the Verbose level and logging on.
        /// Lazy's default mode runs the factory once, even under concurrent access.
        /// </summary>
        private static Lazy<FileLogger> _fileLoggerInstance = new Lazy<FileLogger>(() =>
           new FileLogger(LogUtilities.GetLogPath(), LogUtilities._fileName, EventLevel.Verbose, true)
       );
    }
}
