/*
 * Builds the log folder and file paths, and formats each line as source, timestamp, padded level
 * name and message.
 */
using System;
using System.Diagnostics.Tracing;
using System.IO;
using System.Threading;

namespace IXVEVO.ExternalControl.Log
{
    internal class LogUtilities
    {
        public const string _logPath = @"\IXVEVO\IXVEVO External Control";
        public const string _fileName = "IXVEVO External Control.log";

        private const int _totalWidth = 14;
        internal static string FormatLogMessage(EventLevel logType, string message, string source = "")
        {
            // With no source given, the current thread's name is used instead. If that name is
            // null as well, the concatenation treats it as empty, and the line starts with a
            // space.
            if (string.IsNullOrEmpty(source))
                source = Thread.CurrentThread.Name;
            // Level names are padded to 14 characters, so messages line up. For example, "Warning"
            // (7 characters) gets 7 spaces.
            return source+" "+DateTime.Now.ToString(Constants.DateFormat) + " : " + logType.ToString().PadRight(_totalWidth, ' ') + message + "\n";
        }

        public static string CreatePath(params string[] paths) => Path.Combine(paths);

        /// <summary>
        /// _logPath begins with a backslash, so plain concatenation yields a subfolder of the local
        /// application data folder.
        /// </summary>
        public static string GetLogPath() => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + _logPath;
    }
}
