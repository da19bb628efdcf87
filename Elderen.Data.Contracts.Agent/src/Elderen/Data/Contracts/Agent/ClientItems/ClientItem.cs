/*
 * Wraps one client item's raw XML together with its item, type, subtype and class identifiers, a
 * hash and optional detached signatures, so that services pass the XML as an opaque payload. The
 * XML is held in an XmlWrapper that is serialized under the member name Xml, while the public Xml
 * and Element properties are only views of it. InnerContract deserializes the XML into an
 * IClientItemContract on first use and caches the result. Dispose drops the wrapper and the cached
 * contract, after which the XML views have nothing to read.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Elderen.Extensions;
using Elderen.Serialization;

namespace Elderen.Data.Contracts.Agent.ClientItems
{
    /// <summary>
    /// Defines a wrapper object for abstract client item XML.  This item is treated like a binary blob for any service interface.  This requires the agent runtime
    /// to "deserialize" its own inner contract prior to working with the object.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ClientItems/")]
    [Guid("1c3acf8d-2c35-4131-a009-516a47702481")]
    [Serializable]
    public class ClientItem : IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Cache for InnerContract; stays null until that property is read.
        /// </summary>
        private IClientItemContract _baseContract;
        private XmlWrapper _xml;

        protected Guid _itemId;
        protected Guid _clientClassId;
        protected Guid _typeId;
        protected Guid _subTypeId;
        protected string _hash;
        /// <summary>
        /// Guards Dispose so that only its first call clears the references.
        /// </summary>
        private bool _disposed;
        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Leaves every field at its default and _xml null, for use by derived types.
        /// </summary>
        protected ClientItem() { }

        public ClientItem(Guid itemId,
                          Guid typeId,
                          Guid subTypeId,
                          Guid clientClassId,
                          string xml,
                          string hash,
                          string[] detachedSignatures = null)
        {
            _itemId = itemId;
            _typeId = typeId;
            _subTypeId = subTypeId;
            _clientClassId = clientClassId;
            // Wraps the raw string; nothing here checks that it is well-formed XML.
            _xml = new XmlWrapper(xml);
            _hash = hash;
            DetachedSignatures = detachedSignatures;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="copy"></param>
        public ClientItem(ClientItem copy)
        {
            // A null argument yields an item with empty Guids, null hash and null XML instead of
            // throwing.
            if (copy != null)
            {
                _itemId = copy._itemId;
                _typeId = copy._typeId;
                _subTypeId = copy._subTypeId;
                _clientClassId = copy._clientClassId;
                // A new wrapper is created, so later edits to one item's Xml do not reach the
                // other.
                _xml = new XmlWrapper(copy._xml.Xml);
                _hash = copy._hash;
                // The array reference is shared, not cloned, so changing an element is visible
                // through both items.
                DetachedSignatures = copy.DetachedSignatures;
            }
        }

        #endregion Constructors

        #region Finalizers
        /// <summary>
        /// Calls Dispose(false), which clears the same two references as the explicit Dispose path.
        /// </summary>
        ~ClientItem()
        {
            Dispose(false);
        }
        #endregion

        #region Public Properties

        [DataMember]
        public Guid ItemId
        {
            get { return _itemId; }
            // Private setter, so only this class and the deserializer can change the identifier.
            private set { _itemId = value; }
        }

        [DataMember]
        public Guid TypeId
        {
            get { return _typeId; }
            private set { _typeId = value; }
        }

        [DataMember]
        public Guid SubTypeId
        {
            get { return _subTypeId; }
            set
            {
                _subTypeId = value;
            }
        }

        [DataMember]
        public Guid ClientClassId
        {
            get { return _clientClassId; }
            set
            {
                _clientClassId = value;
            }
        }

        [IgnoreDataMember]
        public XElement Element
        {
            get
            {
                // Parses the string anew on each read; changes made to the returned element are
                // not written back to Xml.
                return XElement.Parse(_xml.Xml);
            }
        }

        [IgnoreDataMember]
        public string Xml
        {
            get
            {
                return _xml.Xml;
            }
            set
            {
                // Writes into the existing wrapper instead of replacing it.
                _xml.Xml = value;
            }
        }

        /// <summary>
        /// The only serialized form of the XML: the wire member is named Xml but carries the
        /// wrapper, while the public Xml string property is ignored.
        /// </summary>
        [DataMember(Name="Xml")]
        internal XmlWrapper XmlWrapper
        {
            get { return _xml; }
            set
            {
                _xml = value;
            }
        }


        [DataMember]
        public string Hash
        {
            get { return _hash; }
            set
            {
                _hash = value;
            }
        }

        /// <summary>
        /// This property is used for signatures.  We can't use SignableInnerContractSignatures nor any signature implementation that hooks to ISignableContract.
        /// </summary>
        [DataMember]
        public string[] DetachedSignatures { get; set; }


        /// <summary>
        /// The XML.  This comes out as an encoded string, so we will want to map to a known type.
        /// </summary>
        [Obsolete("It should not be a function of a data contract to deserialize.  This will be removed.")]
        public virtual IClientItemContract InnerContract
        {
            get
            {
                // Deserializes at most once while the cast succeeds; if the result is not an
                // IClientItemContract, as yields null and the next read tries again.
                if ((_baseContract == null) && (_xml != null))
                {
                    _baseContract = Element.DataContractDeserialize(true) as IClientItemContract;
                }
                return _baseContract;
            }
        }
        #endregion Public Properties

        #region Public Methods

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not consulted, so the finalizer and Dispose() clear the same two
        /// fields.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _xml = null;
                _baseContract = null;
                _disposed = true;
            }
        }
        #endregion

        #region System.Object Overrides

        public override string ToString()
        {
            // Prints item, type (labelled cat), subtype, class and hash, for example "{item}, cat:
            // {type}, sub: {subtype}, class: {class}, hash: abc".
            return string.Format("{0}, cat: {1}, sub: {2}, class: {3}, hash: {4}", _itemId, _typeId, _subTypeId, _clientClassId, _hash);
        }
        #endregion System.Object Overrides
    }
}
