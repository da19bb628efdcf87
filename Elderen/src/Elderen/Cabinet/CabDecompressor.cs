/*
 * Extracts files from a single cabinet through FDI notification events. The constructor subscribes
 * the handlers and checks that the path really is a cabinet. ExtractFile or ExtractAll then store
 * an operation object in UserData and run ExtractFiles. During extraction, copy-file events decide
 * per entry whether to open an output stream, and close-file events stamp each extracted file with
 * the cabinet's date, time and attributes. An entry named UnicodeFilenameList is captured in
 * memory instead of being written out. Its lines become a table that ResolveFileName uses to map
 * renamed entries back to their real names, so the table only helps entries handled after it.
 */
namespace Elderen.Cabinet
{
	using System;
	using Elderen.IO;
	using System.IO;
	using System.Text;

	/// <summary>Provides a wrapper for the Microsoft Cabinet (Setup) decompressor.</summary>
	public class CabDecompressor : CabDecompressorBase
	{
		protected class SingleFileExtractOp
		{
			public string ExtractPath;
			public string ExtractFileName;

			public SingleFileExtractOp(string Path, string FileName)
			{
				ExtractPath = Path;
				ExtractFileName = FileName;
			}
		}

		protected class AllFilesExtractOp
		{
			public string ExtractPath;

			public AllFilesExtractOp(string Path)
			{
				ExtractPath = Path;
			}
		}

        private string m_sCabinet;
        private FdiCabinetInfo m_cabInfo = new FdiCabinetInfo();
		/// <summary>
		/// Null until the name-list entry has been closed; until then ResolveFileName returns names
		/// unchanged.
		/// </summary>
		private string[] m_unicodeRenameList;

		public CabDecompressor(string Path)
		{
			NotifyCabinetInfo += new FdiNotificationEventHandler(CabDecompressor_NotifyCabinetInfo);
			NotifyCloseFile += new FdiNotificationEventHandler(CabDecompressor_NotifyCloseFile);
			NotifyCopyFile += new FdiNotificationEventHandler(CabDecompressor_NotifyCopyFile);
			NotifyEnumerate += new FdiNotificationEventHandler(CabDecompressor_NotifyEnumerate);
			NotifyNextCabinet += new FdiNotificationEventHandler(CabDecompressor_NotifyNextCabinet);
			NotifyPartialFile += new FdiNotificationEventHandler(CabDecompressor_NotifyPartialFile);

			m_sCabinet = Path.ToString();
			// The stream is opened only for the format check and is closed straight after;
			// extraction later passes m_sCabinet by path.
			using (FileStream cabinetFile = new FileStream(m_sCabinet, FileMode.Open, FileAccess.Read))
			{
                if (!IsCabinetFile(cabinetFile, m_cabInfo))
				{
					// No caller gets this object to dispose, so its FDI context is destroyed here, not
					// by the finalizer, which may run after the callbacks' delegates are gone.
					Dispose();
					throw new InvalidDataException(String.Format("{0} is not a cabinet file.", m_sCabinet));
				}
			}
		}

		/// <summary>
		/// Maps a renamed entry to its real name. The text between the length of
		/// UnicodeRenamedFiles and the extension is parsed as an index into the name list, so an
		/// entry made of that prefix, "3" and the extension resolves to the list's fourth line.
		/// Other extensions, a list not yet read, or an out-of-range index return the name
		/// unchanged; a non-numeric middle makes int.Parse throw.
		/// </summary>
		protected string ResolveFileName(string fileName)
		{
			if (Path.GetExtension(fileName) != CabSdk.UnicodeFilenameExt)
				return fileName;

			if (m_unicodeRenameList == null)
				return fileName;

			int index = CabSdk.UnicodeRenamedFiles.Length;
			int len = CabSdk.UnicodeFilenameExt.Length;

			string istr = fileName.Substring(index, fileName.Length - index - len);
			int i = int.Parse(istr);

			if (i < 0 || i >= m_unicodeRenameList.Length)
				return fileName;

			return m_unicodeRenameList[i];
		}

		/// <summary>
		/// Resolves the entry against the target folder, using the current directory when the path
		/// is null or empty, and throws unless the result stays inside that folder. With base
		/// "C:\out", "..\x.txt" resolves to "C:\x.txt" and is rejected. The trailing separator in
		/// the prefix also stops "C:\outside\x" from passing as inside "C:\out".
		/// </summary>
		private static string GetExtractDestination(string extractPath, string fileName)
		{
			string baseFull = Path.GetFullPath(string.IsNullOrEmpty(extractPath) ? "." : extractPath);
			string dest = Path.GetFullPath(Path.Combine(baseFull, fileName));
			string prefix = baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFull : baseFull + Path.DirectorySeparatorChar;
			if (!dest.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
				throw new InvalidDataException(String.Format("Cabinet entry \"{0}\" lies outside the target folder.", fileName));
			return dest;
		}

		private void CabDecompressor_NotifyPartialFile(object sender, FdiNotificationEventArgs e)
		{
			// A zero result tells FDI to skip entries continued from an earlier cabinet.
			e.Result = IntPtr.Zero;
		}

		private void CabDecompressor_NotifyNextCabinet(object sender, FdiNotificationEventArgs e)
		{
			// Cabinet sets spanning several files are not supported, so extraction stops here.
			throw new NotSupportedException();
		}

		private void CabDecompressor_NotifyEnumerate(object sender, FdiNotificationEventArgs e)
		{
		}

		private void CabDecompressor_NotifyCopyFile(object sender, FdiNotificationEventArgs e)
		{
			// UserData is set by ExtractFile or ExtractAll before ExtractFiles runs.
			if (UserData == null)
				throw new InvalidOperationException("CabExtract User Data null");

			if (e.args.str1 == CabSdk.UnicodeFilenameList)
			{
				// The name list goes to a memory stream so that the close handler can read it
				// back.
				e.Result = AddStream(new MemoryStream());
				return;
			}

			string filename = ResolveFileName(e.args.str1);

			if (UserData is SingleFileExtractOp)
			{
				SingleFileExtractOp op = (SingleFileExtractOp)UserData;

				// Don't compare case - this caused problems when asking for very-scenario-14_egypt.xml
				// Microsoft didn't extract the file because the cab file has the entry as VERY-SCENARIO-14_EGYPT.xml
				string innerFilename = filename.ToLower();

				if (op.ExtractFileName.ToLower() != innerFilename)
				{
					// Returning zero makes FDI skip this entry without writing it.
					e.Result = IntPtr.Zero;
					return;
				}

				string fileDest = GetExtractDestination(op.ExtractPath, filename);
				EnsureFileDirectoryExists(fileDest);

				// FileMode.Create overwrites any existing file at the destination.
				FileStream fileStream = new FileStream(fileDest, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
				e.Result = AddStream(fileStream);
			}
			else if (UserData is AllFilesExtractOp)
			{
				string fileDest = GetExtractDestination(((AllFilesExtractOp)UserData).ExtractPath, filename);
				EnsureFileDirectoryExists(fileDest);

				FileStream fileStream = new FileStream(fileDest, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
				e.Result = AddStream(fileStream);
			}
			else
				throw new InvalidOperationException("Invalid CabExtract User Data");
		}

		private void CabDecompressor_NotifyCloseFile(object sender, FdiNotificationEventArgs e)
		{
			// Grab the associated stream.
			Stream fileStream = GetStream(e.args.FileHandle);

			// Prepare filename resolve path
			string resolveRestorePath = string.Empty;

			// Release the handle.
			if (fileStream != null)
				RemoveStream(e.args.FileHandle);

			if (e.args.str1 == CabSdk.UnicodeFilenameList)
			{
				e.Result = IntPtr.Zero;

				// The stream was removed from the handle table but left open so it can be rewound
				// and read here; closing the reader then closes it.
				fileStream.Seek(0, SeekOrigin.Begin);
				StreamReader reader = new StreamReader(fileStream, Encoding.Unicode);
				string data = reader.ReadToEnd();
				reader.Close();

				m_unicodeRenameList = data.Split('\n');
				return;
			}

			// Close the stream
			if (fileStream != null)
				fileStream.Close();

			// Resolve the real filename
			string filename = ResolveFileName(e.args.str1);

			// Create the real file path
			if (UserData is SingleFileExtractOp)
			{
				resolveRestorePath = GetExtractDestination(((SingleFileExtractOp)UserData).ExtractPath, filename);
			}
			else if (UserData is AllFilesExtractOp)
			{
				resolveRestorePath = GetExtractDestination(((AllFilesExtractOp)UserData).ExtractPath, filename);
			}
			else
				throw new InvalidOperationException("Invalid CabExtract User Data");
			
			// Update the file attributes.
			DateTime fileTime = FileControl.DateTimeFromDosDateTime(e.args.FileDate, e.args.FileTime);
			// Times and attributes are set only after the stream is closed, because flushing
			// buffered data on close would otherwise update the last write time, and a read-only
			// attribute could block those writes.
			File.SetCreationTime(resolveRestorePath, fileTime);
			File.SetLastWriteTime(resolveRestorePath, fileTime);

			FileAttributes fileAttr = FileControl.FileAttributesFromFAttrs(e.args.FileAttributes);
			File.SetAttributes(resolveRestorePath, fileAttr);

			// A nonzero result reports the close as successful.
			e.Result = new IntPtr(1);
		}

		private void CabDecompressor_NotifyCabinetInfo(object sender, FdiNotificationEventArgs e)
		{
			e.Result = IntPtr.Zero;
		}

		/// <summary>Extracts the specified file to the target path specified.</summary>
		public void ExtractFile(string Path, string filename)
		{
			// UserData is the state that every handler reads, so it must be set before
			// ExtractFiles starts; it stays set after the call returns.
			UserData = new SingleFileExtractOp(Path, filename);

			// A false return from ExtractFiles becomes a bare Exception with no message.
			if (!ExtractFiles(m_sCabinet))
				throw new Exception();
		}

		/// <summary>Extracts all files to the specified destination folder.</summary>
		public void ExtractAll(string Path)
		{
			UserData = new AllFilesExtractOp(Path);

			if (!ExtractFiles(m_sCabinet))
				throw new Exception();
		}
	}
}
