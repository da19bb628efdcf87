/*
 * Adds no members of its own: it is a file filter contract with its own data contract type and COM
 * GUID that also carries the IDynamicFileFilterContract marker.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.Agent.ClientItems
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ClientItems/")]
    [Guid("8db17346-5562-4a6b-995b-bf72b8ee8de2")]
    [System.Serializable]
    public class DynamicFileFilterContract : FileFilterBaseContract, IDynamicFileFilterContract
    {
    }
}
