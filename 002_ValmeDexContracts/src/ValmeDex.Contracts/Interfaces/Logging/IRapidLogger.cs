/*
 * Contract for writing text at four severities, or an exception as an error, with a settable
 * LoggingType LogLevel and a ShutDown call.
 */
using System;
using ValmeDex.Contracts.Enumerations;

namespace ValmeDex.Contracts.Interfaces.Logging
{
    public interface IRapidLogger
    {
        void LogInfo(string text);
        void LogWarning(string text);
        void LogError(string text);
        void LogError(Exception ex);
        void LogCritical(string text);
        LoggingType LogLevel { get; set; }
        void ShutDown();
    }
}
