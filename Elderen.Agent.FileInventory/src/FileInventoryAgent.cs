/*
 * Runs the file inventory agent. OnRun registers registry-backed storage for both managers in the
 * default Unity container, starts the download manager and registers it as IDownloadManager, then
 * starts the security catalog manager, whose worker thread start resolves those registrations. It
 * then blocks until cancellation, stops both managers and disposes them in the finally block.
 * EnsureInitialised initialises the agent environment and logs failures instead of rethrowing
 * them.
 */
using System;
using System.Threading;
using Elderen;
using Elderen.Agent;
using Elderen.Agent.FileInventory.Managers;
using Elderen.Agent.Management;
using Unity;
using Elderen.Diagnostics;

namespace Elderen.Agent.FileInventory
{
	/// <summary>
	/// The FileInventoryAgent.
	/// </summary>
	public class FileInventoryAgent : ElderenAgentBase
	{
		private DownloadManager _downloadManager;
        private SecurityCatalogManager _securityCatalogManager;

		/// <summary>
		/// Ensures the agent is initialised.
		/// </summary>
		public static void EnsureInitialised()
		{
			try
			{
				AgentEnvironment.Initialize();

				CheckDataContracts();
			}
			catch ( Exception ex )
			{
				Logger.Exception( ex, "Failed to get FileInventory Agent contracts" );
			}
		}

		/// <summary>
		/// Checks the data contracts.
		/// </summary>
		private static void CheckDataContracts()
		{
			try
			{
			}
			catch ( Exception ex )
			{
				Logger.Exception( ex, "Failed to get FileInventory Agent contracts" );
			}
		}

		/// <summary>
		/// Called when the agent is run.
		/// </summary>
		protected override void OnRun()
		{
			try
			{
				Logger.Info("File Inventory Agent running.");

				// Register storage.
				ServiceLocation.DefaultUnityContainer.RegisterInstance<IDownloadManagerStorage>( new DownloadManagerRegistryStorage() );
				ServiceLocation.DefaultUnityContainer.RegisterInstance<ISecurityCatalogManagerStorage>( new SecurityCatalogManagerRegistryStorage() );

				// Start managers.
				_downloadManager = new DownloadManager();
				_downloadManager.Start();

                // Register download manager.
                ServiceLocation.DefaultUnityContainer.RegisterInstance<IDownloadManager>( _downloadManager );

                // Created and started only after IDownloadManager and its storage are registered,
                // because its worker thread start resolves both from the container.
                _securityCatalogManager = new SecurityCatalogManager();
			    _securityCatalogManager.Start();

				CancellationToken.WaitHandle.WaitOne();

			    // Stopped before the download manager, which it calls into.
			    _securityCatalogManager.Stop( 5000 );
                _downloadManager.Stop( 5000 );
			}
			catch ( Exception ex )
			{
				Logger.Exception( ex, "Error during FileInventoryAgent OnRun" );
			}
			finally
			{
			    // Runs even when an exception skipped the Stop calls; nulling the fields keeps
			    // disposal to one time per run.
			    if ( null != _securityCatalogManager )
			    {
			        _securityCatalogManager.Dispose();
			        _securityCatalogManager = null;
			    }

				if ( null != _downloadManager )
				{
					_downloadManager.Dispose();
					_downloadManager = null;
				}
			}
		}
	}
}
