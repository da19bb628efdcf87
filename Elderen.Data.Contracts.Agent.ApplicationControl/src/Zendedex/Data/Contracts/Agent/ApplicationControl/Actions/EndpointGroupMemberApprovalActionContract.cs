namespace Zendedex.Data.Contracts.Agent.ApplicationControl.Actions
{
    using System;
    using Serialization = System.Runtime.Serialization;
    using System.Runtime.InteropServices;
    using Elderen.Data.Contracts.Agent.ApplicationControl.Actions;

    /// <summary>	Endpoint group member approval action contract. </summary>
    [Serialization.DataContract(Namespace = ApplicationControlActionsNamespace.Namespace)]
    [Guid("0a85aa1f-7bdb-4f51-a16f-64d357ca4c9b")]
    public class EndpointGroupMemberApprovalActionContract : CustomXamlExecutionActionContract { }
}
