using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace Elderen.Diagnostics
{
    /// <summary>
    /// One message written through <see cref="Logger"/>; the message text is only formatted when
    /// <see cref="FormattedMessage"/> is read.
    /// </summary>
    public class LogEntry
    {
        public TraceEventType Severity { get; set; }

        public int EventId { get; set; }

        public string Category { get; set; }

        /// <summary>
        /// The message, or a composite format string when <see cref="Arguments"/> are given.
        /// </summary>
        public string Message { get; set; }

        public object[] Arguments { get; set; }

        public Exception Exception { get; set; }

        public IDictionary<string, object> Properties { get; set; }

        /// <summary>
        /// The message with its arguments filled in, followed by the properties and the exception.
        /// A format string that does not match its arguments is given unformatted.
        /// </summary>
        public string FormattedMessage
        {
            get
            {
                string message = Message ?? string.Empty;
                if (Arguments != null && Arguments.Length > 0)
                {
                    try
                    {
                        message = string.Format(CultureInfo.InvariantCulture, message, Arguments);
                    }
                    catch (FormatException)
                    {
                        message = message + " [" + string.Join(", ", Arguments) + "]";
                    }
                }
                if (Properties != null && Properties.Count > 0)
                {
                    message += " {" + string.Join(", ", Properties.Select(p => p.Key + "=" + p.Value)) + "}";
                }
                if (Exception != null)
                {
                    try
                    {
                        message += Environment.NewLine + Exception;
                    }
                    catch (TypeLoadException)
                    {
                        // Mono cannot format a stack trace through a method whose type carries an
                        // attribute it lacks (System.Management.Instrumentation); the type and message remain.
                        message += Environment.NewLine + Exception.GetType().FullName + ": " + Exception.Message;
                    }
                }
                return message;
            }
        }
    }
}
