namespace Elderen.Agent.Inventory.AzureAD
{
    /// <summary>
    /// Where an Azure AD device id was found.
    /// </summary>
    public enum AzureADDeviceIdSource
    {
        None,
        NetGetAadJoinInformation,
        CertificateThumbprint,
        JoinInfoSubkeyName,
        UserCertificate
    }
}
