/*
 * Endpoint behaviour that wires the sessionless duplex message inspectors into WCF: a client
 * inspector goes on the client runtime and a dispatch inspector on the service's dispatch runtime.
 * ClientBaseFactory puts it first on a proxy's endpoint, with ClientListenUri set, when a listen
 * address is given.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Elderen.ServiceModel.Dispatcher;

namespace Elderen.ServiceModel
{
    public class DuplexSessionlessEndpointBehaviour : IEndpointBehavior
    {
        private Uri _clientListenUri;
        private IDuplexContextChannel _duplexContextChannel;

        public Uri ClientListenUri
        {
            get { return _clientListenUri; }
            set { _clientListenUri = value; }
        }

        public IDuplexContextChannel DuplexContextChannel
        {
            get { return _duplexContextChannel; }
            set { _duplexContextChannel = value; }
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // A set DuplexContextChannel takes precedence over ClientListenUri, which takes
            // precedence over the parameterless constructor. Either property must be set before
            // the client runtime is built to take effect.
            var inspector = _duplexContextChannel == null
                ? ClientListenUri == null
                    ? new DuplexSessionlessClientMessageInspector()
                    : new DuplexSessionlessClientMessageInspector(ClientListenUri)
                : new DuplexSessionlessClientMessageInspector(_duplexContextChannel);

            clientRuntime.MessageInspectors.Add(inspector);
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
