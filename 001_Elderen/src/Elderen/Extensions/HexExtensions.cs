using System;

namespace Elderen.Extensions
{
	/// <summary>
	/// Hexadecimal text of byte arrays.
	/// </summary>
	public static class HexExtensions
	{
		/// <summary>
		/// Two lower-case hex digits per byte, without separators.
		/// </summary>
		public static string ToHex(this byte[] bytes)
		{
			return BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
		}
	}
}
