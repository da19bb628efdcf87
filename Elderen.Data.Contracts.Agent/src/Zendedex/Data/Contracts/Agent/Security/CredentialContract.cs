using System.Runtime.Serialization;

namespace Zendedex.Data.Contracts.Agent.Security
{
    /// <summary>
    /// A credential the server hands to the agent on request (IAgentRegistration2.GetCredential).
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/Security/")]
    public class CredentialContract
    {
    }
}
