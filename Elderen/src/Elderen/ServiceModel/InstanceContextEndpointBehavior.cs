/*
 * Registers, on the service side only, an InstanceContextInitializer<T> with the endpoint's
 * dispatch runtime, so every InstanceContext it creates receives a new T in its Extensions
 * collection. The client, binding-parameter and validation hooks do nothing.
 */
using System.ServiceModel.Description;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using Elderen.ServiceModel.Dispatcher;

namespace Elderen.ServiceModel
{
    public class InstanceContextEndpointBehavior<T> : IEndpointBehavior
         where T : class, IExtension<InstanceContext>, new()
    {

        #region IEndpointBehavior Members

        public void AddBindingParameters(ServiceEndpoint serviceEndpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint serviceEndpoint, EndpointDispatcher endpointDispatcher)
        {
            // One initializer is added per dispatcher. It calls new T() for each context, so
            // contexts never share an extension instance.
            InstanceContextInitializer<T> contextInitializer = new InstanceContextInitializer<T>();
            endpointDispatcher.DispatchRuntime.InstanceContextInitializers.Add(contextInitializer);
        }

        public void ApplyClientBehavior(ServiceEndpoint serviceEndpoint, ClientRuntime behavior)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        #endregion
    }
}
