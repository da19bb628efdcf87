using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.Agent.ClientItems
{
    /// <summary>
    /// Defines a data contract for the basic representation of a client item for network minimalism.  
    /// Representation of this object means that the agent knows about the item version (digest) only.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ClientItems/")]
    [Guid("441baa30-003a-4fee-a135-2c90974f11d6")]
    [Serializable]
    public class ClientItemDigest
    {
        #region Private Fields
        /// <summary>
        /// Only the id and the version hash are held, so a digest can be sent without the item's
        /// XML body.
        /// </summary>
        private Guid _itemId;
        private string _hash;
        #endregion Private Fields

        #region Public Properties
        [DataMember]
        public Guid ItemId
        {
            get { return _itemId; }
            set { _itemId = value; }
        }
        /// <summary>
        /// Carries the item version, so the agent can tell whether its copy differs without
        /// fetching the full item.
        /// </summary>
        [DataMember]
        public string Hash
        {
            get { return _hash; }
            set { _hash = value; }
        }
        #endregion Public Properties

        #region Constructors
        /// <summary>
        /// Leaves ItemId as Guid.Empty and Hash null until they are set.
        /// </summary>
        public ClientItemDigest()
        {
        }

        public ClientItemDigest(Guid itemId, string hash)
        {
            _itemId = itemId;
            _hash = hash;
        }
        #endregion Constructors

        #region System.Object Overrides

        public override string ToString()
        {
            return string.Format("ItemId: {0}, Digest: {1}",
                _itemId, _hash);
        }
        #endregion System.Object Overrides
    }
}
