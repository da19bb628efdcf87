using System;
using Zendedex.Annotations;

namespace Zendedex.Security.Cryptography.Algorithms
{
    /// <summary>
    /// An encryption algorithm
    /// </summary>
    public interface IEncryptionAlgorithm : IDisposable
    {
        /// <summary>
        /// The unique ID of the algorithm
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// The unique ID of the family of algorithms
        /// </summary>
        Guid FamilyId { get; }

        /// <summary>
        /// Whether the algorithm is symmetric (true) or asymmetric (false)
        /// </summary>
        bool IsSymmetric { get; }
    }
}
