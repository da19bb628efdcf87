using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Threading;
using Elderen.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Unity;
using Zendedex;
using Zendedex.Attributes;
using Zendedex.ComponentModel.Composition;
using Zendedex.Resolution;

namespace Elderen.Agent
{
    /// <summary>
    /// Builds the agent's container: the MEF [Export]ed classes of the agent assemblies and the
    /// ExportedTypeInfos of their IExportProviders (e.g. CoreExportsProvider) are registered on a
    /// hosting builder. The agent assemblies are Elderen.Agent, those given, and every loaded
    /// assembly that references Elderen.Agent.
    /// </summary>
    public static class AgentEnvironment
    {
        private static int _initialized;

        public static HostApplicationBuilder Initialize()
        {
            var builder = Host.CreateApplicationBuilder();
            Initialize(builder, null, null, out _);
            return builder;
        }

        /// <param name="exportProviders">Extra providers whose exports are registered; may be null.</param>
        /// <param name="assemblies">Extra assemblies whose exports are registered; may be null.</param>
        /// <param name="alreadyInitialized">True when the environment was initialised before in this process.</param>
        public static void Initialize(HostApplicationBuilder builder, IEnumerable<IExportProvider> exportProviders, IEnumerable<Assembly> assemblies, out bool alreadyInitialized)
        {
            alreadyInitialized = Interlocked.Exchange(ref _initialized, 1) == 1;

            // Code that locates services through ServiceLocation (Unity), such as the file
            // inventory managers, gets one container for the process.
            if (!alreadyInitialized && !ServiceLocation.IsInitialized)
            {
                var container = new UnityContainer();
                ServiceLocation.DefaultUnityContainer = container;
                ServiceLocation.DefaultServiceLocator = new UnityServiceLocator(container);
            }

            var services = builder.Services;
            services.AddTransient<IResolver>(sp => new AgentResolver(sp));

            var all = GetAgentAssemblies(assemblies);

            var providers = new List<IExportProvider>(exportProviders ?? Enumerable.Empty<IExportProvider>());
            foreach (var assembly in all)
            {
                foreach (var type in GetTypes(assembly).Where(t => t.IsClass && !t.IsAbstract))
                {
                    ExportAttribute[] exports;
                    ServiceLifetime lifetime;
                    try
                    {
                        exports = type.GetCustomAttributes<ExportAttribute>(false).ToArray();
                        lifetime = ToLifetime(type.GetCustomAttribute<ExportClassFactoryTypeAttribute>(false)?.ClassFactoryType ?? ExportClassFactoryType.Transient);
                    }
                    catch (TypeLoadException)
                    {
                        // An attribute of the type is missing from this runtime (e.g. Mono has no
                        // System.Management.Instrumentation); such a type is no export.
                        continue;
                    }

                    foreach (var export in exports)
                    {
                        var serviceType = export.ContractType ?? type;
                        services.Add(new ServiceDescriptor(serviceType, string.IsNullOrEmpty(export.ContractName) ? null : export.ContractName, type, lifetime));
                        if (!string.IsNullOrEmpty(export.ContractName))
                        {
                            // A named export (e.g. a configurator) is also listed unnamed, as the
                            // providers' are below, so ResolveAll<T> enumerates it.
                            services.Add(new ServiceDescriptor(serviceType, type, lifetime));
                        }

                        if (serviceType == typeof(IExportProvider))
                        {
                            try
                            {
                                providers.Add((IExportProvider)Activator.CreateInstance(type));
                            }
                            catch (Exception ex)
                            {
                                Logger.Exception(ex, "Failed to create export provider {0}", type.FullName);
                            }
                        }
                    }
                }
            }

            foreach (var provider in providers)
            {
                foreach (var info in provider.Exports)
                {
                    var lifetime = ToLifetime(info.ExportClassFactoryType);
                    foreach (var service in info.Services)
                    {
                        var implementation = info.Implementation;
                        services.Add(implementation == null
                            ? new ServiceDescriptor(service.ServiceType, service.Name, info.ImplementationType, lifetime)
                            : new ServiceDescriptor(service.ServiceType, service.Name, (sp, key) => implementation(new ServiceProviderResolver(sp)), lifetime));
                        if (service.Name != null)
                        {
                            // Named exports (the hash factories, signature algorithms and verifiers) are
                            // also listed unnamed, so GetServices/ResolveAll<T> enumerate all of them.
                            services.Add(implementation == null
                                ? new ServiceDescriptor(service.ServiceType, info.ImplementationType, lifetime)
                                : new ServiceDescriptor(service.ServiceType, sp => implementation(new ServiceProviderResolver(sp)), lifetime));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the current resolver and so the services it holds (the singletons the
        /// environment created); a later Initialize reports that it was not initialised before.
        /// </summary>
        public static void Shutdown()
        {
            AgentResolver.Current?.Dispose();
            Interlocked.Exchange(ref _initialized, 0);
        }

        private static ServiceLifetime ToLifetime(ExportClassFactoryType factoryType)
        {
            switch (factoryType)
            {
                case ExportClassFactoryType.Singleton:
                case ExportClassFactoryType.ProcessReadWrite:
                // A process runs as one user, so one instance per user is one for the process.
                case ExportClassFactoryType.PerUser:
                    return ServiceLifetime.Singleton;
                case ExportClassFactoryType.PerContainer:
                    return ServiceLifetime.Scoped;
                default:
                    return ServiceLifetime.Transient;
            }
        }

        /// <summary>
        /// Elderen.Agent, those given (may be null) and every loaded assembly that references it.
        /// </summary>
        internal static IEnumerable<Assembly> GetAgentAssemblies(IEnumerable<Assembly> assemblies = null)
        {
            var agentAssembly = typeof(AgentEnvironment).Assembly;
            var agentAssemblyName = agentAssembly.GetName().Name;
            return new[] { agentAssembly }
                .Concat(assemblies ?? Enumerable.Empty<Assembly>())
                .Concat(AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == agentAssemblyName)))
                .Distinct();
        }

        /// <summary>
        /// The types that load; an assembly whose other types need a missing assembly still gives
        /// the rest.
        /// </summary>
        internal static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }
    }
}
