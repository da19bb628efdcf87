/*
 * Contract for a named component that applies an application control configuration policy
 * contract.
 */
using Elderen.Data.Contracts.Agent.ApplicationControl.Policies;

namespace Elderen.Agent.ApplicationControl.Configurators 
{
    public interface IConfigurator
    {
        string Name { get; }
        void Configure(ApplicationControlConfigPolicyContract configPolicyContract);
    }
}
