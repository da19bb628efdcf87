/*
 * Describes the cabinet FCI is building as a class laid out like the native CCAB. It is passed to
 * CabSdk.FciCreate as [In, Out], so native changes are copied back into these fields.
 */
namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The cabinet FCI is building (CCAB).
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public class FciCurrentCab
	{
		/// <summary>
		/// Field order and types must match the native structure exactly; the properties expose
		/// only some of the fields.
		/// </summary>
		private int cb;
		private int cbFolderThresh;
		private int cbReserveCFHeader;
		private int cbReserveCFFolder;
		private int cbReserveCFData;
		private int iCab;
		private int iDisk;
		/// <summary>
		/// The reserve sizes and this flag have no property, so they stay zero.
		/// </summary>
		private int fFailOnIncompressible;
		private short setID;
		/// <summary>
		/// Each name is a fixed 256-byte ANSI buffer inside the structure, and longer strings are
		/// cut to fit when marshaled.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		private string szDisk = string.Empty;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		private string szCab = string.Empty;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		private string szCabPath = string.Empty;

		public int MaxCabinetSize { get { return cb; } set { cb = value; } }
		public int MaxFolderSize { get { return cbFolderThresh; } set { cbFolderThresh = value; } }
		public int CabinetNumber { get { return iCab; } set { iCab = value; } }
		public int DiskNumber { get { return iDisk; } set { iDisk = value; } }
		public short SetId { get { return setID; } set { setID = value; } }
		public string DiskName { get { return szDisk; } set { szDisk = value; } }
		public string CabName { get { return szCab; } set { szCab = value; } }
		public string CabPath { get { return szCabPath; } set { szCabPath = value; } }
	}
}
