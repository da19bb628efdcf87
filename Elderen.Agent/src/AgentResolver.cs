using System;
using Microsoft.Extensions.DependencyInjection;
using Zendedex;
using Zendedex.Resolution;

namespace Elderen.Agent
{
    /// <summary>
    /// The process-wide resolver of the agent, over the provider built from AgentEnvironment's
    /// builder. The service collection it was built from is kept so callers can build a private
    /// provider with extra registrations (GetNewServiceCollection).
    /// </summary>
    public class AgentResolver : ServiceProviderResolver, IResolver
    {
        private readonly IServiceCollection _services;

        public static AgentResolver Current { get; private set; }

        public static bool IsInitialized => Current != null;

        public AgentResolver(IServiceProvider provider, IServiceCollection services = null)
            : base(provider)
        {
            _services = services;
        }

        /// <summary>
        /// Replaces the current resolver; services may be null, then GetNewServiceCollection
        /// returns null.
        /// </summary>
        public static void Initialize(IServiceProvider provider, IServiceCollection services)
        {
            Current = new AgentResolver(provider, services);
        }

        public IServiceProvider GetServiceProvider()
        {
            return _context;
        }

        /// <summary>
        /// A new collection holding a copy of every registration the resolver was built from.
        /// </summary>
        public IServiceCollection GetNewServiceCollection()
        {
            if (_services == null)
            {
                return null;
            }

            IServiceCollection copy = new ServiceCollection();
            foreach (var descriptor in _services)
            {
                copy.Add(descriptor);
            }
            return copy;
        }
    }
}
