using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.Agent.ResourceDiscovery
{
    /// <summary>
    /// One resource discovery the server asks of the agent: the COM discoverer to create
    /// (AgentResourceDiscoveryId is its CLSID) and the resources it is to look for.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ResourceDiscovery/")]
    public class DiscoverableResources
    {
        [DataMember]
        public Guid ResourceDiscoveryId { get; set; }

        [DataMember]
        public Guid AgentResourceDiscoveryId { get; set; }

        [DataMember]
        public List<DiscoverableResource> Resources { get; set; }
    }
}
