namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>Data used in the new folder notification.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct FdiNewFolderArgs
	{
			/// <summary>Pointer to folder reserved area.</summary>
			private IntPtr pFolderReserve;
			/// <summary>Size of folder reserved area.</summary>
			private short cbFolderReserve;
			/// <summary>Folder number.</summary>
			private short iFolder;
		
		/// <summary>
		/// The field order above fixes the native layout, so reordering those fields breaks
		/// marshaling. The properties only read them.
		/// </summary>
		public IntPtr FolderReserve
		{
			get { return pFolderReserve; }
		}

		public short FolderReserveLength
		{
			get { return cbFolderReserve; }
		}

		public short FolderNumber
		{
			get { return iFolder; }
		}
	}
}
