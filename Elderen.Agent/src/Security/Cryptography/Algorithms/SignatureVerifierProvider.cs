/*
 * Passes the resolver's ISignatureVerifier lookup to the base as a delegate, so verifiers are
 * resolved only when the base invokes it.
 */
using Zendedex;
using Zendedex.Logging;
using Zendedex.Security.Cryptography.Algorithms;

namespace Elderen.Agent.Security.Cryptography.Algorithms
{
    public sealed class SignatureVerifierProvider : Zendedex.Security.Cryptography.Algorithms.SignatureVerifierProvider
    {
        public SignatureVerifierProvider(IResolver resolver, IApplicationLog log)
            : base(log, resolver.ResolveAll<ISignatureVerifier>)
        {
        }
    }
}
