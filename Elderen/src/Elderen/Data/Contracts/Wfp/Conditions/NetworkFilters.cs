/*
 * Describes a serializable network filter: its own id, the layer it belongs to, a name, a
 * description and an observable list of conditions. Concrete filters add no members and differ
 * only by type, permit or block, both under NonCalloutNetworkFilter. Scalar setters raise
 * PropertyChanged. The conditions list raises its own collection events when items are added or
 * removed.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Elderen.Serialization;

namespace Elderen.Data.Contracts.Wfp.Conditions
{
    [DataContract(Namespace = "http://schemas.contracts.example/dc/Wfp/")]
    [Guid("5327cba4-bfac-4a59-a30e-1b3a1c0e478f")]
    public abstract class NetworkFilter : BaseContract
    {
        /// <summary>
        /// Starts as an empty list, so a newly constructed filter has Conditions ready to add to.
        /// </summary>
        ObservableCollection<NetworkFilterCondition> _conditions
            = new ObservableCollection<NetworkFilterCondition>();

        Guid _filterId;
        Guid _layerId;
        string _name;
        string _description;

        [DataMember]
        public Guid FilterId
        {
            get { return _filterId; }
            set
            {
                _filterId = value;
                NotifyPropertyChanged("FilterId");
            }
        }

        [DataMember]
        public Guid LayerId
        {
            get { return _layerId; }
            set
            {
                _layerId = value;
                NotifyPropertyChanged("LayerId");
            }
        }

        [DataMember]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        [DataMember]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                NotifyPropertyChanged("Description");
            }
        }

        /// <summary>
        /// The list holds NetworkFilterCondition subclasses, and DynamicKnownType marks it for
        /// those derived types.
        /// </summary>
        [DataMember]
        [DynamicKnownType()]
        public ObservableCollection<NetworkFilterCondition> Conditions
        {
            get { return _conditions; }
            // Replacing the list raises PropertyChanged for Conditions. Adding to or removing from
            // the existing list raises only that list's CollectionChanged.
            set { _conditions = value; NotifyPropertyChanged("Conditions"); }
        }
    }

    [DataContract(Namespace = "http://schemas.contracts.example/dc/Wfp/")]
    [Guid("a16b8371-fc25-421a-a8e1-1cd7a8d5600e")]
    public abstract class NonCalloutNetworkFilter : NetworkFilter 
    {
    }

    /// <summary>
    /// Permit and block filters carry identical data; the filter's type alone tells them apart.
    /// </summary>
    [DataContract(Namespace = "http://schemas.contracts.example/dc/Wfp/")]
    [Guid("1d2c2dbe-a282-44b5-85f8-f3848c9c28c3")]
	public class PermitNetworkFilter : NonCalloutNetworkFilter
	{
	}

    [DataContract(Namespace = "http://schemas.contracts.example/dc/Wfp/")]
    [Guid("df1f71e2-c903-4d9b-ad98-5a4b2f9a2b8d")]
	public class BlockNetworkFilter : NonCalloutNetworkFilter
	{
	}
}
