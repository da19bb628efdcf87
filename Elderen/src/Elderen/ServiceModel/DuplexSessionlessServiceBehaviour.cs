/*
 * Service behaviour, usable as an attribute, that converts each service endpoint to sessionless
 * duplex. During validation it rebuilds every endpoint's binding as a custom stack. That stack
 * holds optional mutual-certificate security, a composite duplex callback element, a one-way
 * element, SOAP 1.2 text encoding and the original HTTP transport. It also adds a private endpoint
 * behaviour that installs the dispatch inspector. CreateBinding takes a client flag that
 * additionally attaches a server identity verifier.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Security;
using Elderen.ServiceModel.Dispatcher;
using Elderen.ServiceModel.Security;

namespace Elderen.ServiceModel
{
    /// <summary>
    /// Sessionless duplex behaviour.
    /// </summary>
    public class DuplexSessionlessServiceBehaviour : System.Attribute, IServiceBehavior
    {
        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase,
            Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            var baseAddresses = new HashSet<Uri>(serviceHostBase.BaseAddresses);
            foreach (var endpoint in serviceDescription.Endpoints)
            {
                // Validate runs before the host builds its listeners and applies endpoint
                // behaviours, so the replacement binding and the behaviour added here are still
                // picked up.
                endpoint.Binding = CreateBinding(endpoint.Binding, false, endpoint.ListenUri);
                endpoint.Behaviors.Add(new DispatchMessageInspectorBehaviour());
                baseAddresses.Remove(endpoint.ListenUri);
            }
        }

        [Obsolete("Duplex bindings should be contracted explicitly with required Elements")]
        internal static CustomBinding CreateBinding(Binding currentBinding, bool isClient, Uri listenUri = null)
        {
            var bindingElements = currentBinding.CreateBindingElements();
            // First throws InvalidOperationException when the binding has no HTTP transport, so
            // only HTTP-based bindings can be converted. The other three elements are optional.
            var httpElement = (HttpTransportBindingElement)bindingElements.First(t => t is HttpTransportBindingElement);
            var oneWay = bindingElements.FirstOrDefault(t => t is OneWayBindingElement);
            var messageEncoding = (TextMessageEncodingBindingElement)bindingElements.FirstOrDefault(t => t is TextMessageEncodingBindingElement);
            var securityElement = (TransportSecurityBindingElement)bindingElements.FirstOrDefault(t => t is TransportSecurityBindingElement);

            var newBindingCollection = new BindingElementCollection();
            // A transport security element is not carried over; its presence only decides whether
            // a mutual-certificate duplex security element heads the new stack.
            if (securityElement != null)
            {
                var secureConversation =
                    SecurityBindingElement.CreateMutualCertificateDuplexBindingElement(
                        MessageSecurityVersion.WSSecurity11WSTrust13WSSecureConversation13WSSecurityPolicy12);
                if (isClient)
                {
                    // Only client stacks get the ServerIdentityVerifier; Validate passes false.
                    secureConversation.LocalClientSettings.IdentityVerifier = new ServerIdentityVerifier();
                }
                newBindingCollection.Add(secureConversation);
            }
            var callBackElement = new CompositeDuplexBindingElement();
            if (listenUri != null)
            {
                callBackElement.ClientBaseAddress = listenUri;
            }
            // Elements go in the order a custom binding requires: security, composite duplex,
            // one-way, encoding, and the transport last.
            newBindingCollection.Add(callBackElement);
            if (oneWay == null)
            {
                var oneWayBindingElement = new OneWayBindingElement();
                newBindingCollection.Add(oneWayBindingElement);
            }
            else
            {
                newBindingCollection.Add(oneWay);
            }
            if (messageEncoding == null)
            {
                var wsMEBE = new TextMessageEncodingBindingElement();
                wsMEBE.MessageVersion = MessageVersion.Soap12WSAddressing10;
                newBindingCollection.Add(wsMEBE);
            }
            else
            {
                // An existing encoding element is reused, but its message version is forced to
                // SOAP 1.2 with WS-Addressing 1.0, which composite duplex relies on for addressing
                // replies.
                messageEncoding.MessageVersion = MessageVersion.Soap12WSAddressing10;
                newBindingCollection.Add(messageEncoding);
            }

            // An https listen address over an http transport switches to an https transport
            // element copied from the http one, so its settings carry over. In every other case
            // the original transport element is used.
            if (listenUri != null && listenUri.Scheme == Uri.UriSchemeHttps && httpElement.Scheme != Uri.UriSchemeHttps)
            {
                newBindingCollection.Add(CreateFromHttpBindingElement(httpElement));
            }
            else
            {
                newBindingCollection.Add(httpElement);
            }
            return new CustomBinding(newBindingCollection);
        }

        internal static HttpsTransportBindingElement CreateFromHttpBindingElement(HttpTransportBindingElement elementToBeCloned)
        {
            // The copy method is non-public and static, so it is reached by reflection. GetMethod
            // returns null if no such method exists, and the call then throws
            // NullReferenceException.
            return typeof(HttpsTransportBindingElement).GetMethod("CreateFromHttpBindingElement", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { elementToBeCloned }) as HttpsTransportBindingElement;
        }

        /// <summary>
        /// Added to each endpoint by Validate. Only the dispatch hook does work, adding one
        /// DuplexSessionlessDispatchMessageInspector to the endpoint's dispatch runtime.
        /// </summary>
        private class DispatchMessageInspectorBehaviour : IEndpointBehavior
        {
            public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
            {
            }

            public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
            {
            }

            public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
            {
                var inspector = new DuplexSessionlessDispatchMessageInspector();
                endpointDispatcher.DispatchRuntime.MessageInspectors.Add(inspector);
            }

            public void Validate(ServiceEndpoint endpoint)
            {
            }
        }

    }

}
