using System;

namespace Zendedex.Silverlight.Data
{
	/// <summary>
	/// Describes an action performed on a <see cref="DataRow"/>.
	/// </summary>
	[Flags]
	public enum DataRowAction
	{
		/// <summary>
		/// Nothing will happen with the <see cref="DataRow"/>.
		/// </summary>
		Nothing = 0x0000,
		/// <summary>
		/// The <see cref="DataRow"/> will be deleted.
		/// </summary>
		Delete = 0x0001,
		/// <summary>
		/// The <see cref="DataRow"/> will be updated.
		/// </summary>
		Change = 0x0002,
		/// <summary>
		/// The <see cref="DataRow"/> will be rolled back.
		/// </summary>
		Rollback = 0x0004,
		/// <summary>
		/// The <see cref="DataRow"/> will be committed.
		/// </summary>
		Commit = 0x0008,
		/// <summary>
		/// A new <see cref="DataRow"/> will be added.
		/// </summary>
		Add = 0x0010,
		/// <summary>
		/// The originating values of the row will be updated.
		/// </summary>
		ChangeOriginal = 0x0020,
		/// <summary>
		/// The current and originating values of the row will be updated.
		/// </summary>
		ChangeCurrentAndOriginal = 0x0040
	}
}
