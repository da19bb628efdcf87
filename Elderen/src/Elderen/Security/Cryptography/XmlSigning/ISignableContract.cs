namespace Elderen.Security.Cryptography.XmlSigning {
    using Elderen.Serialization;

    /// <summary>
    /// A data contract that carries its own XML signature; the signature covers the serialized
    /// contract with this member cleared.
    /// </summary>
    public interface ISignableContract {
        XmlWrapper Signature { get; set; }
    }
}
