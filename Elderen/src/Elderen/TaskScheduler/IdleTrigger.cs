using System.Runtime.Serialization;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// This trigger defines a trigger which runs on unused system time.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/TaskScheduler/")]
    public class IdleTrigger : Trigger
    {
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public IdleTrigger() : base() { }
    }
}
