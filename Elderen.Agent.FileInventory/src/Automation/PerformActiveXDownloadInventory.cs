/*
 * Invoke-ActiveXDownloadInventory builds an XML inventory of ActiveX downloads for this agent
 * through the native scan engine. It sends that XML to the management agent as one event. When
 * TargetId is not given, the event's target falls back to DataLoading.Default.
 */
using System;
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
    [Cmdlet(VerbsLifecycle.Invoke, "ActiveXDownloadInventory")]
    [Guid("7bc7d1e2-0ba2-4aec-a1c1-4a532781d381")]
    public class PerformActiveXDownloadInventory : BaseFileInventoryAgentPSCmdlet
    {
        string _baseUrl;

        Guid? _targetId;

        [Parameter(Position = 7, Mandatory = false)]
        public string ServerEndpoint
        {
            get { return _baseUrl; }
            set { _baseUrl = value; }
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

        protected override void ProcessRecord()
        {
            if (_baseUrl == null)
            {
                CoreManagementAgent.GetAmsBaseAgentUrl();
            }

            var amsAgentId = CoreManagementAgent.GetAmsAgentId();

            FileScanEngine scanInventoryEngine = new FileScanEngine();

            IClientItemManager itemManagerLib = new ClientItemManager();

            // The engine receives the agent id as text in the "B" format: 32 hex digits in
            // hyphenated groups, enclosed in braces.
            var xmlResult = scanInventoryEngine.BuildActivexDownloadInventory(amsAgentId.ToString("B"));

            // PolicyId first tries the InternalItemId session variable, then TargetId, then
            // DataLoading.Default. With neither set, both ids are DataLoading.Default.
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
