/*
 * Contract for reading, deleting and clearing pending events, justifications and process metering
 * records, with every call scoped by an event ID Guid.
 */
using System;
using System.Collections.Generic;
using Elderen.Agent.ApplicationControl.Models;

namespace Elderen.Agent.ApplicationControl
{
    public interface IAcsPendingEventsProvider
    {
        IEnumerable<ACEventInternal> GetEventsToReport(Guid eventId);
        IEnumerable<ACJustificationInternal> GetJustificationsToReport(Guid eventId);
        void DeleteEventsToReport(Guid eventId);
        void ClearEventsToReport(Guid eventId);
        IEnumerable<ACProcessMeteringInternal> GetProcessEventsToReport(Guid eventId);
        void DeleteProcessEventsToReport(Guid eventId);
        void ClearProcessEventsToReport(Guid eventId);
    }
}
