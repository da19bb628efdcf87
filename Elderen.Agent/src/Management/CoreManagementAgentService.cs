/*
 * Exposes CoreManagementAgent's static identity, certificates and event sending as an exported
 * ICoreManagementAgent instance, so MEF-composed components can take the interface as a
 * dependency. Nothing is cached: each property read or SendEvent call goes straight to the
 * matching static member.
 */
using System;
using System.ComponentModel.Composition;
using System.Security.Cryptography.X509Certificates;
using Elderen.Data.Contracts.Agent.Events;

namespace Elderen.Agent.Management
{
    /// <summary>
    /// ICoreManagementAgent over the static members of CoreManagementAgent.
    /// </summary>
    [Export(typeof(ICoreManagementAgent))]
    public sealed class CoreManagementAgentService : ICoreManagementAgent
    {
        public Guid AgentId => CoreManagementAgent.GetAmsAgentId();

        public X509Certificate2 AgentCertificate => CoreManagementAgent.GetCertificate();

        public X509Certificate2 ServerCertificate => CoreManagementAgent.ServerCertificate;

        public void SendEvent(BaseEvent xmlEvent)
        {
            CoreManagementAgent.SendEvent(xmlEvent);
        }
    }
}
