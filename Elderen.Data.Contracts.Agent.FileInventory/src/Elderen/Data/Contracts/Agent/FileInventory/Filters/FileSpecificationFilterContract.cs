/*
 * Describes which files to scan: a root path, a file specification pattern, switches for
 * subdirectories, system, hidden and reparse-point entries, a drive type number, and three lists
 * of other filter ids to require, include or exclude. Every property is a data member that raises
 * change notification when assigned. The legacy XML writer emits these in a fixed order without
 * calling the base class. It turns the switches into attributes on the filePath element and each
 * id list into its own wrapper element.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Elderen.Data.Contracts.Agent.ClientItems;
using System.Xml;
using System.ComponentModel;

namespace Elderen.Data.Contracts.Agent.FileInventory.Filters
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/FileInventory/Filters/")]
    [Guid("9efd904b-dd84-45bf-b6b4-a293ad2204b7")]
    public class FileSpecificationFilterContract : DynamicFileFilterContract
    {
        #region [Constants]

        /// <summary>
        /// Starts as true, while the other switches start false. This initializer only runs for
        /// objects built with new. DataContractSerializer creates instances without running
        /// constructors or field initializers, so after deserialization this holds whatever the
        /// data supplies, or false if the member is missing. The DefaultValue attribute below is
        /// metadata that the serializer does not apply.
        /// </summary>
        private bool _includeReparse = true;

        #endregion

        #region Field(s)

        private bool _includeSubdirs;
        private bool _includeSystem;
        private bool _includeHidden;
        private bool _includeSystemReparse;
        /// <summary>
        /// Plain integer, written as decimal text in the driveTypes element. This class applies no
        /// range or bit checks to it.
        /// </summary>
        private int _driveTypes;
        private string _filePath;
        private string _fileSpec;
        private ObservableCollection<Guid> _manditoryFilters;
        private ObservableCollection<Guid> _includeFilter;
        private ObservableCollection<Guid> _excludeFilters;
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
                NotifyPropertyChanged("FilePath");
            }
        }

		[DataMember]
        public string FileSpec
        {
            get
            {
                return this._fileSpec;
            }
            set
            {
                this._fileSpec = value;
                NotifyPropertyChanged("FileSpec");
            }
        }

		[DataMember]
        public bool IncludeSubdirectories
        {
            get
            {
                return this._includeSubdirs;
            }
            set
            {
                this._includeSubdirs = value;
                NotifyPropertyChanged("IncludeSubdirectories");
            }
        }

		[DataMember]
        public bool IncludeSystem
        {
            get
            {
                return this._includeSystem;
            }
            set
            {
                this._includeSystem = value;
                NotifyPropertyChanged("IncludeSystem");
            }
        }

		[DataMember]
        public bool IncludeHidden
        {
            get
            {
                return this._includeHidden;
            }
            set
            {
                this._includeHidden = value;
                NotifyPropertyChanged("IncludeHidden");
            }
        }

		[DataMember]
        public bool IncludeSystemReparse
        {
            get
            {
                return this._includeSystemReparse;
            }
            set
            {
                this._includeSystemReparse = value;
                NotifyPropertyChanged("IncludeSystemReparse");
            }
        }

        [DataMember]
        [DefaultValue(true)]
        public bool IncludeReparse
        {
            get
            {
                return _includeReparse;
            }
            set
            {
                _includeReparse = value;
                NotifyPropertyChanged("IncludeReparse");
            }
        }

        [DataMember]
        public int DriveTypes
        {
            get
            {
                return this._driveTypes;
            }
            set
            {
                this._driveTypes = value;
                NotifyPropertyChanged("DriveTypes");
            }
        }

		/// <summary>
		/// The three id lists start null and there is no constructor; a null list is written as
		/// an empty element.
		/// </summary>
		[DataMember]
        public ObservableCollection<Guid> ManditoryFilterIds
        {
            get
            {
                return this._manditoryFilters;
            }
            set
            {
                this._manditoryFilters = value;
                NotifyPropertyChanged("ManditoryFilters");
            }
        }

		[DataMember]
        public ObservableCollection<Guid> IncludeFilterIds
        {
            get
            {
                return this._includeFilter;
            }
            set
            {
                this._includeFilter = value;
                NotifyPropertyChanged("IncludeFilters");
            }
        }

		[DataMember]
        public ObservableCollection<Guid> ExcludeFilterIds
        {
            get
            {
                return this._excludeFilters;
            }
            set
            {
                this._excludeFilters = value;
                NotifyPropertyChanged("ExcludeFilters");
            }
        }
        #endregion
        /// <summary>
        /// Output order is fixed: filePath, fileSpec, driveTypes, includeFilters, manditoryFilters,
        /// excludeFilters. The id lists are written in the order include, mandatory, exclude, which
        /// differs from the order the properties are declared in. Changing this sequence changes
        /// the document readers receive.
        /// </summary>
        protected override void OnGetLegacyClientXml(System.Xml.XmlTextWriter xmlWriter)
        {
            // filePath carries all five switches as attributes, each written by bool.ToString as
            // True or False, and holds the path itself as element text. Attributes must come
            // before WriteString, so the switch lines have to stay above it. Example:
            // subdirectories and reparse on, all else off, gives includeSubdirs True,
            // includeSystem False, includeHidden False, includeSystemReparse False, includeReparse
            // True.
            xmlWriter.WriteStartElement(XmlConstants.FilePath);
            xmlWriter.WriteAttributeString(XmlConstants.FilePath_IncludeSubDirs, IncludeSubdirectories.ToString());
            xmlWriter.WriteAttributeString(XmlConstants.FilePath_IncludeSystem, _includeSystem.ToString());
            xmlWriter.WriteAttributeString(XmlConstants.FilePath_IncludeHidden, _includeHidden.ToString());
            xmlWriter.WriteAttributeString(XmlConstants.FilePath_IncludeSystemReparse, _includeSystemReparse.ToString());
            xmlWriter.WriteAttributeString(XmlConstants.FilePath_IncludeReparse, _includeReparse.ToString());
            xmlWriter.WriteString(_filePath);
            xmlWriter.WriteEndElement();
            // FileSpec and DriveTypes go out as simple text elements right after filePath closes.
            xmlWriter.WriteElementString(XmlConstants.FileSpec, FileSpec);
            xmlWriter.WriteElementString(XmlConstants.DriveTypes, DriveTypes.ToString());
            xmlWriter.WriteStartElement(XmlConstants.IncludeFilters);
            // Each id becomes an includeFilter element whose guid attribute uses the b format, the
            // braced form such as {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}.
            foreach (Guid guid in IncludeFilterIds ?? new Collection<Guid>())
            {
                xmlWriter.WriteStartElement(XmlConstants.IncludeFilter);
                // The attribute name comes from ExcludeFilter_Guid even for include and mandatory
                // entries, so all three lists share the same guid attribute name.
                xmlWriter.WriteAttributeString(XmlConstants.ExcludeFilter_Guid, guid.ToString("b"));
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement(XmlConstants.ManditoryFilters);
            // Mandatory ids follow the same pattern under manditoryFilters, with one
            // manditoryFilter element per id, in list order.
            foreach (Guid guid in ManditoryFilterIds ?? new Collection<Guid>())
            {
                xmlWriter.WriteStartElement(XmlConstants.ManditoryFilter);
                xmlWriter.WriteAttributeString(XmlConstants.ExcludeFilter_Guid, guid.ToString("b"));
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement(XmlConstants.ExcludeFilters);
            // Exclude ids close the output, with one excludeFilter element per id. Nothing is
            // written after this wrapper.
            foreach (Guid guid in ExcludeFilterIds ?? new Collection<Guid>())
            {
                xmlWriter.WriteStartElement(XmlConstants.ExcludeFilter);
                xmlWriter.WriteAttributeString(XmlConstants.ExcludeFilter_Guid, guid.ToString("b"));
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
        }
        /// <summary>
        /// Element and attribute names for the legacy XML, kept as static getters so the writer
        /// refers to each name in one place. Renaming one here changes the emitted documents.
        /// </summary>
        private class XmlConstants
        {
            #region Constructor(s)
            #endregion
            #region Field(s)
            #endregion
            #region Property(s)
            public static string DriveTypes { get { return "driveTypes"; } }
            public static string FilePath { get { return "filePath"; } }
            public static string FilePath_IncludeSubDirs { get { return "includeSubdirs"; } }
            public static string FilePath_IncludeHidden { get { return "includeHidden"; } }
            public static string FilePath_IncludeSystem { get { return "includeSystem"; } }
            public static string FilePath_IncludeSystemReparse { get { return "includeSystemReparse"; } }
            public static string FilePath_IncludeReparse { get { return "includeReparse"; } }
            public static string FileSpec { get { return "fileSpec"; } }
            public static string ExcludeFilter_Guid { get { return "guid"; } }
            public static string ManditoryFilters { get { return "manditoryFilters"; } }
            public static string ManditoryFilter { get { return "manditoryFilter"; } }
            public static string IncludeFilters { get { return "includeFilters"; } }
            public static string IncludeFilter { get { return "includeFilter"; } }
            public static string ExcludeFilters { get { return "excludeFilters"; } }
            public static string ExcludeFilter { get { return "excludeFilter"; } }
            #endregion
        }
    }
}
