/*
 * Defines two request-reply WCF contracts through which an agent fetches client items by
 * identifier and fetches item digests by category or by category and subcategory. IClientItems2
 * repeats the same three operations but adds the calling agent's identifier and, on the digest
 * queries, an optional last-modified time.
 */
using System;
using System.ServiceModel;

namespace Elderen.Data.Contracts.Agent.Services
{
    [ServiceContract(Namespace = "http://schemas.elderen.com/agent/services/", 
        Name = "IClientItems")]
    public interface IClientItems
    {
        /// <summary>
        /// Each Action and ReplyAction is given explicitly and embeds the contract name, so
        /// renaming the C# method does not change the message it answers.
        /// </summary>
        [OperationContract(IsOneWay = false,
            Action = "http://schemas.elderen.com/agent/services/IClientItems/GetClientItems",
            ReplyAction = "http://schemas.elderen.com/agent/services/IClientItems/GetClientItemsResponse")]
        Elderen.Data.Contracts.Agent.ClientItems.ClientItem [] GetClientItems(Guid [] clientItemIds);

        /// <summary>
        /// Returns digests (item identifier and hash) only; full items are then requested through
        /// GetClientItems.
        /// </summary>
        [OperationContract(IsOneWay = false,
            Action = "http://schemas.elderen.com/agent/services/IClientItems/GetClientItemDigestsByCategory",
            ReplyAction = "http://schemas.elderen.com/agent/services/IClientItems/GetClientItemDigestsByCategoryResponse")]
        Elderen.Data.Contracts.Agent.ClientItems.ClientItemDigest [] GetClientItemDigestsByCategory(Guid categoryId);

        [OperationContract(IsOneWay = false,
            Action = "http://schemas.elderen.com/agent/services/IClientItems/GetClientItemDigestsBySubCategory",
            ReplyAction = "http://schemas.elderen.com/agent/services/IClientItems/GetClientItemDigestsBySubCategoryResponse")]
        Elderen.Data.Contracts.Agent.ClientItems.ClientItemDigest[] GetClientItemDigestsBySubCategory (Guid categoryId, Guid subCategoryId);

    }

    [ServiceContract(Namespace = "http://schemas.elderen.com/agent/services/",
        Name = "IClientItems2")]
    public interface IClientItems2
    {
        /// <summary>
        /// Its action URIs use IClientItems2, keeping them distinct from the IClientItems
        /// operations of the same name.
        /// </summary>
        [OperationContract(IsOneWay = false,
            Action = "http://schemas.elderen.com/agent/services/IClientItems2/GetClientItems",
            ReplyAction = "http://schemas.elderen.com/agent/services/IClientItems2/GetClientItemsResponse")]
        Elderen.Data.Contracts.Agent.ClientItems.ClientItem[] GetClientItems(Guid agentId,Guid[] clientItemIds);

        /// <summary>
        /// lastModified is nullable, so a caller can send it without a value.
        /// </summary>
        [OperationContract(IsOneWay = false,
            Action = "http://schemas.elderen.com/agent/services/IClientItems2/GetClientItemDigestsByCategory",
            ReplyAction = "http://schemas.elderen.com/agent/services/IClientItems2/GetClientItemDigestsByCategoryResponse")]
        Elderen.Data.Contracts.Agent.ClientItems.ClientItemDigest[] GetClientItemDigestsByCategory(Guid agentId, Guid categoryId, DateTimeOffset? lastModified);

        [OperationContract(IsOneWay = false,
            Action = "http://schemas.elderen.com/agent/services/IClientItems2/GetClientItemDigestsBySubCategory",
            ReplyAction = "http://schemas.elderen.com/agent/services/IClientItems2/GetClientItemDigestsBySubCategoryResponse")]
        Elderen.Data.Contracts.Agent.ClientItems.ClientItemDigest[] GetClientItemDigestsBySubCategory(Guid agentId, Guid categoryId, Guid subCategoryId, DateTimeOffset? lastModified);

    }
}
