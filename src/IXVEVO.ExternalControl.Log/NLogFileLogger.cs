/*
 * Implements the logger contract on NLog, writing to a daily, size-rolled file in the same folder.
 * The shared instance reads the current user's registry. Logging is on only when a LogLevel value
 * exists under SOFTWARE\IXVEVO\ExternalDisplayControl, and that value's text, parsed as an
 * EventLevel, sets the minimum level. The constructor replaces the process-wide NLog configuration
 * with one target and one rule, then suspends or resumes logging globally. Constructing another
 * instance therefore changes logging for every existing one.
 */
using Microsoft.Win32;
using NLog;
using NLog.Config;
using NLog.Targets;
using System;
using System.Diagnostics.Tracing;
using System.Linq;

namespace IXVEVO.ExternalControl.Log
{
    public class NLogFileLogger : ILogger
    {
        private static Lazy<NLogFileLogger> nLogFileLoggerInstance = new Lazy<NLogFileLogger>(() =>
        {
            string filePath = LogUtilities.GetLogPath();
            // Without the registry value, logging stays off, and the level is irrelevant.
            EventLevel logLevel = EventLevel.LogAlways;
            bool isLogEnabled = false;
            // Checks registry for log level and if registry key does not exists sets log level to always
            if (CheckKeyNameExistance(subKeyName: AppKeyName, keyName: RegLogLevel, LogRegPath))
            {
                isLogEnabled = true;
                // Reads the log level from the reg key
                var logLevelName = ReadBaseKey(RegLogLevel, AppRegPath);
                if (!string.IsNullOrEmpty(logLevelName))
                    _ = Enum.TryParse(logLevelName, out logLevel);

            }

            return new NLogFileLogger(filePath, LogUtilities._fileName, isLogEnabled, logLevel);
        });

        public static NLogFileLogger NLogFileLoggerInstance => nLogFileLoggerInstance.Value;
        private readonly NLog.ILogger logger;
        /// <summary>
        /// This name serves as the target name, as the logger-name pattern of the rule and as the
        /// logger requested, so all three must agree for messages to reach the file.
        /// </summary>
        private const string NameId = "HPLoggerClass";
        /// <summary>
        /// The active file name is the combined path, a space, then "." plus the day's yyyyMMdd and
        /// ".active", so each day starts a new file.
        /// </summary>
        private const string ActiveFileNameDateFormat = ".${date:format=yyyyMMdd}.active";
        /// <summary>
        /// NLog replaces {#} with the archive's sequence number.
        /// </summary>
        private const string ArchiveFileNameDateFormat = ".${date:format=yyyyMMdd}.{#}";
        private const string LogLayout = @"${longdate} : ${level} :${message}";

        private const string LogRegPath = @"SOFTWARE\IXVEVO";
        private const string AppKeyName = "ExternalDisplayControl";
        private const string RegLogLevel = "LogLevel";
        private const string AppRegPath = @"SOFTWARE\IXVEVO\ExternalDisplayControl";

        /// <summary>
        /// Above 1 MiB (1048576 bytes), the active file is archived under the next sequence number,
        /// and only the newest 5 archives are kept.
        /// </summary>
        private const long MaximumFileSize = 1048576L;
        private const int MaxArchiveFiles = 5;

        public NLogFileLogger(string filePath, string fileName, bool logEnable = true, EventLevel logLevel = EventLevel.Verbose, string header = "")
        {
            var logConfiguration = new LoggingConfiguration();

            var target = new FileTarget
            {
                Name = NameId,
                NetworkWrites = true,
                KeepFileOpen = false,
                FileName = LogUtilities.CreatePath(filePath, fileName) + " " + ActiveFileNameDateFormat,
                ArchiveFileName = LogUtilities.CreatePath(filePath, fileName) + " " + ArchiveFileNameDateFormat,
                ArchiveAboveSize = MaximumFileSize,
                ArchiveNumbering = ArchiveNumberingMode.Sequence,
                MaxArchiveFiles = MaxArchiveFiles,
                ConcurrentWrites = true,
                Layout = LogLayout,
                Header = header
            };

            logConfiguration.AddTarget(NameId, target);
            logConfiguration.LoggingRules.Add(new LoggingRule(NameId, GetLogLevel(logLevel), target));

            // This assignment replaces any NLog configuration already set in the process.
            LogManager.Configuration = logConfiguration;
            if (logEnable)
                LogManager.ResumeLogging();
            else
                LogManager.SuspendLogging();
            logger = LogManager.GetLogger(NameId);
        }

        public void LogException(string source, Exception ex)
        {
            // Always logged at Error, with the source and the exception text joined by " - ".
            logger.Error($"{source} - {ex}");
        }

        public void LogException(Exception ex)
        {
            logger.Error(ex);
        }

        public void WriteLog(string source, EventLevel logType, string message)
        {
            // For example, source "Ui" and message "opened" produce "Ui - opened" at the given
            // level.
            WriteLog(logType, $"{source} - {message}");
        }

        public void WriteLog(EventLevel logType, string message)
        {
            // LogAlways and unknown values go to Trace, the lowest NLog level, so they are written
            // only when the rule's minimum is Trace.
            switch (logType)
            {
                case EventLevel.Critical:
                    logger.Fatal(message);
                    break;
                case EventLevel.Error:
                    logger.Error(message);
                    break;
                case EventLevel.Warning:
                    logger.Warn(message);
                    break;
                case EventLevel.Informational:
                    logger.Info(message);
                    break;

                case EventLevel.Verbose:
                    logger.Debug(message);
                    break;
                case EventLevel.LogAlways:
                default:
                    logger.Trace(message);
                    break;
            }
        }

        public void Clean()
        {
            // Flushes pending writes; the configuration and the logger stay in use afterwards.
            LogManager.Flush();
        }

        /// <summary>
        /// Turns the configured EventLevel into the minimum NLog level for the rule; the rule
        /// accepts that level and anything more severe.
        /// </summary>
        private LogLevel GetLogLevel(EventLevel eventLevel)
        {
            LogLevel level = LogLevel.Trace;
            switch (eventLevel)
            {
                case EventLevel.Critical:
                    level = LogLevel.Fatal;
                    break;
                case EventLevel.Error:
                    level = LogLevel.Error;
                    break;
                case EventLevel.Warning:
                    level = LogLevel.Warn;
                    break;
                case EventLevel.Informational:
                    level = LogLevel.Info;
                    break;
                case EventLevel.Verbose:
                    level = LogLevel.Debug;
                    break;
                case EventLevel.LogAlways:
                default:
                    level = LogLevel.Trace;
                    break;
            }
            return level;
        }

        /// <summary>
        /// Checks the key name existance in the registry
        /// </summary>
        private static bool CheckKeyNameExistance(string subKeyName, string keyName, string regPath)
        {
            var isKeyExists = false;
            try
            {
                // Opens SOFTWARE\IXVEVO\ExternalDisplayControl under HKEY_CURRENT_USER, the same
                // key that ReadBaseKey opens through AppRegPath. A missing key, a missing value or
                // any registry error all count as absent.
                var key = Registry.CurrentUser.OpenSubKey(regPath + "\\" + subKeyName);
                if (key != null && key.GetValueNames().Contains(keyName))
                {
                    isKeyExists = true;
                }
            }
            catch (Exception)
            {
                isKeyExists = false;
            }
            return isKeyExists;
        }

        /// <summary>
        /// Reads the log lavel from the key
        /// </summary>
        private static string ReadBaseKey(string keyName, string regPath)
        {
            string value = string.Empty;
            try
            {
                // Returns empty if the key is missing or reading fails, and null if the value is
                // missing. The caller treats both as no level.
                var key = Registry.CurrentUser.OpenSubKey(regPath ?? "");
                if (key != null)
                {
                    value = key.GetValue(keyName)?.ToString();
                    key.Close();
                }
            }
            catch
            {
            }
            return value;
        }
    }
}
