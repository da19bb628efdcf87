using Elderen.Serialization;

namespace Elderen.Security.Cryptography.XmlSigning
{
    /// <summary>
    /// A data contract that carries its own XML signature. The signer clears Signature, serializes
    /// the contract and embeds the signature into the serialized element.
    /// </summary>
    public interface ISignableContract
    {
        XmlWrapper Signature { get; set; }
    }
}
