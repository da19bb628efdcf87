/*
 * WCF client for the server's LocalSecurity service, used to request password-change authorities
 * and passwords. CreateClient chooses between a relay endpoint and a direct endpoint from the
 * configured base URL. It also wires in the agent certificate and a chain-trust validator for the
 * server certificate. Each service method forwards straight to the channel.
 */
using System;
using System.IdentityModel.Selectors;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using Elderen.Agent.Management;
using Elderen.Data.Contracts.Agent.LocalSecurity.Services;
using Elderen.ServiceModel;
using Elderen.Utils;

namespace Elderen.Agent.LocalSecurity.Services
{
    public class LocalSecurityClient : ClientBase<ILocalSecurity>, ILocalSecurity2
    {
        /// <summary>
        /// Three values are read from CoreManagementAgent: the base URL, the base agent URL and the
        /// agent certificate.
        /// </summary>
        public static LocalSecurityClient CreateClient()
        {
            var baseUri = new Uri(CoreManagementAgent.GetAmsBaseUrl());
            var baseAgentUri = new Uri(CoreManagementAgent.GetAmsBaseAgentUrl());
            var cert = CoreManagementAgent.GetCertificate();
            var validator = new AmsServerCertValidator();
            // The internet-client check runs against the base URL. The relay client is built from
            // that URL, while the standard client uses the base agent URL instead.
            if (CoreManagementAgent.IsInternetClientUri(baseUri))
                return CreateRelayClient(baseUri, cert, validator);
            else
                return CreateStandardClient(baseAgentUri, cert, validator);
        }

        private static LocalSecurityClient CreateStandardClient(Uri baseUri, X509Certificate2 cert, X509CertificateValidator validator)
        {
            var validateClientUri = false;
            return ClientBaseFactory.CreateClient<LocalSecurityClient, ILocalSecurity>(new Uri(baseUri, "LocalSecurity2.svc"), cert, validateClientUri, validator, null, null, false);
        }

        private static LocalSecurityClient CreateRelayClient(Uri baseUri, X509Certificate2 cert, X509CertificateValidator validator)
        {
            // The relay path is built from a GUID derived from a fixed string plus the contract's
            // type name, in the form "{ns}:ILocalSecurity/".
            var ns = GuidGenerator.Create(GuidGenerator.DnsNamespace, "http://schemas.vendor.example/agent/services/");
            var baseRelayUri = new Uri(baseUri, $"{ns}:{typeof(ILocalSecurity).Name}/");
            var client = ClientBaseFactory.CreateRelayClient<LocalSecurityClient, ILocalSecurity>(baseRelayUri, cert, validator);
            // Custom validation mode makes the AmsServerCertValidator decide on the server
            // certificate, and revocation is not checked. The agent certificate serves both as the
            // client credential and as the default service certificate.
            client.ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.Custom;
            client.ClientCredentials.ServiceCertificate.Authentication.RevocationMode = X509RevocationMode.NoCheck;
            client.ClientCredentials.ServiceCertificate.Authentication.CustomCertificateValidator = validator;
            client.ClientCredentials.ClientCertificate.Certificate = cert;
            client.ClientCredentials.ServiceCertificate.DefaultCertificate = cert;
            return client;
        }

        /// <summary>
        /// These constructors take their settings from configuration or from the caller;
        /// CreateClient is the path the factory uses.
        /// </summary>
        public LocalSecurityClient()
        {
        }

        public LocalSecurityClient(string endpointConfigurationName)
            : base(endpointConfigurationName)
        {
        }

        public LocalSecurityClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public LocalSecurityClient(string endpointConfigurationName, EndpointAddress remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public LocalSecurityClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        [Obsolete("Use RequestPasswordChangeAuthority2 instead")]
        public Guid RequestPasswordChangeAuthority(Guid agentId, int userRid, string userPassword)
        {
            // Kept for the older contract; the newer method also carries the encryption provider
            // id for the encrypted password.
            return Channel.RequestPasswordChangeAuthority(agentId, userRid, userPassword);
        }

        public Guid RequestPasswordChangeAuthority2(Guid agentId, int userRid, string userPassword, Guid encryptionProviderId)
        {
            // Called by RandomizePasswordCommandHandler when a change authority is required, with
            // the password already encrypted.
            return Channel.RequestPasswordChangeAuthority2(agentId, userRid, userPassword, encryptionProviderId);
        }

        public string RequestPassword(Guid agentId, Guid userId)
        {
            return Channel.RequestPassword(agentId, userId);
        }

        /// <summary>
        /// Accepts a server certificate only if it passes X509CertificateValidator.ChainTrust; a
        /// failed validation surfaces as an exception from that call.
        /// </summary>
        private class AmsServerCertValidator : X509CertificateValidator
        {
            public override void Validate(X509Certificate2 certificate)
            {
                ChainTrust.Validate(certificate);
            }
        }
    }
}
