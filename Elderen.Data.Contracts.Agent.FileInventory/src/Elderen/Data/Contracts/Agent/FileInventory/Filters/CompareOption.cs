/*
 * Lists the matching modes a filter can use, as data contract members. They have no explicit
 * values, so they number 0 (Equals) through 6 (Regex) in declaration order.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.Agent.FileInventory.Filters
{
    [DataContract(Namespace = "http://schemas.vendor.example/dc/Agent/FileInventory/Filters/")]
    [Guid("67A54668-F791-4fd7-BD27-584BE0A43E11")]
    public enum CompareOption
	{
        [EnumMember]Equals,
        [EnumMember]NotEquals,
        [EnumMember]Contains,
        [EnumMember]DoesNotContain,
        [EnumMember]StartsWith,
        [EnumMember]EndsWith,
        [EnumMember]Regex
    }
}
