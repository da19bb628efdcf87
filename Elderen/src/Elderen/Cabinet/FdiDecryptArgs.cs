namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// FDI decrypt data of a data block.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct FdiDecryptArgs
	{
		private IntPtr pDataReserve;
		private short cbDataReserve;
		private IntPtr pbData;
		private short cbData;
		private int fSplit;
		private short cbPartial;

		public IntPtr Data { get { return pbData; } }
		public short DataLength { get { return cbData; } }
	}
}
