using System;
using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.Agent.ResourceDiscovery
{
    /// <summary>
    /// A resource to discover; DiscoveryXml is the element handed to the discoverer.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ResourceDiscovery/")]
    public class DiscoverableResource
    {
        [DataMember]
        public Guid ResourceId { get; set; }

        [DataMember]
        public string DiscoveryXml { get; set; }
    }
}
