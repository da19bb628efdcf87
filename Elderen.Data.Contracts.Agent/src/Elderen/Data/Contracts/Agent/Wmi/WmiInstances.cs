using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.Agent.Wmi
{
    /// <summary>
    /// Every instance read of one WMI class; ClassPath is "namespace:Class".
    /// </summary>
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/Wmi/")]
    public class WmiInstances
    {
        [DataMember]
        public string ClassPath { get; set; }

        [DataMember]
        public ObservableCollection<WmiInstance> Instances { get; set; }
    }
}
