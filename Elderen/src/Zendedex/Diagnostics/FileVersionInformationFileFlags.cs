using System;

namespace Zendedex.Diagnostics
{
	/// <summary>
	/// The dwFileFlags and dwFileFlagsMask values of VS_FIXEDFILEINFO.
	/// </summary>
	[Flags]
	public enum FileVersionInformationFileFlags : uint
	{
		/// <summary>
		/// No flags set.
		/// </summary>
		None = 0x00000000,
		/// <summary>
		/// VS_FF_DEBUG (0x00000001L)
		/// </summary>
		VS_FF_DEBUG = 0x00000001,
		/// <summary>
		/// VS_FF_PRERELEASE (0x00000002L)
		/// </summary>
		VS_FF_PRERELEASE = 0x00000002,
		/// <summary>
		/// VS_FF_PATCHED (0x00000004L)
		/// </summary>
		VS_FF_PATCHED = 0x00000004,
		/// <summary>
		/// VS_FF_PRIVATEBUILD (0x00000008L)
		/// </summary>
		VS_FF_PRIVATEBUILD = 0x00000008,
		/// <summary>
		/// VS_FF_INFOINFERRED (0x00000010L)
		/// </summary>
		VS_FF_INFOINFERRED = 0x00000010,
		/// <summary>
		/// VS_FF_SPECIALBUILD (0x00000020L)
		/// </summary>
		VS_FF_SPECIALBUILD = 0x00000020,
	}
}
