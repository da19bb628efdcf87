/*
 * Defines a filter with no members or XML of its own. It inherits every data member and its legacy
 * XML writing from DynamicFileFilterContract, so instances differ from the base only by type.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Data.Contracts.Agent.FileInventory.Filters
{
    [DataContract(Namespace = "http://schemas.vendor.example/dc/Agent/FileInventory/Filters/")]
    [Guid("4F9A3365-9876-4ef1-8D33-056B2CC93E9B")]
    public class PrivilegedExecutableFilterContract : DynamicFileFilterContract
    {
        public PrivilegedExecutableFilterContract()
        {

        }
    }
}
