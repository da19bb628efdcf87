/*
 * Creates a new AuthenticodeHashAlgorithm on each call, reporting the same id and name as that
 * class and marking it file-only.
 */
using System;

namespace Zendedex.Security.Cryptography.Algorithms.Hashes
{
   public sealed class AuthenticodeHashAlgorithmInstanceFactory
      : IHashAlgorithmInstanceFactory
   {
      public Guid Id => HashAlgorithms.AuthenticodeId;
      public string Name => "Auth";
      public bool IsFileOnly => true;

      public IHashAlgorithm Create() => new AuthenticodeHashAlgorithm();
   }
}
