/*
 * Compares field values for equality. Null and DBNull are treated as equal. One-dimensional arrays
 * count as equal when their elements are equal, compared recursively.
 */
using System;

namespace Zendedex.Silverlight.Data
{
	public static class DataRowComparer
	{
		/// <summary>
		/// Null and DBNull are equal to each other; arrays are equal element by element.
		/// </summary>
		internal static bool AreEqual(object a, object b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}
			bool aIsNull = a == null || a == DBNull.Value;
			bool bIsNull = b == null || b == DBNull.Value;
			if (aIsNull || bIsNull)
			{
				return aIsNull && bIsNull;
			}
			if (a.Equals(b))
			{
				return true;
			}
			Array arrayA = a as Array;
			Array arrayB = b as Array;
			// For example, two separate int arrays {1,2} and {1,2} fail Equals but pass the
			// element loop. Multi-dimensional arrays and arrays of different lengths are unequal.
			if (arrayA == null || arrayB == null || arrayA.Rank != 1 || arrayB.Rank != 1 || arrayA.Length != arrayB.Length)
			{
				return false;
			}
			for (int i = 0; i < arrayA.Length; i++)
			{
				if (!AreEqual(arrayA.GetValue(arrayA.GetLowerBound(0) + i), arrayB.GetValue(arrayB.GetLowerBound(0) + i)))
				{
					return false;
				}
			}
			return true;
		}
	}
}
