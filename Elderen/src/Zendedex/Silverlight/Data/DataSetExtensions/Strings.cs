/*
 * Holds the constant text of an exception message about deleted rows.
 */
namespace Zendedex.Silverlight.Data.DataSetExtensions
{
	internal static class Strings
	{
		internal const string DataSetLinq_CannotCompareDeletedRow = "Cannot compare a deleted row.";
	}
}
