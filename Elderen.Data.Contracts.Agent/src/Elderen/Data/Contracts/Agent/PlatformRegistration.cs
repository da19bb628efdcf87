using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.Agent
{
    /// <summary>
    /// What the server returns for a registration and passes to OnRegistrationComplete.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/")]
    public class PlatformRegistration
    {
        /// <summary>
        /// The platform the agent is now attached to.
        /// </summary>
        [DataMember]
        public Guid PlatformId { get; set; }

        /// <summary>
        /// The server's certificate (raw X.509 data).
        /// </summary>
        [DataMember]
        public byte[] ServerCertificate { get; set; }

        /// <summary>
        /// The certificates the agent trusts as publishers (raw X.509 data each).
        /// </summary>
        [DataMember]
        public List<byte[]> TrustedPublisherCertificates { get; set; }
    }
}
