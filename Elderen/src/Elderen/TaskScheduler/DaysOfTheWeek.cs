using System;
using System.Runtime.Serialization;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// Days of the week, as flags (Sunday first, as DayOfWeek counts).
    /// </summary>
    [Flags]
    [DataContract(Namespace = "http://schemas.elderen.com/dc/TaskScheduler/")]
    public enum DaysOfTheWeek : short
    {
        [EnumMember]
        Sunday = 0x1,
        [EnumMember]
        Monday = 0x2,
        [EnumMember]
        Tuesday = 0x4,
        [EnumMember]
        Wednesday = 0x8,
        [EnumMember]
        Thursday = 0x10,
        [EnumMember]
        Friday = 0x20,
        [EnumMember]
        Saturday = 0x40,
        [EnumMember]
        AllDays = 0x7F
    }
}
