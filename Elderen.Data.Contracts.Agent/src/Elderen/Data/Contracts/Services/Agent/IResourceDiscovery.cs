/*
 * Request-reply WCF contract that returns the resources an agent can discover, given the agent's
 * identifier.
 */
using Elderen.Data.Contracts.Agent.ResourceDiscovery;
using System;
using System.ServiceModel;

namespace Elderen.Data.Contracts.Services.Agent
{
    [ServiceContract(Namespace = "http://schemas.elderen.com/agent/services/",
        Name = "IResourceDiscovery")]
    public interface IResourceDiscovery
    {
        /// <summary>
        /// IsOneWay = false means the caller waits for the array in the reply.
        /// </summary>
        [OperationContract(IsOneWay = false)]
        DiscoverableResources[] GetDiscoverableResources(Guid agentId);
    }
}
