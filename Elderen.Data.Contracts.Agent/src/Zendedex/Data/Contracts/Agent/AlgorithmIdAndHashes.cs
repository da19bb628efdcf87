namespace Zendedex.Data.Contracts.Agent
{
    /// <summary>
    /// The hashes of a file set under one hash algorithm, keyed by the algorithm id.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.elderen.com/dc/Agent/")]
    public class AlgorithmIdAndHashes : Elderen.Collections.ObjectModel.IKeyedByGuid
    {
        [System.Runtime.Serialization.IgnoreDataMember()]
        System.Guid Elderen.Collections.ObjectModel.IKeyedByGuid.Key { get { return AlgorithmId; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid AlgorithmId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] HashesBase64 { get; set; }
    }
}
