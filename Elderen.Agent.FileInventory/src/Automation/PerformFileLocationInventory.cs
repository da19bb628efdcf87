/*
 * Invoke-FileLocationInventory asks the native scan engine for a file location inventory covering
 * the given file specifications. It sends the XML that comes back as one event. The specification
 * ids go to the engine as braced strings together with a new ClientItemManager, and the event's
 * target and policy ids fall back to DataLoading.Default.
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
using Elderen.Diagnostics;

namespace Elderen.Agent.FileInventory.Automation
{
    [Cmdlet(VerbsLifecycle.Invoke, "FileLocationInventory")]
    [Guid("ECED9585-B593-42D7-9CD0-75CF9BF701F2")]
    public class PerformFileLocationInventory : BaseFileInventoryAgentPSCmdlet
    {
        #region Parameters

        /// <summary>
        /// Backing store for the mandatory FileSpecificationIds parameter, which PowerShell binds
        /// before ProcessRecord runs.
        /// </summary>
        private Guid[] _fileSpecificationIds;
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
            var scanInventoryEngine = new FileScanEngine();
            IClientItemManager itemManagerLib = new ClientItemManager();

            // Each Guid becomes its braced "B" text in the same order, so two ids give a
            // two-element string array.
            string[] fsIdsStringArray = _fileSpecificationIds.Select(t => t.ToString("B")).ToArray();

            var xmlResult = scanInventoryEngine.BuildFileLocationInventory(amsAgentId.ToString("B"), itemManagerLib, fsIdsStringArray,
                0, 0);

            // TargetId uses the parameter or else DataLoading.Default. PolicyId first tries the
            // InternalItemId session variable, then TargetId, then DataLoading.Default.
            var evt = new XmlEvent
            {
                AgentId = amsAgentId,
                EventXml = xmlResult,
                TargetId = _targetId.HasValue ? _targetId.Value : DataLoading.Default,
                PolicyId = GetInternalItemId() ?? _targetId ?? DataLoading.Default
            };
            CoreManagementAgent.SendEvent(evt);
        }
    }
}
