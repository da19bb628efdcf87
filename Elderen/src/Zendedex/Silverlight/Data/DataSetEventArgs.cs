using System;

namespace Zendedex.Silverlight.Data
{
	/// <summary>
	/// A schema or selection change: Command names it ("Add", "Remove", "ChangeType", "NullValue"),
	/// Column is the column concerned and ProposedValue the new value, if any.
	/// </summary>
	public class DataSetEventArgs : EventArgs
	{
		public string Command { get; set; }

		public DataColumn Column { get; set; }

		public object ProposedValue { get; set; }
	}
}
