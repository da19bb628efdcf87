using System;
using System.ServiceModel;

using Elderen.Data.Contracts.Agent;
using Elderen.Data.Contracts.Agent.Approval;
using Elderen.Parameters;

namespace Elderen.Agent.Services
{
    /// <summary>
    /// Defines the local request service.
    /// </summary>
    [ServiceContract(
        Namespace = "http://schemas.vendor.example/agent/services/",
        Name = "ILocalRequest")]
    public interface ILocalRequest
    {
        /// <summary>
        /// Determines whether this instance is registered.
        /// </summary>
        [OperationContract]
        bool IsRegistered();

        /// <summary>
        /// Gets the registration URL if the registration has been prepared.
        /// </summary>
        [OperationContract]
        string GetRegistrationUrl();

        /// <summary>
        /// Requests an approval for the specified metadata and user.
        /// </summary>
        /// <param name="approvalTypeId">The approval type ID.</param>
        /// <param name="metadata">The metadata.</param>
        /// <param name="userSid">The user SID.</param>
        [OperationContract]
        ApprovalRequest RequestApproval(Guid approvalTypeId, MetadataValueCollection metadata, string userSid);

        /// <summary>
        /// Gets the approval requests.
        /// </summary>
        /// <param name="approvalRequestIds">The approval request ids.</param>
        /// <param name="userSid">The user SID.</param>
        /// <returns>An array of <see cref="ApprovalRequest" />.</returns>
        [OperationContract]
        ApprovalRequest[] GetApprovalRequests(Guid[] approvalRequestIds, string userSid);
    }
}
