/*
 * Builds WCF client proxies of a caller-chosen ClientBase type, picking and configuring a binding,
 * an endpoint address and credentials from one shared settings object. The plain CreateClient
 * overloads all pass through to the overload taking a binding name, credential type and both size
 * limits, which builds a BasicHttpBinding or a WSHttpBinding through the Create…Binding helpers.
 * The certificate overload and CreateRelayClient build message-security bindings and put the
 * certificate on the proxy's credentials. Every proxy-building method first calls
 * EnsureTls12Enabled, constructs T through its (Binding, EndpointAddress) constructor and then
 * attaches contract or endpoint behaviours. Timeouts and size floors are read from ClientSettings
 * at the time of the call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IdentityModel.Selectors;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;

using Elderen.Diagnostics;
using Elderen.ServiceModel.Extensions;
using Elderen.ServiceModel.Security;
using Elderen.ServiceModel.Dispatcher;

namespace Elderen.ServiceModel
{
    public class ClientBaseFactory
    {
        /// <summary>
        /// Shared by every factory method in the process; all bindings read their timeouts and size
        /// limits from this one instance when they are built.
        /// </summary>
        private static ServiceClientSettings _clientSettings = new ServiceClientSettings();

        public static ServiceClientSettings ClientSettings
        {
            get { return _clientSettings; }
            // Replacing the settings affects only bindings built afterwards, because the helpers
            // copy the numbers into each new binding.
            set { _clientSettings = value; }
        }

        /// <summary>
        /// Ensures that TLS 1.2 is enabled for the current process.
        /// </summary>
        public static void EnsureTls12Enabled()
        {
            try
            {
                var protocol = ServicePointManager.SecurityProtocol;
                // SystemDefault is left alone so the operating system keeps choosing. Any other
                // set that lacks Tls12 is replaced by Tls12 alone, so Ssl3|Tls becomes just Tls12,
                // not Ssl3|Tls|Tls12. A set that already includes Tls12 is kept as it is.
                if (protocol != SecurityProtocolType.SystemDefault &&
                    !protocol.HasFlag(SecurityProtocolType.Tls12))
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged as warnings and swallowed, so client creation carries on
                // with whatever protocol set is in place.
                Logger.Exception(ex, TraceEventType.Warning, "Failed to configure TLS Security.");
            }
        }

        public static T CreateClient<T, TChannel>(Uri serviceUri)
            where T : ClientBase<TChannel>, new()
            where TChannel : class
        {
            // Shortest form: no known-type behaviour, and a BasicHttpBinding with Windows
            // credentials and the shared size limits.
            return CreateClient<T, TChannel>(serviceUri, false, false);
        }

        public static T CreateClient<T, TChannel>(Uri serviceUri, bool AddKnownTypeBehaviors, bool soap12Binding = false)
            where T : ClientBase<TChannel>, new()
            where TChannel : class
        {
            // Passes the settings' own limits, so the helper's larger-of rule leaves the binding
            // at exactly the settings' values.
            return CreateClient<T, TChannel>(serviceUri, "BasicHttpBinding", HttpClientCredentialType.Windows,
                ClientSettings.MaxBufferSize, ClientSettings.MaxReceivedMessageSize,
                AddKnownTypeBehaviors, soap12Binding);
        }

        public static T CreateClient<T, TChannel>(Uri serviceUri, HttpClientCredentialType credType,
            bool addKnownTypeBehaviors, bool soap12Binding = false)
            where T : ClientBase<TChannel>, new()
            where TChannel : class
        {
            return CreateClient<T, TChannel>(serviceUri, "BasicHttpBinding", credType,
                ClientSettings.MaxBufferSize, ClientSettings.MaxReceivedMessageSize,
                addKnownTypeBehaviors, soap12Binding);
        }

        public static T CreateClient<T, TChannel>(Uri serviceUri,
            bool AddKnownTypeBehaviors, int MaxBufferSize, bool soap12Binding = false)
            where T : ClientBase<TChannel>, new()
            where TChannel : class
        {
            // The single MaxBufferSize value is used as both the buffer size and the received
            // message size. In the helper, any value below the matching setting is raised to that
            // setting.
            return CreateClient<T, TChannel>(serviceUri, "BasicHttpBinding", 
                HttpClientCredentialType.Windows, MaxBufferSize, MaxBufferSize, AddKnownTypeBehaviors, soap12Binding);
        }

        public static T CreateClient<T, TChannel>(Uri serviceUri, string BindingName, int MaxBufferSize, 
            bool AddKnownTypeBehaviors, bool soap12Binding = false)
            where T : ClientBase<TChannel>, new()
            where TChannel : class
        {
            // Same as the previous overload, except that the caller supplies the binding name,
            // which only becomes the binding's Name.
            return CreateClient<T, TChannel>(serviceUri, BindingName, HttpClientCredentialType.Windows, 
                MaxBufferSize, MaxBufferSize, AddKnownTypeBehaviors, soap12Binding);
        }

        private static void AddBehavior(KeyedByTypeCollection<IContractBehavior> behaviors, IContractBehavior behavior)
        {
            // KeyedByTypeCollection holds one instance per type and throws on a duplicate key, so
            // an existing behaviour of the same type is kept and the new one is dropped.
            if (!behaviors.Contains(behavior.GetType()))
            {
                behaviors.Add(behavior);
            }
        }

        /// <summary>
        /// Builds a certificate-authenticated client. With useHttpBinding it uses a
        /// BasicHttpBinding with transport certificate credentials; by default it uses a custom
        /// binding derived from the WSHttpContextBinding with certificate message credentials.
        /// </summary>
        public static T CreateClient<T, TChannel>(Uri uriService, X509Certificate2 cert, bool useHttpBinding = false, 
            X509CertificateValidator validator = null, TimeSpan? clockSkew = null, Uri listenUri = null, 
            bool addKnownTypeBehaviors = false)
            where T : ClientBase<TChannel>, new()
            where TChannel : class
        {
            EnsureTls12Enabled();
            var ep = new EndpointAddress(uriService);
            Binding binding;
            if (useHttpBinding)
            {
                binding = CreateBasicHttpBinding(uriService, "BasicHttpBinding",
                    HttpClientCredentialType.Certificate, ClientSettings.MaxBufferSize, ClientSettings.MaxReceivedMessageSize);
            }
            else
            {
                binding = CreateWSHttpContextBinding();
                // CreateBindingElements returns a new element collection, so the clock skew set on
                // it takes effect only once those elements are wrapped in the CustomBinding below.
                var bindingElements = binding.CreateBindingElements();
                if (clockSkew.HasValue) { bindingElements.SetBindingClockSkew(clockSkew); }
                binding = new CustomBinding(bindingElements);
            }
            // T needs a public constructor taking (Binding, EndpointAddress). The new() constraint
            // does not guarantee one, and Activator throws MissingMethodException if it is absent.
            var proxy = Activator.CreateInstance(typeof(T), new object[] { binding, ep }) as T;
            if (proxy != null)
            {
                AddBehavior(proxy.Endpoint.Contract.Behaviors, new DynamicKnownTypesContractBehavior());
                if (listenUri != null)
                {
                    // Inserted at index 0 so it runs ahead of the endpoint behaviours already in
                    // the collection.
                    proxy.Endpoint.Behaviors.Insert(0, new DuplexSessionlessEndpointBehaviour { ClientListenUri = listenUri });
                }
                if (validator != null)
                {
                    // A custom validator takes over checking of the service certificate, and
                    // revocation checking is switched off alongside it. Without a validator, the
                    // default service-certificate settings stay.
                    proxy.ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode =
                        X509CertificateValidationMode.Custom;
                    proxy.ClientCredentials.ServiceCertificate.Authentication.RevocationMode =
                        X509RevocationMode.NoCheck;
                    proxy.ClientCredentials.ServiceCertificate.Authentication.CustomCertificateValidator = validator;
                }
                // The same certificate serves as the client's own credential and as the default
                // certificate expected from the service.
                proxy.ClientCredentials.ClientCertificate.Certificate = cert;
                proxy.ClientCredentials.ServiceCertificate.DefaultCertificate = cert;
            }

            return proxy;
        }

        /// <summary>
        /// Relay variant: a WS2007HttpBinding with transport security, certificate message
        /// credentials and no reliable session. It has no clock-skew or CustomBinding step.
        /// </summary>
        public static T CreateRelayClient<T, TChannel>(Uri uriService, X509Certificate2 cert,
            X509CertificateValidator validator = null)
            where T : ClientBase<TChannel>, new()
            where TChannel : class
        {
            EnsureTls12Enabled();
            var ep = new EndpointAddress(uriService);
            var binding = new WS2007HttpBinding(SecurityMode.TransportWithMessageCredential, false)
            {
                OpenTimeout = TimeSpan.FromSeconds(ClientSettings.OpenTimeoutSeconds),
                ReceiveTimeout = TimeSpan.FromSeconds(ClientSettings.ReceiveTimeoutSeconds),
                SendTimeout = TimeSpan.FromSeconds(ClientSettings.SendTimeoutSeconds)
            };
            // Both limits come straight from the settings; the caller cannot override them here.
            binding.MaxReceivedMessageSize = ClientSettings.MaxReceivedMessageSize;
            binding.ReaderQuotas.MaxStringContentLength = ClientSettings.MaxReceivedMessageSize;
            binding.Security.Message.ClientCredentialType = MessageCredentialType.Certificate;
            // The transport carries no client credential; the client is authenticated by the
            // certificate in the message.
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;

            var proxy = Activator.CreateInstance(typeof(T), new object[] { binding, ep }) as T;

            if (proxy != null)
            {
                AddBehavior(proxy.Endpoint.Contract.Behaviors, new DynamicKnownTypesContractBehavior());
                if (validator != null)
                {
                    proxy.ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode =
                        X509CertificateValidationMode.Custom;
                    proxy.ClientCredentials.ServiceCertificate.Authentication.RevocationMode =
                        X509RevocationMode.NoCheck;
                    proxy.ClientCredentials.ServiceCertificate.Authentication.CustomCertificateValidator = validator;
                }
                proxy.ClientCredentials.ClientCertificate.Certificate = cert;
                proxy.ClientCredentials.ServiceCertificate.DefaultCertificate = cert;
            }

            return proxy;
        }

        /// <summary>
        /// Core of the plain overloads. soap12Binding selects a WSHttpBinding, otherwise a
        /// BasicHttpBinding; the cast on the second branch gives the conditional a common Binding
        /// type.
        /// </summary>
        public static T CreateClient<T, TChannel>(Uri uriService, string bindingName, HttpClientCredentialType credType,
            int maxBufferSize, int maxReceivedMessageSize, bool addKnownTypeBehaviors = true, bool soap12Binding = false)
            where T : ClientBase<TChannel>, new()
            where TChannel : class
        {
            EnsureTls12Enabled();
            var ep = new EndpointAddress(uriService);
            var binding = soap12Binding
                          ? CreateWSHttpBinding(uriService, bindingName, credType, maxBufferSize, maxReceivedMessageSize)
                          : (Binding) CreateBasicHttpBinding(uriService, bindingName, credType, maxBufferSize, maxReceivedMessageSize);

            var proxy = Activator.CreateInstance(typeof(T), new object[] { binding, ep }) as T;

            if (proxy != null)
            {
                // This defaults to true here, while the shorter overloads pass false unless the
                // caller asks for it.
                if (addKnownTypeBehaviors)
                {
                    AddBehavior(proxy.Endpoint.Contract.Behaviors, new DynamicKnownTypesContractBehavior());
                }
            }

            return proxy;
        }

        public static WSHttpBinding CreateWSHttpBinding(Uri uriService, string bindingName, 
            HttpClientCredentialType credType, int maxBufferSize, int maxReceivedMessageSize)
        {
            var binding = new WSHttpBinding
            {
                Name = bindingName,
                OpenTimeout = TimeSpan.FromSeconds(ClientSettings.OpenTimeoutSeconds),
                ReceiveTimeout = TimeSpan.FromSeconds(ClientSettings.ReceiveTimeoutSeconds),
                SendTimeout = TimeSpan.FromSeconds(ClientSettings.SendTimeoutSeconds),
                UseDefaultWebProxy = true
            };
            binding.Security.Transport.ClientCredentialType = credType;
            // The security mode follows the URI scheme: https gets transport security, any other
            // scheme gets message security. Uri.Scheme is always lower-case, so the comparison
            // matches whatever casing the address was written in.
            if (uriService.Scheme.Equals(Uri.UriSchemeHttps))
            {
                binding.Security.Mode = SecurityMode.Transport;
            }
            else
            {
                binding.Security.Mode = SecurityMode.Message;
            }
            // The caller's limit wins only when it exceeds the setting. For example, 2000000
            // against a setting of 1048576 yields 2000000, while 65536 yields 1048576.
            if (maxReceivedMessageSize > ClientSettings.MaxReceivedMessageSize)
            {
                binding.MaxReceivedMessageSize = maxReceivedMessageSize;
            }
            else
            {
                binding.MaxReceivedMessageSize = ClientSettings.MaxReceivedMessageSize;
            }
            // The string-content quota follows the same rule, so a message of the allowed size is
            // not rejected over one long string.
            if (maxReceivedMessageSize > ClientSettings.MaxReceivedMessageSize)
            {
                binding.ReaderQuotas.MaxStringContentLength = maxReceivedMessageSize;
            }
            else
            {
                binding.ReaderQuotas.MaxStringContentLength = ClientSettings.MaxReceivedMessageSize;
            }
            binding.AllowCookies = true;
            return binding;
        }

        /// <summary>
        /// Binding for the certificate CreateClient path: transport security with certificate
        /// message credentials, cookies off, and sizes taken only from the settings.
        /// </summary>
        public static WSHttpContextBinding CreateWSHttpContextBinding()
        {
            var binding = new WSHttpContextBinding(SecurityMode.TransportWithMessageCredential);
            binding.AllowCookies = false;
            binding.OpenTimeout = TimeSpan.FromSeconds(ClientSettings.OpenTimeoutSeconds);
            binding.ReceiveTimeout = TimeSpan.FromSeconds(ClientSettings.ReceiveTimeoutSeconds);
            binding.SendTimeout = TimeSpan.FromSeconds(ClientSettings.SendTimeoutSeconds);
            binding.MaxReceivedMessageSize = ClientSettings.MaxReceivedMessageSize;
            binding.Security.Message.ClientCredentialType = MessageCredentialType.Certificate;
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            binding.ReaderQuotas.MaxStringContentLength = ClientSettings.MaxReceivedMessageSize;
            // With no security context established, each message carries its own certificate-based
            // security instead of a negotiated session token.
            binding.Security.Message.EstablishSecurityContext = false;
            return binding;
        }

        /// <summary>
        /// Same scheme and size rules as CreateWSHttpBinding, applied to a WS2007HttpBinding, with
        /// cookies enabled.
        /// </summary>
        public static WS2007HttpBinding CreateWS2007HttpBinding(Uri uriService, string bindingName, 
            HttpClientCredentialType credType, int maxBufferSize, int maxReceivedMessageSize)
        {
            var binding = new WS2007HttpBinding
            {
                Name = bindingName,
                OpenTimeout = TimeSpan.FromSeconds(ClientSettings.OpenTimeoutSeconds),
                ReceiveTimeout = TimeSpan.FromSeconds(ClientSettings.ReceiveTimeoutSeconds),
                SendTimeout = TimeSpan.FromSeconds(ClientSettings.SendTimeoutSeconds),
                UseDefaultWebProxy = true,
                AllowCookies = true
            };
            binding.Security.Transport.ClientCredentialType = credType;
            if (uriService.Scheme.Equals(Uri.UriSchemeHttps))
            {
                binding.Security.Mode = SecurityMode.Transport;
            }
            else
            {
                binding.Security.Mode = SecurityMode.Message;
            }
            if (maxReceivedMessageSize > ClientSettings.MaxReceivedMessageSize)
            {
                binding.MaxReceivedMessageSize = maxReceivedMessageSize;
            }
            else
            {
                binding.MaxReceivedMessageSize = ClientSettings.MaxReceivedMessageSize;
            }
            if (maxReceivedMessageSize > ClientSettings.MaxReceivedMessageSize)
            {
                binding.ReaderQuotas.MaxStringContentLength = maxReceivedMessageSize;
            }
            else
            {
                binding.ReaderQuotas.MaxStringContentLength = ClientSettings.MaxReceivedMessageSize;
            }
            return binding;
        }

        public static BasicHttpBinding CreateBasicHttpBinding(Uri uriService, string bindingName,
            HttpClientCredentialType credType, int maxBufferSize, int maxReceivedMessageSize)
        {
            var binding = new BasicHttpBinding
            {
                Name = bindingName,
                OpenTimeout = TimeSpan.FromSeconds(ClientSettings.OpenTimeoutSeconds),
                ReceiveTimeout = TimeSpan.FromSeconds(ClientSettings.ReceiveTimeoutSeconds),
                SendTimeout = TimeSpan.FromSeconds(ClientSettings.SendTimeoutSeconds),
                AllowCookies = true,
                UseDefaultWebProxy = true
            };
            binding.Security.Transport.ClientCredentialType = credType;
            // https gets transport security; other schemes get TransportCredentialOnly, which
            // authenticates with credType over plain HTTP.
            if (uriService.Scheme.Equals(Uri.UriSchemeHttps))
            {
                binding.Security.Mode = BasicHttpSecurityMode.Transport;
            }
            else
            {
                binding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
            }
            // Each limit is the larger of the argument and the setting. For example, a
            // maxBufferSize of 65536 with a MaxBufferSize setting of 524288 gives 524288. In
            // buffered transfer mode WCF requires the buffer size and the received message size to
            // match when the channel is built.
            if (maxBufferSize > ClientSettings.MaxBufferSize)
            {
                binding.MaxBufferSize = maxBufferSize;
            }
            else
            {
                binding.MaxBufferSize = ClientSettings.MaxBufferSize;
            }
            if (maxReceivedMessageSize > ClientSettings.MaxReceivedMessageSize)
            {
                binding.MaxReceivedMessageSize = maxReceivedMessageSize;
            }
            else
            {
                binding.MaxReceivedMessageSize = ClientSettings.MaxReceivedMessageSize;
            }
            if (maxReceivedMessageSize > ClientSettings.MaxReceivedMessageSize)
            {
                binding.ReaderQuotas.MaxStringContentLength = maxReceivedMessageSize;
            }
            else
            {
                binding.ReaderQuotas.MaxStringContentLength = ClientSettings.MaxReceivedMessageSize;
            }
            return binding;
        }
    }
}
