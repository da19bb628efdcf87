using System;
using Elderen.Agent.FileInventory;

namespace Elderen.Agent.FileInventory.Managers
{
    /// <summary>
    /// A type holding information about security catalogs..
    /// </summary>
    public sealed class SecurityCatalogInfo
    {
        /// <summary>
        /// Values are set only by the constructor; the name is also the key used by the storage and
        /// the catalog store.
        /// </summary>
        private string _name;
        /// <summary>
        /// The catalog name.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Passed to the download as its expected hash.
        /// </summary>
        private string _sha256;
        /// <summary>
        /// The sha256.
        /// </summary>
        public string SHA256
        {
            get { return _sha256; }
        }

        /// <summary>
        /// Used as the subsystem when acquiring the CryptCATAdmin context for install and
        /// uninstall.
        /// </summary>
        private Guid _subsystemId;
        /// <summary>
        /// The id of the subsystem definition on the target system.
        /// </summary>
        public Guid SubsystemId
        {
            get { return _subsystemId; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SecurityCatalogInfo()
        { }


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="sha256"></param>
        /// <param name="subsystemId"></param>
        public SecurityCatalogInfo( string name, string sha256, Guid subsystemId )
        {
            _name = name;
            _sha256 = sha256;
            _subsystemId = subsystemId;
        }
    }
}
