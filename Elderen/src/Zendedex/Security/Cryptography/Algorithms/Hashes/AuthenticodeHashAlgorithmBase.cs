/*
 * Serves as the shared base for the file-only Authenticode hashers. Subclasses supply the id, the
 * name, and hashing of an open FileStream, and the base turns a path into that stream. Every
 * block-transform and in-memory hashing member throws NotSupportedException, so these hashers work
 * only on files.
 */
using System;
using System.IO;

namespace Zendedex.Security.Cryptography.Algorithms.Hashes
{
   public abstract class AuthenticodeHashAlgorithmBase
   {
      public abstract Guid Id { get; }
      public abstract string Name { get; }
      public abstract byte[] ComputeFileHash(FileStream file);

      public bool IsFileOnly => true;

      public int OutputBlockSize => throw new NotSupportedException();
      public int InputBlockSize => throw new NotSupportedException();
      public byte[] Hash => throw new NotSupportedException();
      public bool CanTransformMultipleBlocks => throw new NotSupportedException();
      public bool CanReuseTransform => throw new NotSupportedException();

      /// <summary>
      /// Empty by default. The subclasses shown free their native buffers inside each hash call, so
      /// there is nothing to release here.
      /// </summary>
      protected virtual void Dispose(bool managed) { }
      public void Dispose()
      {
         Dispose(managed: true);
         GC.SuppressFinalize(this);
      }

      public void Clear() => throw new NotSupportedException();
      public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) => throw new NotSupportedException();
      public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount) => throw new NotSupportedException();

      public byte[] ComputeHash(byte[] buffer, int offset, int count) => throw new NotSupportedException();
      public byte[] ComputeHash(byte[] buffer) => throw new NotSupportedException();
      public byte[] ComputeHash(Stream inputStream) => throw new NotSupportedException();
      public void Initialize() => throw new NotSupportedException();

      public byte[] ComputeFileHash(string path)
      {
         byte[] res = null;
         // Converts the path to its long-prefix form before opening it. A null result is reported
         // as an ArgumentException naming the original path.
         var longFilename = Elderen.IO.PathInfo.GetPathWithLongPrefix(path);
         if (longFilename == null) throw new ArgumentException("Failed to obtain long prefix path for \"" + path + "\". ", nameof(path));

         // Opened read-only with FileShare.Read, and disposed after hashing even if the subclass
         // throws.
         using (FileStream file = Elderen.IO.PathInfo.Open(longFilename, FileMode.Open, FileAccess.Read, FileShare.Read))
         {
            res = ComputeFileHash(file);
         }

         return res;
      }
   }
}
