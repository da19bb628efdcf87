/*
 * Logs the policy id of each event it is given and passes the event to the database object
 * returned by AcsEventDatabase.GetDatabase(). It has no state besides the log. It is exported
 * under the IEventProcessorHandler contract with a fixed name, so a resolver that collects every
 * handler of that contract can pick it up.
 */
using Elderen.Agent.ApplicationControl.Interop;
using System;
using System.ComponentModel.Composition;
using Zendedex.Logging;

namespace Elderen.Agent.ApplicationControl.Services
{
    [Export(ExportName, typeof(IEventProcessorHandler))]
    public sealed class AcsDatabaseEventProcessorHandler : IEventProcessorHandler
    {
        #region Export

        public const string ExportName = "AcsDatabaseEventProcessorHandler";

        #endregion

        #region IEventProcessorHandler

        public string Name => ExportName;

        #endregion

        private readonly IApplicationLog _log;

        public AcsDatabaseEventProcessorHandler(IApplicationLog log)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        public void ProcessEvent(EventProperties evt)
        {
            // The doubled braces in the interpolated string print literal braces around the id,
            // giving text such as "policy {…}".
            _log.Info($"Queueing audit/feedback event for policy {{{evt.PolicyId}}} in ACS database.");

            AcsEventDatabase.GetDatabase().AddEvent(evt);
        }
    }
}
