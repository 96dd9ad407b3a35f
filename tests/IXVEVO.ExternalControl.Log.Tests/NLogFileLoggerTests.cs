/*
 * Exercises NLogFileLogger through NLog's process-wide LogManager: how each EventLevel maps to an
 * NLog level, the line format with and without a source, rolling by size with five archives kept,
 * and a disabled logger that creates no file. Every test reads the dated ".active" file after
 * Clean and, in finally, moves the suspend count back by as much as its loggers moved it.
 */
using System;
using System.Diagnostics.Tracing;
using System.IO;
using System.Linq;
using NLog;
using Xunit;

// NLog's LogManager is process-wide: the NLog tests must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVEVO.ExternalControl.Log.Tests
{
    // Each NLogFileLogger moves LogManager's suspend count; each test undoes what its loggers did.
    public class NLogFileLoggerTests
    {
        /// <summary>
        /// One random temp folder holds the files of every test in the class; each test uses its
        /// own file name, so their files never mix.
        /// </summary>
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        /// <summary>
        /// For example, "levels.log" becomes "levels.log .", then today's yyyyMMdd, then ".active".
        /// </summary>
        private static string ActiveFile(string fileName) => Path.Combine(Folder, fileName + " ." + DateTime.Now.ToString("yyyyMMdd") + ".active");

        // The header, empty by default, stands as a blank first line.
        internal static string[] Lines(string file) => File.ReadAllLines(file).Where(line => line.Length > 0).ToArray();

        [Fact]
        public void WritesEachLevelAtItsNLogLevelFromTheGivenOneUp()
        {
            // Verbose is the lowest level taken here, so the LogAlways writes below are dropped.
            ILogger logger = new NLogFileLogger(Folder, "levels.log", logLevel: EventLevel.Verbose);
            ILogger traceLogger = null;
            try
            {
                logger.WriteLog(EventLevel.Critical, "critical");
                logger.WriteLog(EventLevel.Error, "error");
                logger.WriteLog(EventLevel.Warning, "warning");
                logger.WriteLog(EventLevel.Informational, "informational");
                logger.WriteLog(EventLevel.Verbose, "verbose");
                logger.WriteLog(EventLevel.LogAlways, "below its level");
                logger.WriteLog("Main", EventLevel.Warning, "disk low");
                logger.WriteLog("Main", EventLevel.LogAlways, "below its level");
                logger.LogException(new InvalidOperationException("boom"));
                logger.LogException("Main", new InvalidOperationException("bang"));
                logger.Clean();

                var lines = Lines(ActiveFile("levels.log"));
                // The timestamp is year-month-day with four fractional digits, 24 characters in
                // all, which the Substring(24) below strips to leave " : Level :message".
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{4} : Fatal :critical$", lines[0]);
                // Critical maps to Fatal, Error to Error, Warning to Warn, Informational to Info
                // and Verbose to Debug; a source is joined with " - ", and exceptions are logged
                // at Error.
                Assert.Equal(new[]
                {
                    " : Fatal :critical", " : Error :error", " : Warn :warning", " : Info :informational", " : Debug :verbose",
                    " : Warn :Main - disk low", " : Error :System.InvalidOperationException: boom", " : Error :Main - System.InvalidOperationException: bang",
                }, lines.Select(line => line.Substring(24)));

                // With LogAlways as its level the logger takes LogAlways writes, mapped to Trace.
                traceLogger = new NLogFileLogger(Folder, "trace.log", logLevel: EventLevel.LogAlways);
                traceLogger.WriteLog(EventLevel.LogAlways, "always");
                traceLogger.Clean();
                Assert.EndsWith(" : Trace :always", Lines(ActiveFile("trace.log")).Single());
            }
            finally
            {
                // Suspends once for each enabled logger built; traceLogger counts only if its
                // constructor was reached.
                LogManager.SuspendLogging();
                if (traceLogger != null)
                    LogManager.SuspendLogging();
            }
        }

        [Fact]
        public void RollsPastOneMegabyteAndKeepsFiveArchives()
        {
            ILogger logger = new NLogFileLogger(Folder, "rolling.log");
            try
            {
                // 80 blocks of 102,400 bytes make about 8.2 MB against a 1,048,576-byte limit, so
                // the file rolls more than five times and only five archives stay.
                var block = new string('x', 100 * 1024);
                for (var i = 0; i < 80; i++)
                    logger.WriteLog(EventLevel.Error, block);
                logger.Clean();

                var archives = Directory.GetFiles(Folder, "rolling.log ." + DateTime.Now.ToString("yyyyMMdd") + ".*").Where(file => !file.EndsWith(".active")).ToArray();
                Assert.Equal(5, archives.Length);
                Assert.All(archives, archive =>
                {
                    Assert.Matches(@"\.\d+$", archive);
                    // Ten blocks with their prefixes come to just over 1,024,000 bytes and eleven
                    // would pass the limit, so each archive falls in this range.
                    Assert.InRange(new FileInfo(archive).Length, 1000000, 1048576);
                });
                Assert.InRange(new FileInfo(ActiveFile("rolling.log")).Length, 1, 1048576);
            }
            finally
            {
                LogManager.SuspendLogging();
            }
        }

        [Fact]
        public void WritesNothingWhenBuiltDisabled()
        {
            ILogger logger = new NLogFileLogger(Folder, "disabled.log", logEnable: false);
            try
            {
                logger.WriteLog(EventLevel.Critical, "critical");
                logger.LogException(new InvalidOperationException("boom"));
                logger.Clean();
                Assert.False(File.Exists(ActiveFile("disabled.log")));
            }
            finally
            {
                // Built disabled, this logger suspended logging, so here the count is resumed
                // instead.
                LogManager.ResumeLogging();
            }
        }
    }
}
