/*
 * Exposes the event and process databases behind IAcsPendingEventsProvider, forwarding each call
 * unchanged and discarding the row counts the databases return.
 */
using Elderen.Agent.ApplicationControl.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Elderen.Agent.ApplicationControl
{
    /// <summary>
    /// MEF exports this class under the interface, so importers receive it through composition,
    /// which relies on the parameterless constructor below.
    /// </summary>
    [Export(typeof(IAcsPendingEventsProvider))]
    public sealed class AcsPendingEventsProvider : IAcsPendingEventsProvider
    {
        private readonly AcsEventDatabase _db;
        private readonly AcsProcessDatabase _dbp;

        /// <summary>
        /// Both databases are resolved once here; the event database opens no connection until a
        /// method runs.
        /// </summary>
        public AcsPendingEventsProvider()
        {
            _db = AcsEventDatabase.GetDatabase();
            _dbp = AcsProcessDatabase.GetDatabase();
        }

        public void ClearEventsToReport(Guid eventId)
        {
            _db.ClearEventsToReport(eventId);
        }

        public void ClearProcessEventsToReport(Guid eventId)
        {
            _dbp.ClearEventsToReport(eventId);
        }

        public void DeleteEventsToReport(Guid eventId)
        {
            _db.DeleteEventsToReport(eventId);
        }

        public void DeleteProcessEventsToReport(Guid eventId)
        {
            _dbp.DeleteEventsToReport(eventId);
        }

        public IEnumerable<ACEventInternal> GetEventsToReport(Guid eventId)
        {
            return _db.GetEventsToReport(eventId);
        }

        public IEnumerable<ACJustificationInternal> GetJustificationsToReport(Guid eventId)
        {
            return _db.GetJustificationsToReport(eventId);
        }

        public IEnumerable<ACProcessMeteringInternal> GetProcessEventsToReport(Guid eventId)
        {
            return _dbp.GetEventsToReport(eventId);
        }
    }
}
