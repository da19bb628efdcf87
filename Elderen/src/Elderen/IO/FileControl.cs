/*
 * Converts the C run-time open flags, permission mode and seek type that cabinet callbacks pass
 * into FileStream arguments, and converts MS-DOS packed dates, times and attribute bits to and
 * from .NET values. Every method is a set of bit tests or shifts on the named constants below,
 * with no state.
 */
using System;
using System.IO;

namespace Elderen.IO
{
	/// <summary>
	/// Translates C run-time open flags, MS-DOS dates and MS-DOS attributes (as cabinet.dll uses them) to .NET values.
	/// </summary>
	public static class FileControl
	{
		private const int _O_WRONLY = 0x0001;
		private const int _O_RDWR = 0x0002;
		private const int _O_APPEND = 0x0008;
		private const int _O_CREAT = 0x0100;
		private const int _O_TRUNC = 0x0200;
		private const int _O_EXCL = 0x0400;
		private const int _S_IWRITE = 0x0080;
		private const int _S_IREAD = 0x0100;
		private const short _A_RDONLY = 0x01;
		private const short _A_HIDDEN = 0x02;
		private const short _A_SYSTEM = 0x04;
		private const short _A_ARCH = 0x20;

		public static FileAccess FileAccessFromOFlag(int oflag)
		{
			// Read-only has no bit of its own, so a flag without _O_RDWR or _O_WRONLY reads;
			// _O_RDWR is tested first and wins when both are set.
			if ((oflag & _O_RDWR) != 0) return FileAccess.ReadWrite;
			if ((oflag & _O_WRONLY) != 0) return FileAccess.Write;
			return FileAccess.Read;
		}

		public static FileMode FileModeFromOFlag(int oflag)
		{
			// With _O_CREAT, _O_EXCL takes precedence over _O_TRUNC; e.g. 0x0301 (_O_WRONLY,
			// _O_CREAT, _O_TRUNC) gives Create, and 0x0500 (_O_CREAT, _O_EXCL) gives CreateNew.
			if ((oflag & _O_CREAT) != 0)
			{
				if ((oflag & _O_EXCL) != 0) return FileMode.CreateNew;
				if ((oflag & _O_TRUNC) != 0) return FileMode.Create;
				return FileMode.OpenOrCreate;
			}
			if ((oflag & _O_TRUNC) != 0) return FileMode.Truncate;
			if ((oflag & _O_APPEND) != 0) return FileMode.Append;
			return FileMode.Open;
		}

		/// <summary>
		/// The permission mode as the sharing others get: read and/or write.
		/// </summary>
		public static FileShare FileShareFromPMode(int pmode)
		{
			FileShare share = FileShare.None;
			if ((pmode & _S_IREAD) != 0) share |= FileShare.Read;
			if ((pmode & _S_IWRITE) != 0) share |= FileShare.Write;
			return share;
		}

		/// <summary>
		/// SEEK_SET, SEEK_CUR and SEEK_END; any other value throws.
		/// </summary>
		public static SeekOrigin SeekOriginFromSeekType(int seekType)
		{
			switch (seekType)
			{
				case 0: return SeekOrigin.Begin;
				case 1: return SeekOrigin.Current;
				case 2: return SeekOrigin.End;
				default: throw new ArgumentOutOfRangeException(nameof(seekType));
			}
		}

		public static void DosDateTimeFromDateTime(DateTime dateTime, ref short date, ref short time)
		{
			// Year since 1980 goes in bits 9-15, month in 5-8, day in 0-4, and seconds are halved;
			// e.g. 2020-03-15 13:45:31 gives date 20591 and time 28079, which reads back as
			// 13:45:30.
			date = (short)(((dateTime.Year - 1980) << 9) | (dateTime.Month << 5) | dateTime.Day);
			time = (short)((dateTime.Hour << 11) | (dateTime.Minute << 5) | (dateTime.Second / 2));
		}

		public static DateTime DateTimeFromDosDateTime(short date, short time)
		{
			// Widening through ushort keeps the top bit as a value: hour 16 packs to 32768, stored
			// as short -32768, and must shift back to 16, not to a negative hour.
			int d = (ushort)date, t = (ushort)time;
			return new DateTime((d >> 9) + 1980, (d >> 5) & 0x0F, d & 0x1F, t >> 11, (t >> 5) & 0x3F, (t & 0x1F) * 2);
		}

		public static short FAttrsFromFileAttributes(FileAttributes attributes)
		{
			short attrs = 0;
			if ((attributes & FileAttributes.ReadOnly) != 0) attrs |= _A_RDONLY;
			if ((attributes & FileAttributes.Hidden) != 0) attrs |= _A_HIDDEN;
			if ((attributes & FileAttributes.System) != 0) attrs |= _A_SYSTEM;
			// Other attributes, such as Directory or Normal, have no bit here and are dropped.
			if ((attributes & FileAttributes.Archive) != 0) attrs |= _A_ARCH;
			return attrs;
		}

		public static FileAttributes FileAttributesFromFAttrs(short attrs)
		{
			FileAttributes attributes = 0;
			if ((attrs & _A_RDONLY) != 0) attributes |= FileAttributes.ReadOnly;
			if ((attrs & _A_HIDDEN) != 0) attributes |= FileAttributes.Hidden;
			if ((attrs & _A_SYSTEM) != 0) attributes |= FileAttributes.System;
			if ((attrs & _A_ARCH) != 0) attributes |= FileAttributes.Archive;
			// No bits set maps to Normal rather than to an empty flag set.
			return attributes == 0 ? FileAttributes.Normal : attributes;
		}
	}
}
