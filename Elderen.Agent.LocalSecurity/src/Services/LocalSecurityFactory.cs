/*
 * MEF-exported factory that builds a new LocalSecurityClient through CreateClient on every call;
 * the caller owns the client and disposes it.
 */
using System.ComponentModel.Composition;

namespace Elderen.Agent.LocalSecurity.Services
{
    [Export(typeof(ILocalSecurityFactory))]
    public sealed class LocalSecurityFactory : ILocalSecurityFactory
    {
        public ILocalSecurity2 Create()
        {
            return LocalSecurityClient.CreateClient();
        }
    }
}
