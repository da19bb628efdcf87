/*
 * Wraps a supplied SymmetricAlgorithm in BaseSymmetricEncrytpionAlgorithm and identifies it with
 * the AES128Id and AESFamilyId constants; it adds nothing else.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;

namespace Zendedex.Security.Cryptography.Algorithms.Encryption
{
   public sealed class AES128EncryptionAlgorithm
      : BaseSymmetricEncrytpionAlgorithm
   {
      public override System.Guid Id => EncryptionAlgorithms.Symmetric.AES128Id;
      public override System.Guid FamilyId => EncryptionAlgorithms.Symmetric.AESFamilyId;

      public AES128EncryptionAlgorithm(SymmetricAlgorithm nativeAlgorithm) : base(nativeAlgorithm)
      { }
   }
}
