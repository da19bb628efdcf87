using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Zendedex.Logging;
using Zendedex.Extensions;

namespace Elderen.Agent.Configuration
{
    /// <summary>
    /// Provides access to the low-level configuration storage used by the Elderen agent and endpoint.
    /// </summary>
    [Export(typeof(IAgentConfigurationStorage))]
    public sealed class AgentConfigurationStorage : IAgentConfigurationStorage
    {
        public const string ConfigurationSettingsKeyName = "Configuration";

        private readonly IApplicationLog _log;

        public AgentConfigurationStorage(IApplicationLog log)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        public T GetValue<T>(string name)
        {
            // Opened read-only. If either key is missing, default(T) is returned, which is null
            // for string.
            using (var elderenKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Elderen\Agent", false))
            using (var settingsKey = elderenKey?.OpenSubKey(ConfigurationSettingsKeyName, false))
            {
                // The cast is not checked against the stored kind. T must match it, so a DWORD
                // read as string throws InvalidCastException.
                return settingsKey == null ? default(T) : (T)settingsKey.GetValue(name);
            }
        }

        public void SetValue(string name, object value, RegistryValueKind valueKind)
        {
            // Opens or creates both keys writable, which needs write access to HKLM.
            using (var elderenKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Elderen\Agent"))
            using (var settingsKey = elderenKey.CreateSubKey(ConfigurationSettingsKeyName))
            {
                _log.Info($"Setting agent config value \"{name}\" to \"{value}\".");

                settingsKey.SetValue(name, value, valueKind);
            }
        }

        /// <summary>
        /// For values stored as strings, attempt to parse them as a GUID. A value that cannot be parsed as a GUID should be considered null.
        /// </summary>
        public Guid? GetGuidValue(string name)
        {
            var value = GetValue<string>(name);

            if (value == null)
            {
                return null;
            }
            else if (!Guid.TryParse(value, out var guid))
            {
                _log.Warning($"Found invalid Guid value \"{value}\" in {name}.");

                return null;
            }
            else
            {
                return guid;
            }
        }

        /// <summary>
        /// For values stored as a comma-separated string, attempt to parse them as a list of GUIDs. A value that cannot be parsed as a GUID should be skipped.
        /// </summary>
        public IEnumerable<Guid> GetGuidValues(string name)
        {
            var value = GetValue<string>(name);

            if (value == null)
            {
                // Only an absent value returns null. A stored empty string gives an empty
                // sequence.
                return null;
            }
            else
            {
                // Select is lazy, so parsing and warnings repeat on every enumeration. Example:
                // "id1,,bad" splits into two entries. "bad" is logged and mapped to null before
                // IsNotNull.
                return value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(
                    v =>
                    {
                        if (!Guid.TryParse(v, out var guid))
                        {
                            _log.Warning($"Found invalid Guid value \"{v}\" in \"{name}\".");

                            return (Guid?)null;
                        }
                        else
                        {
                            return guid;
                        }
                    }
                ).IsNotNull();
            }
        }

        public void SetValue(string name, Guid? value)
        {
            // Null is stored as the empty string. GetGuidValue later logs that as invalid and
            // returns null.
            string strVal = value.HasValue ? value.ToString() : string.Empty;
            this.SetValue(name, strVal, RegistryValueKind.String);
        }

        public void SetValues(string name, IEnumerable<Guid> values)
        {
            // Joined with the same comma that GetGuidValues splits on. Null values are stored as
            // the empty string, which reads back as an empty sequence.
            string strVal = (values != null) ? string.Join(",", values) : string.Empty;
            this.SetValue(name, strVal, RegistryValueKind.String);
        }
    }
}
