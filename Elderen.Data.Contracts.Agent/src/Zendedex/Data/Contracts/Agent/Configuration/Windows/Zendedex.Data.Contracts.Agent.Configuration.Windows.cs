/*
 * Declares the Windows agent configuration contract, a client-item contract listing the signature
 * and inventory hash algorithm GUIDs the agent is set to use.
 */
namespace Zendedex.Data.Contracts.Agent.Configuration.Windows
{
    [System.Runtime.InteropServices.GuidAttribute("79031aa6-5fb1-4416-a8cb-3bbc6f4ce3e0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.elderen.com/dc/Agent/Configuration/Windows/")]
    public sealed class WindowsAgentConfigurationContract : Elderen.Data.Contracts.Agent.ClientItems.BaseClientItemContract
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid[] AllowedClientItemSignatureAlgorithmIds { get; set; }
        /// <summary>
        /// Nullable, unlike the two arrays, so the absence of an event signature algorithm is null
        /// rather than Guid.Empty.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.Guid> EventSignatureAlgorithmId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid[] InventoryHashAlgorithmIds { get; set; }
    }
}
