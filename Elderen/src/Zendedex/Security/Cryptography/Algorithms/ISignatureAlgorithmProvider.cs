/*
 * Looks up signature algorithms by name, by id or by OID. The generic overloads return the result
 * as the requested algorithm type. Lookup by OID yields algorithms that also carry their OID.
 */
using System;
using System.Security.Cryptography;

namespace Zendedex.Security.Cryptography.Algorithms
{
    /// <summary>
    /// Finds signature algorithms by name, id or OID.
    /// </summary>
    public interface ISignatureAlgorithmProvider
    {
        ISignatureAlgorithm GetAlgorithm(string algorithmName);

        ISignatureAlgorithm GetAlgorithm(Guid algorithmId);

        /// <summary>
        /// OID lookup returns ISignatureAlgorithmWithOid rather than the plain algorithm interface.
        /// </summary>
        ISignatureAlgorithmWithOid GetAlgorithm(Oid oid);

        TAlgorithm GetAlgorithm<TAlgorithm>(Guid algorithmId) where TAlgorithm : ISignatureAlgorithm;

        TAlgorithm GetAlgorithm<TAlgorithm>(string algorithmName) where TAlgorithm : ISignatureAlgorithm;

        TAlgorithm GetAlgorithm<TAlgorithm>(Oid oid) where TAlgorithm : ISignatureAlgorithmWithOid;
    }
}
