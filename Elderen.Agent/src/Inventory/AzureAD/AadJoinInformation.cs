/*
 * Holds one NetGetAadJoinInformation result: HRESULT, whether data came back, join type, device
 * ID, and certificate thumbprint or read error.
 */
namespace Elderen.Agent.Inventory.AzureAD
{
    internal sealed class AadJoinInformation
    {
        public int Hresult { get; set; }

        public bool HasJoinInformation { get; set; }

        public int JoinType { get; set; }

        public string DeviceId { get; set; }

        public string CertificateThumbprint { get; set; }

        public string CertificateError { get; set; }
    }
}
