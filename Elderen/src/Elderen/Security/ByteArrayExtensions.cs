using System;
using System.Linq;
using System.Numerics;
using System.Text;

namespace Elderen.Security
{
	/// <summary>
	/// Text forms of byte arrays for codes a person types in.
	/// </summary>
	public static class ByteArrayExtensions
	{
		private const string Base36Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

		/// <summary>
		/// The bytes read as one unsigned big-endian number, written in base 36 (0-9, A-Z) and cut to
		/// at most <paramref name="maxLength"/> characters.
		/// </summary>
		public static string ToBase36String(this byte[] bytes, int maxLength)
		{
			if (bytes == null) throw new ArgumentNullException(nameof(bytes));
			var value = new BigInteger(Enumerable.Reverse(bytes).Concat(new byte[] { 0 }).ToArray());
			var result = new StringBuilder();
			do
			{
				result.Insert(0, Base36Digits[(int)(value % 36)]);
				value /= 36;
			} while (value > 0);
			return result.ToString(0, Math.Min(result.Length, maxLength));
		}
	}
}
