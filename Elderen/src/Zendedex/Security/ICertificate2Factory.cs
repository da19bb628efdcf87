/*
 * Declares how ICertificate2 instances are built from raw bytes or from an X509Certificate2.
 */
using System.Security.Cryptography.X509Certificates;

namespace Zendedex.Security
{
    public interface ICertificate2Factory
    {
        ICertificate2 Create(byte[] raw);

        ICertificate2 Create(X509Certificate2 certificate);
    }
}
