/*
 * Static access point for dependency resolution through a Unity container and a
 * CommonServiceLocator locator. Each is taken first from the current ServiceLocationContext and
 * otherwise from process-wide static fields. The Resolve and Register helpers go through
 * DefaultUnityContainer, so they throw InvalidOperationException until a container is set or a
 * context supplies one. The static fields may only be assigned while no context is active.
 * Extension methods on IUnityContainer turn ResolutionFailedException into a false result for
 * probing registrations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;
using Zendedex;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Elderen.Context;

namespace Elderen
{
    public static partial class ServiceLocation
    {
        // _serviceLocator can be null if we want to use only unity container
        private static IServiceLocator _serviceLocator;
        /// <summary>
        /// Process-wide fallback container; a container on the current context shadows it without
        /// replacing it.
        /// </summary>
        private static IUnityContainer _unityContainer;

        public static IServiceLocator DefaultServiceLocator
        {
            get
            {
                IServiceLocator serviceLocator;

                // If service locator context is loaded, get service locator from the context
                var serviceLocationContext = ServiceLocationContext.GetCurrentContext();
                // A context without a locator falls through to the static one, so a context may
                // override just the container.
                if (serviceLocationContext != null && serviceLocationContext.Locator != null)
                {
                    serviceLocator = serviceLocationContext.Locator;
                }
                else
                {
                    serviceLocator = _serviceLocator;
                }
                // Reached when neither the context nor the static field has a locator.
                if (serviceLocator == null)
                {
                    throw new InvalidOperationException("Service locator is not initialised");
                }
                return serviceLocator;
            }
            set
            {
                // Any active context, even one with no locator of its own, blocks the assignment;
                // the static field can only be set outside every context.
                if (ServiceLocationContext.GetCurrentContext() != null)
                {
                    throw new InvalidOperationException("Do not set service locator inside ServiceLocationContext, create a ServiceLocationContext with a new locator");
                }
                _serviceLocator = value;
            }
        }

        public static IUnityContainer DefaultUnityContainer
        {
            get
            {
                IUnityContainer unityContainer;

                // If unity container context is loaded, get unity container from the context
                var serviceLocationContext = ServiceLocationContext.GetCurrentContext();
                // As with the locator, a context that carries only a locator still falls back to
                // the static container here.
                if (serviceLocationContext != null && serviceLocationContext.Container != null)
                {
                    unityContainer = serviceLocationContext.Container;
                }
                else // otherwise a non-null _unityContainer is needed for this to work
                {
                    unityContainer = _unityContainer;
                }

                if (unityContainer == null)
                {
                    throw new InvalidOperationException("Unity container is not initialised");
                }
                return unityContainer;
            }
            set
            {
                // Cannot be stored inside context
                if (ServiceLocationContext.GetCurrentContext() != null)
                {
                    throw new InvalidOperationException("Do not set unity container inside ServiceLocationContext, create a ServiceLocationContext with a new container");
                }
                _unityContainer = value;
            }
        }

        /// <summary>
        /// True only when both a container and a locator are available, each from either source.
        /// For example, a static container with a locator supplied only by the context counts as
        /// initialised.
        /// </summary>
        public static bool IsInitialized
        {
            get
            {
                var serviceLocationContext = ServiceLocationContext.GetCurrentContext();
                if (_unityContainer == null && serviceLocationContext?.Container == null)
                {
                    return false;
                }
                return _serviceLocator != null || serviceLocationContext?.Locator != null;
            }
        }

        /// <summary>
        /// Each Resolve and Register helper below reads DefaultUnityContainer on every call, so the
        /// context active at call time picks the container.
        /// </summary>
        public static T Resolve<T>()
        {
            return DefaultUnityContainer.Resolve<T>();
        }

        public static T Resolve<T>(string name)
        {
            return DefaultUnityContainer.Resolve<T>(name);
        }

        public static IEnumerable<T> ResolveAll<T>()
        {
            return DefaultUnityContainer.ResolveAll<T>();
        }

        public static void RegisterType(
            Type t,
            ITypeLifetimeManager lm,
            params InjectionMember[] injectionMembers)
        {
            DefaultUnityContainer.RegisterType(t, lm, injectionMembers);
        }

        public static void RegisterType(
            Type from,
            Type to,
            ITypeLifetimeManager lm,
            params InjectionMember[] injectionMembers)
        {
            DefaultUnityContainer.RegisterType(from, to, lm, injectionMembers);
        }

        public static void RegisterType(
            Type t,
            string name,
            ITypeLifetimeManager lm,
            params InjectionMember[] injectionMembers)
        {
            DefaultUnityContainer.RegisterType(t, name, lm, injectionMembers);
        }

        public static void RegisterType(
            Type from,
            Type to,
            string name,
            ITypeLifetimeManager lm,
            params InjectionMember[] injectionMembers)
        {
            DefaultUnityContainer.RegisterType(from, to, name, lm, injectionMembers);
        }

        /// <summary>
        /// Registers under the type T inferred at the call site, not the runtime type of instance.
        /// </summary>
        public static void RegisterInstance<T>(T instance, IInstanceLifetimeManager lifetimeManager)
        {
            DefaultUnityContainer.RegisterInstance(instance, lifetimeManager);
        }

        public static void RegisterInstance<T>(string name, T instance, IInstanceLifetimeManager lifetimeManager)
        {
            DefaultUnityContainer.RegisterInstance(name, instance, lifetimeManager);
        }

        /// <summary>
        /// Probes by actually resolving T, so it builds an instance and runs any constructor side
        /// effects. Only ResolutionFailedException maps to false; a missing container still throws
        /// InvalidOperationException.
        /// </summary>
        public static bool IsRegistered<T>()
        {
            try
            {
                Resolve<T>();

                return true;
            }
            catch (ResolutionFailedException)
            {
                return false;
            }
        }

        /// <summary>
        /// Same probe, but against a given container rather than the default one.
        /// </summary>
        public static bool IsRegisteredSafe<T>(this IUnityContainer uc)
        {
            try
            {
                uc.Resolve<T>();

                return true;
            }
            catch (ResolutionFailedException)
            {
                return false;
            }
        }

        public static bool IsRegisteredSafe(this IUnityContainer uc, Type t)
        {
            try
            {
                uc.Resolve(t);

                return true;
            }
            catch (ResolutionFailedException)
            {
                return false;
            }
        }

        /// <summary>
        /// On failure the out value is default(T); exceptions other than ResolutionFailedException
        /// propagate.
        /// </summary>
        public static bool TryResolve<T>(this IUnityContainer uc, out T resolved)
        {
            try
            {
                resolved = uc.Resolve<T>();

                return true;
            }
            catch (ResolutionFailedException)
            {
                resolved = default(T);

                return false;
            }
        }

        /// <summary>
        /// The cast to T is inside the try but is not caught, so a resolved object of another type
        /// throws InvalidCastException.
        /// </summary>
        public static bool TryResolve<T>(this IUnityContainer uc, Type t, out T resolved)
        {
            try
            {
                resolved = (T)uc.Resolve(t);

                return true;
            }
            catch (ResolutionFailedException)
            {
                resolved = default(T);

                return false;
            }
        }

        public static bool TryResolve<T>(this IUnityContainer uc, string name, out T resolved)
        {
            try
            {
                resolved = uc.Resolve<T>(name);

                return true;
            }
            catch (ResolutionFailedException)
            {
                resolved = default(T);

                return false;
            }
        }

        public static bool TryResolve<T>(this IUnityContainer uc, Type t, string name, out T resolved)
        {
            try
            {
                resolved = (T)uc.Resolve(t, name);

                return true;
            }
            catch (ResolutionFailedException)
            {
                resolved = default(T);

                return false;
            }
        }

        /// <summary>
        /// Cast&lt;T&gt; is deferred, so a wrong element type surfaces only while the caller
        /// enumerates, after true was returned. Failure yields an empty array rather than null.
        /// </summary>
        public static bool TryResolveAll<T>(this IUnityContainer uc, Type t, out IEnumerable<T> resolved)
        {
            try
            {
                var x = uc.ResolveAll(t);

                resolved = x.Cast<T>();

                return true;
            }
            catch (ResolutionFailedException)
            {
                resolved = new T[0];

                return false;
            }
        }

        /// <summary>
        /// Registers under the Type passed in, so the registration type can be chosen at run time.
        /// </summary>
        public static void RegisterInstance(Type t, object instance, IInstanceLifetimeManager lifetimeManager)
        {
            DefaultUnityContainer.RegisterInstance(t, instance, lifetimeManager);
        }

        public static void RegisterInstance(Type t, string name, object instance, IInstanceLifetimeManager lifetimeManager)
        {
            DefaultUnityContainer.RegisterInstance(t, name, instance, lifetimeManager);
        }
    }
}
