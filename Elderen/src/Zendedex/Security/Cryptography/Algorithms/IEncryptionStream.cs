/*
 * Encryption stream contract that adds Write, plus Flush and FlushFinalBlock for ending the
 * output.
 */
namespace Zendedex.Security.Cryptography.Algorithms
{
    public interface IEncryptionStream : ICryptoStreamBase
    {
        void Flush();
        void FlushFinalBlock();
        void Write(byte[] buffer, int offset, int count);
    }
}
