/*
 * A WCF contract behavior that walks every operation of the contract. It adds the known types
 * KnownTypeBuilder reports for the operation's method to that operation's KnownTypes. It runs on
 * both client and dispatch application, so both ends build the same list. Types already present
 * are skipped, so applying it again adds nothing.
 */
using System;
using System.Reflection;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Elderen.Serialization;

namespace Elderen.ServiceModel
{
    /// <summary>
    /// Adds the known and dynamic known types of each contract method (see KnownTypeBuilder) to
    /// its operation, before the operation behaviors build their serializers.
    /// </summary>
    public class DynamicKnownTypesContractBehavior : IContractBehavior
    {
        void IContractBehavior.AddBindingParameters(ContractDescription contractDescription, ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        void IContractBehavior.ApplyClientBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            AddKnownTypes(contractDescription);
        }

        void IContractBehavior.ApplyDispatchBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint, DispatchRuntime dispatchRuntime)
        {
            AddKnownTypes(contractDescription);
        }

        void IContractBehavior.Validate(ContractDescription contractDescription, ServiceEndpoint endpoint)
        {
        }

        private static void AddKnownTypes(ContractDescription contractDescription)
        {
            foreach (OperationDescription operationDescription in contractDescription.Operations)
            {
                // Takes the first of the sync, task and begin methods that is set.
                MethodInfo method = operationDescription.SyncMethod ?? operationDescription.TaskMethod ?? operationDescription.BeginMethod;
                // An operation with none of the three is skipped and gets no dynamic types.
                if (method == null)
                    continue;
                foreach (Type type in KnownTypeBuilder.GetKnownTypeBuilder(method).KnownTypes)
                {
                    // This check keeps each type once, even when the operation's attributes
                    // already listed it or the behavior runs on the same description twice.
                    if (!operationDescription.KnownTypes.Contains(type))
                        operationDescription.KnownTypes.Add(type);
                }
            }
        }
    }
}
