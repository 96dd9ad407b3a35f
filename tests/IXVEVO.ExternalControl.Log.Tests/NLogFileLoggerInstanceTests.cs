/*
 * Checks that the shared NLogFileLogger instance takes its minimum level from the LogLevel value
 * under the current user's registry key and writes into the app-wide log folder, which
 * XDG_DATA_HOME moves into a fresh temp folder.
 */
using System;
using System.Diagnostics.Tracing;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using NLog;
using Xunit;

namespace IXVEVO.ExternalControl.Log.Tests
{
    // net48 only: it runs under Mono, whose registry keeps HKCU in files.
    public class NLogFileLoggerInstanceTests
    {
        private const string AppRegPath = @"SOFTWARE\IXVEVO\ExternalDisplayControl";

        [Fact]
        public void LogsFromTheRegistryLogLevelUp()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            using (var key = Registry.CurrentUser.CreateSubKey(AppRegPath))
                key.SetValue("LogLevel", "Warning");
            try
            {
                ILogger logger = NLogFileLogger.NLogFileLoggerInstance;
                logger.WriteLog(EventLevel.Warning, "warning");
                logger.WriteLog(EventLevel.Informational, "below its level");
                logger.Clean();

                // The active file is the log name, a space, a dot, today's date as yyyyMMdd, then
                // ".active".
                var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\IXVEVO\IXVEVO External Control",
                    "IXVEVO External Control.log ." + DateTime.Now.ToString("yyyyMMdd") + ".active");
                Assert.EndsWith(" : Warn :warning", NLogFileLoggerTests.Lines(file).Single());
            }
            finally
            {
                using (var key = Registry.CurrentUser.OpenSubKey(AppRegPath, true))
                    key.DeleteValue("LogLevel");
                // Moves the suspend count back as the other NLog tests do, after the LogLevel
                // value is removed so later runs start without it.
                LogManager.SuspendLogging();
            }
        }
    }
}
