/*
 * Writes the same messages and one exception through each logger kind into one folder, taken from
 * the first argument or "logs", then prints the full path of every file there.
 */
using System;
using System.Diagnostics.Tracing;
using System.IO;
using IXVEVO.ExternalControl.Log;

// Usage: dotnet run --project example -- <folder>
var folder = args.Length > 0 ? args[0] : "logs";
ILogger[] loggers = { new FileLogger(folder, "example.log"), new NLogFileLogger(folder, "example-nlog.log") };

foreach (var logger in loggers)
{
    logger.WriteLog(EventLevel.Informational, $"{logger.GetType().Name} started");
    logger.WriteLog("Main", EventLevel.Warning, "disk low");
    logger.WriteLog(EventLevel.Verbose, "details");
    logger.LogException("Main", new InvalidOperationException("display not found"));
    logger.Clean();
}

// The NLog logger adds a date and suffix to its file name, so listing the folder shows the real
// names.
foreach (var file in Directory.GetFiles(folder))
    Console.WriteLine(Path.GetFullPath(file));
