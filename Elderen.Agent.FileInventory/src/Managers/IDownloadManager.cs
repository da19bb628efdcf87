/*
 * Declares download action and status enums with fixed numeric values, and a manager contract that
 * accepts work and looks up a download, or its status, by Guid.
 */
using System;

namespace Elderen.Agent.FileInventory.Managers
{
	public enum DownloadAction
	{
		Download = 0,
		Cancel = 1,
		Delete = 2,
	}
	
	public enum DownloadStatus
	{
		NotStarted = 0,
		InProgress = 1,
		Completed = 2,
		Failed = 3,
	}

	public interface IDownloadManager
	{
		void Download( DownloadInfo work);
		
		DownloadInfoStatus GetDownloadStatus( Guid id);
		
		DownloadInfo GetDownload( Guid id);
	}
}
