using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Security.Cryptography;
using Zendedex.Annotations;

namespace Zendedex.Security.Cryptography.Algorithms
{
    /// <summary>
    /// Verifies an signature in accordance with an ISignatureAlgorithm
    /// </summary>
    public interface ISignatureVerifier : IThreadSafe, IImmutable
    {
        /// <summary>
        /// Names this verifier handles; GetVerifier by name picks a verifier from this set.
        /// </summary>
        IImmutableSet<string> CanVerifyAlgorithmNames { get; }

        /// <summary>
        /// Ids this verifier handles; GetVerifier by id picks a verifier from this set.
        /// </summary>
        IImmutableSet<Guid> CanVerifyAlgorithmIds { get; }

        /// <summary>
        /// For the case of non-exclusive registration of a verify, allows arbitration based on a predefined order.
        /// </summary>
        int Priority { get; }
    }

    /// <typeparam name="TContent"></typeparam>
    /// <typeparam name="TKey"></typeparam>
    public interface ISignatureVerifier<TContent, TKey> : ISignatureVerifier
    {
        /// <summary>
        /// Verifies the content (data) against the signature with the supplied set of keys.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="keys"></param>
        /// <returns>
        /// A result set, which if not successful, can be used to generate an exception to throw.
        /// </returns>
        /// <see cref="http://en.wikipedia.org/wiki/Try-Parse_Pattern"/>
        SignatureVerificationResult Verify(
            TContent data,
            IEnumerable<TKey> keys);

        /// <summary>
        /// Verifies the content (data) against the signature with the supplied set of keys.
        /// </summary>
        /// <param name="signature"></param>
        /// <param name="data"></param>
        /// <param name="keys"></param>
        /// <returns>
        /// A result set, which if not successful, can be used to generate an exception to throw.
        /// </returns>
        /// <see cref="http://en.wikipedia.org/wiki/Try-Parse_Pattern"/>
        SignatureVerificationResult Verify(
            object signature,
            TContent data,
            IEnumerable<TKey> keys);
    }

    /// <summary>
    /// Looks up a verifier by algorithm name or id; when more than one verifier handles the same
    /// algorithm, Priority is meant to decide which one is returned.
    /// </summary>
    public interface ISignatureVerifierProvider
    {
        /// <param name="algorithmName"></param>
        /// <returns></returns>
        ISignatureVerifier GetVerifier(string algorithmName);

        /// <param name="algorithmId"></param>
        /// <returns></returns>
        ISignatureVerifier GetVerifier(Guid algorithmId);

        /// <param name="algorithmName"></param>
        /// <returns></returns>
        ISignatureVerifier<TContent, TKey> GetVerifier<TContent, TKey>(string algorithmName);

        /// <param name="algorithmId"></param>
        /// <returns></returns>
        ISignatureVerifier<TContent, TKey> GetVerifier<TContent, TKey>(Guid algorithmId);
    }

    /// <summary>
    /// Delegate supplying all registered verifiers, including any that overlap on an algorithm.
    /// </summary>
    public delegate IEnumerable<ISignatureVerifier> ResolveSignatureVerifiers();
}
