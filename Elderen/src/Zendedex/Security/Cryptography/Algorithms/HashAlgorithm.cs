using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using CommonServiceLocator;
using System.Collections.Concurrent;

namespace Zendedex.Security.Cryptography.Algorithms
{
    /// <summary>
    /// Defines hash algorithm types. These are a factory pattern used to determine how to allocate.
    /// </summary>
    [Flags]
    public enum HashAlgorithmPurposes
    {
        /// <summary>
        /// Purposed for authenticity
        /// See <see cref="http://en.wikipedia.org/wiki/Digital_Signature"/>
        /// </summary>
        Signing = 0x1,

        /// <summary>
        /// Purposed for detecting modification of data
        /// See <see cref="http://en.wikipedia.org/wiki/Data_integrity"/>
        /// See <see cref="http://en.wikipedia.org/wiki/Checksum"/>
        /// </summary>
        ModificationDetection = 0x2,

        /// <summary>
        /// Purposed for determining data origin or location, which is separate from the data itself.
        /// <see cref="http://en.wikipedia.org/wiki/Hash_function"/>
        /// </summary>
        Identification = 0x4,

        /// <summary>
        /// The agent's names for the purposes above: server commands are signed, socket ids
        /// detect modification, client item hashes identify content (inventory).
        /// </summary>
        ServerCommand = Signing,
        SocketIdentifier = ModificationDetection,
        ClientItemIdentifier = Identification,
    }

    /// <summary>
    /// Links one purpose to the ids of the algorithms allowed for it.
    /// </summary>
    public interface IHashAlgorithmPurposeConfiguration
    {
        HashAlgorithmPurposes Purpose { get; }

        IEnumerable<Guid> AlgorithmIds { get;  }
    }

    /// <summary>
    /// Id matches the ids listed in IHashAlgorithmPurposeConfiguration.AlgorithmIds.
    /// </summary>
    public interface IHashAlgorithmInstanceFactory
    {
        Guid Id { get; }

        string Name { get; }

        /// <summary>
        /// True when the algorithm is meant to hash files only.
        /// </summary>
        bool IsFileOnly { get; }

        /// <summary>
        /// Each call returns a new hash instance.
        /// </summary>
        IHashAlgorithm Create();
    }

    /// <summary>
    /// Delegate giving the available factories, so they can be supplied through injection.
    /// </summary>
    public delegate IEnumerable<IHashAlgorithmInstanceFactory> ResolveHashFactories();

    public delegate IHashAlgorithm CreateHashAlgorithm();

    public delegate IHashAlgorithmFactoryConfiguration GetHashAlgorithmFactoryConfiguration();
}
