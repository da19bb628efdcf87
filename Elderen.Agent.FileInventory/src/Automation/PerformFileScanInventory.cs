/*
 * Invoke-FileScanInventory runs a native file scan for the given file and reporting
 * specifications. Each XML document the engine returns is sent as its own event. Both id lists
 * reach the engine as braced strings together with a new ClientItemManager, and every event
 * carries the same agent and target ids.
 */
using System;
using System.Linq;
using System.Management.Automation;
using System.Runtime.InteropServices;

using Elderen.Agent.ClientItems;
using Elderen.Agent.FileInventory.Interop;
using Elderen.Agent.Management;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.Constants;
using Elderen.Data.Contracts.Agent.Events;

namespace Elderen.Agent.FileInventory.Automation
{
    [Cmdlet(VerbsLifecycle.Invoke, "FileScanInventory")]
    [Guid("6efc9293-28cf-4bab-880a-59cdf9aa7812")]
    public class PerformFileScanInventory : BaseFileInventoryAgentPSCmdlet
    {
        #region Parameters

        private Guid[] _fileSpecificationIds;
        /// <summary>
        /// Backing store for the mandatory second positional parameter; it is converted and passed
        /// to the engine next to the file specification ids.
        /// </summary>
        private Guid[] _reportingSpecificationIds;
        private Guid? _targetId;
        private string _baseUrl;

        [Parameter(
            Position = 0,
            Mandatory = true)]
        public Guid[] FileSpecificationIds
        {
            get { return _fileSpecificationIds; }
            set { _fileSpecificationIds = value; }
        }

        [Parameter(
            Position = 1,
            Mandatory = true)]
        public Guid[] ReportingSpecificationIds
        {
            get { return _reportingSpecificationIds; }
            set { _reportingSpecificationIds = value; }
        }

        [Parameter(
            Position = 2,
            Mandatory = false,
            ParameterSetName = "Default")]
        public Guid? TargetId
        {
            get { return _targetId; }
            set { _targetId = value; }
        }

        [Parameter(Position = 7, Mandatory = false)]
        public string ServerEndpoint
        {
            get { return _baseUrl; }
            set { _baseUrl = value; }
        }

        #endregion

        protected override void ProcessRecord()
        {
            if (_baseUrl == null)
            {
                CoreManagementAgent.GetAmsBaseAgentUrl();
            }

            var amsAgentId = CoreManagementAgent.GetAmsAgentId();

            FileScanEngine scanInventoryEngine = new FileScanEngine();

            IClientItemManager itemManagerLib = new ClientItemManager();

            // Both arrays keep the input order. For example, two file specifications and one
            // reporting specification give string arrays of length 2 and 1.
            string[] fsIdsStringArray = _fileSpecificationIds.Select(t => t.ToString("B")).ToArray();
            string[] rsIdsStringArray = _reportingSpecificationIds.Select(t => t.ToString("B")).ToArray();

            var xmlResult = scanInventoryEngine.BuildFileScanInventories(amsAgentId.ToString("B"), itemManagerLib, fsIdsStringArray,
                rsIdsStringArray, 0, 0);

            // A null result sends nothing. Otherwise one event is sent for each returned XML
            // string, so an empty collection also sends nothing.
            if (xmlResult != null)
            {
                foreach (var result in xmlResult)
                {
                    // GetInternalItemId runs again for each event, so the session variable is read
                    // once per result.
                    var evt = new XmlEvent
                    {
                        AgentId = amsAgentId,
                        EventXml = result,
                        TargetId = _targetId.HasValue ? _targetId.Value : DataLoading.Default,
                        PolicyId = GetInternalItemId() ?? _targetId ?? DataLoading.Default
                    };
                    CoreManagementAgent.SendEvent(evt);
                }
            }
        }
    }
}
