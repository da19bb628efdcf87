/*
 * Exposes the agents listed in the registry as instances of a decoupled WMI provider in
 * root\Elderen. Enumeration reads the "Agents" subkey, where each value name is a type name and
 * its data is the assembly that holds it. Each resolvable type becomes one ManagementAgent, cached
 * in a static dictionary keyed by that value name. Binding only consults the cache, so a bind
 * before any enumeration finds nothing. Each instance reports its type's names and its assembly's
 * file version as WMI properties. A subclass publishes the resource discovery agent as one fixed
 * instance that is returned for every enumeration and bind.
 */
using Elderen.Diagnostics;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Management.Instrumentation;
using System.Reflection;
using Elderen.Agent.Management;

[assembly: WmiConfiguration(ManagementAgent.WmiNamespace, HostingModel = ManagementHostingModel.Decoupled)]

namespace Elderen.Agent.Management
{
    [ManagementEntity(Singleton = false)]
    public class ManagementAgent
    {
        /// <summary>
        /// The WMI namespace of the agents' provider classes.
        /// </summary>
        public const string WmiNamespace = @"root\Elderen";

        private Version _version;
        private Type _type;

        /// <summary>
        /// Shared by every WMI request in the process; ConcurrentDictionary keeps enumerations that
        /// overlap from corrupting it.
        /// </summary>
        static ConcurrentDictionary<string, ManagementAgent> dictManagementAgents = new ConcurrentDictionary<string, ManagementAgent>();

        [ManagementEnumerator]
        public static System.Collections.IEnumerable EnumerateAgent()
        {
            var agentList = new List<ManagementAgent>();

            using (var regSetting = CoreManagementAgent.GetAmsSettingsKey(false))
            {
                using (var regAgents = regSetting.OpenSubKey("Agents"))
                {
                    foreach (var agentName in regAgents.GetValueNames())
                    {
                        var agentAssemblyQualifiedName = regAgents.GetValue(agentName) as string;
                        if (!string.IsNullOrEmpty(agentAssemblyQualifiedName))
                        {
                            // Joins the value name and its data into an assembly-qualified name,
                            // e.g. value "Elderen.Agent.X" with data "Elderen.Agent" gives
                            // "Elderen.Agent.X, Elderen.Agent".
                            var typeName = string.Format("{0}, {1}", agentName, agentAssemblyQualifiedName);
                            if (dictManagementAgents.ContainsKey(agentName))
                            {
                                // A cached agent is reused, so its type and version stay as first
                                // read even if the registry value changes later.
                                agentList.Add(dictManagementAgents[agentName]);
                            }
                            else
                            {
                                try
                                {
                                    // Type.GetType returns null for a type it cannot find, which
                                    // skips that agent without logging; load errors that throw go
                                    // to the catch.
                                    var agentType = Type.GetType(typeName);
                                    if (agentType != null)
                                    {
                                        var agent = new ManagementAgent(agentType);
                                        // If an overlapping enumeration cached this name first,
                                        // TryAdd leaves that entry in place, while this call still
                                        // returns its own new instance.
                                        dictManagementAgents.TryAdd(agentName, agent);
                                        agentList.Add(agent);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger.Exception(ex, "Failed to initialize agent {0} for WMI enumeration", typeName);
                                }
                            }
                        }
                    }
                }
            }

            return agentList;
        }

        [ManagementBind]
        public static ManagementAgent GetAgent([ManagementName("AgentName")] string id)
        {
            // Looks up by registry value name; this matches the AgentName key only when the value
            // name equals the type's full name.
            if (!dictManagementAgents.ContainsKey(id)) return null;
            return dictManagementAgents[id];
        }

        private ManagementAgent(ManagementAgent ma)
        {
            this._type = ma._type;
            this._version = ma._version;
        }

        // ReSharper disable once UnusedParameter.Local
        protected ManagementAgent(Type type, bool isStatic = false)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            this._type = type;
            try
            {
                object[] attrs = type.Assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
                if (attrs.Length > 0)
                    this._version = new Version(((AssemblyFileVersionAttribute)attrs[0]).Version);
            }
            catch (Exception)
            {
            }

            if (this._version == null)
                this._version = new Version(0, 0, 0, 0);
        }

        ~ManagementAgent()
        {
        }

        [ManagementKey]
        public string AgentName
        {
            get { return _type.FullName; }
        }

        [ManagementProbe]
        public string AgentQualifiedName
        {
            get { return _type.AssemblyQualifiedName; }
        }

        [ManagementProbe]
        public string AgentVersion
        {
            get { return _version.ToString(); }
        }

        [ManagementProbe]
        public int VersionMajor
        {
            get { return _version.Major; }
        }

        [ManagementProbe]
        public int VersionMinor
        {
            get { return _version.Minor; }
        }

        /// <summary>
        /// Version leaves unspecified parts at -1, so a file version of "1.2" reports Build and
        /// Revision as -1.
        /// </summary>
        [ManagementProbe]
        public int VersionBuild
        {
            get { return _version.Build; }
        }

        [ManagementProbe]
        public int VersionRevision
        {
            get { return _version.Revision; }
        }
    }

    [ManagementEntity(Name = "ResourceDiscoveryAgent", Singleton = false)]
    public class ResourceDiscoveryMananagementAgent : ManagementAgent
    {
        /// <summary>
        /// Created once when the type is initialised and returned by both enumeration and bind
        /// below.
        /// </summary>
        static ResourceDiscoveryMananagementAgent _agent = new ResourceDiscoveryMananagementAgent(true);

        [ManagementEnumerator]
        public static System.Collections.IEnumerable EnumerateAgent()
        {
            return new List<ResourceDiscoveryMananagementAgent> { _agent };
        }

        private ResourceDiscoveryMananagementAgent(bool isStatic) : base(typeof(Elderen.Agent.ResourceDiscoveryAgent), true)
        {
        }

        [ManagementBind]
        public ResourceDiscoveryMananagementAgent([ManagementName("AgentName")] string agentName) : base(typeof(Elderen.Agent.ResourceDiscoveryAgent))
        {
        }

        [ManagementBind]
        public new static ResourceDiscoveryMananagementAgent GetAgent([ManagementName("AgentName")] string id)
        {
            return _agent;
        }
    }
}
