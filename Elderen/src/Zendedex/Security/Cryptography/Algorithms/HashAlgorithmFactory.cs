/*
 * Resolves hash algorithm implementations by id, by name or by purpose. The constructor only
 * stores the two delegates and the log, and LoadInternal builds the lookup tables the first time
 * any lookup reads _internal.Value. For each purpose it keeps two preferred factories: the first
 * match, and the first match whose IsFileOnly is false. It also keeps the full list of matches.
 * Ids or purposes that find no implementation are logged, not thrown; lookups that miss throw
 * ArgumentException, except the priority and list queries, which return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elderen;
using Zendedex.Logging;

namespace Zendedex.Security.Cryptography.Algorithms
{
    public class HashAlgorithmFactory : IHashAlgorithmFactory
    {
        private readonly IApplicationLog _log;

        /// <summary>
        /// No configuration or factory is read until Value is first accessed, so a null
        /// configuration or a failing resolver surfaces on the first lookup, not in the
        /// constructor.
        /// </summary>
        private readonly SafeLazy<HashAlgorithmFactoryInternal> _internal;

        protected readonly ResolveHashFactories _resolveHashFactoriesFunc;

        protected readonly GetHashAlgorithmFactoryConfiguration _getConfigurationFunc;

        public HashAlgorithmFactory(ResolveHashFactories resolveHashFactoriesFunc, GetHashAlgorithmFactoryConfiguration getConfigurationFunc, IApplicationLog log)
        {
            _resolveHashFactoriesFunc = resolveHashFactoriesFunc ?? throw new ArgumentNullException(nameof(resolveHashFactoriesFunc));

            _getConfigurationFunc = getConfigurationFunc ?? throw new ArgumentNullException(nameof(getConfigurationFunc));

            _log = log ?? throw new ArgumentNullException(nameof(log));

            _internal = new SafeLazy<HashAlgorithmFactoryInternal>(LoadInternal);
        }
        
        private HashAlgorithmFactoryInternal LoadInternal()
        {
            var configuration = _getConfigurationFunc();

            // The resolved factories are materialised once because each configured id scans them
            // with FirstOrDefault. When two factories share an id, the purpose lookups take the
            // first in resolver order, while the id table below keeps the last.
            var hashFactories = _resolveHashFactoriesFunc().ToList();

            var @internal = new HashAlgorithmFactoryInternal(configuration);

            if (configuration.AlgorithmConfiguration != null)
            {
                // If a purpose appears twice, the later entry replaces the earlier entry's list,
                // and also its preferred factories whenever it found any.
                foreach (var entry in configuration.AlgorithmConfiguration)
                {
                    // Select the first algorithm matching each Id:

                    IHashAlgorithmInstanceFactory first = null, firstIncludingFileOnly = null;

                    var implementations = new List<IHashAlgorithmInstanceFactory>();

                    // The configured order is the preference order: under the defaults, Signing
                    // tries SHA256Id before SHA1Id, so SHA256 becomes first if it is registered. A
                    // null id list counts as empty, which logs both no-algorithm errors below and
                    // stores an empty list.
                    foreach (var algorithmId in entry.AlgorithmIds ?? Array.Empty<Guid>())
                    {
                        var implementation = hashFactories.FirstOrDefault(f => f.Id == algorithmId);

                        if (implementation != null)
                        {
                            if (first == null)
                            {
                                first = implementation;
                            }

                            // firstIncludingFileOnly takes the first match whose IsFileOnly is
                            // false. For ids [A (file-only), B], first is A and
                            // firstIncludingFileOnly is B.
                            if (firstIncludingFileOnly == null && !implementation.IsFileOnly)
                            {
                                firstIncludingFileOnly = implementation;
                            }

                            implementations.Add(implementation);
                        }
                        else
                        {
                            // An unregistered id is logged and skipped, so the remaining ids can
                            // still serve the purpose.
                            _log.Error(
                                $@"Unable to find hash algorithm factory for configured algorithm ""{algorithmId}"" listed for purpose ""{entry.Purpose}"".");
                        }
                    }

                    // If we don't even have one algorithm, we have a major problem.

                    if (first != null)
                    {
                        // This table is read when includeFileOnly is true, and by the obsolete
                        // overloads.
                        @internal._hashFactoryByPurposeWithFileOnly[entry.Purpose] = first;
                    }
                    else
                    {
                        _log.Error($@"There are no hash algorithms (including file-only) for configured purpose ""{entry.Purpose}"".");
                    }

                    if (firstIncludingFileOnly != null)
                    {
                        // This table is read when includeFileOnly is false, which is the default.
                        // A purpose whose matches are all file-only gets no entry here, so Create2
                        // throws for it and GetPriorityAlgorithmForPurpose2 returns null.
                        @internal._hashFactoryByPurposeNoFileOnly[entry.Purpose] = firstIncludingFileOnly;
                    }
                    else
                    {
                        _log.Error($@"There are no hash algorithms (excluding file-only) for configured purpose ""{entry.Purpose}"".");
                    }

                    // Select is deferred: each enumeration of this stored sequence builds new
                    // HashAlgorithmFactoryEntry objects from the captured list. An implementation
                    // with a null or empty Name makes that enumeration throw.
                    @internal._hashFactoriesByPurpose[entry.Purpose] = implementations
                        .Select(afp => new HashAlgorithmFactoryEntry(
                            afp.Id,
                            afp.Name,
                            afp.IsFileOnly,
                            afp.Create));
                }
            }

            // Every resolved factory can be reached by id and by name, whether or not a purpose
            // lists it. Indexer assignment means a later factory with the same id or name replaces
            // the earlier one.
            foreach (var hashFactory in hashFactories)
            {
                @internal._hashFactoryById[hashFactory.Id] = hashFactory;

                // The name table ignores case, so Create("sha256") finds a factory named SHA256.
                @internal._hashFactoryByName[hashFactory.Name] = hashFactory;
            }

            return @internal;
        }
        
        public IHashAlgorithm Create(Guid id)
        {
            if (!_internal.Value._hashFactoryById.TryGetValue(id, out var af))
            {
                throw new ArgumentException($@"Unable to find implementation of hash algorithm ""{id}""", nameof(id));
            }

            return af.Create();
        }
        
        public IHashAlgorithm Create(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException(@"name cannot be null or empty", nameof(name));
            }

            if (!_internal.Value._hashFactoryByName.TryGetValue(name, out var af))
            {
                throw new ArgumentException(@"Unable to find implementation of hash algorithm named """ + name + @"""", nameof(name));
            }

            return af.Create();
        }
        
        [Obsolete("Use Create2 and specify whether to include file-only algorithms like authenticode (this method does include authenticode if configured).")]
        public IHashAlgorithm Create(HashAlgorithmPurposes purpose)
        {
            // This behaves the same as Create2(purpose, true).
            if (!_internal.Value._hashFactoryByPurposeWithFileOnly.TryGetValue(purpose, out var af))
            {
                throw new ArgumentException($@"Unable to find implementation of hash algorithm (including file-only) for purpose ""{purpose}""", nameof(purpose));
            }

            return af.Create();
        }

        /// <exception cref="ArgumentException">purpose not found by configuration.</exception>
        public IHashAlgorithm Create2(HashAlgorithmPurposes purpose, bool includeFileOnly = default)
        {
            IHashAlgorithmInstanceFactory af;

            if (includeFileOnly)
            {
                if (!_internal.Value._hashFactoryByPurposeWithFileOnly.TryGetValue(purpose, out af))
                {
                    throw new ArgumentException($@"Unable to find implementation of hash algorithm (including file-only) for purpose ""{purpose}""", nameof(purpose));
                }
            }
            else
            {
                if (!_internal.Value._hashFactoryByPurposeNoFileOnly.TryGetValue(purpose, out af))
                {
                    throw new ArgumentException($@"Unable to find implementation of hash algorithm (excluding file-only) for purpose ""{purpose}""", nameof(purpose));
                }
            }

            return af.Create();
        }

        [Obsolete("Use GetPriorityAlgorithmForPurpose2 and specify whether to include file-only algorithms like authenticode (this method does include authenticode if configured).")]
        public Guid? GetPriorityAlgorithmForPurpose(HashAlgorithmPurposes purpose)
        {
            // Returns null instead of throwing when the purpose has no entry.
            if (!_internal.Value._hashFactoryByPurposeWithFileOnly.TryGetValue(purpose, out var af))
            {
                return default;
            }

            return af.Id;
        }

        public Guid? GetPriorityAlgorithmForPurpose2(HashAlgorithmPurposes purpose, bool includeFileOnly = default)
        {
            if (includeFileOnly)
            {
                if (!_internal.Value._hashFactoryByPurposeWithFileOnly.TryGetValue(purpose, out var af))
                {
                    return default;
                }

                return af.Id;
            }
            else
            {
                if (!_internal.Value._hashFactoryByPurposeNoFileOnly.TryGetValue(purpose, out var af))
                {
                    return default;
                }

                return af.Id;
            }
        }

        public IEnumerable<HashAlgorithmFactoryEntry> GetAllAlgorithmsForPurpose(HashAlgorithmPurposes purpose)
        {
            // TryGetValue leaves items null for a purpose that was never configured, so callers
            // get null rather than an empty sequence. A configured purpose whose ids all went
            // unmatched yields an empty sequence.
            _internal.Value._hashFactoriesByPurpose.TryGetValue(purpose, out var items);

            return items;
        }

        /// <remarks>
        /// Use this method when you need a SHA1 for *non-security* purposes. Please do not use SHA1 *for any security purpose*.
        /// </remarks>
        public static IHashAlgorithm CreateNonSecuritySHA1()
        {
            // Bypasses the configuration and the resolved factories: it wraps a fresh SHA1 under
            // SHA1ForNonSecurityId, with the same name as HashAlgorithms.SHA1ForNonSecurityName.
            // It works even when no factory is registered for that id.
            return new Hashes.HashAlgorithmWrapper(System.Security.Cryptography.SHA1.Create(), HashAlgorithms.SHA1ForNonSecurityId, "SHA1NonSecurity");
        }

        public void Reset()
        {
            // The tables are only reached through _internal.Value, so what this does to the holder
            // decides whether later lookups see changed configuration or factories.
            _internal.Reset();
        }

        /// <summary>
        /// Filled only inside LoadInternal; after that, lookups only read it.
        /// </summary>
        private sealed class HashAlgorithmFactoryInternal
        {
            public readonly IHashAlgorithmFactoryConfiguration _configuration;

            public readonly Dictionary<Guid, IHashAlgorithmInstanceFactory> _hashFactoryById = new Dictionary<Guid, IHashAlgorithmInstanceFactory>();

            public readonly Dictionary<string, IHashAlgorithmInstanceFactory> _hashFactoryByName = new Dictionary<string, IHashAlgorithmInstanceFactory>(StringComparer.OrdinalIgnoreCase);

            public readonly Dictionary<HashAlgorithmPurposes, IHashAlgorithmInstanceFactory> _hashFactoryByPurposeWithFileOnly = new Dictionary<HashAlgorithmPurposes, IHashAlgorithmInstanceFactory>();

            public readonly Dictionary<HashAlgorithmPurposes, IHashAlgorithmInstanceFactory> _hashFactoryByPurposeNoFileOnly = new Dictionary<HashAlgorithmPurposes, IHashAlgorithmInstanceFactory>();

            public readonly Dictionary<HashAlgorithmPurposes, IEnumerable<HashAlgorithmFactoryEntry>> _hashFactoriesByPurpose = new Dictionary<HashAlgorithmPurposes, IEnumerable<HashAlgorithmFactoryEntry>>();

            /// <exception cref="ArgumentNullException">configuration is <see langword="null"/>.</exception>
            public HashAlgorithmFactoryInternal(IHashAlgorithmFactoryConfiguration configuration)
            {
                _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            }
        }
    }
}
