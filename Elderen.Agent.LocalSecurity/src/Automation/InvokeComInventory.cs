/*
 * Invoke-ComInventory cmdlet that builds a COM inventory report for the local machine and sends it
 * to the server as an XmlEvent. ProcessRecord gets the agent id from CoreManagementAgent, asks a
 * new LocalSecurityAgentClass for the inventory XML, tags the event with target and policy ids,
 * and sends it. The inherited static constructor has already initialised the agent.
 */
using System;
using System.Management.Automation;
using Elderen.Agent.LocalSecurity.Interop;
using Elderen.Agent.Management;
using Elderen.Data.Contracts.Agent.Constants;
using Elderen.Data.Contracts.Agent.Events;

namespace Elderen.Agent.LocalSecurity.Automation
{
    [Cmdlet("Invoke", "ComInventory")]
    public class InvokeComInventory : BaseLocalSecurityAgentPSCmdlet
    {
        private Guid? _targetId;
        [Parameter(Position = 1, Mandatory = false, ParameterSetName = "Default")]
        public Guid? TargetId
        {
            get { return _targetId; }
            set { _targetId = value; }
        }

        private string _baseUrl;
        [Parameter(Mandatory = false, Position = 7)]
        public string ServerEndpoint
        {
            get { return _baseUrl; }
            set { _baseUrl = value; }
        }

        protected override void ProcessRecord()
        {
            if (_baseUrl == null)
            {
                CoreManagementAgent.GetAmsBaseAgentUrl();
            }

            var agentId = CoreManagementAgent.GetAmsAgentId();
            var agent = new LocalSecurityAgentClass();
            // The "B" format passes the agent id as a GUID string wrapped in braces.
            var response = agent.BuildComInventory(agentId.ToString("B"));
            var evt = new XmlEvent
            {
                AgentId = agentId,
                EventXml = response,
                TargetId = _targetId ?? DataLoading.Default
            };
            var internalId = GetInternalItemId();
            // The policy id prefers the session's InternalItemId, then TargetId, then
            // DataLoading.Default, so with neither set both ids end up as DataLoading.Default.
            evt.PolicyId = internalId ?? _targetId ?? DataLoading.Default;

            CoreManagementAgent.SendEvent(evt);
        }
    }
}
