/*
 * Resolves signature algorithm objects by name, Guid id or OID and caches each one it finds. The
 * resolve delegate's output is frozen into an immutable list through the SafeLazy field, and every
 * cache miss scans that list. Each kind of key has its own concurrent dictionary filled through
 * GetOrAdd, so a repeated lookup skips the scan. The generic overloads call the non-generic ones,
 * then check the result against the requested type and throw InvalidTypeAlgorithmTypeException
 * when it does not match.
 */
using Elderen;
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Linq;
using System.Security.Cryptography;
using Zendedex.Logging;

namespace Zendedex.Security.Cryptography.Algorithms
{
    public class SignatureAlgorithmProvider : ISignatureAlgorithmProvider
    {
        #region Fields
        protected readonly IApplicationLog _log;
        protected readonly ResolveSignatureAlgorithms _resolveSignatureAlgorithmsFunc;
        protected readonly ISignatureAlgorithmProviderConfiguration _configuration;
        protected readonly SafeLazy<IImmutableList<ISignatureAlgorithm>> _algorithms;//Safe for thread synch. so the algorithms are only loaded once
        /// <summary>
        /// Keyed with the same case-insensitive comparer used in the name search, so
        /// "SHA256WithRSAEncryption" and "sha256WithRSAEncryption" share one entry.
        /// </summary>
        protected readonly ConcurrentDictionary<string, ISignatureAlgorithm> _algorithmsByName = new ConcurrentDictionary<string, ISignatureAlgorithm>(SignatureAlgorithms.AlgorithmNameComparer);//This needs to be concurrent because it's modified after __algorithms have been loaded. Modifications to algorithm-containg collections must be concurrent (or locked)
        protected readonly ConcurrentDictionary<Guid, ISignatureAlgorithm> _algorithmsById = new ConcurrentDictionary<Guid, ISignatureAlgorithm>();//This needs to be concurrent because it's modified after __algorithms have been loaded. Modifications to algorithm-containg collections must be concurrent (or locked)
        /// <summary>
        /// Keyed by the dotted OID string compared ordinally, matching the ordinal search in
        /// GetAlgorithm(Oid).
        /// </summary>
        protected readonly ConcurrentDictionary<string, ISignatureAlgorithmWithOid> _algorithmsByOidValue = new ConcurrentDictionary<string, ISignatureAlgorithmWithOid>(StringComparer.Ordinal);//This needs to be concurrent because it's modified after __algorithms have been loaded. Modifications to algorithm-containg collections must be concurrent (or locked).
        #endregion

        #region Constructors

        /// <summary>
        /// All three arguments are required. LoadAlgorithms is handed to SafeLazy as a delegate and
        /// is read through its Value inside each lookup's factory.
        /// </summary>
        public SignatureAlgorithmProvider(ResolveSignatureAlgorithms resolveSignatureAlgorithmsFunc, ISignatureAlgorithmProviderConfiguration configuration, IApplicationLog log)
        {
            if (resolveSignatureAlgorithmsFunc == null) throw new ArgumentNullException("resolveSignatureAlgorithmsFunc");
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (log == null) throw new ArgumentNullException("log");

            _resolveSignatureAlgorithmsFunc = resolveSignatureAlgorithmsFunc;
            _configuration = configuration;
            _log = log;

            _algorithms = new SafeLazy<IImmutableList<ISignatureAlgorithm>>(LoadAlgorithms);
        }

        #endregion

        #region Methods

        /// <summary>
        /// A subclass can override this to change where the list comes from. ToImmutableList takes
        /// a snapshot, so later changes to the resolver's source are not seen by this provider.
        /// </summary>
        protected virtual IImmutableList<ISignatureAlgorithm> LoadAlgorithms()
        {
            return _resolveSignatureAlgorithmsFunc().ToImmutableList();
        }

        /// <summary>
        /// Null or empty names are rejected up front. On a miss, the factory takes the first
        /// algorithm whose Name matches case-insensitively. If none matches it throws, and because
        /// GetOrAdd stores nothing when the factory throws, a later call with the same name scans
        /// again. Two threads missing at once may both run the factory, but both get the single
        /// value that was stored.
        /// </summary>
        public ISignatureAlgorithm GetAlgorithm(String algorithmName)
        {
            if (String.IsNullOrEmpty(algorithmName)) throw new ArgumentException("algorithmName cannot be null or empty", "algorithmName");

            return _algorithmsByName.GetOrAdd(algorithmName, name =>
            {
                ISignatureAlgorithm algorithm = _algorithms.Value.FirstOrDefault(a => SignatureAlgorithms.AlgorithmNameComparer.Equals(a.Name, name));

                if (algorithm == null)
                {
                    throw new UnknownSignatureAlgorithmException(String.Format("Unable to find signature algorithm with name \"{0}\"", name)) { AlgorithmName = name };
                }

                return algorithm;
            });

        }

        /// <summary>
        /// Follows the same caching and failure rules as the name lookup, using Guid equality.
        /// Guid.Empty is not treated specially and is searched like any other id.
        /// </summary>
        public ISignatureAlgorithm GetAlgorithm(Guid algorithmId)
        {
            return _algorithmsById.GetOrAdd(algorithmId, id =>
            {
                ISignatureAlgorithm algorithm = _algorithms.Value.FirstOrDefault(a => a.Id == id);

                if (algorithm == null)
                {
                    throw new UnknownSignatureAlgorithmException(String.Format("Unable to find signature algorithm with ID \"{0}\"", id)) { AlgorithmId = id };
                }

                return algorithm;
            });
        }

        /// <summary>
        /// Only algorithms that also implement ISignatureAlgorithmWithOid are candidates. The cache
        /// key and the match both use oid.Value ordinally, so two Oids with the same dotted value
        /// and different friendly names hit the same entry.
        /// </summary>
        public ISignatureAlgorithmWithOid GetAlgorithm(Oid oid)
        {
            if (oid == null) throw new ArgumentNullException("oid");
            return _algorithmsByOidValue.GetOrAdd(oid.Value, id =>
            {
                ISignatureAlgorithmWithOid algorithm = _algorithms.Value.OfType<ISignatureAlgorithmWithOid>().FirstOrDefault(a => StringComparer.Ordinal.Equals(a.Oid.Value, oid.Value));

                if (algorithm == null)
                {
                    throw new UnknownSignatureAlgorithmException(String.Format("Unable to find signature algorithm with OID \"{0}\"", id)) { Oid = oid };
                }

                return algorithm;
            });
        }

        /// <summary>
        /// Unknown ids still throw UnknownSignatureAlgorithmException from the non-generic lookup.
        /// A found algorithm is returned only if it is a TAlgorithm; otherwise the exception
        /// carries both the id and the found instance.
        /// </summary>
        public TAlgorithm GetAlgorithm<TAlgorithm>(Guid algorithmId)
            where TAlgorithm : ISignatureAlgorithm
        {

            ISignatureAlgorithm algorithm = GetAlgorithm(algorithmId);

            if (algorithm == null)
            {
                return default(TAlgorithm);
            }

            TAlgorithm concreteType;
            if (algorithm is TAlgorithm)
            {
                concreteType = (TAlgorithm)algorithm;
                return concreteType;
            }

            throw new InvalidTypeAlgorithmTypeException(String.Format("Algorithm \"{0}\" is \"{1}\" and doesn't implement \"{2}\"", algorithmId, algorithm.GetType().FullName, typeof(TAlgorithm).FullName)) { AlgorithmId = algorithmId, Algorithm = algorithm };
        }

        /// <summary>
        /// Name counterpart of the id overload: the name is matched case-insensitively, and a type
        /// mismatch sets AlgorithmName instead of AlgorithmId.
        /// </summary>
        public TAlgorithm GetAlgorithm<TAlgorithm>(string algorithmName)
            where TAlgorithm : ISignatureAlgorithm
        {
            ISignatureAlgorithm algorithm = GetAlgorithm(algorithmName);

            if (algorithm == null)
            {
                return default(TAlgorithm);
            }

            TAlgorithm concreteType;
            if (algorithm is TAlgorithm)
            {
                concreteType = (TAlgorithm)algorithm;
                return concreteType;
            }

            throw new InvalidTypeAlgorithmTypeException(String.Format("Algorithm \"{0}\" is \"{1}\" and doesn't implement \"{2}\"", algorithmName, algorithm.GetType().FullName, typeof(TAlgorithm).FullName)) { AlgorithmName = algorithmName, Algorithm = algorithm };
        }

        /// <summary>
        /// Constrained to ISignatureAlgorithmWithOid because the OID lookup only yields such
        /// algorithms. On a mismatch, the exception gets Oid set and the dotted value in its
        /// message.
        /// </summary>
        public TAlgorithm GetAlgorithm<TAlgorithm>(Oid oid)
            where TAlgorithm : ISignatureAlgorithmWithOid
        {
            ISignatureAlgorithmWithOid algorithm = GetAlgorithm(oid);

            if (algorithm == null)
            {
                return default(TAlgorithm);
            }

            TAlgorithm concreteType;
            if (algorithm is TAlgorithm)
            {
                concreteType = (TAlgorithm)algorithm;
                return concreteType;
            }

            throw new InvalidTypeAlgorithmTypeException(String.Format("Algorithm \"{0}\" is \"{1}\" and doesn't implement \"{2}\"", oid.Value, algorithm.GetType().FullName, typeof(TAlgorithm).FullName)) { Oid = oid, Algorithm = algorithm };
        }
        #endregion
    }
}
