/*
 * Adds three tests to the dynamic file filter: a flag test named for characteristics and enum
 * tests named for machine type and subsystem. All three are data members, and OnGetLegacyClientXml
 * writes them after the base class's elements.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.Agent.FlagEnum;

namespace Elderen.Data.Contracts.Agent.FileInventory.Filters
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/FileInventory/Filters/")]
    [Guid("61401c9b-c87c-4bf9-bf73-7bd31e1c4a24")]
    public class CoffHeaderFilterContract : DynamicFileFilterContract
    {
        #region Protected Members

        private FlagTest _characteristics;
        private EnumTest _machineType;
        private EnumTest _subsystem;

        #endregion

        #region Attributes and Properties

        [DataMember]
        public EnumTest Subsystem
        {
            get { return _subsystem; }
            set
            {
                _subsystem = value;
                NotifyPropertyChanged("Subsystem");
            }
        }

        [DataMember]
        public EnumTest MachineType
        {
            get { return _machineType; }
            set
            {
                _machineType = value;
                NotifyPropertyChanged("MachineType");
            }
        }

        [DataMember]
        public FlagTest Characteristics
        {
            get { return _characteristics; }
            set
            {
                _characteristics = value;
                NotifyPropertyChanged("Characteristics");
            }
        }
        #endregion

        /// <summary>
        /// Unlike the app-compat filter, there is no switch here. All three tests are written on
        /// every call, in the order characteristics, machine type, subsystem, so each must be set
        /// before legacy XML is produced.
        /// </summary>
        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);

            _characteristics.ToXml(xmlWriter, "characteristics");
            _machineType.ToXml(xmlWriter, "machineType");
            _subsystem.ToXml(xmlWriter, "subsytem");
        }

    }
}
