using System;
using System.ServiceModel;
using System.Xml.Serialization;
using Elderen.Data.Contracts.Agent.Approval;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.ResourceDiscovery;
using Elderen.Parameters;
using Elderen.Serialization;
using Elderen.Data.Contracts.Agent.Events;
using Zendedex.Data.Contracts.Agent.Security;

namespace Elderen.Data.Contracts.Agent.Services
{
    /// <summary>
    /// Every operation is one-way, so results reach the agent only through IAgentDuplex calls, and
    /// the binding must support duplex.
    /// </summary>
    [ServiceContract(Namespace = "http://schemas.elderen.com/agent/services/",
        Name = "IAgentRegistration", CallbackContract = typeof(IAgentDuplex))]
    public interface IAgentRegistration
    {
        /// <summary>
        /// This is a duplex contract. This means that the service can send messages to the client after the contract is established.
        /// The client registers it's intentions to be part of the duplex conversation prior to connecting.  This registration will 
        /// be removed when the client disconnects or times out.
        /// 
        /// The following operations are implemented on the client:
        /// * OnRegistered - success
        /// * OnBadRegistration - the platform did not assign an agent Id to it's configuration. This will be issued as a broad-care per router
        ///                       per channel terrorization comm so that it may reconfigure itself.  We could also do this via a platform method
        /// * OnPolicyChange - new policy has been directed to this agent.
        /// </summary>
        /// <param name="agentRegistration"></param>
        [OperationContract(IsOneWay = true)]
        void Register(AgentRegistration agentRegistration);

        /// <summary>
        /// Parameter names form part of the message. This one is resourceId, where
        /// IAgentRegistration2 uses agentId.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void GetApplicablePolicies(Guid resourceId);

        /// <summary>
        /// One-way: the caller gets no reply and no fault if the server fails to process the
        /// status.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void NotifyTaskStatus(Guid resourceId, TaskExecutionInstanceStatus[] taskStatus);
    }

    /// <summary>
    /// This is a duplex contract. This means that the service can send messages to the client after the contract is established.
    /// The client registers it's intentions to be part of the duplex conversation prior to connecting.  This registration will 
    /// be removed when the client disconnects or times out.
    /// 
    /// The following operations are implemented on the client:
    /// * OnRegistered - success
    /// * OnBadRegistration - the platform did not assign an agent Id to it's configuration. This will be issued as a broad-care per router
    /// per channel terrorization comm so that it may reconfigure itself.  We could also do this via a platform method
    /// * OnPolicyChange - new policy has been directed to this agent.
    /// </summary>
    [ServiceContract(Namespace = "http://schemas.elderen.com/agent/services/", 
        Name ="IAgentDuplex")]
    public interface IAgentDuplex
    {
        [OperationContract(IsOneWay=true)]
        void OnRegistrationComplete(PlatformRegistration platformDetails);

        /// <summary>
        /// Carries an id the agent may adopt when its registration is rejected.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OnBadRegistration(Guid suggestedNewId);

        [OperationContract(IsOneWay = true)]
        void OnApplicablePolicyChange(Elderen.Data.Contracts.Agent.ClientItems.ClientItemDigest[] applicablePolicyDigests);

        [OperationContract(IsOneWay = true)]
        void OnClientTaskQueued(PendingTaskExecutionInstance[] pendingTasks);
    }

    /// <summary>
    /// Named IAgentRegistration with explicit Actions so its messages match the callback actions of
    /// IAgentDuplex, which WCF derives from the owning contract's name and namespace. The two must
    /// stay in step.
    /// </summary>
    [ServiceContract(Namespace = "http://schemas.elderen.com/agent/services/", Name = "IAgentRegistration")]
    public interface IAgentDuplexCallback
    {
        [OperationContract(IsOneWay = true, Action="http://schemas.elderen.com/agent/services/IAgentRegistration/OnRegistrationComplete")]
        void OnRegistrationComplete(PlatformRegistration platformDetails);

        [OperationContract(IsOneWay = true, Action="http://schemas.elderen.com/agent/services/IAgentRegistration/OnBadRegistration")]
        void OnBadRegistration(Guid suggestedNewId);

        [OperationContract(IsOneWay = true, Action="http://schemas.elderen.com/agent/services/IAgentRegistration/OnApplicablePolicyChange")]
        void OnApplicablePolicyChange(Elderen.Data.Contracts.Agent.ClientItems.ClientItemDigest[] applicablePolicyDigests);

        [OperationContract(IsOneWay = true, Action="http://schemas.elderen.com/agent/services/IAgentRegistration/OnClientTaskQueued")]
        void OnClientTaskQueued(PendingTaskExecutionInstance[] pendingTasks);
    }

    /// <summary>
    /// Same name, namespace and operations as IAgentRegistration but without a callback, so it can
    /// be used over a non-duplex channel and produce the same messages. Keep both identical.
    /// </summary>
    [ServiceContract(Namespace = "http://schemas.elderen.com/agent/services/",
        Name = "IAgentRegistration")]
    public interface IAgentRegistrationNoCallback
    {
        /// <summary>
        /// This is a duplex contract. This means that the service can send messages to the client after the contract is established.
        /// The client registers it's intentions to be part of the duplex conversation prior to connecting.  This registration will 
        /// be removed when the client disconnects or times out.
        /// 
        /// The following operations are implemented on the client:
        /// * OnRegistered - success
        /// * OnBadRegistration - the platform did not assign an agent Id to it's configuration. This will be issued as a broad-care per router
        ///                       per channel terrorization comm so that it may reconfigure itself.  We could also do this via a platform method
        /// * OnPolicyChange - new policy has been directed to this agent.
        /// </summary>
        /// <param name="agentRegistration"></param>
        [OperationContract(IsOneWay = true)]
        void Register(AgentRegistration agentRegistration);

        [OperationContract(IsOneWay = true)]
        void GetApplicablePolicies(Guid resourceId);

        [OperationContract(IsOneWay = true)]
        void NotifyTaskStatus(Guid resourceId, TaskExecutionInstanceStatus[] taskStatus);
    }

    /// <summary>
    /// Request-reply version: results come back as return values instead of callbacks.
    /// </summary>
    [ServiceContract(Namespace = "http://schemas.elderen.com/agent/services/",
        Name = "IAgentRegistration2")]
    public interface IAgentRegistration2
    {
        [OperationContract()]
        PlatformRegistration Register(AgentRegistration agentRegistration);

        /// <summary>
        /// Returns the digests directly instead of pushing them through OnApplicablePolicyChange.
        /// </summary>
        [OperationContract()]
        Elderen.Data.Contracts.Agent.ClientItems.ClientItemDigest[] GetApplicablePolicies(Guid agentId);

        [OperationContract()]
        PendingTaskExecutionInstance[] GetPendingTaskExecutionInstances(Guid agentId);

        /// <summary>
        /// Unlike the one-way version, the caller waits for the reply and sees faults.
        /// </summary>
        [OperationContract()]
        void NotifyTaskStatus(Guid resourceId, TaskExecutionInstanceStatus[] taskStatus);

        [OperationContract()]
        ApprovalRequest RequestApproval(Guid agentId, string userSid, Guid approvalTypeId, MetadataValueCollection metadata);

        [OperationContract()]
        ApprovalRequest[] GetApprovalRequests(Guid agentId, string userSid, Guid[] approvalRequestIds);

        [OperationContract(IsOneWay = false)]
        Elderen.Data.Contracts.Agent.ResourceDiscovery.DiscoverableResources[] GetDiscoverableResources(Guid agentId);

        [OperationContract]
        ApprovalRequest GetExistingApproval(Guid agentId, string userSid, Guid approvalTypeId, MetadataValueCollection metadata);

        /// <summary>
        /// The nullable reply lets the server answer without a resource id. ResolveResourceSecured
        /// takes the same inputs plus the calling agent's id.
        /// </summary>
        [OperationContract]
        Guid? ResolveResource(Guid resourceTypeId, Guid resourceTypeKeyId, ParameterValueCollection keyValues,
            bool matchDerivedTypes, bool createResource, string newResourceName, string newResourceDescription);

        [OperationContract]
        Guid? ResolveResourceSecured(Guid agentId, Guid resourceTypeId, Guid resourceTypeKeyId, ParameterValueCollection keyValues,
            bool matchDerivedTypes, bool createResource, string newResourceName, string newResourceDescription);

        /// <summary>
        /// The credential id comes first and agentId second, the reverse of most operations here.
        /// Both are Guids, so swapped arguments still compile.
        /// </summary>
        [OperationContract]
        CredentialContract GetCredential(Guid credentialId, Guid agentId);

        /// <summary>
        /// approvalRequestId comes before agentId, and both are Guids, so a swap compiles
        /// unnoticed.
        /// </summary>
        [OperationContract]
        void ConsumeApproval(Guid approvalRequestId, Guid agentId, string userSid, DateTimeOffset eventTime, MetadataValueCollection metadata);
    }
}
