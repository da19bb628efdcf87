/*
 * Declares a storage contract that keeps three separate records for each download Guid (its info,
 * status and action) and lets each be read, set or deleted on its own. It also enumerates the
 * stored ids and actions.
 */
using System;
using System.Collections.Generic;

namespace Elderen.Agent.FileInventory.Managers
{
    internal interface IDownloadManagerStorage
    {
        IEnumerable<Guid> GetDownloadInfoIds();
        IEnumerable<DownloadInfoAction> GetDownloadActions();

        DownloadInfo GetDownloadInfo(Guid id);
        DownloadInfoStatus GetDownloadInfoStatus(Guid id);
        DownloadInfoAction GetDownloadAction(Guid id);

        void SetDownloadInfoStatus(Guid id, DownloadInfoStatus status);
        void SetDownloadAction(Guid id, DownloadAction cancel);

        void DeleteDownloadInfo(Guid id);
        void DeleteDownloadInfoStatus(Guid id);
        void DeleteDownloadAction(Guid id);

        void SetDownloadInfo(DownloadInfo info);
    }
}
