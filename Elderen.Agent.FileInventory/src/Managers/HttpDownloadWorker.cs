/*
 * Downloads one request with WebClient.DownloadFileAsync, resolving the source against the base
 * URL from CoreManagementAgent.GetAmsBaseUrl and saving to the target path. The completion
 * callback maps an error to Failed and a normal finish to Completed; Cancel reports its own Failed
 * status.
 */
using Elderen.Agent.Management;
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Security;

namespace Elderen.Agent.FileInventory.Managers
{
	public sealed class HttpDownloadWorker : DownloadWorker, IDisposable
	{
		#region Public
		public HttpDownloadWorker(DownloadInfo work, DownloadInfoStatus status)
			: base(work, status)
		{ }

		/// <summary>
		/// Cancel and Shutdown use the client created in OnStart, so Start must run first.
		/// CancelAsync returns without waiting; the later completion has Cancelled set, so the
		/// callback adds nothing and this Failed status stands.
		/// </summary>
		public override void Cancel()
		{
			// Fire and wait for the operation to quit.
			_webClient.CancelAsync();

			// Be sure to set the status now to anything.
			UpdateStatus(new DownloadInfoStatus(DownloadStatus.Failed, new OperationCanceledException()));
		}

		public void Dispose()
		{
			if (_webClient != null)
			{
				_webClient.Dispose();
				_webClient = null;
			}
		}
		#endregion

		#region DownloadWorker Overrides
		/// <summary>
		/// Unlike Cancel, no status is reported, so the saved status stays as it was.
		/// </summary>
		public override void Shutdown()
		{
			// Fire and wait for the operation to quit.
			_webClient.CancelAsync();
		}

		protected override void OnStart()
		{
			// Create the webclient.
			CreateWebClient();

			// A relative Source is combined with the base URL, while an absolute Source replaces
			// it.
			Uri sourceUri = new Uri(new Uri(CoreManagementAgent.GetAmsBaseUrl()), _info.Source);

			// Download the file async.
			_webClient.DownloadFileAsync(sourceUri, _info.Target);
		}
		#endregion

		#region Private
		private void CreateWebClient()
		{
			// Disposing any earlier client lets Start run again with a fresh one.
			if (_webClient != null)
			{
				_webClient.Dispose();
				_webClient = null;
			}

			_webClient = new WebClient();
			_webClient.DownloadFileCompleted += OnDownloadFileCompleted;
		}

		private void OnDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				UpdateStatus(new DownloadInfoStatus(DownloadStatus.Failed, e.Error));
			}
			else if(false == e.Cancelled)
			{
				UpdateStatus(new DownloadInfoStatus(DownloadStatus.Completed, null));
			}
		}

		private WebClient _webClient;
		#endregion
	}
}
