/*
 * Defines ClientItem2, the data-contract form of a client item with GUID identifiers, its XML, a
 * hash and optional detached signatures, plus an extension that builds one from an Elderen
 * ClientItem by copying the fields both types share.
 */
namespace Zendedex.Data.Contracts.Agent.ClientItems
{
    /// <summary>
    /// Pairs a signature string with the GUID of its algorithm; an item can carry several of these
    /// in DetachedSignatures.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.elderen.com/dc/Agent/ClientItems/")]
    public sealed class AlgorithmIdAndSignature
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid AlgorithmId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Signature { get; set; }
    }
    [System.Runtime.InteropServices.GuidAttribute("5b50df46-223b-4ace-9fea-6ba233c45741")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.elderen.com/dc/Agent/ClientItems/")]
    public sealed class ClientItem2
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid ClientClassId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Hash { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid ItemId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid SubTypeId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid TypeId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Xml { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Zendedex.Data.Contracts.Agent.ClientItems.AlgorithmIdAndSignature[] DetachedSignatures { get; set; }
        /// <summary>
        /// Yields "&lt;ItemId&gt;, cat: &lt;TypeId&gt;, sub: &lt;SubTypeId&gt;, class:
        /// &lt;ClientClassId&gt;, hash: &lt;Hash&gt;"; Xml and signatures are left out, and a null
        /// Hash prints as empty text.
        /// </summary>
        public override string ToString() { return string.Format("{0}, cat: {1}, sub: {2}, class: {3}, hash: {4}", ItemId, TypeId, SubTypeId, ClientClassId, Hash); }
    }
    public static class ClientItem2Extensions
    {
        /// <summary>
        /// Null in gives null out, so no guard is needed on the caller's side. DetachedSignatures
        /// is not set and stays null on the result, and Xml and Hash refer to the same string
        /// instances as the source.
        /// </summary>
        public static Zendedex.Data.Contracts.Agent.ClientItems.ClientItem2 ToClientItem2(this Elderen.Data.Contracts.Agent.ClientItems.ClientItem ci)
        {
            if (ci == null)
                return null;
            return new Zendedex.Data.Contracts.Agent.ClientItems.ClientItem2
            {
                ClientClassId = ci.ClientClassId,
                Hash = ci.Hash,
                ItemId = ci.ItemId,
                SubTypeId = ci.SubTypeId,
                TypeId = ci.TypeId,
                Xml = ci.Xml
            };
        }
    }
}
