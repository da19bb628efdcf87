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

		/// <summary>
		/// The bytes of hex text of two digits per byte (either case), e.g. a certificate thumbprint.
		/// </summary>
		public static byte[] FromHexString(this string hex)
		{
			var bytes = new byte[hex.Length / 2];
			for (var i = 0; i < bytes.Length; i++)
			{
				bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
			}
			return bytes;
		}
	}
}
