/*
 * Opens an X509Store by name and location with the given OpenFlags and wraps it in a
 * CertificateStore, whose Dispose closes it. The caller owns the result and must dispose it.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Zendedex.Security
{
    public class CertificateStoreFactory : ICertificateStoreFactory
    {
        public CertificateStoreFactory()
        {
        }


        public ICertificateStore GetStore(StoreLocation location, string storeName, OpenFlags openFlags)
        {
            if (string.IsNullOrEmpty(storeName))
            {
                throw new ArgumentException("storeName cannot be null or empty", nameof(storeName));
            }
            var store = new X509Store(storeName, location);
            store.Open(openFlags);

            return new CertificateStore(store);
        }
        /// <summary>
        /// Defaults to ReadOnly, which is enough for searching but not for Add or Remove.
        /// </summary>
        public ICertificateStore GetStore(StoreLocation location, string storeName)
        {
            return GetStore(location, storeName, OpenFlags.ReadOnly);
        }
    }
}
