/*
 * Describes a file filter that matches application bundles. It is a data contract under the filter
 * namespace with a fixed type GUID, holding a bundle name, a bundle path with a subdirectory
 * switch, and nine string criteria that each carry their own compare option. Every setter stores
 * its value and then calls the inherited NotifyPropertyChanged with its property's own name. When
 * a property is added or renamed, that string must be changed to match.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Data.Contracts.Agent.FileInventory.Filters
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/FileInventory/Filters/")]
    [Guid("624D8343-E491-4A67-B0CC-8E0CC4024EDC")]
    public class AppBundleFilterContract : DynamicFileFilterContract
    {
        /// <summary>
        /// Unlike the criteria below, these two are bare strings with no CompareOption of their
        /// own, and both stay null until assigned or deserialized.
        /// </summary>
        private string _bundleName;
        private string _bundlePath;
        private bool _bundlePathSubdir;
        /// <summary>
        /// Each of these nine pairs a CompareOption with a string, so one criterion can be compared
        /// differently from another; each stays null until assigned or deserialized.
        /// </summary>
        private ComparableStringValue _infoBundleName;
        private ComparableStringValue _infoBundleDisplayName;
        private ComparableStringValue _infoBundleIdentifier;
        private ComparableStringValue _infoBundleVersionShort;
        private ComparableStringValue _infoBundleVersion;
        private ComparableStringValue _infoAppCategory;
        private ComparableStringValue _infoMinSysVersion;
        private ComparableStringValue _infoGetInfoString;
        private ComparableStringValue _infoExecutableFile;

        /// <summary>
        /// Setters do no equality check, so assigning the same value again still raises a
        /// notification. Properties are declared in a different order from the fields, and none
        /// sets an Order, so DataContractSerializer writes them alphabetically and declaration
        /// order does not change the wire format.
        /// </summary>
        [DataMember]
        public ComparableStringValue InfoExecutableFile
        {
            get { return _infoExecutableFile; }
            set
            {
                _infoExecutableFile = value;
                NotifyPropertyChanged("InfoExecutableFile");
            }
        }

        [DataMember]
        public ComparableStringValue InfoGetInfoString
        {
            get { return _infoGetInfoString; }
            set
            {
                _infoGetInfoString = value;
                NotifyPropertyChanged("InfoGetInfoString");
            }
        }

        [DataMember]
        public ComparableStringValue InfoMinSysVersion
        {
            get { return _infoMinSysVersion; }
            set
            {
                _infoMinSysVersion = value;
                NotifyPropertyChanged("InfoMinSysVersion");
            }
        }

        [DataMember]
        public ComparableStringValue InfoAppCategory
        {
            get { return _infoAppCategory; }
            set
            {
                _infoAppCategory = value;
                NotifyPropertyChanged("InfoAppCategory");
            }
        }

        [DataMember]
        public ComparableStringValue InfoBundleVersion
        {
            get { return _infoBundleVersion; }
            set
            {
                _infoBundleVersion = value;
                NotifyPropertyChanged("InfoBundleVersion");
            }
        }

        [DataMember]
        public ComparableStringValue InfoBundleVersionShort
        {
            get { return _infoBundleVersionShort;}
            set
            { 
                _infoBundleVersionShort = value;
                NotifyPropertyChanged("InfoBundleVersionShort");
            }
        }

        [DataMember]
        public ComparableStringValue InfoBundleIdentifier
        {
            get { return _infoBundleIdentifier;}
            set
            {
                _infoBundleIdentifier = value;
                NotifyPropertyChanged("InfoBundleIdentifier");
            }
        }

        [DataMember]
        public ComparableStringValue InfoBundleName
        {
            get { return _infoBundleName; }
            set
            {
                _infoBundleName = value;
                NotifyPropertyChanged("InfoBundleName");
            }
        }

        [DataMember]
        public ComparableStringValue InfoBundleDisplayName
        {
            get { return _infoBundleDisplayName; }
            set
            {
                _infoBundleDisplayName = value;
                NotifyPropertyChanged("InfoBundleDisplayName");
            }
        }

        /// <summary>
        /// A bool member is written even when false, and when the element is missing on read the
        /// field keeps its default of false.
        /// </summary>
        [DataMember]
        public bool BundlePathSubdir
        {
            get { return _bundlePathSubdir; }
            set
            {
                _bundlePathSubdir = value;
                NotifyPropertyChanged("BundlePathSubdir");
            }
        }

        [DataMember]
        public string BundlePath
        {
            get { return _bundlePath; }
            set
            {
                _bundlePath = value;
                NotifyPropertyChanged("BundlePath");
            }
        }

        [DataMember]
        public string BundleName
        {
            get { return _bundleName; }
            set
            {
                _bundleName = value;
                NotifyPropertyChanged("BundleName");
            }
        }

    }
}
