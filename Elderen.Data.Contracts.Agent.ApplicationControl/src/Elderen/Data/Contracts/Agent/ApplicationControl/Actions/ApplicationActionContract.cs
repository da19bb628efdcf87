/*
 * Adds no members to ApplicationActionBaseContract. It gives the shared action base its own Guid
 * and the ApplicationActions data contract namespace, which differs from the Actions namespace its
 * subclasses use.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

using Elderen.Data.Contracts.Agent;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [Guid("b0406beb-c0ef-4daf-9aa0-879ef4140f57")]
    [DataContract(Namespace=DataContractConstants.Namespaces.ApplicationControl.ApplicationActions)]
    public class ApplicationActionContract : ApplicationActionBaseContract
    {
        public ApplicationActionContract():base()
        {
        }
    }
}
