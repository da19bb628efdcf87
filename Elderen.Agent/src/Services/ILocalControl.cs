using System;
using System.Collections.Generic;
using System.ServiceModel;

using Elderen.Data.Contracts.Agent;
using Elderen.Data.Contracts.Agent.Approval;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.ResourceDiscovery;
using Elderen.Parameters;

namespace Elderen.Agent.Services
{
    /// <summary>
    /// Defines the primary service that can be queried locally for operations and responses.
    /// </summary>
    [ServiceContract(
        Namespace = "http://schemas.vendor.example/agent/services/",
        Name = "ILocalControl")]
    public interface ILocalControl
    {
        /// <summary>
        /// Determines whether the agent is currently registered.
        /// </summary>
        /// <returns><c>true</c> if the agent is registered, <c>false</c> otherwise.</returns>
        [OperationContract]
        bool IsRegistered();

        /// <summary>
        /// Message from the last failed registration.
        /// </summary>
        [OperationContract]
        string GetLastRegistrationFailureMessage();

        /// <summary>
        /// Gets the registration URL if the registration has been prepared.
        /// </summary>
        [OperationContract]
        string GetRegistrationUrl();

        /// <summary>
        /// Attempts to register the agent.
        /// </summary>
        /// <returns><c>true</c> if the registration is successful, <c>false</c> if the registration is in-progress.</returns>
        /// <exception cref="InvalidOperationException">Already registered.</exception>
        [OperationContract]
        bool Register();

        /// <summary>
        /// Requests the policies applicable to this agent and user.
        /// </summary>
        /// <returns>The <see cref="bool" /> representing if the applicable policies request was accepted.</returns>
        [OperationContract]
        bool RequestApplicablePolicies();

        /// <summary>
        /// Gets the policies applicable to this agent and user in the context of the account receiving that user's policies.
        /// </summary>
        /// <returns>An array of policies applicable to the current user.</returns>
        [OperationContract]
        ApplicablePolicy[] GetApplicablePolicies();

        /// <summary>
        /// Retrieves all of the client items relevant to this agent in the specified category.
        /// </summary>
        /// <param name="categoryId">The item category to limit the request to. Specify no value to retrieve all client items.</param>
        /// <returns>The security items relative to this agent in the specified category.</returns>
        [OperationContract]
        ICollection<ClientItem> RefreshClientItems(Guid? categoryId);

        /// <summary>
        /// Checks for pending task instances on the user's device.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the service was accepted.
        /// </returns>
        [OperationContract]
        bool CheckPendingTaskInstances();

        /// <summary>
        /// Gets the task instance update.
        /// </summary>
        [OperationContract]
        TaskExecutionInstanceStatus[] GetTaskInstances();

        /// <summary>
        /// Requests an approval for the specified approval request type and metadata.
        /// </summary>
        /// <param name="approvalTypeId">The approval type to access.</param>
        /// <param name="metadata">The approval metadata.</param>
        /// <returns>The approval request.</returns>
        [OperationContract]
        ApprovalRequest RequestApproval(Guid approvalTypeId, MetadataValueCollection metadata);

        /// <summary>
        /// Gets the approval requests requested by the specified IDs.
        /// </summary>
        /// <param name="approvalRequestIds">The approval request ids to retrieve information about.</param>
        /// <returns>An array of <see cref="ApprovalRequest" />.</returns>
        [OperationContract]
        ApprovalRequest[] GetApprovalRequests(Guid[] approvalRequestIds);

        /// <summary>
        /// Requests an approval request to be verified by an approver.
        /// </summary>
        /// <param name="approvalTypeId">The approval type to access.</param>
        /// <param name="metadata">The approval metadata.</param>
        /// <returns>The approval request or null if the request couldn't be offline verified.</returns>
        [OperationContract]
        ApprovalRequest RequestOfflineApproval(Guid approvalTypeId, MetadataValueCollection metadata);

        /// <summary>
        /// Gets the specified approval request waiting for verification.
        /// </summary>
        /// <param name="approvalRequestId">The approval request id.</param>
        /// <param name="verifyCode">The approval verification code.</param>
        /// <returns>The approval request that matches the specified identifier.</returns>
        [OperationContract]
        ApprovalRequest VerifyApprovalAuthCode(Guid approvalRequestId, string verifyCode);

        /// <summary>
        /// Checks for new events on the user's device.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the service was accepted.
        /// </returns>
        [OperationContract]
        bool CheckEvents();

        /// <summary>
        /// Retries requests to for new events on the user's device.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the service was accepted.
        /// </returns>
        [OperationContract]
        bool RetryEvents();

        /// <summary>
        /// Sends an event to the specified target on the user's device.
        /// </summary>
        /// <param name="messageBody">The message body.</param>
        /// <param name="targetId">The target identifier.</param>
        [OperationContract]
        void SendEvent(string messageBody, Guid targetId);

        /// <summary>
        /// Gets discoverable resources for the agent.
        /// </summary>
        /// <returns>An array of <see cref="DiscoverableResources" />.</returns>
        [OperationContract(IsOneWay = false)]
        DiscoverableResources[] GetDiscoverableResources();

        /// <summary>
        /// Finds a pending approval issued to the same user with the same Origin IP.
        /// </summary>
        /// <param name="approvalTypeId">The approval type id.</param>
        /// <param name="metadata">The approval metadata.</param>
        /// <returns>A pending approval or null if none are found.</returns>
        [OperationContract]
        ApprovalRequest GetExistingApproval(Guid approvalTypeId, MetadataValueCollection metadata);

        /// <summary>
        /// Resolves a resource based on the specified resource key.
        /// </summary>
        /// <param name="resourceTypeId">The type of resource to identify.</param>
        /// <param name="resourceTypeKeyId">The resource key for the resource type (used in matching).</param>
        /// <param name="keyValues">The values to match against.</param>
        /// <param name="matchDerivedTypes">Whether to match resources of related types as well.</param>
        /// <param name="createResource">Whether to automatically create the resource if it doesn't exist.</param>
        /// <param name="newResourceName">If a new resource is created, the name of the new resource.</param>
        /// <param name="newResourceDescription">If a new resource is created, the description of the new resource.</param>
        /// <returns>The unique identifier of the resource.</returns>
        [OperationContract]
        Guid? ResolveResource(
            Guid resourceTypeId,
            Guid resourceTypeKeyId,
            MetadataValueCollection keyValues,
            bool matchDerivedTypes,
            bool createResource,
            string newResourceName,
            string newResourceDescription);

        /// <summary>
        /// Consumes an approval with the specified metadata.
        /// </summary>
        /// <param name="approvalRequestId">The approval request unique identifier.</param>
        /// <param name="metadata">The metadata.</param>
        [OperationContract]
        void ConsumeApproval(Guid approvalRequestId, MetadataValueCollection metadata);

        /// <summary>
        /// Looks up an approval request based on the specific detection parameters.
        /// </summary>
        /// <param name="processPath">The process path.</param>
        /// <param name="processId">The process identifier.</param>
        /// <returns>The approval request Id or null.</returns>
        [OperationContract]
        Guid? LookupApprovalRequestId(string processPath, int processId);

        /// <summary>
        /// Determines whether the agent is currently registering.
        /// </summary>
        /// <returns><c>true</c> if the agent is registering, <c>false</c> otherwise.</returns>
        [OperationContract]
        bool IsRegistering();

        /// <summary>
        /// Determines whether the agent is currently getting the applicable policies.
        /// </summary>
        /// <returns><c>true</c> if the agent is getting the applicable policies, <c>false</c> otherwise.</returns>
        [OperationContract]
        bool IsGettingApplicablePolicies();

        /// <summary>
        /// Gets the last applicable policies request error.
        /// </summary>
        /// <returns>The error message.</returns>
        [OperationContract]
        string GetLastApplicablePoliciesFailureMessage();
    }
}
