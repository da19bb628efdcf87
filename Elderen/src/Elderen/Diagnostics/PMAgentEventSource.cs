/*
 * Defines the event source named PMAgent with five events, one per severity from Critical down to
 * Verbose. All five use the Admin channel and the same four string fields. EtwLogger writes
 * through the shared Log instance.
 */
using System;
using System.Diagnostics.Tracing;

namespace Elderen.Diagnostics
{
    [EventSource(Name = "PMAgent", Guid = "CED710FF-65D1-5048-A239-17FA22987434")]
    sealed class PMAgentEventSource : EventSource
    {
        /// <summary>
        /// Single instance for the process; EtwLoggerProvider checks its ConstructionException
        /// before enabling loggers.
        /// </summary>
        public static readonly PMAgentEventSource Log = new PMAgentEventSource();

        public static class Channels
        {
            public const EventChannel Operational = EventChannel.Admin;
        }


        [Event(1, Level = EventLevel.Critical, Channel = EventChannel.Admin, Message = "{0}")]
        public void Critical(string message, string source, string module, string exe)
        {
            // IsEnabled skips building the payload array when no session or listener is enabled.
            // Null arguments become empty strings so each field is a non-null string, and the
            // first WriteEvent argument matches the id in the Event attribute.
            if (IsEnabled())
            {
                WriteEvent(1, new object[] { message ?? "", source ?? "", module ?? "", exe ?? "" });
            }
        }

        [Event(2, Level = EventLevel.Error, Channel = EventChannel.Admin, Message = "{0}")]
        public void Error(string message, string source, string module, string exe)
        {
            if (IsEnabled())
            {
                WriteEvent(2, new object[] { message ?? "", source ?? "", module ?? "", exe ?? "" });
            }
        }

        [Event(3, Level = EventLevel.Warning, Channel = EventChannel.Admin, Message = "{0}")]
        public void Warning(string message, string source, string module, string exe)
        {
            if (IsEnabled())
            {
                WriteEvent(3, new object[] { message ?? "", source ?? "", module ?? "", exe ?? "" });
            }
        }

        [Event(4, Level = EventLevel.Informational, Channel = EventChannel.Admin, Message = "{0}")]
        public void Informational(string message, string source, string module, string exe)
        {
            if (IsEnabled())
            {
                WriteEvent(4, new object[] { message ?? "", source ?? "", module ?? "", exe ?? "" });
            }
        }

        [Event(5, Level = EventLevel.Verbose, Channel = EventChannel.Admin, Message = "{0}")]
        public void Verbose(string message, string source, string module, string exe)
        {
            if (IsEnabled())
            {
                WriteEvent(5, new object[] { message ?? "", source ?? "", module ?? "", exe ?? "" });
            }
        }
    }


}
