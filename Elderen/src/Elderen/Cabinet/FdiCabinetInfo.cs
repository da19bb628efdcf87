namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// What FDIIsCabinet reports about a cabinet (FDICABINETINFO).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class FdiCabinetInfo
	{
		public int Length;
		public short FolderCount;
		public short FileCount;
		public short SetId;
		public short CabinetNumber;
		public int HasReserve;
		public int HasPrevious;
		public int HasNext;
	}
}
