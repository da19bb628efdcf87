/*
 * Adds one string criterion, an entitlement name, to the dynamic file filter; its setter notifies
 * with the property name as the other filters do.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Data.Contracts.Agent.FileInventory.Filters
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/FileInventory/Filters/")]
    [Guid("3c3386a2-b0c7-473f-b578-91f9cab61df3")]
    public class CodesignEntitlementsFilterContract : DynamicFileFilterContract
    {
        private string _entitlementName;

        [DataMember]
        public string EntitlementName
        {
            get { return _entitlementName; }
            set
            {
                _entitlementName = value;
                NotifyPropertyChanged("EntitlementName");
            }
        }

    }
}
