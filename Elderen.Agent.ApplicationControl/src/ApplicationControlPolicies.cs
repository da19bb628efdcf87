/*
 * Exposes a list of client items to COM as the policies collection. Its object indexer is
 * one-based: index 1 returns the first item, and index 0 throws ArgumentOutOfRangeException.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Agent.ApplicationControl
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(Interop.IApplicationControlPolicies))]
    public class ApplicationControlPolicies : List<IClientItem>, Interop.IApplicationControlPolicies
    {
        ~ApplicationControlPolicies()
        {
            Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return base.GetEnumerator();
        }

        public object this[int index]
        {
            get  { return base[index - 1]; }
        }
    }
}
