using System;
using System.Security.Cryptography.Pkcs;
using Zendedex.Annotations;

namespace Zendedex.Security.Cryptography.Algorithms
{
    /// <summary>
    /// Outcome of checking one signature with one algorithm.
    /// </summary>
    [Immutable]
    public class SignatureVerificationResult
    {
        public object Signature { get; }

        public string Name { get; }

        public Guid Id { get; }

        /// <summary>
        /// Internal check if the algorithm worked with <see cref="Signature"/>. Usually a
        /// value indicates that a <see cref="Valid"/> return value will be <see langword="false"/>, but a
        /// <see langword="null"/> could mean "no exception was encountered" and the subsequent <see cref="Valid"/>
        /// value will determine whether it's valid or not.
        /// </summary>
        /// <remarks>Generally this is ignore in favor of <see cref="Valid"/>, because when <see cref="Valid"/> is
        /// <see langword="false"/> the data should be disregarded; "it doesn't matter why not: if it's not valid, it's
        /// not valid".</remarks>
        public Exception VerificationException { get; }

        public bool Valid
        {
            get
            {
                // Valid requires a found signature and no recorded exception; the shown code
                // applies no other check.
                return Found && VerificationException == null;
            }
        }

        /// <summary>
        /// Return <see langword="true"/> if the signature was found; this does not determine validity
        /// </summary>
        public bool Found
        {
            get
            {
                // A result with a signature but an empty name counts as not found and therefore
                // not valid.
                return Signature != null && !string.IsNullOrEmpty(Name);
            }
        }

        /// <summary>
        /// A CMS result: the signer found (null when none), the algorithm and any verification failure.
        /// </summary>
        public SignatureVerificationResult(SignerInfo signerInfo, string algorithmName, Guid algorithmId, Exception verificationException = null)
            : this((object)signerInfo, algorithmName, algorithmId, verificationException)
        {
        }

        public SignatureVerificationResult(object signature, string name, Guid id, Exception verificationException)
        {
            Signature = signature;
            Name = name;
            Id = id;
            VerificationException = verificationException;
        }
    }
}
