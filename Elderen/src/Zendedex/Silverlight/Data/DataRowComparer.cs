using System;
using System.Collections.Generic;
using Zendedex.Silverlight.Data.DataSetExtensions;

namespace Zendedex.Silverlight.Data
{
	/// <summary>
	/// Compares rows by their column values, not by reference. Both Equals and GetHashCode throw on
	/// a deleted row instead of answering.
	/// </summary>
	public sealed class DataRowComparer<TRow> : IEqualityComparer<TRow> where TRow : DataRow
	{
		private DataRowComparer() { }

		public static DataRowComparer<TRow> Default => _instance;

		//https://msdn.microsoft.com/en-us/library/bb383968%28v=vs.110%29.aspx
		public bool Equals(TRow leftRow, TRow rightRow)
		{
			// Reference equality also covers two nulls, so null equals null and only a single null
			// returns false below.
			if (leftRow == rightRow)
			{
				return true;
			}

			if ((leftRow == null) || (rightRow == null))
			{
				return false;
			}

			//do not compare deleted rows
			if (leftRow.RowState == DataRowState.Deleted || rightRow.RowState == DataRowState.Deleted)
			{
				throw DataSetUtil.InvalidOperation(Strings.DataSetLinq_CannotCompareDeletedRow);
			}

			int columnCount = leftRow.Table.Columns.Count;
			// Columns are matched by position, not by name, so rows from tables with different
			// column counts are never equal.
			if (columnCount != rightRow.Table.Columns.Count)
			{
				return false;
			}
			for (int i = 0; i < columnCount; ++i)
			{
				if (!DataRowComparer.AreEqual(leftRow[i], rightRow[i]))
				{
					return false;
				}
			}
			return true;
		}

		// https://msdn.microsoft.com/en-us/library/bb359043
		public int GetHashCode(TRow row)
		{
			DataSetUtil.CheckArgumentNull(row, "row");

			if (row.RowState == DataRowState.Deleted)
			{
				throw DataSetUtil.InvalidOperation(Strings.DataSetLinq_CannotCompareDeletedRow);
			}

			//According to the docs, when generating a hash code, only use column 0. Beyond that, we have to consider what should contribute to a hash code - performance vs. collisions.
			//If a user needs a more robust hashcode, she should write her own comparer.

			int asOne = 0;
			// Only column 0 feeds the hash. A row of a table with no columns hashes to 0.
			if (row.Table.Columns.Count > 0)
			{
				object obj = row[0];

				//deal with arrays.
				if (obj.GetType().IsArray)
				{
					Array asArray = obj as Array;

					//since row[0] is an object, cast it to an array and only use the first element of the array (which might be a simple instance,
					//or be an array itself).
					if (1 < asArray.Rank)
					{
						//flattening of multi dimensional arrays not supported - use a simple object GetHashCode.
						asOne = obj.GetHashCode();
					}
					else if ((0 < asArray.Length))
					{
						// A one-dimensional array hashes by its first element, and an empty one
						// leaves the hash at 0.
						asOne = asArray.GetValue(asArray.GetLowerBound(0)).GetHashCode();
					}
					return asOne;
				}//end of array handling

				var asValue = obj as ValueType;

				if (asValue != null)
				{
					asOne = asValue.GetHashCode();
				}
				else
				{
					asOne = obj.GetHashCode();
				}
			}

			return asOne;
		}

		private static DataRowComparer<TRow> _instance = new DataRowComparer<TRow>();
	}
}
