/*
 * Holds a single file path as a filter and writes it as the text of a filePath element in the
 * legacy client XML.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Data.Contracts.Agent.FileInventory.Filters
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/FileInventory/Filters/")]
    [Guid("72e6a3c5-c9d8-4ed5-996a-2e1c0e56ac48")]
    public class FileExistenceFilterContract : DynamicFileFilterContract
    {
        #region Field(s)

        private string _filePath;

        #endregion

        #region Property(s)

        [DataMember]
        public string FilePath
        {
            get
            {
                return this._filePath;
            }
            set
            {
                this._filePath = value;
                this.NotifyPropertyChanged("FilePath");
            }
        }
        #endregion
        /// <summary>
        /// The base implementation is not called here, so this filter's legacy output is only the
        /// filePath element. WriteString escapes the path text as ordinary element content.
        /// </summary>
        protected override void OnGetLegacyClientXml(System.Xml.XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement(XmlConstants.FilePath);
            xmlWriter.WriteString(_filePath);
            xmlWriter.WriteEndElement();
        }

        private class XmlConstants
        {
            #region Constructor(s)
            #endregion
            #region Field(s)
            #endregion
            #region Property(s)
            public static string FilePath { get { return "filePath"; } }
            #endregion
        }
    }
}
