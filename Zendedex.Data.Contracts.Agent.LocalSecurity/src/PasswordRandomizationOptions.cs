/*
 * Serializable data contract with six settings, each marked DataMember so it is carried when the
 * contract is serialized, under the namespace set on the class.
 */
using System.Runtime.Serialization;

namespace Zendedex.Data.Contracts.Agent.LocalSecurity
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/LocalSecurity/")]
    public sealed class PasswordRandomizationOptions
    {
        [DataMember]
        public bool PasswordUseSymbols { get; set; }
        [DataMember]
        public bool PasswordUseNumbers { get; set; }
        [DataMember]
        public bool PasswordUseLowerCase { get; set; }
        [DataMember]
        public bool PasswordUseUpperCase { get; set; }
        /// <summary>
        /// The setter accepts any int, including zero or negative; no range check happens here.
        /// </summary>
        [DataMember]
        public int PasswordLength { get; set; }
        [DataMember]
        public bool RequireChangeAuthorization { get; set; }
    }
}
