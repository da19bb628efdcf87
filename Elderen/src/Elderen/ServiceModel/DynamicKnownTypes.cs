/*
 * Extends the known-type lists of a contract's operations, on both the client and the service. The
 * endpoint behavior puts one DynamicKnownTypesOperationBehavior at the front of every operation's
 * behavior collection and one FormatterProxyOperationBehavior at its end. Each operation behavior
 * first looks for a contract method with the operation's name and takes the types KnownTypeBuilder
 * reports for it. When no such method is found, it walks the operation's message descriptions
 * through SerializationFactory instead. Types are only added to OperationDescription.KnownTypes,
 * never removed, and each is added at most once.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using Elderen.Serialization;
using System.Reflection;

namespace Elderen.ServiceModel
{
    /// <summary>
    /// Obsolete, do not use
    /// <remarks>The new .Net Core Web Service needs to specify the service class, the EndpointBehavior no longer takes place</remarks>
    /// </summary>
    [Obsolete]
    public class DynamicKnownTypesEndpointBehavior : Attribute, IEndpointBehavior
    {
        #region IEndpointBehavior Members

        void IEndpointBehavior.AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        void IEndpointBehavior.ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // A single instance of each behavior is shared by every operation of the endpoint
            // rather than created per operation.
            DynamicKnownTypesOperationBehavior dynamicKnownTypesBehavior = new DynamicKnownTypesOperationBehavior();
            FormatterProxyOperationBehavior formatterProxyBehavior = new FormatterProxyOperationBehavior();
            foreach (OperationDescription operationDescription in endpoint.Contract.Operations)
            {
                operationDescription.Behaviors.Insert(0, dynamicKnownTypesBehavior);
                operationDescription.Behaviors.Add(formatterProxyBehavior);
            }
        }

        void IEndpointBehavior.ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            DynamicKnownTypesOperationBehavior dynamicKnownTypesBehavior = new DynamicKnownTypesOperationBehavior();
            FormatterProxyOperationBehavior formatterProxyBehavior = new FormatterProxyOperationBehavior();
            foreach (OperationDescription operationDescription in endpoint.Contract.Operations)
            {
                // The dispatch side skips an operation that already carries a behavior of that
                // type, for example one applied as an attribute on the contract method. The
                // behavior collection is keyed by type and holds only one entry per type.
                if (!operationDescription.Behaviors.Contains(typeof(DynamicKnownTypesOperationBehavior))) operationDescription.Behaviors.Insert(0, dynamicKnownTypesBehavior);
                if (!operationDescription.Behaviors.Contains(typeof(FormatterProxyOperationBehavior))) operationDescription.Behaviors.Add(formatterProxyBehavior);
            }
        }

        void IEndpointBehavior.Validate(ServiceEndpoint endpoint)
        {
        }
        #endregion
    }

    /// <summary>
    /// Obsolete, do not use
    /// <remarks>The new .Net Core Web Service needs to specify the service class, the EndpointBehavior no longer takes place</remarks>
    /// </summary>
    [Obsolete]
    public class DynamicKnownTypesOperationBehavior : Attribute, IOperationBehavior
    {
        #region IOperationBehavior Members

        void IOperationBehavior.AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        void IOperationBehavior.ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
            if (clientOperation.Formatter != null)
            {
                clientOperation.Formatter = null;
            }

            List<Type> knownTypes = new List<Type>();
            // Type.GetMethod finds the method by operation name. It yields null when the operation
            // name differs from the method name, as with an explicitly set operation name, and
            // that sends control to the message-based fallback below.
            MethodInfo method = operationDescription.DeclaringContract.ContractType.GetMethod(operationDescription.Name);
            if (method != null)
            {
                KnownTypeBuilder builder = KnownTypeBuilder.GetKnownTypeBuilder(method);
                foreach (Type type in builder.KnownTypes)
                {
                    if (!operationDescription.KnownTypes.Contains(type))
                    {
                        operationDescription.KnownTypes.Add(type);
                    }
                }
            }
            else
            {
                // In the fallback, output messages contribute the known types of their return
                // value type, and every other message contributes those of each body part's type.
                // A failure while handling one message is swallowed, so the remaining messages are
                // still processed, and types gathered for that message before the failure stay in
                // the list.
                foreach (MessageDescription description in operationDescription.Messages)
                {
                    try
                    {
                        if (description.Direction == MessageDirection.Output)
                        {
                            List<Type> knownOperationTypes = SerializationFactory.GetKnownTypes(description.Body.ReturnValue.Type, true);
                            knownTypes.AddRange(knownOperationTypes);
                        }
                        else
                        {
                            foreach (MessagePartDescription bodyPart in description.Body.Parts)
                            {
                                List<Type> knownOperationTypes = SerializationFactory.GetKnownTypes(bodyPart.Type, true);
                                knownTypes.AddRange(knownOperationTypes);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // The gathered list can hold the same type more than once, for example when two body
            // parts share a type; the Contains check adds each type only once.
            foreach (var knownType in knownTypes)
            {
                if (!operationDescription.KnownTypes.Contains(knownType))
                {
                    operationDescription.KnownTypes.Add(knownType);
                }
            }
        }

        void IOperationBehavior.ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            // This is the same method lookup as on the client. The fallback below differs in that
            // it looks only at output messages, so request parameter types contribute nothing on
            // the dispatch side.
            MethodInfo method = operationDescription.DeclaringContract.ContractType.GetMethod(operationDescription.Name);
            if (method != null)
            {
                KnownTypeBuilder builder = KnownTypeBuilder.GetKnownTypeBuilder(method);
                foreach (Type type in builder.KnownTypes)
                {
                    if (!operationDescription.KnownTypes.Contains(type))
                    {
                        operationDescription.KnownTypes.Add(type);
                    }
                }
            }
            else
            {
                List<Type> knownTypes = new List<Type>();
                foreach (MessageDescription description in operationDescription.Messages)
                {
                    try
                    {
                        if (description.Direction == MessageDirection.Output)
                        {
                            // When SerializationFactory reports the return type as a collection,
                            // its known types are taken only if an element type can be resolved;
                            // otherwise the message adds nothing. Non-collection results use the
                            // message's body parts instead of the return value.
                            if (SerializationFactory.IsCollectionType(description.Body.ReturnValue.Type))
                            {
                                if (SerializationFactory.GetCollectionElementType(description.Body.ReturnValue.Type) != null)
                                {
                                    List<Type> knownOperationTypes = SerializationFactory.GetKnownTypes(description.Body.ReturnValue.Type, true);
                                    knownTypes.AddRange(knownOperationTypes);
                                }
                            }
                            else
                            {
                                foreach (MessagePartDescription bodyPart in description.Body.Parts)
                                {
                                    List<Type> knownOperationTypes = SerializationFactory.GetKnownTypes(bodyPart.Type, true);
                                    knownTypes.AddRange(knownOperationTypes);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Merging happens only inside the fallback branch; the method-based branch above
                // already deduplicates as it adds.
                foreach (var knownType in knownTypes)
                {
                    if (!operationDescription.KnownTypes.Contains(knownType))
                    {
                        operationDescription.KnownTypes.Add(knownType);
                    }
                }
            }
        }

        void IOperationBehavior.Validate(OperationDescription operationDescription)
        {
        }
        #endregion
    }

}
