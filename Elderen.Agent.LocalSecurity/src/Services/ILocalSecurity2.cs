using System;
using Elderen.Data.Contracts.Agent.LocalSecurity.Services;

namespace Elderen.Agent.LocalSecurity.Services
{
    /// <summary>
    /// A client of the server's local security service (LocalSecurity2.svc); the caller disposes it.
    /// </summary>
    public interface ILocalSecurity2 : ILocalSecurity, IDisposable
    {
    }
}
