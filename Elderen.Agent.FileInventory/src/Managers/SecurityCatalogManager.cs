using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Elderen;
using Elderen.Agent.FileInventory;
using Elderen.Diagnostics;
using Elderen.Agent.FileInventory.Interop;
using Unity;

namespace Elderen.Agent.FileInventory.Managers
{
    /// <summary>
    /// Manages communicating and providing security catalog files.
    /// </summary>
    public sealed class SecurityCatalogManager : WorkerThread, ISecurityCatalogManager
    {
        private ISecurityCatalogManagerStorage _storage;
        private IDownloadManager _downloadManager;
        /// <summary>
        /// Names are compared ignoring case, matching catalog file name lookups.
        /// </summary>
        private Dictionary<string, SecurityCatalogInfo> _securityCatalogInfos = new Dictionary<string, SecurityCatalogInfo>( StringComparer.OrdinalIgnoreCase );

        /// <summary>
        /// Gets the event name.
        /// </summary>
        protected override string EventName
        {
            // The Global prefix makes the event name shared across sessions on the machine.
            get { return @"Global\ThyAgentSecurityCatalogManager"; }
        }

        /// <summary>
        /// Gets the auto trigger time ms.
        /// </summary>
        /// <value>The auto trigger time ms.</value>
        protected override int AutoTriggerTimeMs
        {
            // 10 minutes is 600000 ms, so pending actions are rechecked even without a signal.
            get { return (int)TimeSpan.FromMinutes( 10 ).TotalMilliseconds; }
        }

        /// <summary>
        /// Gets the min wait between work ms.
        /// </summary>
        protected override int MinWaitBetweenWorkMs
        {
            // 1 minute is 60000 ms between passes, however often the worker is signalled.
            get { return (int)TimeSpan.FromMinutes( 1 ).TotalMilliseconds; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SecurityCatalogManager()
        { }


        /// <summary>
        /// Called when the worker thread starts.
        /// </summary>
        protected override void OnWorkerThreadStart()
        {
            base.OnWorkerThreadStart();

            // Storage and the download manager must already be registered in the container before
            // this thread starts.
            _storage = ServiceLocation.DefaultUnityContainer.Resolve<ISecurityCatalogManagerStorage>();

            _downloadManager = ServiceLocation.DefaultUnityContainer.Resolve<IDownloadManager>();

            // Recover catalog infos.
            foreach ( string name in _storage.GetSecurityCatalogInfoNames() )
            {
                // A catalog whose stored info fails to load is skipped and logged so the others
                // still recover.
                try
                {
                    SecurityCatalogInfo info = _storage.GetSecurityCatalogInfo( name );
                    _securityCatalogInfos[ name ] = info;
                }
                catch ( Exception ex )
                {
                    Logger.Exception( ex, "Error initializing catalog info \"{0}\"", name );
                }
            }
        }

        /// <summary>
        /// Processes the pending security catalog actions.
        /// </summary>
        protected override void OnWorkerThreadProcess()
        {
            // Each action is handled on its own, so one failing catalog does not block the rest;
            // the action stays stored and is retried on a later pass.
            foreach ( SecurityCatalogInfoAction action in _storage.GetSecurityCatalogActions() )
            {
                try
                {
                    SecurityCatalogInfo info = GetCatalogInfoI( action.Name );
                    ProcessCatalogAction( action, info );
                }
                catch ( Exception ex )
                {
                    Logger.Exception( ex, "Error processing action \"{0}\" for catalog \"{1}\"", action.Action, action.Name );
                }
            }
        }

        private void ProcessCatalogAction( SecurityCatalogInfoAction action, SecurityCatalogInfo info )
        {
            switch ( action.Action )
            {
                case SecurityCatalogAction.Install:
                    ProcessSecurityCatalogActionInstall( info );
                    break;

                case SecurityCatalogAction.UnInstall:
                    ProcessSecurityCatalogActionUninstall( info );
                    break;

                default:
                    Logger.Error( "Unknown action \"{0}\" requested for security catalog \"{1}\".", action.Action, action.Name );
                    // Unknown actions are deleted so they are not logged again each pass.
                    _storage.DeleteSecurityCatalogAction( action.Name );
                    break;
            }
        }

        private void ProcessSecurityCatalogActionInstall( SecurityCatalogInfo info )
        {
            // The stored download id links a catalog to its download across restarts.
            Guid? downloadId = _storage.GetSecurityCatalogDownloadId( info.Name );
            if ( null != downloadId )
            {
                // See if we know anything about this download, if so we need to process its state.
                DownloadInfo di = _downloadManager.GetDownload( downloadId.Value );
                if ( null != di )
                {
                    ProcessSecurityCatalogActionInstallDownloading( info, di );
                }
                else
                {
                    Logger.Info( "Catalog \"{0}\" references download {1} but it doesn't exist, resetting.", info.Name, downloadId.Value );
                    // A stale id is cleared before a new download starts, so the catalog never
                    // points at a missing download.
                    _storage.DeleteSecurityCatalogDownloadId( info.Name );
                    ProcessSecurityCatalogActionInstallBegin( info );
                }
            }
            else
            {
                ProcessSecurityCatalogActionInstallBegin( info );
            }
        }

        /// <summary>
        /// Each call makes a new temp file and a new download id; the temp file is deleted here if
        /// starting fails, and otherwise once the download completes or fails.
        /// </summary>
        private void ProcessSecurityCatalogActionInstallBegin( SecurityCatalogInfo info )
        {
            string tempCatalogFile = null;
            try
            {
                // We need to get the entier file. Start a download.

                // We use a guid for the download id because naming something similarily, like the sha256 in this
                // case, could cause a collision if the same catalog is changed to sha256a, then changed back. More code
                // in the earlier state is required to clear the data in that state, which isn't really necessary.
                tempCatalogFile = Path.GetTempFileName();

                DownloadInfo di = new DownloadInfo( Guid.NewGuid(),
                    string.Format( CultureInfo.InvariantCulture, "Agent/SecurityCatalogs/{0}", info.Name ),
                    tempCatalogFile, info.SHA256, DateTime.Now );

                Logger.Info( "Beginning download {0} for security catalog \"{1}\".", di.Id, info.Name );
                _downloadManager.Download( di );
                // Storage is updated only after the download was accepted, so a failed start
                // leaves no download id and is retried on a later pass.
                _storage.SetSecurityCatalogDownloadId( info.Name, di.Id );
                _storage.SetSecurityCatalogStatus( info.Name, SecurityCatalogStatus.Downloading );
            }
            catch ( Exception )
            {
                if ( !string.IsNullOrEmpty( tempCatalogFile ) && File.Exists( tempCatalogFile ) )
                {
                    File.Delete( tempCatalogFile );
                }

                throw;
            }
        }

        private void ProcessSecurityCatalogActionInstallDownloading( SecurityCatalogInfo info, DownloadInfo di )
        {
            // Keep status up to date.
            DownloadInfoStatus status = _downloadManager.GetDownloadStatus( di.Id );
            // Downloads still in progress change nothing here and are checked again on a later
            // pass.
            if ( null != status )
            {
                if ( DownloadStatus.Failed == status.Status )
                {
                    ProcessSecurityCatalogActionInstallDownloadFailed( info, di );
                }
                else if ( DownloadStatus.Completed == status.Status )
                {
                    ProcessSecurityCatalogActionInstallDownloadComplete( info, di );
                }
            }
            else
            {
                Logger.Warning( "Security catalog \"{0}\" links to download {1} which has no status.", info.Name, di.Id );
            }
        }

        private void ProcessSecurityCatalogActionUninstall( SecurityCatalogInfo info  )
        {
            Logger.Info( "Uninstalling security catalog {0} from subsystem {1}.", info.Name, info.SubsystemId ); 
            UninstallSecurityCatalog( info.Name, info.SubsystemId );
            // The action is removed only after the catalog is removed from the store; if removal
            // throws, the action stays and is retried.
            _storage.DeleteSecurityCatalogAction( info.Name );
            _storage.DeleteSecurityCatalogInfo( info.Name );
            _storage.DeleteSecurityCatalogStatus ( info.Name );
        }

        private void ProcessSecurityCatalogActionInstallDownloadComplete( SecurityCatalogInfo info, DownloadInfo di )
        {
            try
            {
                Logger.Info( "Catalog \"{0}\" download {1} is complete, installing from file \"{2}\".", info.Name, di.Id, di.Target );
                InstallSecurityCatalog( info.Name, di.Target, info.SubsystemId );
                // The action is removed only after a successful install; on failure it stays, and
                // clearing the download id makes the next pass download again.
                _storage.DeleteSecurityCatalogAction( info.Name );
                _storage.SetSecurityCatalogStatus( info.Name, SecurityCatalogStatus.Installed );
            }
            catch ( Exception ex )
            {
                Logger.Exception( ex, "Error handling completed download {0} for security catalog \"{1}\".", di.Id, info.Name );
            }
            finally
            {
                // The download id and temp file are cleared whether or not the install succeeded.
                _storage.DeleteSecurityCatalogDownloadId( info.Name );
                File.Delete( di.Target );
            }
        }

        private void ProcessSecurityCatalogActionInstallDownloadFailed( SecurityCatalogInfo info, DownloadInfo di )
        {
            Logger.Info( "Download {0} for catalog \"{1}\" failed, will retry.", di.Id, info.Name );
                
            // This will effectively cause a retry.
            _storage.DeleteSecurityCatalogDownloadId( info.Name );

            if ( !string.IsNullOrEmpty( di.Target ) )
            {
                File.Delete( di.Target );
            }
        }

        /// <summary>
        /// Gets the catalog info i.
        /// </summary>
        private SecurityCatalogInfo GetCatalogInfoI( string name )
        {
            // This keeps the last known catalog infos in memory so they are still available if the database
            // no longer has them; the database is asked first so updated infos are used.
            SecurityCatalogInfo info = _storage.GetSecurityCatalogInfo( name );
            if ( null != info )
            {
                _securityCatalogInfos[ name ] = info;
            }
            else
            {
                // The database no longer has it; the last known info, if any, is used.
                _securityCatalogInfos.TryGetValue( name, out info );
            }
            return info;
        }

        private void UninstallSecurityCatalog( string name, Guid subsystemId )
        {
            IntPtr contextHandle = IntPtr.Zero;
            try
            {
                if ( !CryptCATApi.CryptCATAdminAcquireContext( out contextHandle, subsystemId, 0 ) )
                {
                    throw new System.ComponentModel.Win32Exception( System.Runtime.InteropServices.Marshal.GetLastWin32Error(), "Error acquiring CryptCATAdmin context" );
                }

                if ( !CryptCATApi.CryptCATAdminRemoveCatalog( contextHandle, name, 0 ) )
                {
                    throw new System.ComponentModel.Win32Exception( System.Runtime.InteropServices.Marshal.GetLastWin32Error(), "Error removing catalog" );
                }
            }
            finally
            {
                // The context is released only if it was acquired, including when removal throws.
                if ( IntPtr.Zero != contextHandle )
                {
                    CryptCATApi.CryptCATAdminReleaseContext( contextHandle, 0 );
                }
            }
        }

        private void InstallSecurityCatalog( string name, string source, Guid subsystemId )
        {
            IntPtr contextHandle = IntPtr.Zero;
            IntPtr catalogContext = IntPtr.Zero;
            try
            {
                if ( !CryptCATApi.CryptCATAdminAcquireContext( out contextHandle, subsystemId, 0 ) )
                {
                    throw new System.ComponentModel.Win32Exception( System.Runtime.InteropServices.Marshal.GetLastWin32Error(), "Error acquiring CryptCATAdmin context" );
                }


                catalogContext = CryptCATApi.CryptCATAdminAddCatalog( contextHandle, source, name, 0 );
                if ( IntPtr.Zero == catalogContext )
                {
                    throw new System.ComponentModel.Win32Exception( System.Runtime.InteropServices.Marshal.GetLastWin32Error(), "Error adding catalog" );
                }
            }
            finally
            {
                // The catalog context is released before the admin context it was obtained from.
                if ( IntPtr.Zero != catalogContext )
                {
                    CryptCATApi.CryptCATAdminReleaseCatalogContext( contextHandle, catalogContext, 0 );
                }

                if ( IntPtr.Zero != contextHandle )
                {
                    CryptCATApi.CryptCATAdminReleaseContext( contextHandle, 0 );
                }
            }
        }
    }
}
