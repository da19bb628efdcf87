using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Elderen.Diagnostics
{
    /// <summary>
    /// The static log every part writes to. Entries go to <see cref="Writer"/> when one is set
    /// (for example a <see cref="ClientProfileLogger"/>), otherwise to <see cref="System.Diagnostics.Trace"/>.
    /// Logging never throws into the caller.
    /// </summary>
    public static class Logger
    {
        public static ILogger Writer { get; set; }

        public static void Info(string format, params object[] args)
        {
            Write(TraceEventType.Information, format, args, null);
        }

        public static void Warning(string format, params object[] args)
        {
            Write(TraceEventType.Warning, format, args, null);
        }

        public static void Error(string format, params object[] args)
        {
            Write(TraceEventType.Error, format, args, null);
        }

        public static void Verbose(string format, params object[] args)
        {
            Write(TraceEventType.Verbose, format, args, null);
        }

        /// <summary>
        /// TraceEventType has no finer level than Verbose, so trace messages are written as Verbose.
        /// </summary>
        public static void Trace(string format, params object[] args)
        {
            Write(TraceEventType.Verbose, format, args, null);
        }

        /// <summary>
        /// Writes the message as it is, never as a format string.
        /// </summary>
        public static void Log(TraceEventType severity, string message)
        {
            Write(severity, message, null, null);
        }

        public static void Log(TraceEventType severity, string format, params object[] args)
        {
            Write(severity, format, args, null);
        }

        public static void Exception(Exception ex, string format, params object[] args)
        {
            Write(TraceEventType.Error, format, args, ex);
        }

        public static void Exception(Exception ex, TraceEventType severity, string format, params object[] args)
        {
            Write(severity, format, args, ex);
        }

        public static void Write(TraceEventType severity, string message, string category, int? eventId, Exception exception, string title, IDictionary<string, object> properties)
        {
            Write(new LogEntry
            {
                Severity = severity,
                Message = message,
                Category = category,
                EventId = eventId ?? 0,
                Exception = exception,
                Properties = properties == null ? null : new Dictionary<string, object>(properties),
            });
        }

        private static void Write(TraceEventType severity, string format, object[] args, Exception exception)
        {
            Write(new LogEntry { Severity = severity, Message = format, Arguments = args, Exception = exception });
        }

        public static void Write(LogEntry logEntry)
        {
            try
            {
                var writer = Writer;
                if (writer != null)
                {
                    writer.Write(logEntry);
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine(logEntry.FormattedMessage, logEntry.Category ?? logEntry.Severity.ToString());
                }
            }
            catch (System.Exception)
            {
                // Logging never throws into the caller.
            }
        }
    }
}
