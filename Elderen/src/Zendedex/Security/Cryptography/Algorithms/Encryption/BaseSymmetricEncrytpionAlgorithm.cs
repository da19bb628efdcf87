using System;
using System.IO;
using System.Security.Cryptography;

namespace Zendedex.Security.Cryptography.Algorithms.Encryption
{
    /// <summary>
	/// A base class for implementations of <see cref="IEncryptionAlgorithm"/>.
	/// </summary>
	/// <remarks>
	/// Wraps the native class <see cref="SymmetricAlgorithm"/>.
	/// </remarks>
	public abstract class BaseSymmetricEncrytpionAlgorithm : BaseEncryptionAlgorithm, ISymmetricEncryptionAlgorithm
	{
		/// <summary>
		/// The encapsulated native algorithm.
		/// </summary>
		protected SymmetricAlgorithm NativeAlgorithm { get; }

		/// <inheritdoc/>
		public int KeySize { get { return this.NativeAlgorithm.KeySize; } }

		/// <inheritdoc/>
		public override bool IsSymmetric { get { return true; } }

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseSymmetricEncrytpionAlgorithm"/>.
		/// </summary>
		/// <remarks>
		/// If this base class needed to be instantiated, this would be marked <see langword="protected"/>.
		/// </remarks>
		protected BaseSymmetricEncrytpionAlgorithm(SymmetricAlgorithm nativeAlgorithm)
		{
			// The wrapper takes ownership of the native algorithm and disposes it together with
			// itself.
			this.NativeAlgorithm = nativeAlgorithm ?? throw new ArgumentNullException(nameof(nativeAlgorithm));
        }

		#region Utility Methods

		/// <inheritdoc/>
		public byte[] DeriveKey(string password, byte[] salt)
		{
			using (var algDerive = new Rfc2898DeriveBytes(password, salt))
			{
				// The key size is given in bits and the derived key is in bytes; for AES-256 this
				// is 256 / 8 = 32 bytes.
				return algDerive.GetBytes(this.KeySize / 8);
			}
		}

		/// <inheritdoc/>
		public byte[] GenerateKey()
		{
			this.NativeAlgorithm.GenerateKey();
			// This returns the key held by the native algorithm, so a later GenerateKey call on
			// this instance replaces it.
			return this.NativeAlgorithm.Key;
		}

		/// <inheritdoc/>
		public byte[] GenerateIV()
		{
			this.NativeAlgorithm.GenerateIV();
			return this.NativeAlgorithm.IV;
		}

		/// <inheritdoc/>
		public IEncryptionStream CreateEncryptionStream(
			Stream inner,
			byte[] key,
			byte[] iv)
		{
			if (inner == null)
				throw new ArgumentNullException(nameof(inner));
			if (key == null)
				throw new ArgumentNullException(nameof(key));
			if (iv == null)
				throw new ArgumentNullException(nameof(iv));

			// In write mode, plaintext written to the returned stream is encrypted into inner, so
			// the final block is written only when the stream is disposed.
			return new EncryptionStream(
				this,
				this.NativeAlgorithm.CreateEncryptor(key, iv),
				inner,
				CryptoStreamMode.Write);
		}

		/// <inheritdoc/>
		public IDecryptionStream CreateDecryptionStream(
			Stream inner,
			byte[] key,
			byte[] iv)
		{
			if (inner == null)
				throw new ArgumentNullException(nameof(inner));
			if (key == null)
				throw new ArgumentNullException(nameof(key));
			if (iv == null)
				throw new ArgumentNullException(nameof(iv));

			// In read mode, reading from the returned stream pulls ciphertext from inner and
			// yields plaintext.
			return new EncryptionStream(
				this,
				this.NativeAlgorithm.CreateDecryptor(key, iv),
				inner,
				CryptoStreamMode.Read);
		}

		/// <inheritdoc/>
		public void Encrypt(Stream source, Stream target, byte[] key, byte[] iv)
		{
			// The target receives the final padded block only when the encryption stream is
			// disposed at the end of this using block.
			using (var enc = this.CreateEncryptionStream(target, key, iv))
			{
				source.CopyTo(enc.Stream);
			}
		}

		/// <inheritdoc/>
		public void Decrypt(Stream source, Stream target, byte[] key, byte[] iv)
		{
			using (var dec = this.CreateDecryptionStream(source, key, iv))
			{
				dec.Stream.CopyTo(target);
			}
		}

		/// <inheritdoc/>
		public byte[] Encrypt(byte[] data, byte[] key, byte[] iv)
		{
			using (var src = new MemoryStream(data, writable: false))
			using (var dst = new MemoryStream())
			{
				this.Encrypt(src, dst, key, iv);
				// This must be read after Encrypt returns, because by then the encryption stream
				// has been disposed and the final block has been flushed.
				return dst.ToArray();
			}
		}

		/// <inheritdoc/>
		public byte[] Decrypt(byte[] data, byte[] key, byte[] iv)
		{
			using (var src = new MemoryStream(data, writable: false))
			using (var dst = new MemoryStream())
			{
				this.Decrypt(src, dst, key, iv);
				return dst.ToArray();
			}
		}

		#endregion
		#region IDisposable

		/// <summary>
		/// Releases the memory and unmanaged resources used by this <see cref="BaseSymmetricEncrytpionAlgorithm"/>.
		/// </summary>
		protected override void Dispose(bool managed)
		{
			if (managed)
			{
				// The native algorithm is disposed only on the managed path, so it is never
				// touched from a finalizer.
				this.NativeAlgorithm.Dispose();
			}

			base.Dispose(managed);
		}

		#endregion
	}
}
