using System;
using System.Linq;

namespace Zendedex.Silverlight.Data
{
	/// <summary>
	/// Marks a set of columns as unique, for example the primary key.
	/// </summary>
	public class UniqueConstraint
	{
		public UniqueConstraint(DataColumn[] columns, bool isPrimaryKey)
		{
			if (columns == null || columns.Length == 0)
			{
				throw new ArgumentNullException("columns");
			}
			Columns = columns;
			IsPrimaryKey = isPrimaryKey;
		}

		public DataColumn[] Columns { get; private set; }

		public bool IsPrimaryKey { get; private set; }

		/// <summary>
		/// Nothing here depends on a unique constraint, so it can always be removed.
		/// </summary>
		internal bool CanBeRemovedFromCollection(ConstraintCollection constraints, bool fThrowException)
		{
			return true;
		}

		/// <summary>
		/// Refuses a constraint already in the collection, or another one on the same columns.
		/// </summary>
		internal void CheckCanAddToCollection(ConstraintCollection constraints)
		{
			foreach (UniqueConstraint constraint in constraints)
			{
				if (constraint == this || constraint.Columns.SequenceEqual(Columns))
				{
					throw new ArgumentException("These columns already have a unique constraint.");
				}
			}
		}
	}
}
