using System;
using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.Agent
{
    /// <summary>
    /// A task instance the server has queued for this agent (OnClientTaskQueued).
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/")]
    public class PendingTaskExecutionInstance
    {
        /// <summary>
        /// The item id of the scheduled command (a RemoteScheduledClientCommandContract client item)
        /// to run.
        /// </summary>
        [DataMember]
        public Guid ItemId { get; set; }
    }
}
