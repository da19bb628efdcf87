/*
 * Exposes the group policy agent to WMI as a management entity under ManagementAgent.WmiNamespace,
 * using the decoupled hosting model. Enumeration returns the single static instance. Binding by
 * agentName builds a new instance with the same base arguments as the parameterless constructor.
 */
using Elderen.Agent.GroupPolicy;
using Elderen.Agent.Management;
using Elderen.Data.Contracts.Agent.ClientItems;
using System.Collections;
using System.Collections.Generic;
using System.Management.Instrumentation;

[assembly: WmiConfiguration(ManagementAgent.WmiNamespace, HostingModel = ManagementHostingModel.Decoupled)]

namespace Elderen.Agent.GroupPolicy.Management
{
    [ManagementEntity(Name = "GroupPolicyAgent", Singleton = false)]
    public class GroupPolicyManagementAgent : ManagementAgent
    {
        [ManagementEnumerator]
        public static IEnumerable EnumerateAgent()
        {
            return new List<GroupPolicyManagementAgent> { _agent };
        }

        public GroupPolicyManagementAgent()
            : base(typeof(GroupPolicyAgent), false)
        {
        }

        [ManagementBind]
        public GroupPolicyManagementAgent(string agentName) : base(typeof(GroupPolicyAgent), false)
        {
        }

        private static GroupPolicyManagementAgent _agent = new GroupPolicyManagementAgent();
    }
}
