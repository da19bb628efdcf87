using System;
using Microsoft.Extensions.DependencyInjection;

namespace Elderen
{
    /// <summary>
    /// The try-resolve helpers over a Microsoft.Extensions.DependencyInjection service provider:
    /// a service that is not registered gives false and a default value instead of throwing.
    /// </summary>
    public static partial class ServiceLocation
    {
        public static bool TryResolve<T>(this IServiceProvider sp, out T resolved)
        {
            return TryResolve(sp, typeof(T), out resolved);
        }

        /// <summary>
        /// False also when the service found is not a <typeparamref name="T"/>.
        /// </summary>
        public static bool TryResolve<T>(this IServiceProvider sp, Type t, out T resolved)
        {
            return Found(sp.GetService(t), out resolved);
        }

        public static bool TryResolve<T>(this IServiceProvider sp, string name, out T resolved)
        {
            return TryResolve(sp, typeof(T), name, out resolved);
        }

        /// <summary>
        /// Looks up a keyed service; a provider without keyed services gives false.
        /// </summary>
        public static bool TryResolve<T>(this IServiceProvider sp, Type t, string name, out T resolved)
        {
            return Found((sp as IKeyedServiceProvider)?.GetKeyedService(t, name), out resolved);
        }

        /// <summary>
        /// Whether the provider serves <paramref name="t"/>; an unregistered service gives false.
        /// </summary>
        public static bool IsRegisteredSafe(this IServiceProvider sp, Type t)
        {
            return sp.GetService(t) != null;
        }

        private static bool Found<T>(object service, out T resolved)
        {
            if (service is T value)
            {
                resolved = value;
                return true;
            }
            resolved = default(T);
            return false;
        }
    }
}
