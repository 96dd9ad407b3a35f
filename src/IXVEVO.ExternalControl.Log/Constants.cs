/*
 * Holds the event ids used by the event source, numbered 1 to 6 by rising severity, and the
 * timestamp pattern for formatted log lines.
 */
namespace IXVEVO.ExternalControl.Log
{
    internal class Constants
    {
        internal const int Zero = 0;
        internal const int Debug = 1;
        internal const int Informational = 2;
        internal const int Warning = 3;
        internal const int Error = 4;
        internal const int Critical = 5;
        internal const int LogAlways = 6;
        internal const string DateFormat = "MM/dd/yyyy hh:mm:ss.fff tt";
    }
}
