/*
 * Creates a new Authenticode2HashAlgorithm on each call, reporting the same id and name as that
 * class and marking it file-only.
 */
using System;

namespace Zendedex.Security.Cryptography.Algorithms.Hashes
{
   public sealed class Authenticode2HashAlgorithmInstanceFactory
      : IHashAlgorithmInstanceFactory
   {
      public Guid Id => HashAlgorithms.Authenticode2Id;
      public string Name => "Auth2";
      public bool IsFileOnly => true;

      public IHashAlgorithm Create() => new Authenticode2HashAlgorithm();
   }
}
