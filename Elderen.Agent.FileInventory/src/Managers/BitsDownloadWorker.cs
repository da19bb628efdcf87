/*
 * Downloads one DownloadInfo through a BITS job and reports the outcome through UpdateStatus.
 * OnStart reuses a current-user job whose display name contains the download id, or creates one
 * named with that id, sets its security flags and adds the source resolved against the base URL.
 * It then subscribes to transferred and error notifications and processes the current state once.
 * ProcessJobState maps job state to status: canceled and error report Failed, transferred
 * completes the job and reports Completed, and suspended resumes. Shutdown leaves the job alone
 * and Dispose releases it.
 */
using System;
using System.Globalization;
using System.Linq;
using Elderen;
using Elderen.Agent.Management;
using Elderen.Bits;
using Elderen.Diagnostics;

namespace Elderen.Agent.FileInventory.Managers
{
    /// <summary>
	/// A download worker using bits to download.
	/// </summary>
    public sealed class BitsDownloadWorker : DownloadWorker, IDisposable
    {
        /// <summary>
        /// Null before OnStart and after Dispose; Cancel and ProcessJobState check for that.
        /// </summary>
        private BitsJob _currentJob;

        /// <summary>
        /// Gets the bits manager.
        /// </summary>
        private BitsManager BitsManager
        {
            // Resolved from the service locator on each access; the Lazy defers creating the
            // BitsManager until first use.
            get { return ServiceLocation.DefaultServiceLocator.GetInstance<Lazy<BitsManager>>().Value; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="status">The status.</param>
        public BitsDownloadWorker( DownloadInfo info, DownloadInfoStatus status )
            : base( info, status )
        {}

        /// <summary>
        /// Cancels the current download.
        /// </summary>
        public override void Cancel()
        {
            if ( null != _currentJob )
            {
                Logger.Info( "Attempting to cancel bits job named \"{0}\" in state {1}.", _currentJob.DisplayName, _currentJob.State );
                _currentJob.Cancel();
            }
            else
            {
                Logger.Warning( "Attempted to cancel download {0} but there is no current bits job.", this.Info.Id );
            }
        }

        /// <summary>
		/// Shuts down processing, do not return until done.
		/// </summary>
        public override void Shutdown()
        {
            // No need to get rid of the actual bits job here, that 
            // is done on Dispose().
            // We can be shutdown and then restatred.
        }

        /// <summary>
        /// Process.
        /// </summary>
        protected override void OnStart()
        {
            Logger.Info( "Looking for existing bits job named with ID {0}.", this.Info.Id );
            // Because Shutdown leaves the job in place and its display name embeds Info.Id, a
            // restarted worker finds that job and keeps tracking it instead of downloading again.
            if ( !TryGetExistingBitsJob( this.Info.Id, out _currentJob ) )
            {
                Logger.Info( "Unable to find job named with ID {0}, creating new...", this.Info.Id );
                // The id's string form in the name is what TryGetExistingBitsJob searches for.
                _currentJob = this.BitsManager.CreateJob( string.Format( CultureInfo.InvariantCulture, "TMS Agent Download - {0}", this.Info.Id.ToString() ), JobType.Download );

                SetBitsSecurity( _currentJob );
 
                // Source is resolved by Uri rules: with a base path ending in a slash the relative
                // source is appended; without the slash the last base segment is replaced; an
                // absolute Source ignores the base.
                Uri uri = new Uri( new Uri( CoreManagementAgent.GetAmsBaseUrl() ), this.Info.Source );
                
                Logger.Info( "Adding file source \"{0}\", target \"{1}\" to download named with ID {2}.", uri.ToString(), this.Info.Target, this.Info.Id );
                _currentJob.AddFile( uri.ToString(), this.Info.Target );
            }
            else
            {
                Logger.Info( "Found job {0} named \"{1}\" with state {2}.", _currentJob.JobId, _currentJob.DisplayName, _currentJob.State );
            }
            
            // ProcessJobState runs once here as well, so a found job that already reached
            // Transferred or Error before subscription is still handled.
            _currentJob.OnJobTransferred += OnJobTransferred;
            _currentJob.OnJobError += OnJobError;
            ProcessJobState();
        }

        /// <summary>
        /// Failure to set the flags is logged and swallowed, so the job still runs without them;
        /// NotImplementedException is logged only at verbose level.
        /// </summary>
        private static void SetBitsSecurity( BitsJob job )
        {
            try
            {
                job.SetSecurityFlags( SecurityFlags.RedirectPolicyAllowReport );
            }
            catch ( NotImplementedException ex )
            {
                Logger.Verbose( "BITS Security flags not implemented: {0}", ex );
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, System.Diagnostics.TraceEventType.Warning, "Error setting BITS security flags");
            }
        }

        /// <summary>
        /// Both handlers ignore their event data and re-read the job's state.
        /// </summary>
        private void OnJobError(object sender, ErrorNotificationEventArgs e)
        {
            ProcessJobState();
        }

        private void OnJobTransferred(object sender, BitsNotificationEventArgs e)
        {
            ProcessJobState();
        }

        private void ProcessJobState()
        {
            // Used by the catch log when no job name could be read.
            string jobName = "Unknown";
            try
            {
                if ( null != _currentJob )
                {
                    jobName = _currentJob.DisplayName;
                    Logger.Info( "Processing bits job \"{0}\" state {1}.", _currentJob.DisplayName, _currentJob.State );
                    // Other states, such as queued or transferring, do nothing here; the next
                    // notification triggers another pass.
                    switch ( _currentJob.State )
                    {
                        case JobState.Canceled:
                        {
                            // The finally reports Failed even when Cancel throws; that exception
                            // then reaches the outer catch and is logged.
                            try
                            {
                                _currentJob.Cancel();
                            }
                            finally
                            {
                                UpdateStatus( new DownloadInfoStatus( DownloadStatus.Failed, new OperationCanceledException( string.Format( CultureInfo.InvariantCulture, "The bits job named \"{0}\" is canceled", _currentJob.DisplayName ) ) ) );
                            }
                        }
                        break;

                        case JobState.Error:
                        {
                            try
                            {
                                _currentJob.Cancel();
                            }
                            finally
                            {
                                UpdateStatus( new DownloadInfoStatus( DownloadStatus.Failed, _currentJob.Error ) );
                            }
                        }
                        break;

                        case JobState.Transferred:
                        {
                            try
                            {
                                // Complete makes the transferred file available at the target;
                                // Failed is reported if Complete throws.
                                _currentJob.Complete();
                            }
                            catch ( Exception ex )
                            {
                                // Failed is reported before rethrowing to the outer catch, so
                                // Completed below is reported only when Complete succeeded.
                                UpdateStatus( new DownloadInfoStatus( DownloadStatus.Failed, ex ) );
                                throw;
                            }
                            UpdateStatus( new DownloadInfoStatus( DownloadStatus.Completed, null, null ) );
                        }
                        break;

                        case JobState.Suspended:
                        {
                            // BITS creates new jobs suspended, so this is what starts the transfer
                            // of a freshly created job after OnStart's first pass.
                            _currentJob.Resume();
                        }
                        break;
                    }
                }
                else
                {
                    Logger.Warning( "ProcessJobState called for download {0} with no current bits job.", this.Info.Id );
                }
            }
            catch ( Exception ex )
            {
                Logger.Exception( ex, "Error processing status of bits job \"{0}\" for download {1}.", jobName, this.Info.Id );
            }
        }

        /// <summary>
		/// The bits guid for name just corresponds to the download guid.
		/// </summary>
        /// <param name="jobId">The job id.</param>
        /// <param name="job"></param>
		/// <returns></returns>
        private bool TryGetExistingBitsJob( Guid jobId, out BitsJob job )
        {
            BitsJobs jobs = this.BitsManager.EnumJobs( JobOwner.CurrentUser );
            // Locks the collection returned by EnumJobs while it is searched.
            lock ( jobs )
            {
                // Matches the first job whose display name contains the id case-insensitively;
                // when none matches, job is null and false is returned.
                return ( null != ( job = jobs.Values.FirstOrDefault( nbj => -1 != nbj.DisplayName.IndexOf( jobId.ToString(), StringComparison.OrdinalIgnoreCase ) ) ) );
            }
        }

        #region IDisposable

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Nulling the field makes a later Cancel only log a warning.
            if ( null != _currentJob )
            {
                _currentJob.Dispose();
                _currentJob = null;
            }
        }

        #endregion IDisposable
    }
}
