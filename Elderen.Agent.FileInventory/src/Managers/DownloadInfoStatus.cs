using System;

namespace Elderen.Agent.FileInventory.Managers
{
    /// <summary>
    /// A type holding information about status on downloads.
    /// </summary>
    public sealed class DownloadInfoStatus
    {
        /// <summary>
        /// Exception details are kept as strings, so a status can be stored and read back without
        /// the original exception.
        /// </summary>
        private DownloadStatus _status;
        private string _exceptionType, _exceptionMessage;

        /// <summary>
        /// Gets a value indicating whether this download is complete or failed and no longer requires status updates monitored.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is complete or failed; otherwise, <c>false</c>.
        /// </value>
        public bool IsCompleteOrFailed
        {
            // Both Completed and Failed count as final states needing no more monitoring.
            get { return ( DownloadStatus.Completed == _status || DownloadStatus.Failed == _status ); }
        }

        /// <summary>
        /// Get te status.
        /// </summary>
        public DownloadStatus Status
        {
            get { return _status; }
        }

        /// <summary>
        /// On status failed, the exception type, otherwise null.
        /// </summary>
        public string ExceptionType
        {
            get { return _exceptionType; }
        }

        /// <summary>
        /// On status failed, the exception message, otherwise null.
        /// </summary>
        public string ExceptionMessage
        {
            get { return _exceptionMessage; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public DownloadInfoStatus()
        { }


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="status"></param>
        /// <param name="ex"></param>
        public DownloadInfoStatus( DownloadStatus status, Exception ex )
            : this ( status, null == ex ? null : ex.GetType().FullName, null == ex ? null : ex.Message )
        { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="status"></param>
        /// <param name="exceptionType"></param>
        /// <param name="exceptionMessage"></param>
        public DownloadInfoStatus( DownloadStatus status, string exceptionType, string exceptionMessage )
        {
            _status = status;
            _exceptionMessage = exceptionMessage;
            _exceptionType = exceptionType;
        }
    }
}
