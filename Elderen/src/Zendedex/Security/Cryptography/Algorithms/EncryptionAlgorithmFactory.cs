/*
 * Looks up encryption algorithms by id, or by family and key size, and asks the matching instance
 * factory to create one. Each lookup table is built by its own lambda that calls the supplied
 * function, wrapped in a SafeLazy that is read through Value. The generic overloads call the
 * non-generic ones and dispose the instance if it is not the requested type. A lookup that finds
 * nothing throws NotFoundEncryptionAlgorithmException. It carries either the id or the family and
 * size, and leaves the other part empty.
 */
using Elderen;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Zendedex.Security.Cryptography.Algorithms
{
   public class EncryptionAlgorithmFactory
      : IEncryptionAlgorithmFactory
   {
      /// <summary>
      /// Holds every resolved factory keyed by AlgorithmId. When two factories share an id, the one
      /// enumerated last replaces the earlier one.
      /// </summary>
      protected readonly SafeLazy<IImmutableDictionary<Guid, Encryption.IEncryptionAlgorithmInstanceFactory>> _byAlgorithmId;
      /// <summary>
      /// Holds only the factories that implement the symmetric interface, keyed by family id plus
      /// key size. Other factory kinds can't be reached through the family-and-size overloads.
      /// </summary>
      protected readonly SafeLazy<IImmutableDictionary<AlgorithmFamilyAndKeySize, Encryption.IEncryptionAlgorithmInstanceFactory>> _byFamilyAndSize;

      public EncryptionAlgorithmFactory(Func<IEnumerable<Encryption.IEncryptionAlgorithmInstanceFactory>> resolveInstanceFactoriesFunc)
      {
         if (resolveInstanceFactoriesFunc == null) throw new ArgumentNullException(nameof(resolveInstanceFactoriesFunc));

         this._byAlgorithmId = new SafeLazy<IImmutableDictionary<Guid, Encryption.IEncryptionAlgorithmInstanceFactory>>(() =>
         {
            var collection = ImmutableDictionary.CreateBuilder<Guid, Encryption.IEncryptionAlgorithmInstanceFactory>();
            // Calls the function again rather than reusing the other table's enumeration, so it
            // must yield the same factories each time or the two tables can disagree.
            foreach (var item in resolveInstanceFactoriesFunc())
            {
               collection[item.AlgorithmId] = item;
            }
            return collection.ToImmutable();
         });

         this._byFamilyAndSize = new SafeLazy<IImmutableDictionary<AlgorithmFamilyAndKeySize, Encryption.IEncryptionAlgorithmInstanceFactory>>(() =>
         {
            var collection = ImmutableDictionary.CreateBuilder<AlgorithmFamilyAndKeySize, Encryption.IEncryptionAlgorithmInstanceFactory>();
            foreach (var item in resolveInstanceFactoriesFunc().OfType<Encryption.ISymmetricEncryptionAlgorithmInstanceFactory>())
            {
               // Two symmetric factories with the same family and key size but different ids both
               // stay reachable by id, but only the one enumerated later is kept here.
               collection[new AlgorithmFamilyAndKeySize(item.AlgorithmFamilyId, item.KeySize)] = item;
            }
            return collection.ToImmutable();
         });
      }

      [Annotations.Throws(typeof(NotFoundEncryptionAlgorithmException), "When id not found")]
      public IEncryptionAlgorithm Create(Guid id)
      {
         // The exception fills AlgortihmId and sets AlgorithmFamilyAndKeySize to Empty, so a
         // handler can tell which kind of lookup failed.
         if (!_byAlgorithmId.Value.TryGetValue(id, out var factory)) throw new NotFoundEncryptionAlgorithmException($"Unable to find requested encryption algorithm \"{id}\"")
         {
            AlgortihmId = id,
            AlgorithmFamilyAndKeySize = AlgorithmFamilyAndKeySize.Empty
         };

         return factory.Create();
      }

      [Annotations.Throws(typeof(NotFoundEncryptionAlgorithmException), "When id not found")]
      [Annotations.Throws(typeof(WrongTypeEncryptionAlgorithmException), "When the algorithm is not of type T")]
      public T Create<T>(Guid id) where T : IEncryptionAlgorithm
      {
         // Declared outside the try so the catch can dispose an instance that was created before
         // the type check failed. It stays null when the lookup itself throws, and then nothing is
         // disposed.
         IEncryptionAlgorithm inst = null;
         try
         {
            inst = Create(id);
            // On a mismatch the exception records both type names. The throw lands in the catch
            // below, which disposes the unusable instance before rethrowing.
            return inst is T ? (T)inst : throw new WrongTypeEncryptionAlgorithmException($"Requested algorithm \"{id}\" is type \"{inst.GetType().FullName}\" and cannot be cast as type \"{typeof(T).FullName}\".")
            {
               AlgortihmId = id,
               AlgorithmFamilyAndKeySize = AlgorithmFamilyAndKeySize.Empty,
               RequestedTypeName = typeof(T).FullName,
               ActualTypeName = inst.GetType().FullName
            };
         }
         catch
         {
            inst?.Dispose();
            throw;
         }
      }

      [Annotations.Throws(typeof(NotFoundEncryptionAlgorithmException), "When id not found")]
      public IEncryptionAlgorithm Create(Guid algorithmFamilyId, int keySize)
      {
         var groupAndKeySize = new AlgorithmFamilyAndKeySize(algorithmFamilyId, keySize);
         // A miss here reports Guid.Empty as the id and carries the requested family and size
         // instead.
         if (!_byFamilyAndSize.Value.TryGetValue(groupAndKeySize, out var factory)) throw new NotFoundEncryptionAlgorithmException($"Unable to find requested encryption algorithm \"{groupAndKeySize}\"")
         {
            AlgortihmId = Guid.Empty,
            AlgorithmFamilyAndKeySize = groupAndKeySize
         };

         return factory.Create();
      }

      [Annotations.Throws(typeof(NotFoundEncryptionAlgorithmException), "When id not found")]
      [Annotations.Throws(typeof(WrongTypeEncryptionAlgorithmException), "When the algorithm is not of type T")]
      public T Create<T>(Guid algorithmFamilyId, int keySize) where T : IEncryptionAlgorithm
      {
         IEncryptionAlgorithm inst = null;
         try
         {
            inst = Create(algorithmFamilyId, keySize);
            // Mirrors the id-based generic overload: an instance of the wrong type is disposed in
            // the catch, and the exception carries the family and size with an empty id.
            return inst is T ? (T)inst : throw new WrongTypeEncryptionAlgorithmException($"Requested algorithm \"{new AlgorithmFamilyAndKeySize(algorithmFamilyId, keySize)}\" is type \"{inst.GetType().FullName}\" and cannot be cast as type \"{typeof(T).FullName}\".")
            {
               AlgortihmId = Guid.Empty,
               AlgorithmFamilyAndKeySize = new AlgorithmFamilyAndKeySize(algorithmFamilyId, keySize),
               RequestedTypeName = typeof(T).FullName,
               ActualTypeName = inst.GetType().FullName
            };
         }
         catch
         {
            inst?.Dispose();
            throw;
         }
      }

      [Annotations.Throws(typeof(NotFoundEncryptionAlgorithmException), "When id not found")]
      public int GetKeySize(Guid id)
      {
         // Looks up by id rather than by family, so any registered factory is found, but only
         // symmetric ones have a key size to return.
         if (!_byAlgorithmId.Value.TryGetValue(id, out var factory)) throw new NotFoundEncryptionAlgorithmException($"Unable to find requested encryption algorithm \"{id}\"")
         {
            AlgortihmId = id,
            AlgorithmFamilyAndKeySize = AlgorithmFamilyAndKeySize.Empty
         };

         // A factory that is not symmetric raises WrongTypeEncryptionAlgorithmException, here
         // without the requested and actual type names.
         if (!(factory is Encryption.ISymmetricEncryptionAlgorithmInstanceFactory symFactory)) throw new WrongTypeEncryptionAlgorithmException($"Requested algorithm \"{id}\" is not ISymmetricEncryptionAlgorithmInstanceFactory.")
         {
            AlgortihmId = id,
            AlgorithmFamilyAndKeySize = AlgorithmFamilyAndKeySize.Empty
         };

         return symFactory.KeySize;
      }
   }
}
