using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.Agent.Wmi
{
    /// <summary>
    /// The property values of one WMI object.
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/Wmi/")]
    public class WmiInstance
    {
        [DataMember]
        public ObservableCollection<WmiValue> Values { get; set; } = new ObservableCollection<WmiValue>();
    }
}
