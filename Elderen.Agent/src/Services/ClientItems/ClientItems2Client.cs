/*
 * WCF client for the IClientItems2 contract. CreateClient picks the transport from the AMS base
 * URL. Internet-client URLs get a relay client whose address is built from a generated GUID and
 * the contract name. Other URLs get a standard client at ClientItems2.svc under the separate agent
 * URL, authenticated with the agent certificate and checked by AmsServerCertValidator. The
 * contract methods pass each call straight to Channel.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

using Elderen.Agent.Management;
using Elderen.Data.Contracts.Agent;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.Services;
using Elderen.ServiceModel;
using Elderen.Utils;

namespace Elderen.Agent.Services.ClientItems
{
    public class ClientItems2Client : ClientBase<IClientItems2>, IClientItems2
    {
        public static ClientItems2Client CreateClient()
        {
            var baseUri = new Uri(CoreManagementAgent.GetAmsBaseUrl());
            // Only the general AMS base URL decides the transport. The standard path then switches
            // to a different URL, the agent URL.
            if (CoreManagementAgent.IsInternetClientUri(baseUri))
            {
                return CreateRelayClient(baseUri);
            }

            return CreateStandardClient(new Uri(CoreManagementAgent.GetAmsBaseAgentUrl()));
        }

        private static ClientItems2Client CreateStandardClient(Uri baseUri)
        {
            var amsServicesAddress = new Uri(baseUri, "ClientItems2.svc");
            var userCert = CoreManagementAgent.GetCertificate();
            return ClientBaseFactory.CreateClient<ClientItems2Client, IClientItems2>(amsServicesAddress, userCert,
                false, new AmsServerCertValidator(), null, null, false);
        }

        private static ClientItems2Client CreateRelayClient(Uri baseUri)
        {
            // Both arguments are constants. The value is used only to build the relay address, not
            // as the AMS agent id that the contract calls send.
            var agentId = GuidGenerator.Create(GuidGenerator.DnsNamespace,
                "http://schemas.elderen.com/agent/services/");
            // The relay address has the form "<guid>:IClientItems2/", resolved against the base
            // URI.
            var amsServicesAddress = new Uri(baseUri, $"{agentId}:{"IClientItems2"}/");
            var userCert = CoreManagementAgent.GetCertificate();
            return ClientBaseFactory.CreateRelayClient<ClientItems2Client, IClientItems2>(amsServicesAddress, userCert, null);
        }

        public ClientItems2Client()
        {
        }

        public ClientItems2Client(string endpointConfigurationName) : base(endpointConfigurationName)
        {
        }

        public ClientItems2Client(string endpointConfigurationName, string remoteAddress) : base(
            endpointConfigurationName, remoteAddress)
        {
        }

        public ClientItems2Client(string endpointConfigurationName, EndpointAddress remoteAddress) : base(
            endpointConfigurationName, remoteAddress)
        {
        }

        public ClientItems2Client(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// Each call is a remote operation on the current channel. A null lastModified in the
        /// digest calls is passed through unchanged.
        /// </summary>
        public ClientItem[] GetClientItems(Guid agentId, Guid[] clientItemIds)
        {
            return Channel.GetClientItems(agentId, clientItemIds);
        }

        public ClientItemDigest[] GetClientItemDigestsByCategory(Guid agentId, Guid categoryId,
            DateTimeOffset? lastModified)
        {
            return Channel.GetClientItemDigestsByCategory(agentId, categoryId, lastModified);
        }

        public ClientItemDigest[] GetClientItemDigestsBySubCategory(Guid agentId, Guid categoryId, Guid subCategoryId,
            DateTimeOffset? lastModified)
        {
            return Channel.GetClientItemDigestsBySubCategory(agentId, categoryId, subCategoryId,
                lastModified);
        }
    }
}
