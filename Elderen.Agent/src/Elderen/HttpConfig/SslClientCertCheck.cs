namespace Elderen.HttpConfig
{
    /// <summary>
    /// Whether http.sys asks the client for a certificate on an SSL binding
    /// (HTTP_SERVICE_CONFIG_SSL_FLAG_NEGOTIATE_CLIENT_CERT of the binding's flags).
    /// </summary>
    public enum SslClientCertCheck : uint
    {
        DoNotNegotiateClientCert = 0,
        NegotiateClientCert = 0x2
    }
}
