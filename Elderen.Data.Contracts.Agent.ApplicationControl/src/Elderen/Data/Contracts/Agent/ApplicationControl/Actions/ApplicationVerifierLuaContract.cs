/*
 * Adds no data and no XML of its own. Its data contract and legacy XML are whatever
 * ApplicationActionContract produces, under this type's own Guid.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

using Elderen.Data.Contracts;
using Elderen.Data.Contracts.Agent;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Serialization;
using Elderen.Utils;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [Guid("9742e4b9-9626-4f5d-a923-32c912bbbe6f")]
    [DataContract(Namespace=DataContractConstants.Namespaces.ApplicationControl.Actions)]
    public class ApplicationVerifierLuaContract : ApplicationActionContract
    {
        public ApplicationVerifierLuaContract():base()
        {
        }

    }
}
