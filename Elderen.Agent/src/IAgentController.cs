using System.Collections.Generic;

namespace Elderen.Agent
{
    /// <summary>
    /// What the host offers its agents: the policies that apply to this agent, and notice when
    /// they change.
    /// </summary>
    public interface IAgentController
    {
        event ApplicablePoliciesChangedEventHandler ApplicablePoliciesChanged;

        /// <summary>
        /// The inner contracts of the applicable policies that are of type T.
        /// </summary>
        IEnumerable<T> GetApplicablePoliciesOfType<T>();
    }
}
