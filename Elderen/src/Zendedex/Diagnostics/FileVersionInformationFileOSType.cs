using System;

namespace Zendedex.Diagnostics
{
	/// <summary>
	/// The value of VersionQueryResult.Value if it is type of VersionQueryResultItem.FileVersionInformationFileOSType
	/// </summary>
	public enum FileVersionInformationFileOSType : uint
	{
		/// <summary>
		/// Unknown OS Type
		/// </summary>
		Unknown = 0x00000000,
		/// <summary>
		/// VOS_WINDOWS16 (0x00000001L)
		/// The file was designed for execution under 16-bit Microsoft Windows.
		/// </summary>
		VOS_WINDOWS16 = 0x00000001,
		/// <summary>
		/// VOS_PM16 (0x00000002L)
		/// The file was designed for execution under 16-bit Presentation Manager.
		/// </summary>
		VOS_PM16 = 0x00000002,
		/// <summary>
		/// VOS_PM32 (0x00000003L)
		/// The file was designed for execution under 32-bit Presentation Manager.
		/// </summary>
		VOS_PM32 = 0x00000003,
		/// <summary>
		/// VOS_WINDOWS32 (0x00000004L)
		/// The file was designed for execution under 32-bit Microsoft Windows.
		/// </summary>
		VOS_WINDOWS32 = 0x00000004,
		/// <summary>
		/// VOS_DOS (0x00010000L)
		/// The file was designed for execution under MS-DOS.
		/// </summary>
		VOS_DOS = 0x00010000,
		/// <summary>
		/// VOS_OS216 (0x00020000L)
		/// The file was designed for execution under 16-bit OS/2.
		/// </summary>
		VOS_OS216 = 0x00020000,
		/// <summary>
		/// VOS_OS232 (0x00030000L)
		/// The file was designed for execution under 32-bit OS/2.
		/// </summary>
		VOS_OS232 = 0x00030000,
		/// <summary>
		/// VOS_NT (0x00040000L)
		/// The file was designed for execution under Windows NT.
		/// </summary>
		VOS_NT = 0x00040000
	}
}
