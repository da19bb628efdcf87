using System;

namespace Elderen.Agent.FileInventory.Managers
{
    /// <summary>
    /// A type holding information about actions on downloads, just their id and the actiion.
    /// </summary>
    public sealed class DownloadInfoAction
    {
        /// <summary>
        /// Both fields are set only by the constructor and are read-only afterwards.
        /// </summary>
        private Guid _id;
        /// <summary>
        /// The id.
        /// </summary>
        public Guid Id
        {
            get { return _id; }
        }

        private DownloadAction _action;
        /// <summary>
        /// The action for the download.
        /// </summary>
        public DownloadAction Action
        {
            get { return _action; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public DownloadInfoAction()
        { }


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="action"></param>
        public DownloadInfoAction( Guid id, DownloadAction action )
        {
            _id = id;
            _action = action;
        }
    }
}
