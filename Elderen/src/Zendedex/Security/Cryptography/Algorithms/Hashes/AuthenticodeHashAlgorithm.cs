/*
 * Computes a file's Authenticode hash with the catalog-admin call that takes no context. It first
 * learns the size, then fills a native buffer that is freed in finally. A failing call throws
 * CryptographicException with the last Win32 error.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Zendedex.Security.Cryptography.Authenticode;

namespace Zendedex.Security.Cryptography.Algorithms.Hashes
{
   public sealed class AuthenticodeHashAlgorithm
      : AuthenticodeHashAlgorithmBase, IHashAlgorithm
   {
      public override Guid Id => HashAlgorithms.AuthenticodeId;
      public override string Name => "Auth";
      public int HashSize => 20;

      public override byte[] ComputeFileHash(FileStream file)
      {
         // Starts at 20 bytes, the SHA-1 digest length that matches HashSize; the size query may
         // overwrite it.
         uint cbHash = 20; // SHA1

         if (!WinTrustApi2.CryptCATAdminCalcHashFromFileHandle(file.SafeFileHandle,
            ref cbHash, IntPtr.Zero, 0))
         {
            throw new CryptographicException(Marshal.GetLastWin32Error());
         }

         // The array and the native buffer are sized from the queried length, not from the initial
         // 20.
         var hash = new byte[cbHash];
         var pHash = Marshal.AllocHGlobal((int)cbHash);

         try
         {
            if (!WinTrustApi2.CryptCATAdminCalcHashFromFileHandle(file.SafeFileHandle,
               ref cbHash, pHash, 0))
            {
               throw new CryptographicException(Marshal.GetLastWin32Error());
            }

            Marshal.Copy(pHash, hash, 0, (int)cbHash);
         }
         finally
         {
            Marshal.FreeHGlobal(pHash);
         }

         return hash;
      }
   }
}
