using System;
using System.ServiceModel;

namespace Elderen.Data.Contracts.Agent.LocalSecurity.Services
{
    /// <summary>
    /// The server's local security service (LocalSecurity2.svc): password change authority for
    /// randomized passwords and the managed passwords of provisioned users.
    /// </summary>
    [ServiceContract(Namespace = "http://schemas.elderen.com/agent/services/", Name = "ILocalSecurity")]
    public interface ILocalSecurity
    {
        [OperationContract]
        Guid RequestPasswordChangeAuthority(Guid agentId, int userRid, string userPassword);

        /// <summary>
        /// userPassword is encrypted with the provider named by encryptionProviderId.
        /// </summary>
        [OperationContract]
        Guid RequestPasswordChangeAuthority2(Guid agentId, int userRid, string userPassword, Guid encryptionProviderId);

        /// <summary>
        /// Returns the password of the provisioned user, encrypted for the agent certificate.
        /// </summary>
        [OperationContract]
        string RequestPassword(Guid agentId, Guid userId);
    }
}
