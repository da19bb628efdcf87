/*
 * Wire enum for a remote task instance's state, with fixed numbers from 0 (Ready) to 4 (Faulted).
 */
using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.Agent
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Task/")]
    public enum RemoteTaskInstanceState
    {
        [EnumMember]
        Ready = 0,

        [EnumMember]
        Executing = 1,

        [EnumMember]
        Closed = 2,

        [EnumMember]
        Canceled = 3,

        [EnumMember]
        Faulted = 4,
    }
}
