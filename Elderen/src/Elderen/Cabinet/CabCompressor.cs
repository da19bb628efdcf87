/*
 * Builds a cabinet file with the native FCI compressor. The constructor creates an FCI context for
 * the given path, and each Pack call adds one file compressed with MSZIP. Dispose flushes the
 * cabinet to disk and then destroys the context. FCI does all of its file and memory work through
 * callbacks, so the delegates are created once and kept in fields for the object's lifetime. File
 * handles given to FCI come from AddStream, which maps .NET streams to handles. Pack must be
 * called before Dispose, because nothing reaches disk until the flush.
 */
namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;
	using System.ComponentModel;
	using Elderen.IO;
	using System.IO;
	using System.Text;

	/// <summary>Provides a wrapper to the Microsoft Cabinet (Setup) compressor.</summary>
	public sealed class CabCompressor : CabBase
	{
		/// <summary>
		/// Cabinet parameters passed to FciCreate; FciGetNextCabinet also writes into the instance
		/// that FCI passes back to it.
		/// </summary>
		private FciCurrentCab m_cabInfo = new FciCurrentCab();
		private IntPtr m_hCab = IntPtr.Zero;
		/// <summary>
		/// Each delegate is kept in a field so the garbage collector cannot reclaim it while native
		/// FCI still holds its function pointer; a collected delegate would fault on the next
		/// callback.
		/// </summary>
		private FciFilePlacedDelegate m_filePlaced;
		private FciMemAllocDelegate m_memAlloc;
		private FciMemFreeDelegate m_memFree;
		private FciFileOpenDelegate m_fileOpen;
		private FciFileCloseDelegate m_fileClose;
		private FciFileReadDelegate m_fileRead;
		private FciFileSeekDelegate m_fileSeek;
		private FciFileWriteDelegate m_fileWrite;
		private FciFileDeleteDelegate m_fileDelete;
		private FciGetTempFileDelegate m_getTempFile;
		private FciGetNextCabinetDelegate m_getNextCabinet;
		private FciStatusDelegate m_status;
		private FciGetOpenInfoDelegate m_getOpenInfo;
	
		public CabCompressor(string cabPath)
		{
			m_filePlaced = FciFilePlaced;
			m_memAlloc = MemAlloc;
			m_memFree = MemFree;
			m_fileOpen = FileOpen;
			m_fileClose = FileClose;
			m_fileRead = FileRead;
			m_fileSeek = FileSeek;
			m_fileWrite = FileWrite;
			m_fileDelete = FciFileDelete;
			m_getTempFile = FciGetTempFile;
			m_getNextCabinet = FciGetNextCabinet;
			m_status = FciStatus;
			m_getOpenInfo = FciGetOpenInfo;

            // With both limits at Int32.MaxValue, the output is in practice a single cabinet
            // holding a single folder.
            m_cabInfo.MaxCabinetSize = Int32.MaxValue;
            m_cabInfo.MaxFolderSize = Int32.MaxValue;
            m_cabInfo.SetId = 1;
            m_cabInfo.CabinetNumber = 1;
            m_cabInfo.DiskNumber = 0;
            m_cabInfo.DiskName = null;
			// For "C:\out\a.cab", this gives CabName "a.cab" and, on the next statement, CabPath
			// "C:\out\".
			m_cabInfo.CabName = Path.GetFileName(cabPath);

			// FCI will always assume "backslash" as the path separator.
			m_cabInfo.CabPath = Path.GetDirectoryName(cabPath) + "\\";

			m_hCab = CabSdk.FciCreate(ref erf, m_filePlaced, m_memAlloc, m_memFree, m_fileOpen, m_fileRead, m_fileWrite, m_fileClose, m_fileSeek, m_fileDelete, m_getTempFile, m_cabInfo, IntPtr.Zero);
			// A zero handle means creation failed, and erf.fError then holds the error code.
			if (IntPtr.Zero == m_hCab)
				throw new Win32Exception(erf.fError);

		}

		public void Pack(string fileName)
		{
			// The entry is stored under the bare file name, so the directory structure of the
			// source path is not kept in the cabinet.
			if (!CabSdk.FciAddFile(m_hCab, fileName, Path.GetFileName(fileName), false, m_getNextCabinet, m_status, m_getOpenInfo, FciCompression.MsZip))
				throw new Win32Exception(erf.fError, String.Format("Error in FciAddFile \"{0}\"", fileName));
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing)
			{
				if (IntPtr.Zero != m_hCab)
				{
					// Flushing writes out the pending folder and cabinet, so it must run before
					// FciDestroy releases the context. Clearing m_hCab afterwards makes a second
					// Dispose skip both calls.
					CabSdk.FciFlushCabinet(m_hCab, false, m_getNextCabinet, m_status);
					CabSdk.FciDestroy(m_hCab);
				}
				m_hCab = IntPtr.Zero;
			}
		}
		
		/// <summary>
		/// Supplies the DOS date, time and attributes that FCI stores for the entry, then opens the
		/// file read-only and returns the handle from AddStream. Any exception sets error 5 and
		/// returns a zero handle, which makes the FciAddFile call in Pack fail.
		/// </summary>
		private IntPtr FciGetOpenInfo(string fileName, ref short rDate, ref short rTime, ref short attribs, ref int err, IntPtr userData)
		{
			err = 0;
			try
			{
				FileInfo fileInfo = new FileInfo(fileName);
				FileControl.DosDateTimeFromDateTime(fileInfo.LastWriteTime, ref rDate, ref rTime);
				attribs = FileControl.FAttrsFromFileAttributes(fileInfo.Attributes);
                FileStream stream = File.Open(fileName, FileMode.Open, FileAccess.Read);
				return AddStream(stream);
			}
			catch
			{
				erf.fError = err = 5 /*ERROR_ACCESS_DENIED*/;
				return IntPtr.Zero;
			}
		}

		/// <summary>
		/// Returning 0 lets compression continue; progress reports are ignored.
		/// </summary>
		private Int32 FciStatus(FciStatus typeStatus, Int32 cb1, Int32 cb2, IntPtr userData) { return 0; }

		private bool FciGetNextCabinet(FciCurrentCab ccab, Int32 cbPrevCab, IntPtr userData)
		{
			ccab.CabinetNumber = cbPrevCab + 1;
            return true;
		}

		/// <summary>
		/// Writes a unique temp path as NUL-terminated ASCII into FCI's buffer. The path plus its
		/// terminator must fit: a 60-byte path needs cbTempName of at least 61, otherwise false is
		/// returned.
		/// </summary>
		private bool FciGetTempFile(IntPtr tempName, Int32 cbTempName, IntPtr userData)
		{
			try
			{
				string tempPath = Path.GetTempPath();
				string fn = Guid.NewGuid().ToString("N") + ".tmp";
				string tempFile = Path.Combine(tempPath, fn);
				byte[] nameBytes = Encoding.ASCII.GetBytes(tempFile);
				if (nameBytes.Length + 1 <= cbTempName)
				{
					int i;
					for (i = 0; i < nameBytes.Length; ++i)
					{
						Marshal.WriteByte(tempName, i, nameBytes[i]);
					}
					Marshal.WriteByte(tempName, i, 0);
					return true;
				}
			}
			catch
			{
				erf.fError = 5 /*ERROR_ACCESS_DENIED*/;
			}
			return false;
		}

		private Int32 FciFilePlaced(FciCurrentCab ccab, String fileName, Int32 cbFile, bool fContinuation, IntPtr userData) { return 0; }

		/// <summary>
		/// A file that does not exist counts as success; only a thrown exception returns 5.
		/// </summary>
		private Int32 FciFileDelete(string fileName, ref Int32 err, IntPtr userData)
		{
			try
			{
				if (File.Exists(fileName))
				{
					File.Delete(fileName);
				}
				err = 0;
				return 0;
			}
			catch (Exception)
			{
				erf.fError = err = 5 /*ERROR_ACCESS_DENIED*/;
				return 5;
			}
		}

	}
}
