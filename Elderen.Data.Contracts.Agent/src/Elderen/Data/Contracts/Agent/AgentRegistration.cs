using System;
using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.Agent
{
    /// <summary>
    /// What the agent sends the server when it registers (IAgentRegistration2.Register).
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/")]
    public class AgentRegistration
    {
        [DataMember]
        public Guid AgentId { get; set; }

        /// <summary>
        /// The install code the agent was set up with, if any; it is cleared once registered.
        /// </summary>
        [DataMember]
        public string InstallCode { get; set; }
    }
}
