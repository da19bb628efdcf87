using System;

namespace Zendedex.Security.Cryptography
{
    /// <summary>
    /// These are bit flags, so Encryption | Decryption (3) grants both, and None (0) grants
    /// neither.
    /// </summary>
    [Flags]
    public enum LegacySecretUsage
    {
        None = 0,
        Encryption = 1,
        Decryption = 2
    }

    /// <summary>
    /// Each name carries its own usage scope. The Mac secret is for encryption only, the
    /// Silverlight secret for decryption only, and the RC2 secret for both.
    /// </summary>
    public static class LegacySecretNames
    {
        /// <summary>
        /// The Rijndael key stored in the legacy MAC client was hardened and stored as a named legacy secret (used for encryption only, not decryption)
        /// </summary>
        public const string LegacyMacPasswordAesEncryption = "LegacyMacPasswordAesEncryption";

        /// <summary>
        /// The Rijndael key stored in the legacy Silverlight client was hardened and stored as a named legacy secret (used for decryption only, not encryption)
        /// </summary>
        public const string LegacySilverlightAesEncryption = "LegacySilverlightAesEncryption";

        /// <summary>
        /// The RC2 key stored in the legacy browser extension (used for encryption and decryption)
        /// </summary>
        public const string LegacySmpRc2Encryption = "LegacySmpRc2Encryption";
    }

    /// <summary>
    /// The configured usage bounds which LegacySecretUsage values a GetNamedLegacySecret caller may
    /// request.
    /// </summary>
    public interface ILegacySecretsConfigurationProvider
    {
        /// <summary>
        /// Returns the scoped permissions for using the legacy symmetric key
        /// </summary>
        LegacySecretUsage AllowedLegacySecretUsage { get; }
    }

    public interface ILegacySecretsProvider
    {
        /// <summary>
        /// Returns the legacy secret of the given name (e.g. LegacyMacPasswordAesEncryption)
        /// </summary>
        string GetNamedLegacySecret(string name, LegacySecretUsage usage);
    }
}
