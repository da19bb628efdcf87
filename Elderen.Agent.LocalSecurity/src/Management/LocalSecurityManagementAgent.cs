/*
 * Publishes the local security agent as a WMI provider class named LocalSecurityAgent. The
 * provider uses the decoupled hosting model in the namespace given by
 * ManagementAgent.WmiNamespace. Enumeration returns one static instance.
 */
using System.Collections;
using System.Collections.Generic;
using System.Management.Instrumentation;
using Elderen.Agent.Management;

[assembly: WmiConfiguration(ManagementAgent.WmiNamespace, HostingModel = ManagementHostingModel.Decoupled)]

namespace Elderen.Agent.LocalSecurity.Management
{
    [ManagementEntity(Name = "LocalSecurityAgent", Singleton = false)]
    public class LocalSecurityManagementAgent : ManagementAgent
    {
        public LocalSecurityManagementAgent() : base(typeof (LocalSecurityAgent), false) { }

        /// <summary>
        /// Created once when the type loads; every enumeration hands back this same object.
        /// </summary>
        private static LocalSecurityManagementAgent _agent = new LocalSecurityManagementAgent();

        [ManagementEnumerator]
        public static IEnumerable EnumerateAgent()
        {
            return new List<LocalSecurityManagementAgent> { _agent };
        }

        /// <summary>
        /// WMI binding builds a fresh instance, and the agentName key it receives is not used.
        /// </summary>
        [ManagementBind]
        public LocalSecurityManagementAgent(string agentName) : base(typeof(LocalSecurityAgent), false) {}

        [ManagementTask]
        public void DoSomething() { }
    }
}
