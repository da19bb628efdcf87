namespace Zendedex.Silverlight.Data
{
	/// <summary>
	/// Describes the version of data stored in a field.
	/// </summary>
	public enum DataFieldVersion
	{
		/// <summary>
		/// The current value of the field, which is a combination of original values and any changes that were made.
		/// </summary>
		Current = 0,
		/// <summary>
		/// The field contains its original value.
		/// </summary>
		Original = 1,
		/// <summary>
		/// The value proposed for the field during an edit operation on the row.
		/// </summary>
		Proposed = 2
	}
}
