using System;

namespace Zendedex.Security.Cryptography.Algorithms.Encryption
{
    /// <summary>
	/// A base class for implementations of <see cref="IEncryptionAlgorithm"/>.
	/// </summary>
	public abstract class BaseEncryptionAlgorithm : IEncryptionAlgorithm
	{
		/// <inheritdoc/>
		public abstract Guid Id { get; }
		/// <inheritdoc/>
		public abstract Guid FamilyId { get; }
		/// <inheritdoc/>
		public abstract bool IsSymmetric { get; }

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseEncryptionAlgorithm"/>.
		/// </summary>
		/// <remarks>
		/// If this base class needed to be instantiated, this would be marked <see langword="protected"/>.
		/// </remarks>
		protected BaseEncryptionAlgorithm()
		{
        }

		/// <summary>
		/// Releases the memory and unmanaged resources used by this <see cref="BaseEncryptionAlgorithm"/>.
		/// </summary>
		protected virtual void Dispose(bool managed)
        {
        }

		#region IDisposable

		/// <inheritdoc/>
		public void Dispose()
		{
			// Derived classes release their resources through the Dispose(bool) override, so
			// cleanup belongs there and not here.
			Dispose(true);
			// Suppressing finalization keeps the pattern consistent for any derived class that
			// adds a finalizer.
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
