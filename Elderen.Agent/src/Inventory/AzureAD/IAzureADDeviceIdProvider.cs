using System;

namespace Elderen.Agent.Inventory.AzureAD
{
    public interface IAzureADDeviceIdProvider
    {
        /// <summary>
        /// The Azure AD device id of this computer, the thumbprint (or key) it was read from and
        /// where it was found; a null id when the computer is not Azure AD joined.
        /// </summary>
        (Guid? DeviceId, string ThumbPrint, AzureADDeviceIdSource Source) FindDeviceId();
    }
}
