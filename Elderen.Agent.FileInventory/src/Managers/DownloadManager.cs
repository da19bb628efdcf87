/*
 * Runs a background pass that drives stored download requests through workers. The public methods
 * write a request or an action for a download id into the storage resolved at thread start, then
 * call Process. Each pass reads the stored actions, checks every cached request for timeouts, and
 * then applies the actions. One worker per id is kept in _workers and one DownloadInfo per id in
 * _downloadInfos, both filled lazily from storage. Workers report through their Updated event,
 * whose handler saves the status, clears finished actions and calls Process again.
 */
using Elderen.Collections;
using Elderen.Diagnostics;
using Unity;
using System;
using System.Collections.Generic;

namespace Elderen.Agent.FileInventory.Managers
{
	public sealed class DownloadManager : WorkerThread, IDownloadManager
	{
		#region Public Methods
		public DownloadManager()
		{ }

		/// <summary>
		/// The info is written before the action because a pass that sees the Download action loads
		/// the request through GetDownloadI, and drops the action if none is found. _storage is
		/// assigned only in OnWorkerThreadStart, so the public methods need the worker thread to
		/// have started.
		/// </summary>
		public void Download(DownloadInfo info)
		{
			_storage.SetDownloadInfo(info);
			_storage.SetDownloadAction(info.Id, DownloadAction.Download);

			Process();
		}

		/// <summary>
		/// Only records the request; the worker itself is cancelled later, on the worker thread, by
		/// ProcessDownloadActionCancel.
		/// </summary>
		public void CancelDownload(Guid id)
		{
			_storage.SetDownloadAction(id, DownloadAction.Cancel);

			Process();
		}

		/// <summary>
		/// Goes through the cache, so a request stored but not yet cached is loaded and cached
		/// here; an unknown id gives null.
		/// </summary>
		public DownloadInfo GetDownload(Guid id)
		{
			return GetDownloadI(id);
		}

		/// <summary>
		/// Reads storage directly, so the result is null when no status has been saved for the id.
		/// </summary>
		public DownloadInfoStatus GetDownloadStatus(Guid id)
		{
			return _storage.GetDownloadInfoStatus(id);
		}

		/// <summary>
		/// Deletion happens on a later pass, which first cancels a worker that is still active.
		/// </summary>
		public void DeleteDownload(Guid id)
		{
			_storage.SetDownloadAction(id, DownloadAction.Delete);

			Process();
		}
		#endregion

		#region WorkerThread Overrides
		protected override string EventName
		{
			get
			{
				return "Global\\ThyAgentDownloadManager";
			}
		}

		protected override int AutoTriggerTimeMs
		{
			get
			{
				return 10 * 60 * 1000; // 10 minutes.
			}
		}

		protected override int MinWaitBetweenWorkMs
		{
			get
			{
				return 5 * 1000; // 5 seconds.
			}
		}

		protected override void OnWorkerThreadStart()
		{
			base.OnWorkerThreadStart();

			// Get the storage object.
			_storage = ServiceLocation.DefaultUnityContainer.Resolve<IDownloadManagerStorage>();

			// Create initial DownloadInfos.
			foreach (var id in _storage.GetDownloadInfoIds())
			{
				// Only the DownloadInfo cache is filled here; workers are created on the first
				// pass by ProcessDownloadInfos. A failing entry is logged so the remaining ids are
				// still loaded.
				try
				{
					GetDownloadI(id);
				}
				catch (Exception ex)
				{
					Logger.Exception(ex, "Error initializing for download {0}.", id);
				}
			}
		}

		protected override void OnWorkerThreadEnd()
		{
			// Cleanup.
			ShutdownWorkers();

			base.OnWorkerThreadEnd();
		}

		protected override void OnWorkerThreadProcess()
		{
			// Actions are read before ProcessDownloadInfos runs, so a cancel or delete written by
			// the timeout checks is not in this list and is handled on a later pass.
			var actions = _storage.GetDownloadActions();

			// Process download info requests and perform logic not requeted by the agent.
			ProcessDownloadInfos();

			// Perform any pending actions.
			ProcessDownloadActions(actions);
		}
		#endregion

		#region Private Methods
		private void ShutdownWorkers()
		{
			// Keys are collected first and removed only after the loop, because CleanupWorkers
			// removes from _workers and the dictionary cannot change while it is enumerated.
			var cleanup = new List<Guid>();
			foreach (var kvp in _workers)
			{
				try
				{
					// Only unfinished workers are shut down; finished ones are just disposed. The
					// finally block queues every key, even when Shutdown throws.
					if (!kvp.Value.Status.IsCompleteOrFailed)
					{
						kvp.Value.Shutdown();
					}
				}
				catch (Exception ex)
				{
					Logger.Exception(ex, "Error shutting down worker {0}.", kvp.Key);
				}
				finally
				{
					cleanup.Add(kvp.Key);
				}
			}

			// Cleanup all workers.
			CleanupWorkers(cleanup);
		}

		private void CleanupWorkers(IEnumerable<Guid> cleanup)
		{
			foreach (var id in cleanup)
			{
				try
				{
					IDownloadWorker worker;
					if (_workers.TryGetValue(id, out worker))
					{
						var wo = worker as IDisposable;
						if (wo != null)
						{
							wo.Dispose();
						}
					}
				}
				catch (Exception ex)
				{
					Logger.Exception(ex, "Error cleaning up worker {0}.", id);
				}
				finally
				{
					// Removal sits in finally so a worker whose Dispose throws is still dropped
					// from the dictionary.
					_workers.Remove(id);
				}
			}
		}

		private void ProcessDownloadInfos()
		{
			// CancelDownload and DeleteDownload only write storage actions, and
			// EnsureDownloadWorker only adds to _workers, so _downloadInfos stays unchanged while
			// it is enumerated.
			foreach (var di in _downloadInfos.Values)
			{
				try
				{
					// Make sure there is a worker in the dictionary.
					IDownloadWorker worker = EnsureDownloadWorker(di);

					// Both limits count from the request time. With 10 and 14 days, a request
					// still running after day 10 gets a Cancel action. A complete or failed one
					// gets a Delete action after day 14, again on each pass until it is removed.
					if (DateTime.Now > (di.RequestTime + _downloadTimeout) && !worker.Status.IsCompleteOrFailed)
					{
						Logger.Info("Download {0} has timed out and will be canceled.", di.Id);
						CancelDownload(di.Id);
					}
					else if (DateTime.Now > (di.RequestTime + _cleanupTimeout) && worker.Status.IsCompleteOrFailed)
					{
						Logger.Info("Download {0} is complete or failed and has expired and will be deleted.", di.Id);
						DeleteDownload(di.Id);
					}
				}
				catch (Exception ex)
				{
					Logger.Exception(ex, "Error processing download info {0}.", di.Id);
				}
			}
		}

		private void ProcessDownloadActions(IEnumerable<DownloadInfoAction> actions)
		{
			foreach (var action in actions)
			{
				try
				{
					ProcessDownloadAction(action);
				}
				catch (Exception ex)
				{
					Logger.Exception(ex, "Error processing action \"{0}\" for download {1}.", action.Action, action.Id);
				}
			}
		}

		private void ProcessDownloadAction(DownloadInfoAction action)
		{
			switch (action.Action)
			{
				case DownloadAction.Delete:
					ProcessDownloadActionDelete(action.Id);
					break;

				case DownloadAction.Cancel:
					ProcessDownloadActionCancel(action.Id);
					break;

				case DownloadAction.Download:
					ProcessDownloadActionDownload(action.Id);
					break;

				default:
					// Storage parses actions with Enum.TryParse, which accepts numeric text
					// outside the defined names, so this branch can be reached; the action is
					// replaced by Delete for a later pass.
					Logger.Error("Requested unknown action \"{0}\" for download {1}, deleting...", action.Action, action.Id);
					_storage.SetDownloadAction(action.Id, DownloadAction.Delete);
					break;
			}
		}

		private void ProcessDownloadActionDelete(Guid id)
		{
			// Is there a worker?
			IDownloadWorker worker;
			if (_workers.TryGetValue(id, out worker))
			{
				if (!worker.Status.IsCompleteOrFailed)
				{
					// The Delete action stays in storage, so the delete is retried on a later pass
					// once the worker is complete or failed.
					Logger.Info("Worker still active while requesting delete for {0}, requesting worker cancel.", id);
					worker.Cancel();
					Process();
					return;
				}
			}

			Logger.Info("Deleting download {0}", id);

			// Cleanup everything.
			_storage.DeleteDownloadAction(id);
			_storage.DeleteDownloadInfo(id);
			_storage.DeleteDownloadInfoStatus(id);

			_downloadInfos.Remove(id);

			// Release the worker, if any.
			if (worker != null)
			{
				// Unsubscribing first stops a late status event from this worker from writing a
				// status back into storage after the entries were deleted.
				worker.Updated -= OnWorkerUpdated;
			}
			CleanupWorkers(new[] { id });
		}

		private void ProcessDownloadActionCancel(Guid id)
		{
			IDownloadWorker worker;
			// If the worker is already complete or failed, nothing happens and the Cancel action
			// stays stored; otherwise OnWorkerUpdated removes it when the worker reports a final
			// status.
			if (_workers.TryGetValue(id, out worker))
			{
				if (!worker.Status.IsCompleteOrFailed)
				{
					Logger.Info("Requesting worker {0} cancel.", id);
					worker.Cancel();
				}
			}
			else
			{
				// Hmmm. Someone requested to cancel but we dont have a worker ...
				Logger.Warning("Requested cancel for {0} but there is no worker.", id);
				_storage.DeleteDownloadAction(id);
			}
		}

		private void ProcessDownloadActionDownload(Guid id)
		{
			// Get the download info.
			var info = GetDownloadI(id);
			if (info != null)
			{
				// Make sure there is a worker in the dictionary.
				var worker = EnsureDownloadWorker(info);

				// The Download action is removed only by OnWorkerUpdated on a final status, so
				// while it remains, each pass calls Start again on an unfinished worker.
				if (!worker.Status.IsCompleteOrFailed)
				{
					// Start the worker.
					Logger.Info("Starting worker {0} to download \"{1}\" to \"{2}\".", info.Id, info.Source, info.Target);
					worker.Start();
				}
			}
			else
			{
				// That shouldnt happen ... what the heck does storage want?
				Logger.Warning("Requested action \"Download\" for unknown download {0}.", id);
				_storage.DeleteDownloadAction(id);
			}
		}

		private IDownloadWorker CreateDownloadWorker(DownloadInfo info)
		{
			// What is the last status for this worker?
			var status = _storage.GetDownloadInfoStatus(info.Id);
			if (status == null)
			{
				status = new DownloadInfoStatus(DownloadStatus.NotStarted, null, null);
			}

			var w = new BitsDownloadWorker(info, status);
			w.Updated += OnWorkerUpdated;

			return w;
		}

		private void OnWorkerUpdated(object sender, DownloadWorkUpdatedEventArgs e)
		{
			// The direct cast expects this handler to be attached only to IDownloadWorker
			// instances, as CreateDownloadWorker does.
			var worker = (IDownloadWorker)sender;

			// Update the worker status.
			_storage.SetDownloadInfoStatus(worker.Info.Id, worker.Status);

			// If the status is final, kill off the download request too.
			if (worker.Status.IsCompleteOrFailed)
			{
				// Be sure to not delete any pending delete requests.
				var action = _storage.GetDownloadAction(worker.Info.Id);
				// A pending Delete is kept so ProcessDownloadActionDelete still removes the
				// download; any other action ends once the status is final.
				if ((action != null) &&
					(DownloadAction.Delete != action.Action))
				{
					_storage.DeleteDownloadAction(worker.Info.Id);
				}
			}

			Process();
		}

		private DownloadInfo GetDownloadI(Guid id)
		{
			// Get the download info.
			DownloadInfo info;
			if (!_downloadInfos.TryGetValue(id, out info))
			{
				// Try to recreate it.
				info = _storage.GetDownloadInfo(id);
				// A null from storage is not cached, so an unknown id is looked up in storage
				// again on every call.
				if (info != null)
				{
					// Save it.
					_downloadInfos[id] = info;
				}
			}

			return info;
		}

		private IDownloadWorker EnsureDownloadWorker(DownloadInfo di)
		{
			IDownloadWorker worker;
			if (!_workers.TryGetValue(di.Id, out worker))
			{
				_workers[di.Id] = worker = CreateDownloadWorker(di);
			}

			return worker;
		}
		#endregion

		#region Private
		private IDownloadManagerStorage _storage;

		private Dictionary<Guid, IDownloadWorker> _workers = new Dictionary<Guid, IDownloadWorker>();
		private Dictionary<Guid, DownloadInfo> _downloadInfos = new Dictionary<Guid, DownloadInfo>();

		/// <summary>
		/// Measured in ProcessDownloadInfos from RequestTime against the local DateTime.Now.
		/// </summary>
		private TimeSpan _downloadTimeout = TimeSpan.FromDays(10);
		private TimeSpan _cleanupTimeout = TimeSpan.FromDays(14);
		#endregion
	}
}
