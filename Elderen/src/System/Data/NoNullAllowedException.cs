using System;
using System.Data;

namespace System.Data
{
	/// <summary>
	/// The exception that is thrown when a null value is put into a column that does not allow null values.
	/// </summary>
	[Serializable]
	public class NoNullAllowedException : DataException
	{
		/// <summary>
		/// Derives from DataException, so code that catches DataException also catches a rejected
		/// null.
		/// </summary>
		public NoNullAllowedException() : base() { }
		public NoNullAllowedException(string message) : base(message) { }

		public NoNullAllowedException(string message, Exception inner) : base(message, inner) { }

	}
}
