namespace Zendedex.Silverlight.Data
{
	/// <summary>
	/// Describes the version of data stored in a row.
	/// </summary>
	public enum DataRowVersion
	{
		/// <summary>
		/// The current value of the row, which is a combination of <see cref="DataRowVersion.Original"/> and <see cref="DataRowVersion.Proposed"/> values, if any.
		/// </summary>
		Current = 0,
		/// <summary>
		/// The default version of <see cref="DataRowState.Added"/>, <see cref="DataRowState.Deleted"/>, <see cref="DataRowState.Modified"/>, and <see cref="DataRowState.Unchanged"/>.
		/// <para>The <see cref="DataRowState.Detached"/> row has no version.</para>
		/// </summary>
		Default = 1,
		/// <summary>
		/// The row contains its original values.
		/// </summary>
		Original = 2,
		/// <summary>
		/// The row contains proposed values. This row version exists during an edit operation on a row, or for a row that does not belong to a <see cref="DataTable"/>.
		/// </summary>
		Proposed = 3
	}
}
