/*
 * Static entry points that open a new ClientItems2Client for every call. Each one looks up the AMS
 * agent id, sends the request with it, and disposes the client before returning the result.
 */
using System;

using Elderen.Agent.Management;
using Elderen.Data.Contracts.Agent;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Agent.Services.ClientItems
{
    public class ClientItemsProxy
    {
        public static ClientItem[] GetClientItems(Guid[] clientItemIds)
        {
            // The client is created per call, so the transport choice and certificate are read
            // again on every request. The using block closes the client after the result is
            // returned.
            using (var client = ClientItems2Client.CreateClient())
            {
                var agentId = CoreManagementAgent.GetAmsAgentId();
                return client.GetClientItems(agentId, clientItemIds);
            }
        }

        /// <summary>
        /// When lastModified is left null, the server gets no modification cutoff.
        /// </summary>
        public static ClientItemDigest[] GetClientItemDigestsByCategory(Guid categoryId,
            DateTimeOffset? lastModified = null)
        {
            using (var client = ClientItems2Client.CreateClient())
            {
                var agentId = CoreManagementAgent.GetAmsAgentId();
                return client.GetClientItemDigestsByCategory(agentId, categoryId, lastModified);
            }
        }

        public static ClientItemDigest[] GetClientItemDigestsBySubCategory(Guid categoryId, Guid subCategoryId,
            DateTimeOffset? lastModified = null)
        {
            using (var client = ClientItems2Client.CreateClient())
            {
                var agentId = CoreManagementAgent.GetAmsAgentId();
                return client.GetClientItemDigestsBySubCategory(agentId, categoryId, subCategoryId, lastModified);
            }
        }
    }
}
