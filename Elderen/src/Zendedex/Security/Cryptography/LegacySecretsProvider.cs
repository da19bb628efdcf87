using System;
using System.Collections.Generic;

namespace Zendedex.Security.Cryptography
{
    /// <summary>
    /// Thrown to indicate that legacy secret usage is not allowed.
    /// </summary>
    [Serializable]
    public class LegacySecretUsageNotAllowedException : Exception
    {
        public LegacySecretUsageNotAllowedException()
        {
        }

        public LegacySecretUsageNotAllowedException(string message) : base(message)
        {
        }

        public LegacySecretUsageNotAllowedException(string message, Exception inner) : base(message, inner)
        {
        }

        protected LegacySecretUsageNotAllowedException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Whatever the name, usage or configuration, every lookup is refused.
    /// </summary>
    public abstract class LegacySecretsProvider : ILegacySecretsProvider
    {
        protected readonly ILegacySecretsConfigurationProvider _config;

        protected LegacySecretsProvider(ILegacySecretsConfigurationProvider config)
        {
            this._config = config;
        }

        /// <summary>
        /// Get a specific legacy secret.
        /// </summary>
        /// <param name="name"> The secret key. </param>
        /// <param name="usage"> The usage of the particular secret. Also used for secret key retrieval </param>
        /// <returns> Returns the specific legacy secret requested. </returns>
        public string GetNamedLegacySecret(string name, LegacySecretUsage usage)
        {
            // Always throws, without reading _config or the Secrets table.
            throw new LegacySecretUsageNotAllowedException("Agent usage of legacy secrets is not allowed.");
        }

        private static class Secrets
        {
#pragma warning disable 169
            private const string LegacyAgentSecretUsageDisallowedEmptyString = "";
            private const string LegacyTransportAesSecret = "";
            private const string LegacySmpRc2Secret = "";
#pragma warning restore 169

            /// <summary>
            /// The table is never read by GetNamedLegacySecret, so changing its entries has no
            /// effect on the result.
            /// </summary>
            internal static Dictionary<string, string> _named = new Dictionary<string, string>
            {
                { "LegacyMacPasswordAesEncryption", LegacyAgentSecretUsageDisallowedEmptyString },
                { "LegacySilverlightAesEncryption", LegacyAgentSecretUsageDisallowedEmptyString },
                { "LegacySmpRc2Encryption", LegacySmpRc2Secret }
            };

        }
    }
}
