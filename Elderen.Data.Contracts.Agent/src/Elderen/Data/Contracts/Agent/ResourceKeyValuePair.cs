/*
 * Data-contract key/value pair for agent resources: a string Key and an ObjectWrapper Value, both
 * serialized, usable wherever IKeyedByString is expected.
 */
namespace Elderen.Data.Contracts.Agent
{
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.elderen.com/dc/Agent/")]
    public sealed class ResourceKeyValuePair : Elderen.Collections.ObjectModel.IKeyedByString
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Key { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Elderen.Serialization.ObjectWrapper Value { get; set; }
    }
}
