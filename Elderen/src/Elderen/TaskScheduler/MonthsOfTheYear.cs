/*
 * Flag values, one bit per month with January in the lowest bit, combined with bitwise OR to pick
 * any set of months, as MonthlyTrigger.MonthsOfYear does.
 */
using System;
using System.Runtime.Serialization;

namespace Elderen.TaskScheduler
{
    /// <summary>
    /// Months of the year, as flags.
    /// </summary>
    [Flags]
    [DataContract(Namespace = "http://schemas.elderen.com/dc/TaskScheduler/")]
    public enum MonthsOfTheYear : short
    {
        [EnumMember]
        January = 0x1,
        [EnumMember]
        February = 0x2,
        [EnumMember]
        March = 0x4,
        [EnumMember]
        April = 0x8,
        [EnumMember]
        May = 0x10,
        [EnumMember]
        June = 0x20,
        [EnumMember]
        July = 0x40,
        [EnumMember]
        August = 0x80,
        [EnumMember]
        September = 0x100,
        [EnumMember]
        October = 0x200,
        [EnumMember]
        November = 0x400,
        [EnumMember]
        December = 0x800,
        /// <summary>
        /// The twelve month bits, 0x1 through 0x800, OR together to 0xFFF.
        /// </summary>
        [EnumMember]
        AllMonths = 0xFFF
    }
}
