namespace Zendedex.Data.Contracts.Agent
{
    /// <summary>
    /// Items are keyed by AlgorithmId, which they expose through IKeyedByGuid.
    /// </summary>
    public sealed class AlgorithmIdAndHashesCollection : Elderen.Collections.ObjectModel.ObservableGuidKeyedCollection<AlgorithmIdAndHashes>
    {
        public AlgorithmIdAndHashesCollection() : 
                base() { }
    }
}
