/*
 * Holds a table's UniqueConstraint objects, with only the behaviour that Collection provides.
 */
using System.Collections.ObjectModel;

namespace Zendedex.Silverlight.Data
{
	public class ConstraintCollection : Collection<UniqueConstraint>
	{
		internal ConstraintCollection(DataTable table) { }
	}
}
