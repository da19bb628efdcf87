/*
 * Contract for one download job: it exposes its info and status, raises an Updated event and
 * offers Start, Shutdown and Cancel.
 */
using System;

namespace Elderen.Agent.FileInventory.Managers
{
    public interface IDownloadWorker
    {
        DownloadInfo Info { get; }
        DownloadInfoStatus Status { get; }

        event EventHandler<DownloadWorkUpdatedEventArgs> Updated;
        void Start();
        void Shutdown();
        void Cancel();
    }
}
