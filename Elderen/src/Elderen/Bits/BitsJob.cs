using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Elderen.Bits
{
	/// <summary>
	/// One BITS job. Subscribing to OnJobTransferred or OnJobError makes this object the job's
	/// notify interface, so BITS calls back here when the job is transferred or fails.
	/// </summary>
	public sealed class BitsJob : IBackgroundCopyCallback, IDisposable
	{
		private const uint NotifyJobTransferred = 0x1;
		private const uint NotifyJobError = 0x2;

		private IBackgroundCopyJob _job;
		private bool _notifying;
		private EventHandler<BitsNotificationEventArgs> _onJobTransferred;
		private EventHandler<ErrorNotificationEventArgs> _onJobError;

		internal BitsJob(IBackgroundCopyJob job)
		{
			_job = job;
		}

		public Guid JobId
		{
			get { Guid id; _job.GetId(out id); return id; }
		}

		public string DisplayName
		{
			get { string name; _job.GetDisplayName(out name); return name; }
		}

		public JobState State
		{
			get { JobState state; _job.GetState(out state); return state; }
		}

		/// <summary>
		/// The job's error (only while the job is in the error state) as a COMException carrying
		/// the BITS error code and its description.
		/// </summary>
		public Exception Error
		{
			get
			{
				IBackgroundCopyError error;
				_job.GetError(out error);
				try
				{
					int context, code;
					string description;
					error.GetError(out context, out code);
					error.GetErrorDescription((uint)CultureInfo.CurrentUICulture.LCID, out description);
					return new COMException(description, code);
				}
				finally
				{
					Marshal.ReleaseComObject(error);
				}
			}
		}

		public event EventHandler<BitsNotificationEventArgs> OnJobTransferred
		{
			add { _onJobTransferred += value; EnsureNotifyInterface(); }
			remove { _onJobTransferred -= value; }
		}

		public event EventHandler<ErrorNotificationEventArgs> OnJobError
		{
			add { _onJobError += value; EnsureNotifyInterface(); }
			remove { _onJobError -= value; }
		}

		public void AddFile(string remoteUrl, string localName)
		{
			_job.AddFile(remoteUrl, localName);
		}

		public void Resume()
		{
			_job.Resume();
		}

		public void Cancel()
		{
			_job.Cancel();
		}

		public void Complete()
		{
			_job.Complete();
		}

		/// <summary>
		/// Throws NotImplementedException where BITS is older than 2.5 (no HTTP options).
		/// </summary>
		public void SetSecurityFlags(SecurityFlags flags)
		{
			var options = _job as IBackgroundCopyJobHttpOptions;
			if (options == null)
			{
				throw new NotImplementedException("This BITS version has no HTTP options (IBackgroundCopyJobHttpOptions).");
			}
			options.SetSecurityFlags(flags);
		}

		private void EnsureNotifyInterface()
		{
			if (!_notifying)
			{
				_job.SetNotifyInterface(this);
				_job.SetNotifyFlags(NotifyJobTransferred | NotifyJobError);
				_notifying = true;
			}
		}

		void IBackgroundCopyCallback.JobTransferred(IBackgroundCopyJob job)
		{
			_onJobTransferred?.Invoke(this, new BitsNotificationEventArgs());
		}

		void IBackgroundCopyCallback.JobError(IBackgroundCopyJob job, IBackgroundCopyError error)
		{
			_onJobError?.Invoke(this, new ErrorNotificationEventArgs());
		}

		void IBackgroundCopyCallback.JobModification(IBackgroundCopyJob job, uint reserved)
		{
		}

		public void Dispose()
		{
			if (_job != null)
			{
				Marshal.ReleaseComObject(_job);
				_job = null;
			}
		}
	}
}
