/*
 * Exposes Invoke-LocalUserGroupInventory, which builds the local user inventory XML through
 * LocalSecurityAgentClass for the current agent id. It sends that XML as an XmlEvent through
 * CoreManagementAgent.
 */
using System;

#region Elderen
using Elderen.Agent.LocalSecurity.Interop;
#endregion

#region Elderen
using Elderen.Agent.Management;
using Elderen.Data.Contracts.Agent.Constants;
using Elderen.Data.Contracts.Agent.Events;
#endregion Elderen

using System.Management.Automation;

namespace Elderen.Agent.LocalSecurity.Automation
{
    [Cmdlet("Invoke", "LocalUserGroupInventory")]
    public class SendLocalUserGroupInventory : BaseLocalSecurityAgentPSCmdlet
    {
        #region Cmdlet Parameters

        private Guid? _targetId;
        private string _baseUrl;

        [Parameter(ParameterSetName = "Default", Position = 6, Mandatory = false)]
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
        
        #endregion Cmdlet Parameters

        protected override void ProcessRecord()
        {
            if (_baseUrl == null)
            {
                CoreManagementAgent.GetAmsBaseAgentUrl();
            }

            var amsAgentId = CoreManagementAgent.GetAmsAgentId();
            var agent = new LocalSecurityAgentClass();

            var inventory = agent.BuildLocalUserInventory(amsAgentId.ToString("B"));
            // TargetId falls back to DataLoading.Default. PolicyId prefers the internal item id,
            // then the target id, then the default: with no internal id and TargetId T, both
            // fields become T.
            var evt = new XmlEvent
                      {
                          AgentId = amsAgentId,
                          EventXml = inventory,
                          TargetId = _targetId ?? DataLoading.Default,
                          PolicyId = GetInternalItemId() ?? _targetId ?? DataLoading.Default
                      };

            CoreManagementAgent.SendEvent(evt);
        }
    }
}
