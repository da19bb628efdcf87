/*
 * Describes overrides a resolver can be handed. DependencyResolverOverride supplies a value for a
 * dependency type through a callback. ParameterResolverOverride supplies a value for a named
 * parameter. GetResolveFuncs turns an array of types into resolve calls that run later.
 */
using System;
using System.Linq;

namespace Zendedex
{
    public abstract class ResolverOverride
    {
    }

    public sealed class DependencyResolverOverride
        : ResolverOverride
    {
        public Type DependencyType { get; }

        public Func<IResolverComponentContext, object> OnResolve { get; }

        public DependencyResolverOverride(Type dependencyType, Func<IResolverComponentContext, object> onResolveFunc)
        {
            // Both the type and the callback are required; null throws ArgumentNullException.
            DependencyType = dependencyType ?? throw new ArgumentNullException(nameof(dependencyType));
            OnResolve = onResolveFunc ?? throw new ArgumentNullException(nameof(onResolveFunc));
        }

        /// <summary>
        /// Wraps a fixed value in a callback that ignores its context and returns that same value
        /// on every call. The value itself may be null.
        /// </summary>
        public DependencyResolverOverride(Type dependencyType, Object value) 
            : this(dependencyType, r => value)
        {
        }
    }

    public sealed class ParameterResolverOverride
        : ResolverOverride
    {
        public String ParameterName { get; set; }

        public Object Value { get; }

        public ParameterResolverOverride(String parameterName, Object value)
        {
            // A null or empty name throws ArgumentException. Value may be null.
            if (String.IsNullOrEmpty(parameterName))
            {
                throw new ArgumentException("parameterName cannot be null or empty", nameof(parameterName));
            }

            this.ParameterName = parameterName;
            this.Value = value;
        }
    }

    public static class IResolverExtensions
    {
        public static Func<IResolver, Object>[] GetResolveFuncs(Type[] types )
        {
            // Each func captures its own type and calls Resolve2 only when invoked, so two types
            // give two funcs and no resolving happens yet. A null array throws from Select.
            return types.Select( t => new Func<IResolver, Object>( r => r.Resolve2( t ) ) ).ToArray();
        }
    }
}
