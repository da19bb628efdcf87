/*
 * MEF-exported factory that returns a new LocalSecurityAgentClass, typed as ILocalSecurityAgent,
 * on every Create call.
 */
using System.ComponentModel.Composition;

using Elderen.Agent.LocalSecurity.Interop;

namespace Elderen.Agent.LocalSecurity
{
    [Export(typeof(ILocalSecurityAgentFactory))]
    public sealed class LocalSecurityAgentFactory : ILocalSecurityAgentFactory
    {
        public ILocalSecurityAgent Create()
        {
            return (new LocalSecurityAgentClass());
        }
    }
}
