/*
 * An attribute usable as a WCF operation behavior that installs formatter proxies. On the client
 * side it builds a ClientOperationFormatterProxy from the description and the client operation. On
 * the dispatch side it builds a DispatchOperationFormatterProxy from the dispatch operation.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Elderen.ServiceModel.Dispatcher;

namespace Elderen.ServiceModel
{
    /// <summary>
    /// Puts the formatter proxies in front of the operation's formatters, on the client and the
    /// dispatch side.
    /// </summary>
    public class FormatterProxyOperationBehavior : Attribute, IOperationBehavior
    {
        void IOperationBehavior.AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        void IOperationBehavior.ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
            // The new object is not kept, so any effect comes from the proxy's constructor acting
            // on the operation it receives.
            new ClientOperationFormatterProxy(operationDescription, clientOperation);
        }

        void IOperationBehavior.ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            new DispatchOperationFormatterProxy(dispatchOperation);
        }

        void IOperationBehavior.Validate(OperationDescription operationDescription)
        {
        }
    }
}
