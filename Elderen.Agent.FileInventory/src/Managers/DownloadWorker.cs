/*
 * Defines the event arguments for a worker's status change, and an abstract worker base that holds
 * one request and its current status. Subclasses implement OnStart, Cancel and Shutdown, and
 * report progress by calling UpdateStatus, which raises Updated.
 */
using System;

namespace Elderen.Agent.FileInventory.Managers
{
	public sealed class DownloadWorkUpdatedEventArgs : EventArgs
	{
		#region Public
		public DownloadInfo Work
		{
			get { return _work; }
		}

		public DownloadInfoStatus Status
		{
			get { return _status; }
		}

		public DownloadWorkUpdatedEventArgs(DownloadInfo work, DownloadInfoStatus status)
		{
			_work = work;
			_status = status;
		}
		#endregion

		#region Private
		private DownloadInfo _work;
		private DownloadInfoStatus _status;
		#endregion
	}

	public abstract class DownloadWorker : IDownloadWorker
	{
		#region IDownloadWorker Implementation
		public DownloadInfo Info
		{
			get { return _info; }
		}

		public DownloadInfoStatus Status
		{
			get { return _status; }
		}

		public abstract void Shutdown();
		public abstract void Cancel();

		public event EventHandler<DownloadWorkUpdatedEventArgs> Updated
		{
			add { _updated += value; }
			remove { _updated -= value; }
		}
		#endregion

		#region Protected
		protected DownloadWorker(DownloadInfo info, DownloadInfoStatus status)
		{
			// Save away the info and status.
			_info = info;
			_status = status;
		}

		public virtual void Start()
		{
			OnStart();
		}

		protected abstract void OnStart();

		protected void UpdateStatus(DownloadInfoStatus status)
		{
			// The field is set before the event is raised, so handlers reading Status, as
			// DownloadManager does, see the new value.
			_status = status;

			// The local copy keeps a handler removed after the null check from causing a null
			// call; handlers run synchronously on the caller's thread.
			var h = _updated;
			if (h != null)
			{
				h(this, new DownloadWorkUpdatedEventArgs(_info, _status));
			}
		}

		protected DownloadInfo _info;
		protected DownloadInfoStatus _status;
		protected bool _isStarted;

		private event EventHandler<DownloadWorkUpdatedEventArgs> _updated;
		#endregion
	}
}
