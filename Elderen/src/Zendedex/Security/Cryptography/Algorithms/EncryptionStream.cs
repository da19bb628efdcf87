/*
 * Wraps a caller's stream in a CryptoStream built from a given transform and mode. It exposes that
 * stream through both the encryption and decryption interfaces and forwards writes, reads and
 * flushes to it unchanged.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Zendedex.Security.Cryptography.Algorithms
{
   public sealed class EncryptionStream
      : IEncryptionStream, IDecryptionStream
   {
      private readonly CryptoStream _cryptoStream = null;
      private readonly ICryptoTransform _transform = null;

      public long Length => this._cryptoStream.Length;
      public long Position => this._cryptoStream.Position;
      public IEncryptionAlgorithm Algorithm { get; }
      public Stream Stream => this._cryptoStream;


      public EncryptionStream(IEncryptionAlgorithm algorithm, ICryptoTransform transform, Stream inner, CryptoStreamMode mode)
      {
         if (inner == null) throw new ArgumentNullException(nameof(inner));
         this.Algorithm = algorithm ?? throw new ArgumentNullException(nameof(algorithm));
         this._transform = transform ?? throw new ArgumentNullException(nameof(transform));
         // The transform decides whether data is encrypted or decrypted. The mode decides whether
         // Write or Read is the usable direction.
         this._cryptoStream = new CryptoStream(inner, transform, mode);
      }

      public void Dispose()
      {
         // The CryptoStream is disposed first, while its transform is still alive. In write mode
         // this flushes the final block, and it also closes the inner stream. The transform is
         // disposed afterwards.
         this._cryptoStream.Dispose();
         this._transform.Dispose();
      }

      public void Flush()
      {
         this._cryptoStream.Flush();
      }

      public void FlushFinalBlock()
      {
         this._cryptoStream.FlushFinalBlock();
      }

      public void Write(byte[] buffer, int offset, int count)
      {
         this._cryptoStream.Write(buffer, offset, count);
      }

      public int Read(byte[] buffer, int offset, int count)
      {
         return this._cryptoStream.Read(buffer, offset, count);
      }
   }
}
