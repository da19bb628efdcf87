namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The data of an FDICopy step (FDINOTIFICATION); str1 is the file name on CopyFile and CloseFileInfo.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public class FdiNotification
	{
		private int cb;
		private string psz1;
		private string psz2;
		private string psz3;
		private IntPtr pv;
		private IntPtr hf;
		private short date;
		private short time;
		private short attribs;
		private short setID;
		private short iCabinet;
		private short iFolder;
		private int fdie;

		public int Size { get { return cb; } }
		public string str1 { get { return psz1; } }
		public IntPtr FileHandle { get { return hf; } }
		public short FileDate { get { return date; } }
		public short FileTime { get { return time; } }
		public short FileAttributes { get { return attribs; } }
	}
}
