using System;
using System.IO;

namespace Elderen.IO
{
	/// <summary>
	/// Paths past MAX_PATH: Windows takes them with the \\?\ prefix.
	/// </summary>
	public static class PathInfo
	{
		private const string LongPrefix = @"\\?\";

		/// <summary>
		/// The full path with the long-path prefix (\\?\ or \\?\UNC\) on Windows; elsewhere the full path.
		/// </summary>
		public static string GetPathWithLongPrefix(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			if (Path.DirectorySeparatorChar != '\\' || path.StartsWith(LongPrefix, StringComparison.Ordinal)) return Path.GetFullPath(path);
			string full = Path.GetFullPath(path);
			return full.StartsWith(@"\\", StringComparison.Ordinal) ? LongPrefix + @"UNC\" + full.Substring(2) : LongPrefix + full;
		}

		public static FileStream Open(string path, FileMode mode, FileAccess access, FileShare share)
		{
			return new FileStream(path, mode, access, share);
		}
	}
}
