/*
 * Holds three Mach-O header tests, for CPU type, file type and flags, as data members. Each setter
 * stores its value and raises a change notification under the property's name.
 * OnGetLegacyClientXml writes the base content first. It then lets each test write itself through
 * ToXml under the element names cpuType, fileType and flags, in that order.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.FlagEnum;

namespace Elderen.Data.Contracts.Agent.FileInventory.Filters
{
    [DataContract(Namespace = "http://schemas.vendor.example/dc/Agent/FileInventory/Filters/")]
    [Guid("45F63194-2EB7-4593-AE80-137D9F0529BA")]
    public class MachOHeaderFilterContract : DynamicFileFilterContract
    {
        private FlagTest _flags;
        private EnumTest _cpuType;
        private EnumTest _fileType;

        [DataMember]
        public EnumTest CpuType
        {
            get { return _cpuType; }
            set
            {
                _cpuType = value;
                NotifyPropertyChanged("CpuType");
            }
        }

        [DataMember]
        public EnumTest FileType
        {
            get { return _fileType; }
            set
            {
                _fileType = value;
                NotifyPropertyChanged("FileType");
            }
        }

        [DataMember]
        public FlagTest Flags
        {
            get { return _flags; }
            set
            {
                _flags = value;
                NotifyPropertyChanged("Flags");
            }
        }

        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);
            // The second argument sets the name each test writes under, so changing these strings
            // changes the legacy XML that readers of it expect.
            _cpuType.ToXml(xmlWriter, "cpuType");
            _fileType.ToXml(xmlWriter, "fileType");
            _flags.ToXml(xmlWriter, "flags");
        }        
    }
}
