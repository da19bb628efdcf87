
namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    using Serialization = System.Runtime.Serialization;
    /// <summary>
    /// This is an enum of what to do if no domain controllers can be reached
    /// </summary>
    [Serialization.DataContract(Namespace = ApplicationControlActionsNamespace.Namespace)]
    public enum AgentVerifyGroupMembershipViaDCOption
    {
        /// <summary>
        /// Deny if no domain controller is available
        /// </summary>
        [Serialization.EnumMember]
        DenyIfNoDCAvailable = 0,
        /// <summary>
        /// Allow if no domain controller available and already a member of the group
        /// </summary>
        [Serialization.EnumMember]
        AllowIfNoDCAvailableAndAlreadyGroupMember = 1,
    }
}
