using System;

namespace Zendedex.Utils
{
	/// <summary>
	/// Generates random passwords (inherits up to IDisposable)
	/// </summary>
	/// <seealso cref="IDisposable"/>
	public interface IPasswordGenerator : IDisposable
	{
		/// <summary>
		/// Generates a random password using the given length and available character sets
		/// </summary>
		/// <param name="length">The length of the password</param>
		IPasswordGenerationResult Generate(int length);
	}
}
