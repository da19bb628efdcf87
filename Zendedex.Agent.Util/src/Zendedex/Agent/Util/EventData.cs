/*
 * Mutable record of one logged event; TimeGenerated is nullable, so a record may carry no
 * timestamp.
 */
using System;

namespace Zendedex.Agent.Util
{
    public class EventData
    {
        public long EventId;
        public string Module;
        public string Source;
        public string EntryType;
        public string LogMessage;
        public DateTime? TimeGenerated;
    }
}
