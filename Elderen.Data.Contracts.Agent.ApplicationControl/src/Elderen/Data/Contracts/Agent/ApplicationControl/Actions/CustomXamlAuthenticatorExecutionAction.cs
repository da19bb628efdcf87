namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    using System;
    using System.Runtime.InteropServices;
    using Serialization = System.Runtime.Serialization;

    /// <summary>
    /// Custom Authenticator that uses a range of input elements
    /// </summary>
    [Serialization.DataContract(Namespace = ApplicationControlActionsNamespace.Namespace )]
    [Guid("2D2CCD60-E176-4058-96D1-01081929DFD0")]
    public class CustomXamlAuthenticatorExecutionAction : CustomXamlExecutionActionContract
    {
		
    }
}
