/*
 * Describes an internet-zone filter that tests a specific zone id or, when no id is set, only
 * checks existence. Setting ZoneId keeps the two values in step. The legacy XML always writes the
 * existence flag, writes the zone id only when present, and does not call the base.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Data.Contracts.Agent.FileInventory.Filters
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/FileInventory/Filters/")]
    [Guid("0a1f982c-07e5-4c95-8eae-de1e55223f5d")]
    public class InternetZoneFilterContract : DynamicFileFilterContract
    {
        #region Field(s)
        private int? _zoneId;
        private bool _existenceCheck;
        #endregion

        #region Property(s)
        /// <summary>
        /// EmitDefaultValue false leaves a null ZoneId out of the data contract output.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int? ZoneId
        {
            get { return _zoneId; }
            set
            {
                _zoneId = value;
                NotifyPropertyChanged("ZoneId");
                // Example: ZoneId 3 sets ExistenceCheck to false, and ZoneId null sets it to true.
                // Because this runs on every ZoneId assignment, a later ZoneId set overwrites any
                // ExistenceCheck value assigned earlier.
                ExistenceCheck = !_zoneId.HasValue;
            }
        }
        [DataMember(EmitDefaultValue = false)]
        public bool ExistenceCheck
        {
            get { return _existenceCheck; }
            set
            {
                _existenceCheck = value;
                NotifyPropertyChanged("ExistenceCheck");
            }
        }
        #endregion
        #region Methods: XML Serialization
        protected override void OnGetLegacyClientXml(System.Xml.XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteElementString(XmlConstants.ExistenceCheck, _existenceCheck.ToString());
            if (_zoneId.HasValue)
                xmlWriter.WriteElementString(XmlConstants.ZoneId, _zoneId.Value.ToString());
        }
        #endregion

        private class XmlConstants
        {
            #region Constructor(s)
            #endregion
            #region Field(s)
            #endregion
            #region Property(s)
            public static string ExistenceCheck { get { return "existenceCheck"; } }
            public static string ZoneId { get { return "zoneId"; } }
            #endregion
        }
    }
}
