/*
 * Checks FileLogger end to end in one test: it creates a missing folder, writes formatted lines
 * only from its level up, takes lines from many threads at once without loss, and writes nothing
 * more after Clean.
 */
using System;
using System.Diagnostics.Tracing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace IXVEVO.ExternalControl.Log.Tests
{
    public class FileLoggerTests
    {
        // The event source is one per process and Clean disposes it for good: every case stays in this one test, Clean last.
        [Fact]
        public void WritesFormattedLinesFromItsLevelUpUntilCleaned()
        {
            var root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // On non-Windows .NET, LocalApplicationData resolves under XDG_DATA_HOME, so this
            // moves the app-wide instance log into the temp root.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
            var folder = Path.Combine(root, "missing");
            // The level is Warning, so the Informational line below must not reach the file.
            ILogger logger = new FileLogger(folder, "app.log", EventLevel.Warning);
            ILogger disabled = new FileLogger(Path.Combine(root, "disabled"), "off.log", EventLevel.Verbose, false);
            Assert.True(Directory.Exists(folder));

            logger.WriteLog("Main", EventLevel.Warning, "disk low");
            logger.WriteLog("Main", EventLevel.Informational, "below its level");
            logger.LogException("Main", new InvalidOperationException("boom"));
            disabled.WriteLog("Main", EventLevel.Critical, "from a disabled logger");
            FileLogger.FileLoggerInstance.WriteLog("Instance", EventLevel.Verbose, "app-wide");

            var file = Path.Combine(folder, "app.log");
            var lines = File.ReadAllLines(file);
            // Only the Warning line and the exception remain, and the disabled logger has its own
            // file.
            Assert.Equal(2, lines.Length);
            // Each line has the source, a local timestamp with milliseconds and AM/PM, the level
            // padded to 14 characters ("Warning" plus 7 spaces), then the message.
            Assert.Matches(@"^Main \d\d/\d\d/\d{4} \d\d:\d\d:\d\d\.\d{3} [AP]M : Warning {7}disk low$", lines[0]);
            // An exception is logged at Error as its type and message; "Error" plus 9 spaces pads
            // it to 14.
            Assert.EndsWith(" : Error         System.InvalidOperationException: boom", lines[1]);
            var instanceFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\IXVEVO\IXVEVO External Control", "IXVEVO External Control.log");
            // Single shows the instance file holds just this Verbose line.
            Assert.EndsWith(" : Verbose       app-wide", File.ReadAllLines(instanceFile).Single());

            // Lines logged from several threads at once all reach the file, none overwritten.
            ILogger busy = new FileLogger(Path.Combine(root, "busy"), "busy.log");
            Parallel.For(0, 2000, i => busy.WriteLog("Thread", EventLevel.Verbose, "line " + i));
            // A distinct count of 2000 shows every numbered line arrived whole and once.
            Assert.Equal(2000, File.ReadAllLines(Path.Combine(root, "busy", "busy.log")).Distinct().Count());

            logger.Clean();
            logger.WriteLog("Main", EventLevel.Critical, "after clean");
            // Even a Critical write after Clean leaves the file as it was.
            Assert.Equal(lines, File.ReadAllLines(file));
        }
    }
}
