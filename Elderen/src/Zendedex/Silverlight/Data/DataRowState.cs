using System;

namespace Zendedex.Silverlight.Data
{
   /// <summary>
   /// Describes the current state of a row.
   /// </summary>
   /// <remarks>
   /// The flag values are ORable, so any combination of flags is acceptable. You can use <see cref="DataRow"/>.RowState to match any combination of the flags.
   /// </remarks>
   [Flags]
   public enum DataRowState
   {
	  /// <summary>
	  /// The row is not contained within a <see cref="DataTable"/>.
	  /// </summary>
	  Detached = 1 << 0x00,
	  /// <summary>
	  /// The row has not changed since <see cref="DataRow.AcceptChanges"/> was last called.
	  /// </summary>
	  Unchanged = 1 << 0x01,
	  /// <summary>
	  /// The row was added to a table and <see cref="DataRow.AcceptChanges"/> was not called.
	  /// </summary>
	  Added = 1 << 0x02,
	  /// <summary>
	  /// The row was deleted using <see cref="DataRow.Delete"/>.
	  /// </summary>
	  Deleted = 1 << 0x03,
	  /// <summary>
	  /// The row has been modified and <see cref="DataRow.AcceptChanges"/> was not called.
	  /// </summary>
	  Modified = 1 << 0x04
   }
}
