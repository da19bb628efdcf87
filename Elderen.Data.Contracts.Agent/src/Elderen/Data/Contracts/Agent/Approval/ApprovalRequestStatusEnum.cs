/*
 * Wire enum for an approval request's state, each value with a fixed number.
 */
using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.Agent.Approval
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/Approval/")]
    public enum ApprovalRequestStatusEnum
    {
        /// <summary>
        /// Zero, so a default or unset status reads as Pending.
        /// </summary>
        [EnumMember]
        Pending = 0,

        [EnumMember]
        InProgress = 1,

        [EnumMember]
        Approved = 2,

        [EnumMember]
        Denied = 3,
    }
}
