using System;
using System.Runtime.Serialization;
using Elderen.Data.Contracts.Agent.ClientItems;
using Zendedex.Data.Contracts.Agent.LocalSecurity;

namespace Elderen.Data.Contracts.Agent.LocalSecurity
{
    /// <summary>
    /// A local user account the agent provisions: the account (by name or relative id), its
    /// password (as a hash of the server's copy, or encrypted) and the options for an initial
    /// random password.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/LocalSecurity/")]
    [Serializable]
    public class ProvisionedUserResourceContract : BaseClientItemContract
    {
        [DataMember]
        public string AccountName { get; set; }

        /// <summary>
        /// 0 when the account does not exist yet.
        /// </summary>
        [DataMember]
        public int RelativeId { get; set; }

        [DataMember]
        public string Password { get; set; }

        /// <summary>
        /// Hash of the password kept by the server; the agent fetches the password again when its
        /// stored hash differs.
        /// </summary>
        [DataMember]
        public string PasswordHash { get; set; }

        [DataMember]
        public string EncryptedPassword { get; set; }

        [DataMember]
        public Guid EncryptedPasswordEncryptionProviderItemId { get; set; }

        /// <summary>
        /// Set when the account gets a random password after provisioning.
        /// </summary>
        [DataMember]
        public PasswordRandomizationOptions InitialPasswordRandomizationOptions { get; set; }
    }
}
