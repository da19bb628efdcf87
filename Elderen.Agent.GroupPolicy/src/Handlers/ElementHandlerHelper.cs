using Elderen.Agent.GroupPolicy.Handlers.Actions;
using Microsoft.Win32;
using System;

namespace Elderen.Agent.GroupPolicy.Handlers
{
    /// <summary>
    /// This is a helper for processing group policy elements
    /// 
    /// It provides helper methods to resolve the effective registry key of an element
    /// and to build the registry actions for it.
    /// </summary>
    public static class ElementHandlerHelper
    {
        /// <summary>
        /// An empty keyName means the policy key itself. Any other keyName is a path from the HKLM
        /// root, not from the policy key, and is created if absent.
        /// </summary>
        public static RegistryKey GetEffectiveKey(RegistryKey policyKey, string keyName)
        {
            if (string.IsNullOrEmpty(keyName)) return policyKey;
            // Only policy keys under HKLM are accepted, checked by the prefix of the key name.
            if (!policyKey.Name.StartsWith(Registry.LocalMachine.Name)) throw new NotImplementedException("Non HKLM not suupported");
            return Registry.LocalMachine.CreateSubKey(keyName);
        }

        /// <summary>
        /// This method is designed to provide a single location where actions are defined
        /// so that we can support evaluation and log the actions taken.
        /// </summary>
        public static IGroupPolicyAction ApplyValue(RegistryKey regKey, string valueName, RegistryValueKind registryValueKind, object value)
        {
            return new SetRegistryValueAction() { Key=regKey, ValueName= valueName, Kind = registryValueKind, Value = value };
        }

        /// <summary>
        /// With isSoft true, a named value and an existing value, no action is returned: a soft
        /// element keeps the existing value.
        /// </summary>
        public static IGroupPolicyAction ApplyValue(RegistryKey policyKey, string elementKey, string elementName, RegistryValueKind valueKind, object value, bool? isSoft)
        {
            var regKey = GetEffectiveKey(policyKey, elementKey);
            if (isSoft.HasValue && isSoft.Value && !string.IsNullOrEmpty(elementName) && regKey.GetValue(elementName) != null)
            {
                return null;
            }
            else
            {
                return ApplyValue(regKey, elementName, valueKind, value);
            }
        }

        public static IGroupPolicyAction ApplyDeleteValue(RegistryKey policyKey, string elementKey, string elementName)
        {
            var regKey = GetEffectiveKey(policyKey, elementKey);
            return new DeleteRegistryAction() { Key = regKey, ValueName = elementName };
        }
    }
}
