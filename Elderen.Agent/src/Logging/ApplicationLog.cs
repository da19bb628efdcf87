/*
 * Provides logging through MEF under two IApplicationLog contracts, with one class implementing
 * both so either import resolves to the same forwarding object. Each method passes its arguments
 * unchanged to the static Logger imported under the PinnedLogger alias, so severity, formatting
 * and output are all decided there. The extension class adds message-only Verbose, Info, Warning,
 * Error and Critical calls for the Elderen.Agent.Logging interface by mapping each one to Log with
 * the matching TraceEventType.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using PinnedLogger = Elderen.Diagnostics.Logger;

namespace Elderen.Agent.Logging
{
    // Forwards every call to the static Logger at call time.
    [Export(typeof(IApplicationLog))]
    [Export(typeof(Zendedex.Logging.IApplicationLog))]
    public sealed class ApplicationLog : IApplicationLog, Zendedex.Logging.IApplicationLog
    {
        public void Critical(string message)
        {
            // The logger is called through Log with Critical severity; this method takes no format
            // arguments.
            PinnedLogger.Log(TraceEventType.Critical, message);
        }

        public void Error(string message, params object[] args)
        {
            PinnedLogger.Error(message, args);
        }

        public void Exception(Exception ex, string message)
        {
            PinnedLogger.Exception(ex, message);
        }

        public void Exception(Exception ex, TraceEventType severity, string message)
        {
            PinnedLogger.Exception(ex, severity, message);
        }

        /// <summary>
        /// The params overloads pass args through untouched, so message is treated as a format
        /// string whenever args are supplied.
        /// </summary>
        public void Exception(Exception exception, TraceEventType sev, string message, params object[] args)
        {
            PinnedLogger.Exception(exception, sev, message, args);
        }

        public void Exception(Exception exception, string message, params object[] args)
        {
            PinnedLogger.Exception(exception, message, args);
        }

        public void Info(string message, params object[] args)
        {
            PinnedLogger.Info(message, args);
        }

        public void Log(TraceEventType severity, string message)
        {
            PinnedLogger.Log(severity, message);
        }

        public void Log(TraceEventType sev, string message, params object[] args)
        {
            PinnedLogger.Log(sev, message, args);
        }

        public void Verbose(string message, params object[] args)
        {
            PinnedLogger.Verbose(message, args);
        }

        public void Warning(string message, params object[] args)
        {
            PinnedLogger.Warning(message, args);
        }
    }

    public static class ApplicationLogExtensions
    {
        /// <summary>
        /// Each helper sends the message to Log with no format arguments, so braces in the message
        /// reach the logger as they are.
        /// </summary>
        public static void Verbose(this IApplicationLog _log, string message)
        {
            _log.Log(TraceEventType.Verbose, message);
        }

        public static void Info(this IApplicationLog _log, string message)
        {
            _log.Log(TraceEventType.Information, message);
        }

        public static void Warning(this IApplicationLog _log, string message)
        {
            _log.Log(TraceEventType.Warning, message);
        }

        public static void Error(this IApplicationLog _log, string message)
        {
            _log.Log(TraceEventType.Error, message);
        }

        public static void Critical(this IApplicationLog _log, string message)
        {
            _log.Log(TraceEventType.Critical, message);
        }
    }
}
