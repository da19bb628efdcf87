using System.Security.Cryptography.X509Certificates;

namespace Zendedex.Security
{
    public static class CertificateStoreFactoryExtensions
    {
        /// <summary>
        /// Gets a read only store for searching
        /// </summary>
        public static ICertificateStore GetStore(
            this ICertificateStoreFactory store,
            StoreLocation location,
            StoreName storeName)
        {
            // The enum member is mapped to the store's system name, which is then used as the store name.
            return store.GetStore(location, GetStoreName(storeName));
        }
        /// <summary>
        /// Gets a store with the specified openflags
        /// </summary>
        public static ICertificateStore GetStore(
            this ICertificateStoreFactory store,
            StoreLocation location,
            StoreName storeName,
            OpenFlags openFlags)
        {
            // The openFlags are passed through unchanged, so callers that need to add or remove
            // certificates must request write access here.
            return store.GetStore(location, GetStoreName(storeName), openFlags);
        }

        private static string GetStoreName(StoreName storeName)
        {
            return storeName == StoreName.CertificateAuthority ? "CA" : storeName.ToString();
        }
    }
}
