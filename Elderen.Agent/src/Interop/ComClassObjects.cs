using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Elderen.Diagnostics;
using Zendedex;
using Zendedex.Attributes;

namespace Elderen.Agent.Interop
{
    /// <summary>
    /// The COM class objects the service registers while it runs: one ExportClassFactory for each
    /// [ComVisible(true)] class of the agent assemblies (e.g. ClientItemManager, the application
    /// control COM servers), so COM clients get their instances from the service.
    /// </summary>
    public static class ComClassObjects
    {
        private static readonly List<int> _registrations = new List<int>();

        /// <summary>
        /// A class whose registration is refused is logged and skipped; a COM runtime that cannot
        /// be reached stops the step, logged once.
        /// </summary>
        public static void Register(IResolver resolver)
        {
            try
            {
                foreach (var factory in GetClassFactories(resolver))
                {
                    var clsid = factory.ClassType.GUID;
                    var hr = ComApi.CoRegisterClassObject(ref clsid, factory, CLSCTX.CLSCTX_LOCAL_SERVER, ComApi.REGCLS_MULTIPLEUSE, out var registration);
                    if (hr != ComApi.S_OK)
                    {
                        Logger.Warning("Failed to register the COM class object of {0} ({1}): 0x{2:X8}", factory.ClassType.FullName, clsid, hr);
                        continue;
                    }
                    lock (_registrations)
                    {
                        _registrations.Add(registration);
                    }
                    Logger.Info("Registered the COM class object of {0} ({1})", factory.ClassType.FullName, clsid);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, "Failed to register the COM class objects");
            }
        }

        public static void Revoke()
        {
            lock (_registrations)
            {
                foreach (var registration in _registrations)
                {
                    try
                    {
                        ComApi.CoRevokeClassObject(registration);
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex, "Failed to revoke COM class object {0}", registration);
                    }
                }
                _registrations.Clear();
            }
        }

        /// <summary>
        /// Each class's lifetime is its ExportClassFactoryType; a class without one is Transient.
        /// </summary>
        public static IEnumerable<ExportClassFactory> GetClassFactories(IResolver resolver)
        {
            return AgentEnvironment.GetAgentAssemblies()
                .SelectMany(AgentEnvironment.GetTypes)
                .Where(t => t.IsClass && t.IsVisible && !t.IsAbstract && IsComVisible(t))
                .Select(t => new ExportClassFactory(t, t.GetCustomAttribute<ExportClassFactoryTypeAttribute>(false)?.ClassFactoryType ?? ExportClassFactoryType.Transient, resolver))
                .ToList();
        }

        private static bool IsComVisible(Type type)
        {
            try
            {
                return type.GetCustomAttribute<ComVisibleAttribute>(false)?.Value == true;
            }
            catch (TypeLoadException)
            {
                // An attribute of the type is missing from this runtime (e.g. Mono has no
                // System.Management.Instrumentation); such a type is no COM class.
                return false;
            }
        }
    }
}
