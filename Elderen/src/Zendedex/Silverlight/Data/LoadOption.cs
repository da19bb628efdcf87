namespace Zendedex.Silverlight.Data
{
	/// <summary>
	/// Defines how to set the <see cref="DataRow"/> object values if the primary key of the source <see cref="DataRow"/> matches the primary key of the target <see cref="DataRow"/>.
	/// </summary>
	public enum LoadOption
	{
		/// <summary>
		/// If the primary key of loaded <see cref="DataRow"/> matches the primary key of a current <see cref="DataRow"/>, then the Current DataRow is overwritten with the new <see cref="DataRow"/>.
		/// </summary>
		OverwriteChanges = 1,
		/// <summary>
		/// If the primary key of the loaded <see cref="DataRow"/> matches the primary key of a current <see cref="DataRow"/>, then the loaded <see cref="DataRow"/> is ignored and the changes to the current DataRow are preserved.
		/// </summary>
		PreserveChanges = 2,
		/// <summary>
		/// If the primary key of the loaded row matches the primary key of a current row, then the loaded row is ignored.
		/// </summary>
		Upsert = 3
	}
}
