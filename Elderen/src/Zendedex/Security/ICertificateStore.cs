using System;
using System.Collections.Generic;

namespace Zendedex.Security
{
    /// <summary>
    /// Disposing closes the store, so enumerate Certificates before disposal.
    /// </summary>
    public interface ICertificateStore : IDisposable
    {
        /// <summary>
        /// Returns all certificates in the store
        /// </summary>
        IEnumerable<ICertificate2> Certificates { get; }

        /// <summary>
        /// Finds all certificates with the specified thumbprint
        /// </summary>
        /// <param name="thumbprint">The thumbprint</param>
        /// <param name="validOnly">Only search for valid certificates?</param>
        IEnumerable<ICertificate2> FindByThumbprint(string thumbprint, bool validOnly);

        /// <summary>
        /// Removes a certificate from the store
        /// </summary>
        void Remove(ICertificate2 certificate);

        /// <summary>
        /// Adds a certificate to the store.
        /// </summary>
        void Add(ICertificate2 certificate);
    }
}
