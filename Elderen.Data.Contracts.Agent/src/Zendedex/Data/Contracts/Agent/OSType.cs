using System.Runtime.Serialization;

namespace Zendedex.Data.Contracts.Agent
{
    /// <summary>
    /// No explicit values are given, so declaration order fixes the numbers. The C# namespace is
    /// Zendedex, not Elderen.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/")]
    public enum OSType
    {
        [EnumMember]
        Windows,

        [EnumMember]
        MacOSX,

        [EnumMember]
        Nix,
    }
}
