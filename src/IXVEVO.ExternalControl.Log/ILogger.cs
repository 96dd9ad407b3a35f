/*
 * Declares the logging contract shared by both file loggers: level-tagged messages and exceptions,
 * with an optional source, plus Clean.
 */
using System;
using System.Diagnostics.Tracing;

namespace IXVEVO.ExternalControl.Log
{
    public interface ILogger
    {
        void WriteLog(string source, EventLevel logType, string message);

        void LogException(string source, Exception ex);

        void WriteLog(EventLevel logType, string message);

        void LogException(Exception ex);

        void Clean();
    }
}
