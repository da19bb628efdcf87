
/*
 * Serializable pair of a group id and a name, both plain strings with no validation or change
 * notification, unlike the BaseContract-derived types.
 */
namespace Zendedex.Data.Contracts.Agent.ApplicationControl.Filters
{
    using Serialization = System.Runtime.Serialization;
    [Serialization.DataContract(Namespace = ApplicationControlFiltersNamespace.Namespace)]
    public sealed class JamfConnectAgentGroupIdAndName
    {
        [Serialization.DataMember]
        public string GroupId { get; set; }

        [Serialization.DataMember]
        public string Name { get; set; }
    }
}
