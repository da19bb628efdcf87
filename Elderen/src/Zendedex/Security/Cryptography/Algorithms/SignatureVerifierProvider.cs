/*
 * Finds a signature verifier for an algorithm name or id, optionally also requiring a given
 * content type and key type. On first use, the resolve delegate's verifiers are sorted by
 * descending Priority into an immutable list. Each distinct SignatureAlgorithmKey is cached with
 * the verifier found for it, or with null when none matched, so a miss is remembered too. The
 * public overloads only build the key, and the generic ones cast the cached result to
 * ISignatureVerifier<TContent, TKey>.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Linq;
using Zendedex.Logging;

namespace Zendedex.Security.Cryptography.Algorithms
{
    public class SignatureVerifierProvider : ISignatureVerifierProvider
    {
        #region Fields
        protected readonly IApplicationLog _log;
        protected readonly ResolveSignatureVerifiers _resolveSignatureVerifiersFunc;
        protected readonly Elderen.SafeLazy<IImmutableList<ISignatureVerifier>> _verifiers;//Safe for thread synch. so the algorithms are only loaded once
        protected readonly ConcurrentDictionary<SignatureAlgorithmKey, ISignatureVerifier> _verifiersByKey = new ConcurrentDictionary<SignatureAlgorithmKey, ISignatureVerifier>();
        #endregion

        #region Constructors
        public SignatureVerifierProvider(IApplicationLog log, ResolveSignatureVerifiers resolveSignatureVerifiersFunc)
        {
            if (log == null) throw new ArgumentNullException("log");
            if (resolveSignatureVerifiersFunc == null) throw new ArgumentNullException("resolveSignatureVerifiersFunc");

            _log = log;
            _resolveSignatureVerifiersFunc = resolveSignatureVerifiersFunc;
            _verifiers = new Elderen.SafeLazy<IImmutableList<ISignatureVerifier>>(LoadVerifiers);
        }
        #endregion

        #region Methods
        protected virtual IImmutableList<ISignatureVerifier> LoadVerifiers()
        {
            // Descending order makes GetVerifier try higher-priority verifiers first.
            // OrderByDescending is stable, so verifiers with equal Priority keep the resolver's
            // order.
            return _resolveSignatureVerifiersFunc().OrderByDescending(s => s.Priority).ToImmutableList();
        }

        /// <summary>
        /// A verifier qualifies when the key has a non-empty name found in CanVerifyAlgorithmNames,
        /// or a non-empty id found in CanVerifyAlgorithmIds (&amp;&amp; binds tighter than ||). The
        /// first qualifying verifier in priority order wins, subject to the type check below.
        /// </summary>
        protected ISignatureVerifier GetVerifier(SignatureAlgorithmKey ikey)
        {
            return _verifiersByKey.GetOrAdd(ikey, key =>
            {
                ISignatureVerifier result = null;

                foreach (ISignatureVerifier verifier in _verifiers.Value)
                {
                    //Look for something that handles this...
                    if (!String.IsNullOrEmpty(key.Name) && verifier.CanVerifyAlgorithmNames.Contains(key.Name)
                        || key.Id != Guid.Empty && verifier.CanVerifyAlgorithmIds.Contains(key.Id))
                    {
                        //Now check content type
                        if (key.ContentType == null || key.KeyType == null) { result = verifier; break; }//No need to check content type if content type is null
                        // When both types are given, only the first closed ISignatureVerifier<,>
                        // interface found on the runtime type is compared. Both of its generic
                        // arguments must equal the key's types exactly, so a verifier for a base
                        // or derived content type does not match.
                        var c = verifier.GetType().GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ISignatureVerifier<,>)).FirstOrDefault();
                        if (c != null)
                        {
                            var args = c.GetGenericArguments();
                            if (args.Length == 2)
                            {
                                var contentType = args[0];
                                var keyType = args[1];
                                if (contentType == key.ContentType && keyType == key.KeyType)
                                {
                                    result = verifier; break;
                                }
                            }
                        }
                    }
                }

                // Null is both returned and cached when nothing matched, and callers of the public
                // overloads receive that null.
                return result;
            });
        }

        public ISignatureVerifier GetVerifier(String algorithmName)
        {
            return GetVerifier(new SignatureAlgorithmKey(algorithmName, Guid.Empty, null, null));
        }

        public ISignatureVerifier GetVerifier(Guid algorithmId)
        {
            return GetVerifier(new SignatureAlgorithmKey(null, algorithmId, null, null));
        }

        public ISignatureVerifier<TContent, TKey> GetVerifier<TContent, TKey>(String algorithmName)
        {
            // Casting null yields null. When a verifier was found, its interface arguments already
            // matched TContent and TKey, so the cast succeeds.
            return (ISignatureVerifier<TContent, TKey>)GetVerifier(new SignatureAlgorithmKey(algorithmName, Guid.Empty, typeof(TContent), typeof(TKey)));
        }

        public ISignatureVerifier<TContent, TKey> GetVerifier<TContent, TKey>(Guid algorithmId)
        {
            return (ISignatureVerifier<TContent, TKey>)GetVerifier(new SignatureAlgorithmKey(null, algorithmId, typeof(TContent), typeof(TKey)));
        }
        #endregion
    }
}
