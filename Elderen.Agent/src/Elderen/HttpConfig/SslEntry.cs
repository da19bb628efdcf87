using System;
using System.Net;

namespace Elderen.HttpConfig
{
    /// <summary>
    /// One http.sys SSL certificate binding (netsh http show sslcert): an IP endpoint bound to a
    /// certificate of a LocalMachine store, owned by an application id.
    /// </summary>
    public class SslEntry
    {
        public SslEntry(IPEndPoint endPoint, string sslCertThumbprint, string sslCertStoreName, Guid appId)
        {
            EndPoint = endPoint;
            SslCertThumbprint = sslCertThumbprint;
            SslCertStoreName = sslCertStoreName;
            AppId = appId;
        }

        public IPEndPoint EndPoint { get; set; }

        /// <summary>Hex thumbprint of the bound certificate.</summary>
        public string SslCertThumbprint { get; set; }

        public string SslCertStoreName { get; set; }

        public Guid AppId { get; set; }

        public SslClientCertCheck DefaultCertCheckMode { get; set; }

        /// <summary>Adds this binding to http.sys; throws a Win32Exception on failure.</summary>
        public void Create()
        {
            HttpApi.SetSslConfig(this);
        }

        /// <summary>Removes the binding of this endpoint from http.sys; throws a Win32Exception on failure.</summary>
        public void Delete()
        {
            HttpApi.DeleteSslConfig(EndPoint);
        }
    }
}
