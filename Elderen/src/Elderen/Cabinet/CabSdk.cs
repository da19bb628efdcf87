namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// cabinet.dll: the File Compression Interface (FCI) and File Decompression Interface (FDI).
	/// </summary>
	public static class CabSdk
	{
		/// <summary>
		/// The file in a cabinet that lists the real names of files stored under ASCII names, one a line (UTF-16).
		/// </summary>
		public const string UnicodeFilenameList = "__unicode_filenames.txt";

		/// <summary>
		/// The name prefix of a file stored under an ASCII name; the number after it indexes the name list.
		/// </summary>
		public const string UnicodeRenamedFiles = "__unicode_file_";

		/// <summary>
		/// The extension of a file stored under an ASCII name.
		/// </summary>
		public const string UnicodeFilenameExt = ".ufn";

		/// <summary>
		/// cpuUNKNOWN: FDI detects the processor.
		/// </summary>
		public const int CpuTypeUnknown = -1;

		[DllImport("cabinet.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FCICreate", CharSet = CharSet.Ansi)]
		public static extern IntPtr FciCreate(ref CabError erf, FciFilePlacedDelegate fnFilePlaced, FciMemAllocDelegate fnMemAlloc, FciMemFreeDelegate fnMemFree, FciFileOpenDelegate fnFileOpen, FciFileReadDelegate fnFileRead, FciFileWriteDelegate fnFileWrite, FciFileCloseDelegate fnFileClose, FciFileSeekDelegate fnFileSeek, FciFileDeleteDelegate fnFileDelete, FciGetTempFileDelegate fnTempFile, [In, Out] FciCurrentCab ccab, IntPtr pv);

		[DllImport("cabinet.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FCIAddFile", CharSet = CharSet.Ansi)]
		public static extern bool FciAddFile(IntPtr hfci, string pszSourceFile, string pszFileName, bool fExecute, FciGetNextCabinetDelegate fnGetNextCab, FciStatusDelegate fnStatus, FciGetOpenInfoDelegate fnGetOpenInfo, FciCompression typeCompress);

		[DllImport("cabinet.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FCIFlushCabinet")]
		public static extern bool FciFlushCabinet(IntPtr hfci, bool fGetNextCab, FciGetNextCabinetDelegate fnGetNextCab, FciStatusDelegate fnStatus);

		[DllImport("cabinet.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FCIDestroy")]
		public static extern bool FciDestroy(IntPtr hfci);

		[DllImport("cabinet.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FDICreate")]
		public static extern IntPtr FdiCreate(FciMemAllocDelegate fnMemAlloc, FciMemFreeDelegate fnMemFree, FdiFileOpenDelegate fnFileOpen, FdiFileReadDelegate fnFileRead, FdiFileWriteDelegate fnFileWrite, FdiFileCloseDelegate fnFileClose, FdiFileSeekDelegate fnFileSeek, int cpuType, ref CabError erf);

		[DllImport("cabinet.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FDIIsCabinet")]
		public static extern bool FdiIsCabinet(IntPtr hfdi, IntPtr hf, [In, Out] FdiCabinetInfo cabInfo);

		[DllImport("cabinet.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FDICopy", CharSet = CharSet.Ansi)]
		public static extern bool FdiCopy(IntPtr hfdi, string cabinetName, string cabinetPath, int flags, FdiNotifyDelegate fnNotify, IntPtr fnDecrypt, IntPtr userData);

		[DllImport("cabinet.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FDIDestroy")]
		public static extern bool FdiDestroy(IntPtr hfdi);
	}
}
