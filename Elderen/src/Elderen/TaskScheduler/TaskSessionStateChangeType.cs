/*
 * Kinds of session change, each a single value rather than combinable flags, serialized as named
 * enum members.
 */
using System;
using System.Runtime.Serialization;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// The session changes a SessionStateChangeTrigger reacts to.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/TaskScheduler/")]
    public enum TaskSessionStateChangeType : short
    {
        [EnumMember]
        ConsoleConnect = 1,
        [EnumMember]
        ConsoleDisconnect = 2,
        [EnumMember]
        RemoteConnect = 3,
        [EnumMember]
        RemoteDisconnect = 4,
        /// <summary>
        /// The values skip 5 and 6, so casting either of those yields an unnamed value.
        /// </summary>
        [EnumMember]
        SessionLock = 7,
        [EnumMember]
        SessionUnlock = 8
    }
}
