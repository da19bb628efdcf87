using System;

namespace Zendedex.Diagnostics
{
	/// <summary>
	/// The value of VersionQueryResult.Value if it is type of VersionQueryResultItem.FileVersionInformationFileType
	/// </summary>
	public enum FileVersionInformationFileType : uint
	{
		/// <summary>
		/// Unknown Type
		/// </summary>
		Unknown = 0x00000000,
		/// <summary>
		/// VFT_APP (0x00000001L)
		/// The file is an application.
		/// </summary>
		VFT_APP = 0x00000001,
		/// <summary>
		/// VFT_DLL (0x00000002L)
		/// The file is a dynamic-link library (DLL).
		/// </summary>
		VFT_DLL = 0x00000002,
		/// <summary>
		/// VFT_DRV (0x00000003L)
		/// The file is a device driver.
		/// </summary>
		VFT_DRV = 0x00000003,
		/// <summary>
		/// VFT_FONT (0x00000004L)
		/// The file is a font.
		/// </summary>
		VFT_FONT = 0x00000004,
		/// <summary>
		/// VFT_VXD (0x00000005L)
		/// The file is a virtual device.
		/// </summary>
		VFT_VXD = 0x00000005,
		/// <summary>
		/// VFT_STATIC_LIB (0x00000007L)
		/// The file is a static-link library.
		/// </summary>
		VFT_STATIC_LIB = 0x00000007
	}
}
