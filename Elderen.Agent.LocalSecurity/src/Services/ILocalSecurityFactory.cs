/*
 * Declares a factory whose Create method returns an ILocalSecurity2.
 */
using System.ComponentModel.Composition;

namespace Elderen.Agent.LocalSecurity.Services
{
    public interface ILocalSecurityFactory
    {
        ILocalSecurity2 Create();
    }
}
