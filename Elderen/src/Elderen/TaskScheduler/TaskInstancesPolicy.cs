using System.Runtime.Serialization;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// What happens when a task is started while an instance of it is running.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/TaskScheduler/")]
    public enum TaskInstancesPolicy
    {
        [EnumMember]
        Parallel = 0,
        [EnumMember]
        Queue = 1,
        [EnumMember]
        IgnoreNew = 2,
        [EnumMember]
        StopExisting = 3
    }
}
