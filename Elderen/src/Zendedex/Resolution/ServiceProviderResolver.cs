/*
 * Resolves services from a Microsoft.Extensions.DependencyInjection service provider and adds two
 * fallbacks to it. When a required, unkeyed service is missing, a concrete class is built instead:
 * its public constructor with the most parameters is chosen and each parameter is resolved
 * recursively through Resolve2. Invoke calls a method by name, passing the caller's leading
 * arguments and resolving the remaining parameters the same way, with per-method data cached in a
 * static dictionary shared by every instance. Eager methods wrap the provider's
 * InvalidOperationException in ResolutionFailedException, Try methods report failure through
 * ResolutionResult instead of throwing, and Dispose disposes the provider.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Zendedex.Reflection;

namespace Zendedex.Resolution
{
    public class ServiceProviderResolver : IResolverComponentContext
    {
        /// <summary>
        /// Every lookup goes to this provider. It is never null, and this resolver disposes it when
        /// the provider implements IDisposable.
        /// </summary>
        protected readonly System.IServiceProvider _context;

        public ServiceProviderResolver(System.IServiceProvider provider)
        {
            _context = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// Cached data for one method: its reflection info, a prebuilt invoker and one resolver
        /// function per parameter, kept in declaration order.
        /// </summary>
        sealed class InvokeCacheEntry
        {
            public MethodBase _methodInfo;
            public InvokeDelegate _invoke;
            /// <summary>
            /// Each function receives the resolver when it is called rather than capturing one, so
            /// a cached entry can be used by any instance.
            /// </summary>
            public List<Func<IResolverComponentContext, object>> _parameters = new List<Func<IResolverComponentContext, object>>();
        }

        /// <summary>
        /// Keyed first by declaring type, then by method name. Being static, an entry built by one
        /// resolver is reused by all of them. GetOrAdd may run a factory more than once under
        /// contention, but only one entry is stored.
        /// </summary>
        static readonly ConcurrentDictionary<Type, ConcurrentDictionary<string, InvokeCacheEntry>> _invokeCache = new ConcurrentDictionary<Type, ConcurrentDictionary<string, InvokeCacheEntry>>();

        InvokeCacheEntry BuildInvokeCacheEntry(Type type, string name)
        {
            // Searches public and non-public, static and instance methods, matching by name alone
            // with no parameter types.
            var methodInfo = type.GetMethod(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic);
            if (methodInfo == null)
                throw new ArgumentException("The method " + name + " cannot be found on type " + type.FullName, nameof(name));

            var cacheEntry = new InvokeCacheEntry
            {
                _methodInfo = methodInfo,
                _parameters = methodInfo.GetParameters().Select(pi => new Func<IResolverComponentContext, object>(resolver =>
                {
                    // Resolve2 builds unregistered concrete classes, so a parameter does not have
                    // to be a registered service.
                    return resolver.Resolve2(pi.ParameterType);
                })).ToList(),
                _invoke = InvokeDelegateFactory.CreateInvokeDelegateI(type, methodInfo)
            };

            return cacheEntry;
        }

        public T Invoke<T>(object obj, Type type, string name, object[] nonInjectedParameterValues)
        {
            var cacheEntry = _invokeCache.GetOrAdd(type, t => new ConcurrentDictionary<string, InvokeCacheEntry>()).GetOrAdd(name, n => BuildInvokeCacheEntry(type, n));

            // The array is sized to the method's full parameter count, whether each argument is
            // supplied by the caller or injected.
            object[] args = new object[cacheEntry._parameters.Count];

            int i = 0;
            // The caller's values fill the leading parameters by position, and a null array counts
            // as none. For a method (string path, ILogger log, IClock clock) called with { "a.txt"
            // }, args[0] is "a.txt", while args[1] and args[2] are resolved.
            for (int count = nonInjectedParameterValues == null ? 0 : nonInjectedParameterValues.Length; i < count; i++)
            {
                args[i] = nonInjectedParameterValues[i];
            }
            // i continues from where the caller's values stopped, so only the trailing parameters
            // are resolved, each through the current resolver.
            for (; i < args.Length; i++)
            {
                args[i] = cacheEntry._parameters[i](this);
            }

            // The invoker's result is cast to T, and a mismatched T throws InvalidCastException
            // here.
            return (T)cacheEntry._invoke(obj, args);
        }

        /// <summary>
        /// Tries to create an instance of a type, recursively resolving all parameters.
        /// </summary>
        /// <param name="type">The type that will be created.</param>
        /// <returns>The newly created object instance.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="type"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">The type, or one of its parameters, could not be resolved.</exception>
        public object Create2(Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            if (!type.IsClass)
                throw new ArgumentException("Cannot construct non-class type \"" + type.FullName + "\"", nameof(type));
            if (type.IsAbstract)
                throw new ArgumentException("Cannot construct abstract type \"" + type.FullName + "\"", nameof(type));

            // Chooses the public instance constructor with the most parameters. Because the sort
            // is stable, a tie goes to whichever constructor GetConstructors lists first. No other
            // constructor is tried if resolving a parameter fails.
            var ctor = (from cc in type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                        let parameters = cc.GetParameters()
                        orderby parameters.Length descending
                        select (cc, parameters)).FirstOrDefault();

            // When there is no public constructor, FirstOrDefault yields the default tuple, whose
            // cc is null.
            if (ctor.cc == null)
                throw new ArgumentException("There are no public constructors with which to create type \"" + type.FullName + "\"", nameof(type));

            object[] args = new object[ctor.parameters.Length];
            for (int i = 0; i < args.Length; i++)
            {
                var parameter = ctor.parameters[i];
                try
                {
                    // Resolve2 can call back into Create2 for unregistered concrete parameter
                    // types, so a whole object graph may be built here.
                    args[i] = this.Resolve2(parameter.ParameterType);
                }
                catch (InvalidOperationException ex)
                {
                    // Adds the parameter name and the type being built to the message, and keeps
                    // the original exception as the inner exception.
                    throw new ResolutionFailedException("Failed to resolve parameter \"" + parameter.Name + "\" of type \"" + parameter.ParameterType.FullName + "\" while constructing type \"" + type.FullName + "\"", ex);
                }
            }
            // An exception thrown by the constructor itself arrives wrapped in the
            // TargetInvocationException raised by ConstructorInfo.Invoke.
            return ctor.cc.Invoke(args);
        }

        #region IResolverContext Implementation

        /// <inheritdoc/>
        public T Create<T>()
        {
            return (T)this.Create2(typeof(T));
        }

        /// <inheritdoc/>
        public T Resolve<T>()
        {
            try
            {
                // GetRequiredService throws InvalidOperationException when T has no registration,
                // and that triggers the fallback below.
                return _context.GetRequiredService<T>();
            }
            catch (InvalidOperationException ex)
            {
                var type = typeof(T);

                // attempt to construct the type.
                if (type.IsClass && !type.IsAbstract)
                {
                    // Only non-abstract classes are built. Interfaces, abstract classes and value
                    // types fall through to the wrapped exception.
                    return this.Create<T>();
                }
                else
                {
                    throw new ResolutionFailedException(ex.Message, ex);
                }
            }
        }

        /// <inheritdoc/>
        public T Resolve<T>(Type type)
        {
            try
            {
                // Unlike Resolve<T>(), this overload has no construction fallback, so an
                // unregistered type always ends in ResolutionFailedException.
                return (T)_context.GetRequiredService(type);
            }
            catch (InvalidOperationException ex)
            {
                throw new ResolutionFailedException(ex.Message, ex);
            }
        }

        /// <inheritdoc/>
        public T Resolve<T>(string name)
        {
            try
            {
                // The name is used as the service key, so only keyed registrations are found.
                return _context.GetRequiredKeyedService<T>(name);
            }
            catch (InvalidOperationException ex)
            {
                throw new ResolutionFailedException(ex.Message, ex);
            }
        }

        /// <inheritdoc/>
        public T Resolve<T>(Type type, string name)
        {
            try
            {
                return (T)_context.GetRequiredKeyedService(type, name);
            }
            catch (InvalidOperationException ex)
            {
                throw new ResolutionFailedException(ex.Message, ex);
            }
        }

		/// <inheritdoc/>
		public object Resolve2(Type type)
		{
			try
			{
				// Uses the same lookup and fallback as Resolve<T>(), but untyped. Create2 also
				// calls it for every constructor parameter.
				return _context.GetRequiredService(type);
			}
			catch (InvalidOperationException ex)
			{
				// attempt to construct the type.
				if (type.IsClass && !type.IsAbstract)
				{
					return this.Create2(type);
				}
				else
				{
					throw new ResolutionFailedException(ex.Message, ex);
				}
			}
		}

		/// <inheritdoc/>
		public object Resolve2(Type type, string name)
		{
			try
			{
				return _context.GetRequiredKeyedService(type, name);
			}
			catch (InvalidOperationException ex)
			{
				throw new ResolutionFailedException(ex.Message, ex);
			}
		}

		/// <inheritdoc/>
		public IEnumerable<T> ResolveAll<T>()
        {
            try
            {
                // GetServices returns an empty sequence when nothing is registered, so an empty
                // result is not an error.
                return _context.GetServices<T>();
            }
            catch (InvalidOperationException ex)
            {
                throw new ResolutionFailedException(ex.Message, ex);
            }
        }

        /// <inheritdoc/>
        public IEnumerable<T> ResolveAll<T>(Type type)
		{
            try
            {
                // Cast is deferred, so each element is converted to T only when the caller
                // enumerates the result.
                return _context.GetServices(type).Cast<T>();
            }
            catch (InvalidOperationException ex)
            {
                throw new ResolutionFailedException(ex.Message, ex);
            }
		}

        /// <inheritdoc/>
        public IEnumerable<object> ResolveAll2(Type type)
        {
            try
            {
                return _context.GetServices(type).Cast<object>();
            }
            catch (InvalidOperationException ex)
            {
                throw new ResolutionFailedException(ex.Message, ex);
            }
		}

        /// <inheritdoc/>
        public Elderen.SafeLazy<IEnumerable<T>> ResolveAllLazy<T>()
		{
            // Each lazy overload gives SafeLazy a delegate that calls the matching eager overload,
            // so it fails in the same way as that overload.
            return new Elderen.SafeLazy<IEnumerable<T>>(() => this.ResolveAll<T>());
        }

        /// <inheritdoc/>
        public Elderen.SafeLazy<IEnumerable<T>> ResolveAllLazy<T>(Type type)
		{
            return new Elderen.SafeLazy<IEnumerable<T>>(() => this.ResolveAll<T>(type));
        }

        /// <inheritdoc/>
        public Elderen.SafeLazy<T> ResolveLazy<T>()
		{
            return new Elderen.SafeLazy<T>(() => this.Resolve<T>());
        }

        /// <inheritdoc/>
        public Elderen.SafeLazy<T> ResolveLazy<T>(Type type)
		{
            return new Elderen.SafeLazy<T>(() => this.Resolve<T>(type));
        }

        /// <inheritdoc/>
        public Elderen.SafeLazy<T> ResolveLazy<T>(string name)
		{
            return new Elderen.SafeLazy<T>(() => this.Resolve<T>(name));
        }

        /// <inheritdoc/>
        public Elderen.SafeLazy<T> ResolveLazy<T>(Type type, string name)
		{
            return new Elderen.SafeLazy<T>(() => this.Resolve<T>(type, name));
        }

        /// <inheritdoc/>
        public IResolutionResult<T> TryResolve<T>()
		{
            // A fresh result is built for each success, while every failure returns the shared
            // ResolutionResult<T>.False instance.
            if (Elderen.ServiceLocation.TryResolve(_context, out T temp))
            {
                return new ResolutionResult<T>(resolved: true, temp);
            }
            else
            {
                return ResolutionResult<T>.False;
            }
        }

        /// <inheritdoc/>
        public IResolutionResult<T> TryResolve<T>(Type t)
		{
            // Succeeds only when the located object is also a T. A service found for t that is not
            // a T is reported as a failure.
            if (Elderen.ServiceLocation.TryResolve(_context, t, out object temp) && (temp is T temp2))
            {
                return new ResolutionResult<T>(resolved: true, temp2);
            }
            else
            {
                return ResolutionResult<T>.False;
            }
        }

        /// <inheritdoc/>
        public IResolutionResult<T> TryResolve<T>(string name)
		{
            // A resolved value of null is treated as a failure.
            if (Elderen.ServiceLocation.TryResolve<T>(_context, name, out var temp) && (temp != null))
            {
                return new ResolutionResult<T>(resolved: true, temp);
            }
            else
            {
                return ResolutionResult<T>.False;
            }
        }

        /// <inheritdoc/>
        public IResolutionResult<T> TryResolve<T>(Type t, string name)
		{
            if (Elderen.ServiceLocation.TryResolve<T>(_context, name, out var temp) && (temp != null))
            {
                return new ResolutionResult<T>(resolved: true, temp);
            }
            else
            {
                return ResolutionResult<T>.False;
            }
        }

        /// <inheritdoc/>
        public IResolutionResult<object> TryResolve2(Type t)
        {
            if (Elderen.ServiceLocation.TryResolve(_context, t, out object temp))
            {
                return new ResolutionResult<object>(resolved: true, temp);
            }
            else
			{
				// Falls back to construction as Resolve2 does, but swallows only ArgumentException
				// (wrong kind of type or no public constructor) and InvalidOperationException. A
				// ResolutionFailedException from a nested parameter still propagates.
				if (t.IsClass && !t.IsAbstract)
				{
					try
					{
						temp = this.Create2(t);
						return new ResolutionResult<object>(resolved: true, temp);
					}
					catch (ArgumentException)
					{ }
					catch (InvalidOperationException)
					{ }
				}
                return ResolutionResult<object>.False;
            }
        }

        /// <inheritdoc/>
        public IResolutionResult<object> TryResolve2(Type t, string name)
		{
            if (Elderen.ServiceLocation.TryResolve(_context, t, name, out object temp))
            {
                return new ResolutionResult<object>(resolved: true, value: temp);
            }
            else
            {
                return ResolutionResult<object>.False;
            }
        }

        /// <inheritdoc/>
        public IResolutionResult<IEnumerable<object>> TryResolveAll2(Type t)
		{
            // Closes IEnumerable<> over t, giving IEnumerable<IFoo> for t = IFoo. The provider
            // answers such a request with every registration of IFoo.
            var enuT = typeof(IEnumerable<>).MakeGenericType(t);

            if (!Elderen.ServiceLocation.TryResolve(_context, enuT, out object temp))
            {
                return ResolutionResult<IEnumerable<object>>.False;
            }

            var asEnu = (System.Collections.IEnumerable)temp;
            // OfType<object> drops null elements and yields the remaining ones typed as object.
            return new ResolutionResult<IEnumerable<object>>(resolved: true, asEnu.OfType<object>());
        }

		#endregion
		#region IDisposable

		protected virtual void Dispose(bool managed)
		{
			// Only the managed path does any work, and the provider is disposed only when it
			// implements IDisposable.
			if (managed)
			{
				// Disposes of the context.
				(_context as IDisposable)?.Dispose();
			}
		}

		#endregion
		#region IDisposable

		/// <inheritdoc/>
		public void Dispose()
		{
			Dispose(true);
			// Follows the standard dispose pattern, so a derived class that adds a finalizer does
			// not have it run after Dispose.
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
