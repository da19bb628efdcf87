/*
 * Implements a hash-based file filter that lists SHA-1 strings and per-algorithm hash sets, with a
 * flag for include versus exclude. It derives from FileFilterBaseContract rather than the dynamic
 * filter base used by the sibling filters, and it also satisfies IHashFileFilter through an
 * explicit property. The legacy XML is built entirely here, without a base call, under the
 * applicationFilter node name.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;
using Elderen.Xml;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Data.Contracts.Agent.FileInventory.Filters
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/FileInventory/Filters/")]
    [Guid("806c4f42-6882-4f26-bb0d-11cd890adf4b")]
    public class FileHashFilterContract : FileFilterBaseContract, IHashFileFilter
    {
        #region Field(s)

        private List<string> _fileHashes;
        Zendedex.Data.Contracts.Agent.AlgorithmIdAndHashesCollection _Hashes;
        private bool _includeFilter;
        #endregion

        #region Property(s)

        /// <summary>
        /// Interface view of the SHA-1 list. The getter hands back the live list. The setter copies
        /// the incoming collection into a new List (or stores null) and raises no change
        /// notification.
        /// </summary>
        ICollection<string> IHashFileFilter.Sha1Hashes
        {
            get { return this._fileHashes; }
            set { this._fileHashes = value != null ? new List<string>(value) : null; }
        }

        [DataMember]
        public List<string> Sha1Hashes
        {
            get { return this._fileHashes; }
            set
            {
                this._fileHashes = value;
                NotifyPropertyChanged("FileHashes");
            }
        }

        [DataMember]
        public Zendedex.Data.Contracts.Agent.AlgorithmIdAndHashesCollection Hashes
        {
            get { return this._Hashes; }
            set { this._Hashes = value; NotifyPropertyChanged("Hashes"); }
        }

        [DataMember]
        public bool IsIncludeFilter
        {
            get
            {
                return this._includeFilter;
            }
            set
            {
                this._includeFilter = value;
                NotifyPropertyChanged("IsIncludeFilter");
            }
        }
        #endregion

        protected override string LegacyClientItemNodeName
        {
            get { return "applicationFilter"; }
        }

        /// <summary>
        /// Output shape: a fileCollection element with an isInclude attribute of True or False,
        /// then one fh element per SHA-1 hash. If the algorithm collection is set, a hashes element
        /// follows, holding one idAndHashes per entry with its algorithmId and a hashesBase64 list
        /// of v elements. Example: IsIncludeFilter true with hashes a and b gives fileCollection
        /// isInclude="True" containing fh hash="a" and fh hash="b". A null list or collection
        /// simply skips its part.
        /// </summary>
        protected override void OnGetLegacyClientXml(System.Xml.XmlTextWriter xmlWriter)
        {
            using (xmlWriter.WriteStartElement2("fileCollection"))
            {
                xmlWriter.WriteAttributeString("isInclude", IsIncludeFilter.ToString());
                if (Sha1Hashes != null)
                    foreach (string hash in Sha1Hashes)
                    {
                        xmlWriter.WriteStartElement("fh");
                        xmlWriter.WriteAttributeString("hash", hash);
                        xmlWriter.WriteEndElement();
                    }
                if (_Hashes != null)
                {
                    using (xmlWriter.WriteStartElement2("hashes"))
                    {
                        foreach (var hashes in _Hashes)
                        {
                            using (xmlWriter.WriteStartElement2("idAndHashes"))
                            {
                                xmlWriter.WriteElementString("algorithmId", hashes.AlgorithmId.ToString());
                                using (xmlWriter.WriteStartElement2("hashesBase64"))
                                {
                                    foreach (var hash in hashes.HashesBase64)
                                    {
                                        xmlWriter.WriteElementString("v", hash);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
