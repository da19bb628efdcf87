/*
 * Opens certificate stores by location and name, with an overload that also takes open flags.
 */
using System.Security.Cryptography.X509Certificates;

namespace Zendedex.Security
{
    public interface ICertificateStoreFactory
    {
        ICertificateStore GetStore(StoreLocation location, string storeName);
        ICertificateStore GetStore(StoreLocation location, string storeName,OpenFlags openFlags);
    }
}
