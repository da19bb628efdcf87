using System;
using System.Runtime.Serialization;
using System.Xml;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// Runs when an event log event matching the subscription is logged.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/TaskScheduler/")]
    [Serializable]
    public class EventTrigger : Trigger, ITriggerDelay
    {
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public EventTrigger() : base() { }

        /// <summary>
        /// The time to wait after the event before the task is started.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public TimeSpan? Delay { get; set; }

        /// <summary>
        /// The event query (a QueryList element) the event must match.
        /// </summary>
        [DataMember]
        public XmlElement Subscription { get; set; }
    }
}
