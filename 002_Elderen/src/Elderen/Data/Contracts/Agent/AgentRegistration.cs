using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.Agent
{
    /// <summary>
    /// What the agent sends the server when it registers (IAgentRegistration2.Register).
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/")]
    public class AgentRegistration
    {
    }
}
