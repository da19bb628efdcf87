/*
 * Describes a file-type filter as a list of extension strings with change notification, and writes
 * them into the legacy client XML after the base output. The constructor starts the list empty, so
 * it can be filled in place and written without setup.
 */
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Data.Contracts.Agent.FileInventory.Filters
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/FileInventory/Filters/")]
    [Guid("5f8ca777-c849-4443-bc9c-2e7d0bc453b9")]
    public class FileTypeFilterContract : DynamicFileFilterContract
    {
        #region Field(s)
        private ObservableCollection<string> _fileExtensions;
        #endregion

        #region Property(s)
      	[DataMember]
        public ObservableCollection<string> FileExtensions
        {
            get { return _fileExtensions; }
            set
            {
                _fileExtensions = value;
                NotifyPropertyChanged("FileExtensions");
            }
        }
        #endregion

        #region Constructor(s)
        public FileTypeFilterContract()
        {
            FileExtensions = new ObservableCollection<string>();
        }
        #endregion
        #region Methods: XML Serialization
        /// <summary>
        /// Example: extensions exe and dll produce fileExtns containing fileExtn type="exe" and
        /// fileExtn type="dll", in list order. An empty list produces an empty fileExtns element.
        /// Strings are written as given, so any leading dot or letter case is kept. The list must
        /// not be null when this runs.
        /// </summary>
        protected override void OnGetLegacyClientXml(System.Xml.XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);
            xmlWriter.WriteStartElement(XmlConstants.FileExtensions);
            foreach (string extension in FileExtensions)
            {
                xmlWriter.WriteStartElement(XmlConstants.FileExtension);
                xmlWriter.WriteAttributeString(XmlConstants.FileExtension_Type, extension);
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
        }
        #endregion
        private class XmlConstants
        {
            #region Constructor(s)
            #endregion
            #region Field(s)
            #endregion
            #region Property(s)
            public static string FileExtensions { get { return "fileExtns"; } }
            public static string FileExtension { get { return "fileExtn"; } }
            public static string FileExtension_Type { get { return "type"; } }
            #endregion
        }
    }
}
