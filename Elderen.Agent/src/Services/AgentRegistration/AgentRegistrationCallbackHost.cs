using System;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using Elderen.Agent.Management;
using Elderen.Agent.Security.Cryptography;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Diagnostics;
using Elderen.ServiceModel;
using Elderen.ServiceModel.Extensions;
using Zendedex;

namespace Elderen.Agent.Services.AgentRegistration
{
    /// <summary>
    /// Serves IAgentRegistrationCallback at the agent's HTTPS listen port (http.sys, with the agent
    /// certificate bound to the port) while CoreManagementAgent enables the callback listener. The
    /// registration client hands ListenUri to the server as the address of its callbacks.
    /// </summary>
    public static class AgentRegistrationCallbackHost
    {
        public const string ListenPath = "Elderen/Agent/AgentRegistrationCallback";

        private static ServiceHost _host;

        /// <summary>
        /// Where the server calls back; null while no listener runs.
        /// </summary>
        public static Uri ListenUri { get; private set; }

        /// <summary>
        /// A failure (no agent certificate, no http.sys, a binding the runtime lacks) is logged and
        /// leaves the agent without callbacks.
        /// </summary>
        public static void Start(IResolver resolver)
        {
            try
            {
                if (CoreManagementAgent.IsCallbackListenerEnabled())
                {
                    Open(resolver);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to start the callback listener");
                Stop();
            }
        }

        public static void Stop()
        {
            var host = _host;
            _host = null;
            ListenUri = null;
            if (host == null)
            {
                return;
            }
            try
            {
                host.Close();
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to close the callback listener");
                host.Abort();
            }
        }

        private static void Open(IResolver resolver)
        {
            var binding = CreateBinding();
            var port = CoreManagementAgent.AgentIPEndpoint.Port;
            var listenUri = new UriBuilder(Uri.UriSchemeHttps, Dns.GetHostEntry(string.Empty).HostName, port, ListenPath).Uri;

            var certificate = CoreManagementAgent.GetCertificate();
            if (certificate == null)
            {
                Logger.Warning("The callback listener is not started: the agent has no certificate");
                return;
            }
            CoreManagementAgent.EnsureSslConfig(certificate.Thumbprint, port);

            _host = new ServiceHost(new AgentRegistrationCallback(resolver.Resolve<IClientItemsManager>()));
            var endpoint = _host.AddServiceEndpoint(typeof(IAgentRegistrationCallback), binding, listenUri);
            endpoint.Behaviors.Add(new DuplexSessionlessEndpointBehaviour());
            _host.Credentials.ServiceCertificate.Certificate = certificate;
            _host.Credentials.ClientCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.Custom;
            _host.Credentials.ClientCertificate.Authentication.CustomCertificateValidator = new AmsCallbackCertValidator(resolver.Resolve<IAgentCertificateManager>());
            _host.Open();
            ListenUri = listenUri;
            Logger.Info("Callback listener serving at {0}", listenUri);
        }

        /// <summary>
        /// The binding of the registration client (ClientBaseFactory's certificate client), with
        /// the agent's clock skew.
        /// </summary>
        private static Binding CreateBinding()
        {
            var bindingElements = ClientBaseFactory.CreateWSHttpContextBinding().CreateBindingElements();
            bindingElements.SetBindingClockSkew(CoreManagementAgent.GetClockSkew());
            return new CustomBinding(bindingElements);
        }
    }
}
