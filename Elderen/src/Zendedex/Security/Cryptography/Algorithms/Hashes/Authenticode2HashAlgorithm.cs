/*
 * Computes a file's Authenticode hash through the catalog-admin functions with SHA256 selected. It
 * acquires a context, queries the hash size, fills a native buffer and copies it out. The context
 * and buffer are released in finally on every path. Each failing call throws
 * CryptographicException with the last Win32 error.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Zendedex.Security.Cryptography.Authenticode;

namespace Zendedex.Security.Cryptography.Algorithms.Hashes
{
   public sealed class Authenticode2HashAlgorithm
      : AuthenticodeHashAlgorithmBase, IHashAlgorithm
   {
      public override Guid Id => HashAlgorithms.Authenticode2Id;
      public override string Name => "Auth2";
      public int HashSize => 32;

      public override byte[] ComputeFileHash(FileStream file)
      {
         byte[] hash;
         IntPtr hContext = IntPtr.Zero;
         IntPtr pHash = IntPtr.Zero;

         try
         {
            var hCat = "SHA256";

            if (!WinTrustApi2.CryptCATAdminAcquireContext2(
               ref hContext, IntPtr.Zero, hCat, IntPtr.Zero, 0))
            {
               throw new CryptographicException(Marshal.GetLastWin32Error());
            }

            uint cbHash = 0;

            // The first call passes no buffer, so only the required size is written to cbHash.
            if (!WinTrustApi2.CryptCATAdminCalcHashFromFileHandle2(
               hContext, file.SafeFileHandle,
               ref cbHash, IntPtr.Zero, 0))
            {
               throw new CryptographicException(Marshal.GetLastWin32Error());
            }

            hash = new byte[cbHash];
            pHash = Marshal.AllocHGlobal((int)cbHash);

            // The second call fills pHash. cbHash is passed by ref again, and its value after this
            // call decides how many bytes are copied.
            if (!WinTrustApi2.CryptCATAdminCalcHashFromFileHandle2(
               hContext, file.SafeFileHandle,
               ref cbHash, pHash, 0))
            {
               throw new CryptographicException(Marshal.GetLastWin32Error());
            }

            Marshal.Copy(pHash, hash, 0, (int)cbHash);
         }
         finally
         {
            if (IntPtr.Zero != pHash)
            {
               Marshal.FreeHGlobal(pHash);
            }

            if (IntPtr.Zero != hContext)
            {
               WinTrustApi2.CryptCATAdminReleaseContext(hContext, 0);
            }
         }

         return hash;
      }
   }
}
