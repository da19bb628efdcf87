using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Policies
{
    /// <summary>
    /// A file extension offered for user-requested elevation, and the shell verb that opens it.
    /// </summary>
    [DataContract(Namespace = ApplicationControlPoliciesNamespace.Namespace)]
    public class UserElevationSupportedExtension
    {
        [DataMember]
        public string Extension { get; set; }

        [DataMember]
        public string Verb { get; set; }
    }
}
