/*
 * Defines a base exception for encryption-algorithm failures and two subclasses for an algorithm
 * that isn't found and for one of the wrong type. The base carries the algorithm id and the
 * family-and-size pair, and the subclasses inherit both. None of the constructors sets these
 * properties, so the thrower assigns them through the public setters after construction.
 */
using System;
using System.Runtime.Serialization;

namespace Zendedex.Security.Cryptography.Algorithms
{
	#region class EncryptionAlgorithmException
	[Serializable]
	public class EncryptionAlgorithmException : Exception
	{
		#region properties

		/// <summary>
		/// This property is named AlgortihmId as written, so any code that sets or reads it must
		/// use that exact spelling.
		/// </summary>
		public Guid AlgortihmId { get; set; }

		public AlgorithmFamilyAndKeySize AlgorithmFamilyAndKeySize { get; set; }

		#endregion properties

		#region Ctors

		public EncryptionAlgorithmException() { }
		public EncryptionAlgorithmException(string message) : base(message) { }
		public EncryptionAlgorithmException(string message, Exception inner) : base(message, inner) { }
		/// <summary>
		/// The serialization constructor only passes info on to Exception, so after a serialization
		/// round trip the added properties come back at their defaults.
		/// </summary>
		protected EncryptionAlgorithmException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		#endregion Ctors
	}
	#endregion class EncryptionAlgorithmException

    #region class NotFoundEncryptionAlgorithmException
    /// <summary>
    ///     Thrown to indicate that an encryption algorithm is no longer supported, but user is attempting to decrypt content which was encrypted with this scheme.
    ///     Only decrypting with no longer supported algorithms is allowed to maintain backwards compatibility with existing data.
    /// </summary>
    [Serializable]
	public class NotFoundEncryptionAlgorithmException : EncryptionAlgorithmException
	{
		#region Ctors
		/// <summary>
		/// Adds no state of its own and forwards every constructor to the base, so the algorithm
		/// properties are still set on the instance after it is created.
		/// </summary>
		public NotFoundEncryptionAlgorithmException() { }
		public NotFoundEncryptionAlgorithmException(string message) : base(message) { }
		public NotFoundEncryptionAlgorithmException(string message, Exception inner) : base(message, inner) { }
		protected NotFoundEncryptionAlgorithmException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		#endregion Ctors
	}
	#endregion class NotFoundEncryptionAlgorithmException

	#region class WrongTypeEncryptionAlgorithmException
	[Serializable]
	public class WrongTypeEncryptionAlgorithmException : EncryptionAlgorithmException
	{
		#region properties

		/// <summary>
		/// This property and ActualTypeName are plain strings that the thrower fills in, so a
		/// comparison between them is by text only.
		/// </summary>
		public string RequestedTypeName { get; set; }

		public string ActualTypeName { get; set; }

		#endregion properties

		#region Ctors

		public WrongTypeEncryptionAlgorithmException() { }
		public WrongTypeEncryptionAlgorithmException(string message) : base(message) { }
		public WrongTypeEncryptionAlgorithmException(string message, Exception inner) : base(message, inner) { }
		protected WrongTypeEncryptionAlgorithmException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		#endregion Ctors

	}
	#endregion class WrongTypeEncryptionAlgorithmException
}
