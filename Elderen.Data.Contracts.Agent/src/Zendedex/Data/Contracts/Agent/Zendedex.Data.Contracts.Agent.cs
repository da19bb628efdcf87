/*
 * Declares data contracts for agent package distribution. A Package base holds a self reference
 * and a modification time, and its agent, item, policy and target subclasses point to other
 * packages through PackageReference arrays. SerializedPackage is the envelope that holds the
 * encrypted contents, encryption parameters and a signature. HashAndAlgorithmId and its collection
 * key hashes by algorithm GUID, and EncryptionProviders fixes two provider GUIDs.
 */
namespace Zendedex.Data.Contracts.Agent
{
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.elderen.com/dc/Agent/")]
    public class HashAndAlgorithmId : Elderen.Collections.ObjectModel.IKeyedByGuid
    {
        /// <summary>
        /// Explicit IKeyedByGuid key that just returns AlgorithmId, so a Guid-keyed collection
        /// finds an entry by its algorithm; IgnoreDataMember keeps it out of the serialized form.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember()]
        System.Guid Elderen.Collections.ObjectModel.IKeyedByGuid.Key { get { return AlgorithmId; } }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid AlgorithmId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HashBase64 { get; set; }
    }
    /// <summary>
    /// Both constructors only forward to the observable Guid-keyed base; the second fills it from
    /// an existing sequence.
    /// </summary>
    public sealed class HashAndAlgorithmIdCollection : Elderen.Collections.ObjectModel.ObservableGuidKeyedCollection<HashAndAlgorithmId>
    {
        public HashAndAlgorithmIdCollection() : 
                base() { }
        public HashAndAlgorithmIdCollection(System.Collections.Generic.IEnumerable<HashAndAlgorithmId> collection) : 
                base(collection) { }
    }
    /// <summary>
    /// The salt is kept as Base64 text, so callers decode it with Convert.FromBase64String before
    /// use.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.elderen.com/dc/Agent/")]
    public sealed class PlatformDistributionConfiguration
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PlatformPackageIdSaltBase64 { get; set; }
    }
}
namespace Zendedex.Data.Contracts.Agent.Distribution
{
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.elderen.com/dc/Agent/Distribution/")]
    public sealed class AgentPackage : Zendedex.Data.Contracts.Agent.Distribution.Package, Zendedex.Data.Contracts.Agent.Distribution.IAgentPackage, Zendedex.Data.Contracts.Agent.Distribution.IPackage
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Zendedex.Data.Contracts.Agent.Distribution.PackageReference[] AsignedTargets { get; set; }
        /// <summary>
        /// Returns the same array instance, so a null array reaches interface consumers as null
        /// rather than as an empty sequence.
        /// </summary>
        System.Collections.Generic.IEnumerable<Zendedex.Data.Contracts.Agent.Distribution.PackageReference> Zendedex.Data.Contracts.Agent.Distribution.IAgentPackage.AsignedTargets { get { return AsignedTargets; } }
    }
    /// <summary>
    /// Carries the ClientItem2 itself rather than a PackageReference to it.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.elderen.com/dc/Agent/Distribution/")]
    public sealed class ItemPackage : Zendedex.Data.Contracts.Agent.Distribution.Package, Zendedex.Data.Contracts.Agent.Distribution.IItemPackage, Zendedex.Data.Contracts.Agent.Distribution.IPackage
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Zendedex.Data.Contracts.Agent.ClientItems.ClientItem2 ClientItem { get; set; }
    }
    /// <summary>
    /// Base of every package kind; LastModified is a DateTimeOffset, so comparisons use the UTC
    /// instant whatever offset each side was written with.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.elderen.com/dc/Agent/Distribution/")]
    public class Package : Zendedex.Data.Contracts.Agent.Distribution.IPackage
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Zendedex.Data.Contracts.Agent.Distribution.PackageReference Self { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTimeOffset LastModified { get; set; }
    }
    /// <summary>
    /// Algorithm GUID plus Base64 key text, attached to a PackageReference so that a reference can
    /// carry encryption settings for the package it names.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.elderen.com/dc/Agent/Distribution/")]
    public class PackageEncryption
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid AlgorithmId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string KeyBase64 { get; set; }
    }
    /// <summary>
    /// Names another package by PackageId and PackageType; Encryption is a separate reference-type
    /// object and can be null.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.elderen.com/dc/Agent/Distribution/")]
    public sealed class PackageReference
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid PackageId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Zendedex.Data.Contracts.Agent.Distribution.PackageType PackageType { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid RelatedItemId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Zendedex.Data.Contracts.Agent.Distribution.PackageEncryption Encryption { get; set; }
    }
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.elderen.com/dc/Agent/Distribution/")]
    public sealed class PolicyPackage : Zendedex.Data.Contracts.Agent.Distribution.Package, Zendedex.Data.Contracts.Agent.Distribution.IPolicyPackage, Zendedex.Data.Contracts.Agent.Distribution.IPackage
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Zendedex.Data.Contracts.Agent.Distribution.PackageReference[] RequiredClientItems { get; set; }
        /// <summary>
        /// Same pass-through as in AgentPackage: the array instance itself, null included.
        /// </summary>
        System.Collections.Generic.IEnumerable<Zendedex.Data.Contracts.Agent.Distribution.PackageReference> Zendedex.Data.Contracts.Agent.Distribution.IPolicyPackage.RequiredClientItems { get { return RequiredClientItems; } }
    }
    /// <summary>
    /// Abstract, so every EncryptionInfo value is a derived type such as the symmetric variant;
    /// such a value round-trips only when the serializer knows that derived type.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.elderen.com/dc/Agent/Distribution/")]
    public abstract class SerializedPackageEncryptionInfo
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid AlgorithmId { get; set; }
    }
    /// <summary>
    /// Adds the key size and Base64 initialization vector; the key itself is not part of this
    /// contract.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.elderen.com/dc/Agent/Distribution/")]
    public class SerializedPackageSymmetricAlgorithmEncryptionInfo : Zendedex.Data.Contracts.Agent.Distribution.SerializedPackageEncryptionInfo
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int KeySize { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IVBase64 { get; set; }
    }
    /// <summary>
    /// Envelope for a package: Version, encryption parameters, encrypted contents as Base64 text,
    /// and an XML signature, exposed through ISignableContract for the signing library.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.elderen.com/dc/Agent/Distribution/")]
    public class SerializedPackage : Elderen.Security.Cryptography.XmlSigning.ISignableContract
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Version { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Zendedex.Data.Contracts.Agent.Distribution.SerializedPackageEncryptionInfo EncryptionInfo { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EncryptedUTF8PackageContentsBase64 { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Elderen.Serialization.XmlWrapper Signature { get; set; }
    }
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.elderen.com/dc/Agent/Distribution/")]
    public sealed class TargetPackage : Zendedex.Data.Contracts.Agent.Distribution.Package, Zendedex.Data.Contracts.Agent.Distribution.ITargetPackage, Zendedex.Data.Contracts.Agent.Distribution.IPackage
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Zendedex.Data.Contracts.Agent.Distribution.PackageReference[] ApplicablePolicies { get; set; }
        System.Collections.Generic.IEnumerable<Zendedex.Data.Contracts.Agent.Distribution.PackageReference> Zendedex.Data.Contracts.Agent.Distribution.ITargetPackage.ApplicablePolicies { get { return ApplicablePolicies; } }
    }
}
namespace Zendedex.Data.Contracts.Agent.Constants
{
    /// <summary>
    /// Each provider ID comes as a Guid and as a const string, because attribute arguments and
    /// switch labels accept a const string but not a Guid; every pair must hold the same value,
    /// since nothing here ties them together.
    /// </summary>
    public static class EncryptionProviders
    {
        public static readonly System.Guid WebEncryptionProviderItemId = new System.Guid("6ce8cbd2-5f35-4f52-9b3f-cb5f1121fd0c");
        public static readonly System.Guid AgentCertificateEncryptionProviderId = new System.Guid("b65ddfc1-7069-4337-8dc6-a799ea906a4f");
        public const string WebEncryptionProviderItemIdString = "6ce8cbd2-5f35-4f52-9b3f-cb5f1121fd0c";
        public const string AgentCertificateEncryptionProviderIdString = "b65ddfc1-7069-4337-8dc6-a799ea906a4f";
    }
}
