/*
 * Abstract base for signature algorithms over a content type and a key type. Subclasses supply the
 * id, the name, signing and both Verify forms. The one concrete helper builds CSP parameters that
 * reopen an existing RSA key container under the PROV_RSA_AES provider type.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Zendedex.Annotations;

namespace Zendedex.Security.Cryptography.Algorithms.Signatures
{
    [Immutable]
    public abstract class SignatureAlgorithmBase<TContent, TKey> : ISignatureAlgorithm<TContent, TKey>
    {
        #region Constants

        public const Int32 PROV_RSA_AES = 24;
        #endregion

        #region Properties
        public abstract Guid Id { get; }

        public abstract string Name { get; }
        #endregion

        #region Methods

        public abstract Object Sign(TContent data, TKey key, Boolean detached);

        public abstract void Verify(TContent data, IEnumerable<TKey> keys);

        public abstract void Verify(Object signature, TContent data, IEnumerable<TKey> keys);

        /// <summary>
        /// Copies the container name and key number and sets UseExistingKey, so no new key is
        /// created. The machine-store flag is carried over. The provider name is copied only when
        /// the current provider is already of type PROV_RSA_AES; otherwise it is left unset.
        /// </summary>
        protected virtual CspParameters GetRSAAESParameters(RSACryptoServiceProvider currentKey)
        {
            CspKeyContainerInfo info = currentKey.CspKeyContainerInfo;
            CspParameters result = new CspParameters(PROV_RSA_AES)
            {
                KeyContainerName = info.KeyContainerName,
                KeyNumber = (int)info.KeyNumber,
                Flags = CspProviderFlags.UseExistingKey,
            };

            if (info.MachineKeyStore)
            {
                result.Flags |= CspProviderFlags.UseMachineKeyStore;
            }

            if (info.ProviderType == PROV_RSA_AES)
            {
                result.ProviderName = info.ProviderName;
            }

            return result;
        }
        #endregion
    }
}
