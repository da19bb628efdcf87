/*
 * Base action for rules that target files by path, drive type and extension. Its legacy writer
 * adds three things after the base output: a filePath element with an includeSubdirs attribute, a
 * driveTypes number and a fileExtns list. Subclasses such as EncryptApplicationFilesContract wrap
 * this output in their own element.
 */
using System.Runtime.InteropServices;
using Elderen.Data.Contracts.Agent.ApplicationControl.Actions;
using System;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;
using System.Xml;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [Guid("1443e1a5-a05b-4627-9d1d-6e2fe493d597")]
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Actions/")]
    public class FileFilterActionContract : ApplicationActionContract
    {
        /// <summary>
        /// May be null; in that case the legacy writer still emits an empty fileExtns element.
        /// </summary>
        private ObservableCollection<string> _fileExtensions;
        [DataMember]
        public ObservableCollection<string> FileExtensions
        {
            get { return _fileExtensions; }
            set { _fileExtensions = value; NotifyPropertyChanged("FileExtensions"); }
        }

        /// <summary>
        /// Stored as a plain int and written as its decimal text; this class gives its values no
        /// meaning.
        /// </summary>
        private int _driveTypes;
        [DataMember]
        public int DriveTypes
        {
            get { return _driveTypes; }
            set { _driveTypes = value; NotifyPropertyChanged("DriveTypes"); }
        }

        private bool _includeSubdirectories;
        [DataMember]
        public bool IncludeSubdirectories
        {
            get { return _includeSubdirectories; }
            set { _includeSubdirectories = value; NotifyPropertyChanged("IncludeSubdirectories"); }
        }
        private string _filePath;
        [DataMember]
        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; NotifyPropertyChanged("FilePath"); }
        }

        public FileFilterActionContract()
            : base()
        {
        }

        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);

            xmlWriter.WriteStartElement(XmlConstants.FilePath);
            // The attribute text is "True" or "False", for example <filePath
            // includeSubdirs="True">.
            xmlWriter.WriteAttributeString(XmlConstants.FilePathIncludeSubDirs, IncludeSubdirectories.ToString());
            // Written as escaped text rather than CDATA; a null path adds no text to the element.
            xmlWriter.WriteString(FilePath);
            xmlWriter.WriteEndElement(); // filePath

            // DriveTypes 5, for example, is written as <driveTypes>5</driveTypes>.
            xmlWriter.WriteElementString(XmlConstants.DriveTypes, DriveTypes.ToString());

            xmlWriter.WriteStartElement(XmlConstants.FileExtensions);

            // Each extension becomes a fileExtn element that holds the extension in its type
            // attribute. A null FileExtensions writes no entries.
            foreach (String extension in _fileExtensions ?? new ObservableCollection<string>())
            {
                // For extensions ["doc", "xls"], the output is <fileExtns><fileExtn type="doc"
                // /><fileExtn type="xls" /></fileExtns>; duplicates are written twice.
                xmlWriter.WriteStartElement(XmlConstants.FileExtension);
                xmlWriter.WriteAttributeString(XmlConstants.FileExtensionType, extension);
                xmlWriter.WriteEndElement();
            }

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Protected so that subclasses can reuse the names; a subclass that declares its own
        /// XmlConstants hides this one.
        /// </summary>
        protected static class XmlConstants
        {
            public static string DriveTypes
            {
                get { return "driveTypes"; }
            }

            public static string FilePath
            {
                get { return "filePath"; }
            }

            public static string FilePathIncludeSubDirs
            {
                get { return "includeSubdirs"; }
            }

            public static string FileExtensions
            {
                get { return "fileExtns"; }
            }

            public static string FileExtension
            {
                get { return "fileExtn"; }
            }

            public static string FileExtensionType
            {
                get { return "type"; }
            }
        }
    }

}
