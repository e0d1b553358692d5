using System;

namespace Utils
{
    /// <summary>Trace log of the client: writes through ixremexLogger into the Traces log.</summary>
    public static class Log
    {
        public static void Trace(string message)
        {
            ixremexLogger.Write(message, LoggerType.Traces);
        }

        public static void Trace(Exception exc)
        {
            ixremexLogger.Write(exc, LoggerType.Traces);
        }

        public static void TraceTime(string message)
        {
            Trace(DateTime.Now.ToString("HH:mm:ss.fff") + " " + message);
        }
    }
}
