/*
 * Declares signature algorithm contracts. Every algorithm has a Guid Id and a Name, one variant
 * adds an Oid, and the generic variant signs TContent with a single TKey and verifies against a
 * set of keys. The verification can take the signature as a separate object or work from the data
 * alone. Two delegates describe how the available algorithms and their configuration are obtained.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Zendedex.Annotations;

namespace Zendedex.Security.Cryptography.Algorithms
{
    public interface ISignatureAlgorithm : IThreadSafe, IImmutable 
    {
        Guid Id { get; }

        string Name { get; }
    }

    /// <summary>
    /// Adds an Oid for algorithms that have an ASN.1 object identifier, such as those named inside
    /// CMS or X.509 structures.
    /// </summary>
    public interface ISignatureAlgorithmWithOid : ISignatureAlgorithm, IImmutable
    {
        Oid Oid { get; }
    }

    /// <typeparam name="TContent"></typeparam>
    /// <typeparam name="TKey"></typeparam>
    public interface ISignatureAlgorithm<TContent, TKey> : ISignatureAlgorithm, IImmutable
    {
        /// <param name="data"></param>
        /// <param name="key"></param>
        /// <param name="detached"></param>
        /// <returns></returns>
        object Sign(TContent data, TKey key, bool detached);

        /// <param name="data"></param>
        /// <param name="keys"></param>
        void Verify(TContent data, IEnumerable<TKey> keys);

        /// <param name="signature"></param>
        /// <param name="data"></param>
        /// <param name="keys"></param>
        void Verify(object signature, TContent data, IEnumerable<TKey> keys);
    }

    public delegate ISignatureAlgorithmProviderConfiguration GetSignatureAlgorithmFactoryConfiguration();

    public delegate IEnumerable<ISignatureAlgorithm> ResolveSignatureAlgorithms();
}
