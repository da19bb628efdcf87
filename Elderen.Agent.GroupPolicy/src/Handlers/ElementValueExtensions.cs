/*
 * Turns group policy values and value lists into deferred registry actions. An element's key is
 * resolved against the policy key, and ElementHandlerHelper then builds a set or delete action for
 * each value. Decimal, long decimal and string values map to DWord, QWord and String. The
 * element-taking overloads resolve the effective key first and then delegate to the key-taking
 * overloads.
 */
using System;
using System.Collections.Generic;
using Elderen.Data.Contracts.GroupPolicy;
using Elderen.Data.Contracts.GroupPolicy.Elements;
using Microsoft.Win32;

namespace Elderen.Agent.GroupPolicy.Handlers
{

    public static class ElementValueExtensions
    {
        public static RegistryKey GetEffectiveKey(this Element _this, RegistryKey policyKey)
        {
            // An empty or null element key means the element writes directly under the policy key.
            if (string.IsNullOrEmpty(_this.Key))
            {
                return policyKey;
            }

            return ElementHandlerHelper.GetEffectiveKey(policyKey, _this.Key);
        }

	    public static IList<IGroupPolicyAction> ApplyToRegistry(this GroupPolicyValue _this, RegistryKey policyKey, String elementKey, string elementName, bool? isSoft = null)
		{
		    // A delete marker always produces exactly one delete action, with no attempt at type
		    // mapping.
		    if (_this.Value is ValueDelete delete)
		    {
		        return new List<IGroupPolicyAction>()
		        {
		            ElementHandlerHelper.ApplyDeleteValue(policyKey, elementKey, elementName)
		        };
		    }

            if (TryGetRegistryKindValue(_this, out RegistryValueKind kind, out object value))
		    {
		        var action = ElementHandlerHelper.ApplyValue(policyKey, elementKey, elementName, kind, value, null);
		        // The helper may return no action. In that case this returns null rather than an
		        // empty list, so callers must handle null.
		        if (action == null)
		        {
		            return null;
		        }

		        return new List<IGroupPolicyAction>()
		        {
		            action
		        };
		    }
		    else
		    {
                // The single-value overload treats an unmapped value type as an error, and the
                // ValueList overload does not.
                throw new NotImplementedException($"Type GroupPolicyValue type {_this.Value.GetType()} not implemented");
		    }
		}

	    public static IList<IGroupPolicyAction> ApplyToRegistry(this GroupPolicyValue _this, Element element, RegistryKey policyKey)
	    {
            var effectivePolicyKey = element.GetEffectiveKey(policyKey);
            // Passes the element's own key and value name on to the helper together with the
            // already resolved key.
            return ApplyToRegistry(_this, effectivePolicyKey, element.Key, element.ValueName, null);
	    }

        /// <summary>
        /// Items write against the key resolved from DefaultKey unless they name their own item.Key.
        /// Items whose value maps to no registry kind are skipped without an error, unlike the single-value overload.
        /// </summary>
        public static IList<IGroupPolicyAction> ApplyToRegistry(this ValueList _this, RegistryKey policyKey)
        {
            // DefaultKey goes straight to the helper, without the empty-key fallback that
            // GetEffectiveKey applies.
            var effectTargetKey = ElementHandlerHelper.GetEffectiveKey(policyKey, _this.DefaultKey);
            var actions = new List<IGroupPolicyAction>();
            foreach (var item in _this.Item)
            {
                if (item.Value.Value is ValueDelete)
                {
                    var action = ElementHandlerHelper.ApplyDeleteValue(effectTargetKey, item.Key, item.ValueName);
                    if (action != null)
                    {
                        actions.Add(action);
                    }
                }
                else if (TryGetRegistryKindValue(item.Value, out RegistryValueKind kind, out object value))
                {
                    var action = ElementHandlerHelper.ApplyValue(effectTargetKey, item.Key, item.ValueName, kind, value, null);
                    if (action != null)
                    {
                        actions.Add(action);
                    }
                }
	            
            }

            return actions;
        }

        public static IList<IGroupPolicyAction> ApplyToRegistry(this ValueList _this, Element element, RegistryKey policyKey)
        {
            var effectiveKey = element.GetEffectiveKey(policyKey);
            return ApplyToRegistry(_this, effectiveKey);
        }

        /// <summary>
        /// Maps a value to its registry kind and payload: ValueDecimal gives DWord,
        /// ValueLongDecimal gives QWord and string gives String. Any other type returns false, with
        /// the outputs set to Unknown and null.
        /// </summary>
        private static bool TryGetRegistryKindValue(GroupPolicyValue value, out RegistryValueKind valueKind, out object registryValue)
        {
            valueKind = RegistryValueKind.Unknown;
            registryValue = null;
            if (value.Value is ValueDecimal decValue)
            {
                valueKind = RegistryValueKind.DWord;
                registryValue = decValue.Value;
                return true;
            }
            else if (value.Value is ValueLongDecimal longDecValue)
            {
                valueKind = RegistryValueKind.QWord;
                registryValue = longDecValue.Value;
                return true;
            }
            else if (value.Value is string stringValue)
            {
                valueKind = RegistryValueKind.String;
                registryValue = value.Value;
                return true;
            }

            return false;
        }
    }
}
