using System;
using System.Collections.Generic;

namespace Elderen.Agent
{
    /// <summary>
    /// Carries every policy that applies after the change, not only the changed ones.
    /// </summary>
    public class ApplicablePoliciesChangedEventArgs : EventArgs
    {
        public IList<ApplicablePolicy> ApplicablePolicies { get; }

        public ApplicablePoliciesChangedEventArgs(IEnumerable<ApplicablePolicy> applicablePolicies)
        {
            ApplicablePolicies = new List<ApplicablePolicy>(applicablePolicies).AsReadOnly();
        }
    }
}
