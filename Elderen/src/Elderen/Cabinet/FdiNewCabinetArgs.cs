namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// FDI decrypt data of a new cabinet.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct FdiNewCabinetArgs
	{
		private IntPtr pHeaderReserve;
		private short cbHeaderReserve;
		private short setID;
		private int iCabinet;

		public short SetId { get { return setID; } }
		public int CabinetNumber { get { return iCabinet; } }
	}
}
