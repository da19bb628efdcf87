using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Instrumentation;
using System.Reflection;
using Elderen.Diagnostics;

namespace Elderen.Agent.Management
{
    /// <summary>
    /// Serves the WMI classes of the management agents (ManagementAgent and its subclasses) of an
    /// assembly as decoupled providers ([assembly: WmiConfiguration]) until the service stops; each
    /// assembly is tried once in the process.
    /// </summary>
    public static class ManagementProviders
    {
        private static readonly HashSet<Assembly> _assemblies = new HashSet<Assembly>();
        private static readonly List<Type> _registered = new List<Type>();

        /// <summary>
        /// A failure (e.g. no WMI) is logged and stops the step for this assembly.
        /// </summary>
        public static void Register(Assembly assembly)
        {
            lock (_registered)
            {
                if (!_assemblies.Add(assembly))
                {
                    return;
                }
                try
                {
                    foreach (var type in AgentEnvironment.GetTypes(assembly).Where(t => typeof(ManagementAgent).IsAssignableFrom(t) && !t.IsAbstract))
                    {
                        RegisterType(type);
                        _registered.Add(type);
                        Logger.Info("Registered the WMI provider {0}", type.FullName);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, "Failed to register the WMI providers of {0}", assembly.GetName().Name);
                }
            }
        }

        public static void Unregister()
        {
            lock (_registered)
            {
                foreach (var type in _registered)
                {
                    try
                    {
                        UnregisterType(type);
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex, "Failed to unregister the WMI provider {0}", type.FullName);
                    }
                }
                _registered.Clear();
            }
        }

        private static void RegisterType(Type type)
        {
            InstrumentationManager.RegisterType(type);
        }

        private static void UnregisterType(Type type)
        {
            InstrumentationManager.UnregisterType(type);
        }
    }
}
