/*
 * Carries criteria for matching Windows executables: a file name and path with a subdirectory
 * switch, a drive-type number, version-resource strings and an optional local discovery interval.
 * Each setter stores its value and raises a change notification under the property's own name,
 * with no validation or equality check. OnGetLegacyClientXml appends to the base output a
 * win32ExeFilter element whose attributes carry these values, with a nested localDiscovery
 * element. Attribute names come from the nested XmlConstants class.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Data.Contracts.Agent.FileInventory.Filters
{
    [DataContract(Namespace = "http://schemas.vendor.example/dc/Agent/FileInventory/Filters/")]
    [Guid("DF5EB6B8-A182-4370-ABAF-DF7EC77F8686")]
    public class Win32ExeFilterContract : DynamicFileFilterContract
    {
        private string _fileName;
        private string _filePath;
        /// <summary>
        /// Written to the legacy XML as the bool.ToString text, "True" or "False".
        /// </summary>
        private bool _filePathSubdir;
        /// <summary>
        /// Kept as a plain integer; nothing here interprets its bits, and it is written in decimal.
        /// </summary>
        private int _driveTypes;
        /// <summary>
        /// The interval and its use switch travel together in the nested localDiscovery element,
        /// and the interval is written even when the switch is false.
        /// </summary>
        private int _localDiscoveryInterval;
        private bool _useLocalDiscoveryInterval;
        private string _exeProductName;
        private string _internalName;
        private string _originalFileName;
        private string _companyName;
        private string _fileVersion;
        private string _productVersion;
        private string _legalCopyright;

        /// <summary>
        /// Every property below follows the same pattern: assign the field, then notify with a
        /// literal name. That literal must match the property name exactly, or a renamed property
        /// would notify under a stale name.
        /// </summary>
        [DataMember]
        public string ProductVersion
        {
            get { return _productVersion; }
            set
            {
                _productVersion = value;
                NotifyPropertyChanged("ProductVersion");
            }
        }

        [DataMember]
        public string FileVersion
        {
            get { return _fileVersion; }
            set
            {
                _fileVersion = value;
                NotifyPropertyChanged("FileVersion");
            }
        }

        [DataMember]
        public string CompanyName
        {
            get { return _companyName; }
            set
            {
                _companyName = value;
                NotifyPropertyChanged("CompanyName");
            }
        }

        [DataMember]
        public string OriginalFileName
        {
            get { return _originalFileName; }
            set
            {
                _originalFileName = value;
                NotifyPropertyChanged("OriginalFileName");
            }
        }

        [DataMember]
        public string InternalName
        {
            get { return _internalName; }
            set
            {
                _internalName = value;
                NotifyPropertyChanged("InternalName");
            }
        }

        [DataMember]
        public string LegalCopyright
        {
            get { return _legalCopyright; }
            set
            {
                _legalCopyright = value;
                NotifyPropertyChanged("LegalCopyright");
            }
        }

        [DataMember]
        public string ExeProductName
        {
            get { return _exeProductName; }
            set
            {
                _exeProductName = value;
                NotifyPropertyChanged("ExeProductName");
            }
        }

        [DataMember]
        public bool UseLocalDiscoveryInterval
        {
            get { return _useLocalDiscoveryInterval; }
            set
            {
                _useLocalDiscoveryInterval = value;
                NotifyPropertyChanged("UseLocalDiscoveryInterval");
            }
        }

        [DataMember]
        public int LocalDiscoveryInterval
        {
            get { return _localDiscoveryInterval; }
            set
            {
                _localDiscoveryInterval = value;
                NotifyPropertyChanged("LocalDiscoveryInterval");
            }
        }

        [DataMember]
        public int DriveTypes
        {
            get { return _driveTypes; }
            set
            {
                _driveTypes = value;
                NotifyPropertyChanged("DriveTypes");
            }
        }

        [DataMember]
        public bool FilePathSubdir
        {
            get { return _filePathSubdir; }
            set
            {
                _filePathSubdir = value;
                NotifyPropertyChanged("FilePathSubdir");
            }
        }

        [DataMember]
        public string FilePath
        {
            get { return _filePath; }
            set
            {
                _filePath = value;
                NotifyPropertyChanged("FilePath");
            }
        }

        [DataMember]
        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                NotifyPropertyChanged("FileName");
            }
        }

        /// <summary>
        /// Leaves strings null and numbers zero or false, so a fresh instance writes DriveTypes as
        /// "0", FilePathSubdir as "False" and the strings as empty attribute values.
        /// </summary>
        public Win32ExeFilterContract()
        {
        }

        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            // Base content goes first, and this element then opens after it, inside whatever
            // element the caller has open.
            base.OnGetLegacyClientXml(xmlWriter);
            
            // The element name is a literal rather than one of the XmlConstants entries.
            xmlWriter.WriteStartElement("win32ExeFilter");

            // Attributes must all be written before any child element starts, so these eleven come
            // first. Booleans and integers go through ToString, giving text such as "True" or
            // "30".
            xmlWriter.WriteAttributeString(XmlConstants.sFileName, FileName);
            xmlWriter.WriteAttributeString(XmlConstants.sFilePath, FilePath);
            xmlWriter.WriteAttributeString(XmlConstants.sFilePathSubdir, FilePathSubdir.ToString());
            xmlWriter.WriteAttributeString(XmlConstants.sDriveTypes, DriveTypes.ToString());
            xmlWriter.WriteAttributeString(XmlConstants.sExeProductName, ExeProductName);
            xmlWriter.WriteAttributeString(XmlConstants.sInternalName, InternalName);
            xmlWriter.WriteAttributeString(XmlConstants.sOriginalFileName, OriginalFileName);
            xmlWriter.WriteAttributeString(XmlConstants.sCompanyName, CompanyName);
            xmlWriter.WriteAttributeString(XmlConstants.sFileVersion, FileVersion);
            xmlWriter.WriteAttributeString(XmlConstants.sProductVersion, ProductVersion);
            xmlWriter.WriteAttributeString(XmlConstants.sCopyright, LegalCopyright);
            
            // Holds the discovery pair; for example, UseLocalDiscoveryInterval false with an
            // interval of 60 writes use="False" interval="60".
            xmlWriter.WriteStartElement(XmlConstants.sLocalDiscovery);
            xmlWriter.WriteAttributeString(XmlConstants.sLocalDiscoveryUse, UseLocalDiscoveryInterval.ToString());
            xmlWriter.WriteAttributeString(XmlConstants.sLocalDiscoveryInterval, LocalDiscoveryInterval.ToString());
            // The two WriteEndElement calls close localDiscovery and then win32ExeFilter. Dropping
            // either would leave the writer's element stack unbalanced for the caller.
            xmlWriter.WriteEndElement(); //localDiscovery
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Public constants let other code share the same names. Const values are compiled into the
        /// code that uses them, so changing one here means rebuilding that code.
        /// </summary>
        public class XmlConstants
        {
            public const string sWin32Exe = "win32Exe";
            public const string sFileName = "fileName";
            public const string sFilePath = "filePath";
            public const string sFilePathSubdir = "filePathSubdir";
            public const string sDriveTypes = "driveTypes";
            public const string sLocalDiscovery = "localDiscovery";
            /// <summary>
            /// These short names, "interval" and "use", apply on the localDiscovery element, not on
            /// win32ExeFilter itself.
            /// </summary>
            public const string sLocalDiscoveryInterval = "interval";
            public const string sLocalDiscoveryUse = "use";
            public const string sExeProductName = "productName";
            public const string sInternalName = "internalName";
            public const string sOriginalFileName = "originalFileName";
            public const string sCopyright = "copyright";
            public const string sLanguage = "language";
            public const string sCompanyName = "companyName";
            public const string sFileVersion = "fileVersion";
            public const string sProductVersion = "productVersion";
        }
    }
}
