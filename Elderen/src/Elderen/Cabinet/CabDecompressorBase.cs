namespace Elderen.Cabinet
{
	using System;
	using System.ComponentModel;
	using System.IO;

	/// <summary>
	/// An FDI context: checks and extracts cabinets, raising an event for every step of FDICopy.
	/// </summary>
	public class CabDecompressorBase : CabBase
	{
		private IntPtr m_hfdi = IntPtr.Zero;
		// Kept in fields so the collector does not take them while cabinet.dll holds them.
		private readonly FciMemAllocDelegate m_memAlloc;
		private readonly FciMemFreeDelegate m_memFree;
		private readonly FdiFileOpenDelegate m_fileOpen;
		private readonly FdiFileReadDelegate m_fileRead;
		private readonly FdiFileWriteDelegate m_fileWrite;
		private readonly FdiFileCloseDelegate m_fileClose;
		private readonly FdiFileSeekDelegate m_fileSeek;
		private readonly FdiNotifyDelegate m_notify;

		public event FdiNotificationEventHandler NotifyCabinetInfo;
		public event FdiNotificationEventHandler NotifyPartialFile;
		public event FdiNotificationEventHandler NotifyCopyFile;
		public event FdiNotificationEventHandler NotifyCloseFile;
		public event FdiNotificationEventHandler NotifyNextCabinet;
		public event FdiNotificationEventHandler NotifyEnumerate;

		public CabDecompressorBase()
		{
			m_memAlloc = MemAlloc;
			m_memFree = MemFree;
			m_fileOpen = FileOpen;
			m_fileRead = FileRead;
			m_fileWrite = FileWrite;
			m_fileClose = FileClose;
			m_fileSeek = FileSeek;
			m_notify = Notify;

			m_hfdi = CabSdk.FdiCreate(m_memAlloc, m_memFree, m_fileOpen, m_fileRead, m_fileWrite, m_fileClose, m_fileSeek, CabSdk.CpuTypeUnknown, ref erf);
			if (IntPtr.Zero == m_hfdi)
				throw new Win32Exception(erf.fError);
		}

		/// <summary>
		/// Whether the stream holds a cabinet; fills cabInfo when it does.
		/// </summary>
		public bool IsCabinetFile(Stream stream, FdiCabinetInfo cabInfo)
		{
			IntPtr hf = AddStream(stream);
			try
			{
				return CabSdk.FdiIsCabinet(m_hfdi, hf, cabInfo);
			}
			finally
			{
				RemoveStream(hf);
			}
		}

		/// <summary>
		/// Runs FDICopy over the cabinet; the Notify events decide what is written where.
		/// </summary>
		protected bool ExtractFiles(string cabinetFile)
		{
			string cabName = Path.GetFileName(cabinetFile);
			string cabPath = Path.GetDirectoryName(Path.GetFullPath(cabinetFile)) + Path.DirectorySeparatorChar;
			return CabSdk.FdiCopy(m_hfdi, cabName, cabPath, 0, m_notify, IntPtr.Zero, IntPtr.Zero);
		}

		private IntPtr Notify(FdiNotificationType fdint, FdiNotification fdin)
		{
			FdiNotificationEventHandler handler;
			switch (fdint)
			{
				case FdiNotificationType.CabinetInfo: handler = NotifyCabinetInfo; break;
				case FdiNotificationType.PartialFile: handler = NotifyPartialFile; break;
				case FdiNotificationType.CopyFile: handler = NotifyCopyFile; break;
				case FdiNotificationType.CloseFileInfo: handler = NotifyCloseFile; break;
				case FdiNotificationType.NextCabinet: handler = NotifyNextCabinet; break;
				default: handler = NotifyEnumerate; break;
			}

			var e = new FdiNotificationEventArgs(fdin);
			if (handler != null)
				handler(this, e);
			return e.Result;
		}

		protected override void Dispose(bool disposing)
		{
			if (IntPtr.Zero != m_hfdi)
			{
				CabSdk.FdiDestroy(m_hfdi);
				m_hfdi = IntPtr.Zero;
			}
			base.Dispose(disposing);
		}
	}
}
