using System;
using System.Runtime.Serialization;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// Weeks of a month, as flags; days 29 to 31 fall in the last week.
    /// </summary>
    [Flags]
    [DataContract(Namespace = "http://schemas.elderen.com/dc/TaskScheduler/")]
    public enum WhichWeek : short
    {
        [EnumMember]
        FirstWeek = 0x1,
        [EnumMember]
        SecondWeek = 0x2,
        [EnumMember]
        ThirdWeek = 0x4,
        [EnumMember]
        FourthWeek = 0x8,
        [EnumMember]
        LastWeek = 0x10,
        [EnumMember]
        AllWeeks = 0x1F
    }
}
