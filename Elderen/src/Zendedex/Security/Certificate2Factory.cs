/*
 * Builds ICertificate2 instances: the byte-array overload parses the raw data into an
 * X509Certificate2 and passes it on to the overload that wraps it.
 */
using System.Security.Cryptography.X509Certificates;

namespace Zendedex.Security
{
    public class Certificate2Factory : ICertificate2Factory
    {
        public ICertificate2 Create(byte[] raw)
        {
            return Create(new X509Certificate2(raw));
        }

        public ICertificate2 Create(X509Certificate2 certificate)
        {
            return new Certificate2(certificate);
        }
    }
}
