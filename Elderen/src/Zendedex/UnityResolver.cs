/*
 * Adapts a Unity container to the IResolver contract: each resolve overload forwards to the
 * container fixed at construction. Before a call, the application's own override types are
 * converted into Unity overrides. Lazy variants wrap the same calls in SafeLazy, and the
 * TryResolve variants delegate to ServiceLocation and package the outcome in a ResolutionResult.
 * Invoke looks a method up by name, caches its invoke delegate and per-parameter resolvers in a
 * static cache shared by all instances, and fills the trailing parameters from the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity;
using Unity.Resolution;

namespace Zendedex
{
    public class UnityResolver : IResolver
    {
        /// <summary>
        /// Set once in the constructors; a derived class may override the getter, and every method
        /// here then uses that container instead.
        /// </summary>
        protected virtual global::Unity.IUnityContainer Container { get; }

        
        /// <summary>
        /// Lets a derived class fall back to the shared default container; unlike the public
        /// constructor, this one does no null check.
        /// </summary>
        protected UnityResolver()
        {
            this.Container = Elderen.ServiceLocation.DefaultUnityContainer;
        }

        public UnityResolver(global::Unity.IUnityContainer container)
        {
            this.Container = container ?? throw new System.ArgumentNullException(nameof(container));
        }

        public T Resolve<T>()
        {
            return this.Container.Resolve<T>();
        }

        /// <summary>
        /// ParameterResolverOverride maps to Unity's ParameterOverride by name and value.
        /// DependencyResolverOverride maps to the nested adapter, which keeps this resolver so its
        /// callback can resolve further dependencies. Any other type, null included, throws
        /// ArgumentException.
        /// </summary>
        private global::Unity.Resolution.ResolverOverride ConvertToUnityOverride(ResolverOverride o)
        {
            if (o is ParameterResolverOverride po)
                return new global::Unity.Resolution.ParameterOverride(po.ParameterName, po.Value);

            if (o is DependencyResolverOverride dro)
                return new UnityDependencyResolverOverride(dro, this);

            throw new System.ArgumentException($"Override type \"{o?.GetType()?.FullName}\" isn't supported", nameof(o));
        }

        /// <summary>
        /// ToArray runs the conversion eagerly, so an unsupported override throws before the
        /// container is ever called.
        /// </summary>
        private global::Unity.Resolution.ResolverOverride[] ToUnityOverrides(System.Collections.Generic.IEnumerable<ResolverOverride> overrides)
        {
            return overrides.Select(o => ConvertToUnityOverride(o)).ToArray();
        }

        /// <summary>
        /// A null array throws; an empty array resolves with no overrides. A call with no arguments
        /// binds to the parameterless Resolve&lt;T&gt;() instead of this overload.
        /// </summary>
        public T Resolve<T>(params ResolverOverride[] overrides)
        {
            if (overrides == null)
                throw new System.ArgumentNullException(nameof(overrides));

            return Container.Resolve<T>(ToUnityOverrides(overrides));
        }

        public T Resolve<T>(string name, params ResolverOverride[] overrides)
        {
            if (overrides == null)
                throw new System.ArgumentNullException(nameof(overrides));

            return Container.Resolve<T>(name, ToUnityOverrides(overrides));
        }

        public T Resolve<T>(string name)
        {
            return Container.Resolve<T>(name);
        }

        /// <summary>
        /// The container resolves the given type, and the result is then cast to T. For example,
        /// Resolve&lt;IFoo&gt;(typeof(Foo)) resolves Foo and returns it as IFoo; an unrelated type
        /// throws InvalidCastException.
        /// </summary>
        public T Resolve<T>(System.Type type)
        {
            return (T)Container.Resolve(type);
        }

        public T Resolve<T>(System.Type type, string name)
        {
            return (T)Container.Resolve(type, name);
        }

        public IEnumerable<T> ResolveAll<T>()
        {
            return Container.ResolveAll<T>();
        }

        /// <summary>
        /// Cast&lt;T&gt; is deferred, so a resolved item that is not a T only throws when the
        /// sequence is enumerated.
        /// </summary>
        public IEnumerable<T> ResolveAll<T>(System.Type type)
        {
            return Container.ResolveAll(type).Cast<T>();
        }

        /// <summary>
        /// Nothing is resolved here; the captured delegate makes the ResolveAll call only when
        /// SafeLazy invokes it.
        /// </summary>
        public Elderen.SafeLazy<IEnumerable<T>> ResolveAllLazy<T>()
        {
            return new Elderen.SafeLazy<IEnumerable<T>>(() => ResolveAll<T>());
        }

        public Elderen.SafeLazy<IEnumerable<T>> ResolveAllLazy<T>(System.Type type)
        {
            return new Elderen.SafeLazy<IEnumerable<T>>(() => ResolveAll<T>(type));
        }

        public Elderen.SafeLazy<T> ResolveLazy<T>()
        {
            return new Elderen.SafeLazy<T>(() => Resolve<T>());
        }

        public Elderen.SafeLazy<T> ResolveLazy<T>(string name)
        {
            return new Elderen.SafeLazy<T>(() => Resolve<T>(name));
        }

        public Elderen.SafeLazy<T> ResolveLazy<T>(System.Type type)
        {
            return new Elderen.SafeLazy<T>(() => Resolve<T>(type));
        }

        public Elderen.SafeLazy<T> ResolveLazy<T>(System.Type type, string name)
        {
            return new Elderen.SafeLazy<T>(() => Resolve<T>(type, name));
        }

        public object Resolve2(System.Type type)
        {
            return Container.Resolve(type);
        }

        public object Resolve2(System.Type type, string name)
        {
            return Container.Resolve(type, name);
        }

        public IEnumerable<object> ResolveAll2(Type type)
        {
            return Container.ResolveAll(type);
        }

        /// <summary>
        /// Mutable carrier, built only by the TryResolve methods below.
        /// </summary>
        private sealed class ResolutionResult<T> : IResolutionResult<T>
        {
            public bool Resolved { get; set; }
            public T Value { get; set; }
        }

        /// <summary>
        /// On failure Value is default(T): null for reference types, 0 for an int.
        /// </summary>
        public IResolutionResult<T> TryResolve<T>()
        {
            if (Elderen.ServiceLocation.TryResolve<T>(this.Container, out var value))
                return new ResolutionResult<T> { Resolved = true, Value = value };

            return new ResolutionResult<T> { Resolved = false, Value = default(T) };
        }

        public IResolutionResult<T> TryResolve<T>(Type t)
        {
            if (Elderen.ServiceLocation.TryResolve<T>(this.Container, t, out var value))
                return new ResolutionResult<T> { Resolved = true, Value = value };

            return new ResolutionResult<T> { Resolved = false, Value = default(T) };
        }

        public IResolutionResult<object> TryResolve2(Type t)
        {
            if (Elderen.ServiceLocation.TryResolve<object>(this.Container, t, out var value))
                return new ResolutionResult<object> { Resolved = true, Value = value };

            return new ResolutionResult<object> { Resolved = false, Value = null };
        }

        public IResolutionResult<T> TryResolve<T>(string name)
        {
            if (Elderen.ServiceLocation.TryResolve<T>(this.Container, name, out var value))
                return new ResolutionResult<T> { Resolved = true, Value = value };

            return new ResolutionResult<T> { Resolved = false, Value = default(T) };
        }

        public IResolutionResult<T> TryResolve<T>(Type t, string name)
        {
            if (Elderen.ServiceLocation.TryResolve<T>(this.Container, t, name, out var value))
                return new ResolutionResult<T> { Resolved = true, Value = value };

            return new ResolutionResult<T> { Resolved = false, Value = default(T) };
        }

        public IResolutionResult<object> TryResolve2(Type t, string name)
        {
            if (Elderen.ServiceLocation.TryResolve<object>(this.Container, t, name, out var value))
                return new ResolutionResult<object> { Resolved = true, Value = value };

            return new ResolutionResult<object> { Resolved = false, Value = null };
        }

        /// <summary>
        /// On failure Value is an empty array rather than null, so callers can enumerate it without
        /// checking.
        /// </summary>
        public IResolutionResult<IEnumerable<object>> TryResolveAll2(Type t)
        {
            if (Elderen.ServiceLocation.TryResolveAll<object>(this.Container, t, out var value))
                return new ResolutionResult<IEnumerable<object>> { Resolved = true, Value = value };

            return new ResolutionResult<IEnumerable<object>> { Resolved = false, Value = new object[] { } };
        }

        /// <summary>
        /// Matches the overridden dependency type (under any name) and resolves it itself, so the
        /// dependency is produced by the application's own callback.
        /// </summary>
        private sealed class UnityDependencyResolverOverride : global::Unity.Resolution.ResolverOverride, System.IEquatable<NamedType>, IResolve
        {
            public DependencyResolverOverride DependencyResolverOverride { get; }

            public IResolver Resolver { get; }

            /// <summary>
            /// The base name is null; matching is decided by Equals(NamedType) below, which
            /// compares only the type. The resolver is stored as given and handed to OnResolve on
            /// each match.
            /// </summary>
            public UnityDependencyResolverOverride(DependencyResolverOverride dependencyResolverOverride, IResolver resolver)
                : base(null)
            {
                this.DependencyResolverOverride = dependencyResolverOverride ?? throw new System.ArgumentNullException(nameof(dependencyResolverOverride));
                this.Resolver = resolver;
            }

            public bool Equals(NamedType other)
            {
                // Unity falls back to its normal resolution for every dependency type except the
                // overridden one.
                return this.DependencyResolverOverride.DependencyType == other.Type;
            }

            /// <summary>
            /// The Unity context is ignored; the value comes entirely from the application's
            /// OnResolve callback.
            /// </summary>
            public object Resolve<TContext>(ref TContext context) where TContext : IResolveContext
            {
                return this.DependencyResolverOverride.OnResolve(Resolver);
            }
        }

        #region Cached invoke

        /// <summary>
        /// Static, so it is shared across all instances and containers. It is keyed first by type,
        /// then by method name. Entries hold no resolver, because each parameter delegate takes the
        /// resolver as an argument, so one entry serves any container.
        /// </summary>
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<System.Type, System.Collections.Concurrent.ConcurrentDictionary<string, InvokeCacheEntry>> _invokeCache = new System.Collections.Concurrent.ConcurrentDictionary<System.Type, System.Collections.Concurrent.ConcurrentDictionary<string, InvokeCacheEntry>>();

        private sealed class InvokeCacheEntry
        {
            public System.Reflection.MethodBase _methodInfo;
            /// <summary>
            /// One delegate per method parameter, in declaration order, each resolving that
            /// parameter's declared type.
            /// </summary>
            public List<System.Func<IResolver, object>> _parameters = new List<Func<IResolver, object>>();
            public Zendedex.Reflection.InvokeDelegate _invoke;
        }

        /// <summary>
        /// Searches public and non-public, instance and static methods. Type.GetMethod throws
        /// AmbiguousMatchException when several overloads share the name; no match throws
        /// ArgumentException.
        /// </summary>
        private InvokeCacheEntry BuildInvokeCacheEntry(System.Type type, string name)
        {
            var methodInfo = type.GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (methodInfo == null)
                throw new System.ArgumentException($"The method {name} cannot be found on type {type.FullName}", nameof(name));

            return new InvokeCacheEntry
            {
                _methodInfo = methodInfo,
                _parameters = methodInfo.GetParameters().Select(
                    pi => (System.Func<IResolver, object>)
                    (resolver => resolver.Resolve2(pi.ParameterType))
                ).ToList(),
                _invoke = Reflection.InvokeDelegateFactory.CreateInvokeDelegateI(type, methodInfo)
            };
        }

        /// <summary>
        /// The caller's values fill the leading parameters by position, and the container fills the
        /// rest. For a method (string s, ILogger log, IRepo repo) called with ["x"], ps becomes
        /// ["x", Resolve2(ILogger), Resolve2(IRepo)]. A null array resolves all parameters; more
        /// values than parameters throws IndexOutOfRangeException.
        /// </summary>
        public T Invoke<T>(object obj, Type type, string name, object[] nonInjectedParameterValues)
        {
            // Under contention GetOrAdd may run the build factory more than once, but it stores
            // only one entry. A build that throws caches nothing, so the next call retries the
            // lookup.
            var cacheEntry = _invokeCache
                .GetOrAdd(type, t => new System.Collections.Concurrent.ConcurrentDictionary<string, InvokeCacheEntry>())
                .GetOrAdd(name, n => BuildInvokeCacheEntry(type, n));

            var ps = new object[cacheEntry._parameters.Count];

            var i = 0;
            for (var count = nonInjectedParameterValues?.Length ?? 0; i < count; ++i)
                ps[i] = nonInjectedParameterValues[i];

            // Injected parameters are resolved again on every call; only the lookup work is
            // cached.
            for (; i < ps.Length; ++i)
                ps[i] = cacheEntry._parameters[i].Invoke(this);

            return (T)cacheEntry._invoke(obj, ps);
        }

        #endregion Cached invoke

        /// <summary>
        /// Each returned Func resolves its type anew whenever it is called, and nothing is resolved
        /// while the array is built. A null types array throws ArgumentNullException from Select.
        /// </summary>
        public System.Func<object>[] GetResolveActions(System.Type[] types)
        {
            return types.Select(t => (System.Func<object>)(() => Resolve2(t))).ToArray();
        }
    }
}
