/*
 * Declares the WCF service contract for agent operations: registering, fetching applicable policy
 * digests, pending task instances and discoverable resources, reporting task status, requesting,
 * looking up and consuming approvals, resolving resources and fetching credentials. Each of the
 * twelve operations appears as a synchronous method plus a Begin/End pair in the asynchronous
 * programming model. Each Begin method repeats its synchronous twin's Action and ReplyAction, so
 * both map to one message exchange. SessionMode.NotAllowed rules out per-session state, so most
 * calls pass the agent's Guid explicitly. Endpoint configuration refers to the contract by its
 * ConfigurationName, IAgentRegistration2, not by the namespace-qualified type name. The service
 * dispatches on the Action strings, so none of them can change on one side only.
 */
namespace Elderen.Agent.Services.AgentRegistration {
    /// <summary>
    /// Agent registration service contract
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.elderen.com/agent/services/", ConfigurationName="IAgentRegistration2", SessionMode=System.ServiceModel.SessionMode.NotAllowed, ProtectionLevel=System.Net.Security.ProtectionLevel.None)]
    public interface IAgentRegistration2 {
        
        /// <summary>
        /// Sends the agent's registration and returns a PlatformRegistration, the same type that
        /// OnRegistrationComplete in the callback contract carries. It is the only operation here
        /// without a Guid parameter. ProtectionLevel.None, here and on every operation, means the
        /// contract requires neither signing nor encryption and leaves any message protection to
        /// the binding.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/Register", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/RegisterResponse")]
        Elderen.Data.Contracts.Agent.PlatformRegistration Register(Elderen.Data.Contracts.Agent.AgentRegistration agentRegistration);
        
        /// <summary>
        /// AsyncPattern=true marks this as the Begin half of Register. WCF links it to the
        /// synchronous method by name and expects the same Action and ReplyAction, so edit all
        /// three together. The callback runs when the reply arrives, and asyncState is handed back
        /// as IAsyncResult.AsyncState.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/Register", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/RegisterResponse")]
        System.IAsyncResult BeginRegister(Elderen.Data.Contracts.Agent.AgentRegistration agentRegistration, System.AsyncCallback callback, object asyncState);
        
        /// <summary>
        /// End methods carry no attribute because WCF pairs them with their Begin method by name.
        /// Call it with the IAsyncResult that BeginRegister returned to receive the
        /// PlatformRegistration. A fault or communication error from the exchange is thrown here,
        /// not from the Begin call.
        /// </summary>
        Elderen.Data.Contracts.Agent.PlatformRegistration EndRegister(System.IAsyncResult result);
        
        /// <summary>
        /// Returns the ClientItemDigest array for one agent, the same element type that
        /// OnApplicablePolicyChange pushes, so pulled and pushed digests have one shape. A
        /// serialized array can arrive empty or null, and callers should handle both before
        /// iterating.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetApplicablePolicies", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetApplicablePoliciesResponse")]
        Elderen.Data.Contracts.Agent.ClientItems.ClientItemDigest[] GetApplicablePolicies(System.Guid agentId);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetApplicablePolicies", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetApplicablePoliciesResponse")]
        System.IAsyncResult BeginGetApplicablePolicies(System.Guid agentId, System.AsyncCallback callback, object asyncState);
        
        Elderen.Data.Contracts.Agent.ClientItems.ClientItemDigest[] EndGetApplicablePolicies(System.IAsyncResult result);
        
        /// <summary>
        /// Returns the pending task instances for one agent as PendingTaskExecutionInstance
        /// objects, the element type that OnClientTaskQueued also carries. Treat an empty or null
        /// array the same way as for policy digests.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetPendingTaskExecutionInstances", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetPendingTaskExecutionInstancesResponse")]
        Elderen.Data.Contracts.Agent.PendingTaskExecutionInstance[] GetPendingTaskExecutionInstances(System.Guid agentId);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetPendingTaskExecutionInstances", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetPendingTaskExecutionInstancesResponse")]
        System.IAsyncResult BeginGetPendingTaskExecutionInstances(System.Guid agentId, System.AsyncCallback callback, object asyncState);
        
        Elderen.Data.Contracts.Agent.PendingTaskExecutionInstance[] EndGetPendingTaskExecutionInstances(System.IAsyncResult result);
        
        /// <summary>
        /// Keyed by a resource Guid rather than the agent Guid, and takes an array so several task
        /// statuses travel in one message. Although it returns void, it is request-reply, not
        /// one-way: it has a ReplyAction and no IsOneWay. The caller therefore waits for the empty
        /// reply and still receives any fault the service raises.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/NotifyTaskStatus", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/NotifyTaskStatusResponse")]
        void NotifyTaskStatus(System.Guid resourceId, Elderen.Data.Contracts.Agent.TaskExecutionInstanceStatus[] taskStatus);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/NotifyTaskStatus", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/NotifyTaskStatusResponse")]
        System.IAsyncResult BeginNotifyTaskStatus(System.Guid resourceId, Elderen.Data.Contracts.Agent.TaskExecutionInstanceStatus[] taskStatus, System.AsyncCallback callback, object asyncState);
        
        /// <summary>
        /// Must still be called with the Begin result even though nothing comes back, since the
        /// exchange completes here and any fault is rethrown here.
        /// </summary>
        void EndNotifyTaskStatus(System.IAsyncResult result);
        
        /// <summary>
        /// Sends the agent id, the userSid string, an approval type Guid and metadata, and returns
        /// an ApprovalRequest. GetExistingApproval takes exactly the same parameter list and
        /// returns the same type, so only the Action string tells the two apart on the wire.
        /// Swapping the strings would silently route calls to the other operation.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/RequestApproval", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/RequestApprovalResponse")]
        Elderen.Data.Contracts.Agent.Approval.ApprovalRequest RequestApproval(System.Guid agentId, string userSid, System.Guid approvalTypeId, Elderen.Parameters.MetadataValueCollection metadata);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/RequestApproval", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/RequestApprovalResponse")]
        System.IAsyncResult BeginRequestApproval(System.Guid agentId, string userSid, System.Guid approvalTypeId, Elderen.Parameters.MetadataValueCollection metadata, System.AsyncCallback callback, object asyncState);
        
        Elderen.Data.Contracts.Agent.Approval.ApprovalRequest EndRequestApproval(System.IAsyncResult result);
        
        /// <summary>
        /// Looks up several approval requests for one agent and user in a single round trip by
        /// passing their ids as an array, and returns an ApprovalRequest array.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetApprovalRequests", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetApprovalRequestsResponse")]
        Elderen.Data.Contracts.Agent.Approval.ApprovalRequest[] GetApprovalRequests(System.Guid agentId, string userSid, System.Guid[] approvalRequestIds);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetApprovalRequests", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetApprovalRequestsResponse")]
        System.IAsyncResult BeginGetApprovalRequests(System.Guid agentId, string userSid, System.Guid[] approvalRequestIds, System.AsyncCallback callback, object asyncState);
        
        Elderen.Data.Contracts.Agent.Approval.ApprovalRequest[] EndGetApprovalRequests(System.IAsyncResult result);
        
        /// <summary>
        /// Returns DiscoverableResources entries for one agent; like the other array replies, the
        /// result may be empty or null.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetDiscoverableResources", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetDiscoverableResourcesResponse")]
        Elderen.Data.Contracts.Agent.ResourceDiscovery.DiscoverableResources[] GetDiscoverableResources(System.Guid agentId);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetDiscoverableResources", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetDiscoverableResourcesResponse")]
        System.IAsyncResult BeginGetDiscoverableResources(System.Guid agentId, System.AsyncCallback callback, object asyncState);
        
        Elderen.Data.Contracts.Agent.ResourceDiscovery.DiscoverableResources[] EndGetDiscoverableResources(System.IAsyncResult result);
        
        /// <summary>
        /// Same inputs and return type as RequestApproval but a different Action, so the two
        /// operations' strings must stay distinct.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetExistingApproval", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetExistingApprovalResponse")]
        Elderen.Data.Contracts.Agent.Approval.ApprovalRequest GetExistingApproval(System.Guid agentId, string userSid, System.Guid approvalTypeId, Elderen.Parameters.MetadataValueCollection metadata);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetExistingApproval", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetExistingApprovalResponse")]
        System.IAsyncResult BeginGetExistingApproval(System.Guid agentId, string userSid, System.Guid approvalTypeId, Elderen.Parameters.MetadataValueCollection metadata, System.AsyncCallback callback, object asyncState);
        
        Elderen.Data.Contracts.Agent.Approval.ApprovalRequest EndGetExistingApproval(System.IAsyncResult result);
        
        /// <summary>
        /// Takes a resource type, a resource type key, the key values, flags for matching derived
        /// types and for creation, and a name and description. The reply is a Nullable&lt;Guid&gt;,
        /// so the service can answer with no id at all. Read HasValue before using Value, which
        /// throws InvalidOperationException when empty. Unlike ResolveResourceSecured, this variant
        /// takes no agent id.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/ResolveResource", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/ResolveResourceResponse")]
        System.Nullable<System.Guid> ResolveResource(System.Guid resourceTypeId, System.Guid resourceTypeKeyId, Elderen.Parameters.ParameterValueCollection keyValues, bool matchDerivedTypes, bool createResource, string newResourceName, string newResourceDescription);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/ResolveResource", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/ResolveResourceResponse")]
        System.IAsyncResult BeginResolveResource(System.Guid resourceTypeId, System.Guid resourceTypeKeyId, Elderen.Parameters.ParameterValueCollection keyValues, bool matchDerivedTypes, bool createResource, string newResourceName, string newResourceDescription, System.AsyncCallback callback, object asyncState);
        
        System.Nullable<System.Guid> EndResolveResource(System.IAsyncResult result);
        
        /// <summary>
        /// Same parameters as ResolveResource with an agent Guid in front, so the first three
        /// arguments are all Guids and a positional mix-up compiles without error; named arguments
        /// avoid that. Its Nullable&lt;Guid&gt; reply needs the same HasValue check.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/ResolveResourceSecured", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/ResolveResourceSecuredResponse")]
        System.Nullable<System.Guid> ResolveResourceSecured(System.Guid agentId, System.Guid resourceTypeId, System.Guid resourceTypeKeyId, Elderen.Parameters.ParameterValueCollection keyValues, bool matchDerivedTypes, bool createResource, string newResourceName, string newResourceDescription);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/ResolveResourceSecured", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/ResolveResourceSecuredResponse")]
        System.IAsyncResult BeginResolveResourceSecured(System.Guid agentId, System.Guid resourceTypeId, System.Guid resourceTypeKeyId, Elderen.Parameters.ParameterValueCollection keyValues, bool matchDerivedTypes, bool createResource, string newResourceName, string newResourceDescription, System.AsyncCallback callback, object asyncState);
        
        System.Nullable<System.Guid> EndResolveResourceSecured(System.IAsyncResult result);
        
        /// <summary>
        /// Parameter order matters: credentialId comes before agentId, the reverse of the
        /// agent-first order most operations use. Both are Guids, so swapping them compiles without
        /// complaint.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetCredential", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetCredentialResponse")]
        Zendedex.Data.Contracts.Agent.Security.CredentialContract GetCredential(System.Guid credentialId, System.Guid agentId);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetCredential", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/GetCredentialResponse")]
        System.IAsyncResult BeginGetCredential(System.Guid credentialId, System.Guid agentId, System.AsyncCallback callback, object asyncState);
        
        Zendedex.Data.Contracts.Agent.Security.CredentialContract EndGetCredential(System.IAsyncResult result);
        
        /// <summary>
        /// Also places its own id before agentId. eventTime is a DateTimeOffset, so the message
        /// keeps the caller's UTC offset along with the instant. Like NotifyTaskStatus, it returns
        /// void yet waits for a reply, so faults reach the caller.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/ConsumeApproval", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/ConsumeApprovalResponse")]
        void ConsumeApproval(System.Guid approvalRequestId, System.Guid agentId, string userSid, System.DateTimeOffset eventTime, Elderen.Parameters.MetadataValueCollection metadata);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, ProtectionLevel=System.Net.Security.ProtectionLevel.None, Action="http://schemas.elderen.com/agent/services/IAgentRegistration2/ConsumeApproval", ReplyAction="http://schemas.elderen.com/agent/services/IAgentRegistration2/ConsumeApprovalResponse")]
        System.IAsyncResult BeginConsumeApproval(System.Guid approvalRequestId, System.Guid agentId, string userSid, System.DateTimeOffset eventTime, Elderen.Parameters.MetadataValueCollection metadata, System.AsyncCallback callback, object asyncState);
        
        void EndConsumeApproval(System.IAsyncResult result);
    }
}
