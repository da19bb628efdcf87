/*
 * Creates ILocalSecurityAgent instances; provisioning resolves it to query an account's provision
 * type.
 */
namespace Elderen.Agent.LocalSecurity.Interop
{
    public interface ILocalSecurityAgentFactory
    {
        ILocalSecurityAgent Create();
    }
}
