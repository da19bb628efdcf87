using System;
using System.Security.Cryptography.X509Certificates;
using Elderen.Data.Contracts.Agent.Events;

namespace Elderen.Agent.Management
{
    /// <summary>
    /// The agent's identity, certificates and event channel to the management server, for
    /// components that take them as a dependency.
    /// </summary>
    public interface ICoreManagementAgent
    {
        Guid AgentId { get; }

        X509Certificate2 AgentCertificate { get; }

        X509Certificate2 ServerCertificate { get; }

        void SendEvent(BaseEvent xmlEvent);
    }
}
