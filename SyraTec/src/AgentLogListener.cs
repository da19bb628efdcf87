using System;
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace SyraTec
{
    /// <summary>
    /// Trace listener that sends messages to the event log (for local logging).
    /// </summary>
    public class AgentLogListener : CustomTraceListener
    {
        /// <summary>
        /// The event log to use.
        /// </summary>
        private EventLog _eventLog;

        /// <summary>
        /// Entry point to logger.
        /// </summary>
        /// <param name="eventCache">The event cache.</param>
        /// <param name="source">The source.</param>
        /// <param name="eventType">Type of the event.</param>
        /// <param name="id">The id.</param>
        /// <param name="data">The data.</param>
        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            // Skip logging activity events -- will only log event if EntLib thinks we should
            EventLogEntryType? entryType = ToEventLogEntryType(eventType);

            // Activity events (Start, Stop, Suspend, Resume, Transfer) map to null and are never
            // written.
            if (!entryType.HasValue)
            {
                return;
            }

            // Data that is not a LogEntry is ignored, even for a loggable event type.
            LogEntry entry = data as LogEntry;

            if (entry != null)
            {
                string message = entry.Message;

                // The log is opened lazily, on the first LogEntry that passes the type filter, not
                // in a constructor.
                if (_eventLog == null)
                {
                    TryOpenEventLog();
                }

                InternalWriteMessage(message, entryType.Value);
            }
        }

        /// <summary>
        /// calls InternalWriteMessage
        /// </summary>
        /// <param name="message">The message to write.</param>
        public override void Write(string message)
        {
            // This path never opens the log itself. It writes only after TraceData has opened one.
            InternalWriteMessage(message, EventLogEntryType.Information);
        }

        /// <summary>
        /// calls Write
        /// </summary>
        /// <param name="message">The message to write.</param>
        public override void WriteLine(string message)
        {
            Write(message);
        }

        /// <summary>
        /// disposes this object and related resources
        /// </summary>
        /// <param name="disposing">The disposing.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _eventLog != null)
            {
                _eventLog.Dispose();
                // Clearing the field means a later TraceData call would open a new EventLog
                // instead of using the disposed one.
                _eventLog = null;
            }
        }

        /// <summary>
        /// Internals the write message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="entryType">Type of the entry.</param>
        private void InternalWriteMessage(string message, EventLogEntryType entryType)
        {
            try
            {
                // The null-conditional call skips the write while no log is open, so messages are
                // dropped, not queued, until a log exists.
                _eventLog?.WriteEntry(message, entryType);
            }
            catch (Exception)
            {
                // eat any exceptions silently -- we can't do anything about it anyway
                return;
            }
        }

        /// <summary>
        /// Tries the open event log.
        /// </summary>
        private void TryOpenEventLog()
        {
            // The log is bound only if it already exists. Otherwise _eventLog stays null and every
            // later filtered entry checks again.
            if (EventLog.Exists("Elderen"))
            {
                _eventLog =  new EventLog("Elderen") {Source = "Remove Programs Utility"};
            }
        }

        /// <summary>
        /// Tos the EventLogEntryType.
        /// </summary>
        /// <param name="eventType">Type of the event.</param>
        /// <returns>returns EntryType</returns>
        private static EventLogEntryType? ToEventLogEntryType(TraceEventType eventType)
        {
            switch (eventType)
            {
                // The event log has no critical level, so Critical is recorded as Error.
                case TraceEventType.Critical:
                case TraceEventType.Error:
                    return EventLogEntryType.Error;
                case TraceEventType.Warning:
                    return EventLogEntryType.Warning;
                case TraceEventType.Information:
                // Verbose has no separate level either and is recorded as Information.
                case TraceEventType.Verbose:
                    return EventLogEntryType.Information;
                default:
                    return null;
            }
        }

    }
}
