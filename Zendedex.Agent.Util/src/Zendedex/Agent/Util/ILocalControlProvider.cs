using Elderen.Agent.Services;

namespace Zendedex.Agent.Util
{
    /// <summary>
    /// A client of the local agent service's ILocalControl, created on first use.
    /// </summary>
    public interface ILocalControlProvider
    {
        ILocalControl LocalControl { get; }
    }
}
