using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.Agent
{
    /// <summary>
    /// The state of one task instance that the agent reports back (NotifyTaskStatus).
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/")]
    public class TaskExecutionInstanceStatus
    {
    }
}
