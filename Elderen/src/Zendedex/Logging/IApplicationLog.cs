using System;
using System.Diagnostics;

namespace Zendedex.Logging
{
    /// <summary>
    /// An injectable application log; the agent's implementation forwards to the static Elderen.Diagnostics.Logger.
    /// </summary>
    public interface IApplicationLog
    {
        void Critical(string message);

        void Error(string message, params object[] args);

        void Exception(Exception ex, string message);

        void Exception(Exception ex, TraceEventType severity, string message);

        void Exception(Exception exception, TraceEventType sev, string message, params object[] args);

        void Exception(Exception exception, string message, params object[] args);

        void Info(string message, params object[] args);

        /// <summary>
        /// Writes the message as it is, never as a format string.
        /// </summary>
        void Log(TraceEventType severity, string message);

        void Log(TraceEventType sev, string message, params object[] args);

        void Verbose(string message, params object[] args);

        void Warning(string message, params object[] args);
    }
}
