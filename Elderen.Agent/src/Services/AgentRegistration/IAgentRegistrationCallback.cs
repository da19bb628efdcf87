/*
 * Declares four one-way messages: registration completed, a bad registration with a suggested new
 * Guid, changed applicable policy digests, and newly queued tasks. Its contract Name is
 * IAgentRegistration and every Action sits under that name. On the wire it is therefore a
 * different contract from IAgentRegistration2 even though the payload types overlap, and dispatch
 * depends on these Action strings matching the sender's. Every operation is IsOneWay, so senders
 * get neither a reply nor a fault from the receiver.
 */
namespace Elderen.Agent.Services.AgentRegistration {
    /// <summary>
    /// Callback for agent registration
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.elderen.com/agent/services/", Name="IAgentRegistration", SessionMode=System.ServiceModel.SessionMode.NotAllowed, ProtectionLevel=System.Net.Security.ProtectionLevel.None)]
    public interface IAgentRegistrationCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://schemas.elderen.com/agent/services/IAgentRegistration/OnRegistrationComplete")]
        void OnRegistrationComplete(Elderen.Data.Contracts.Agent.PlatformRegistration platformDetails);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, AsyncPattern=true, Action="http://schemas.elderen.com/agent/services/IAgentRegistration/OnRegistrationComplete")]
        System.IAsyncResult BeginOnRegistrationComplete(Elderen.Data.Contracts.Agent.PlatformRegistration platformDetails, System.AsyncCallback callback, object asyncState);
        
        /// <summary>
        /// For a one-way operation, the End call completes once the message has been handed to the
        /// channel, not when the receiver has processed it.
        /// </summary>
        void EndOnRegistrationComplete(System.IAsyncResult result);
        
        /// <summary>
        /// Carries only a Guid; unlike OnRegistrationComplete, it sends no PlatformRegistration.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://schemas.elderen.com/agent/services/IAgentRegistration/OnBadRegistration")]
        void OnBadRegistration(System.Guid suggestedNewId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, AsyncPattern=true, Action="http://schemas.elderen.com/agent/services/IAgentRegistration/OnBadRegistration")]
        System.IAsyncResult BeginOnBadRegistration(System.Guid suggestedNewId, System.AsyncCallback callback, object asyncState);
        
        void EndOnBadRegistration(System.IAsyncResult result);
        
        /// <summary>
        /// Delivers a ClientItemDigest array, the same element type that GetApplicablePolicies
        /// returns.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://schemas.elderen.com/agent/services/IAgentRegistration/OnApplicablePolicyChange")]
        void OnApplicablePolicyChange(Elderen.Data.Contracts.Agent.ClientItems.ClientItemDigest[] applicablePolicyDigests);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, AsyncPattern=true, Action="http://schemas.elderen.com/agent/services/IAgentRegistration/OnApplicablePolicyChange")]
        System.IAsyncResult BeginOnApplicablePolicyChange(Elderen.Data.Contracts.Agent.ClientItems.ClientItemDigest[] applicablePolicyDigests, System.AsyncCallback callback, object asyncState);
        
        void EndOnApplicablePolicyChange(System.IAsyncResult result);
        
        /// <summary>
        /// Delivers PendingTaskExecutionInstance entries, the same type that
        /// GetPendingTaskExecutionInstances returns.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://schemas.elderen.com/agent/services/IAgentRegistration/OnClientTaskQueued")]
        void OnClientTaskQueued(Elderen.Data.Contracts.Agent.PendingTaskExecutionInstance[] pendingTasks);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, AsyncPattern=true, Action="http://schemas.elderen.com/agent/services/IAgentRegistration/OnClientTaskQueued")]
        System.IAsyncResult BeginOnClientTaskQueued(Elderen.Data.Contracts.Agent.PendingTaskExecutionInstance[] pendingTasks, System.AsyncCallback callback, object asyncState);
        
        void EndOnClientTaskQueued(System.IAsyncResult result);
    }
}
