/*
 * Declares an empty public class whose only member is a parameterless constructor.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Elderen.Win32
{
    public class CryptoApiNative
    {
        public CryptoApiNative()
        {
        }
    }
}
