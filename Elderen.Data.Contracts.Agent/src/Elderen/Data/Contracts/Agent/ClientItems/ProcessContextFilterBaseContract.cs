/*
 * Application filter contract variant whose legacy node name is processContext.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Elderen.Data.Contracts.Agent.ClientItems
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ClientItems/")]
    [Guid("74348e1d-652a-4df6-9f08-ee7dfb4d4cee")]
    [System.Serializable]
    public class ProcessContextFilterBaseContract : ApplicationFilterBaseContract
    {
        /// <summary>
        /// Replaces the name used by the base class for this item's element in the legacy client
        /// format.
        /// </summary>
        protected override string LegacyClientItemNodeName
        {
            get { return "processContext"; }
        }
    }
}
