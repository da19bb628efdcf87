/*
 * Syncs the values of a registry key with a list of name/value pairs, written as String or, if
 * Expandable, as ExpandString. When the element is not additive, existing names that are missing
 * from the list are deleted first. Each pair is then written if its name is absent, if the stored
 * kind differs, or if the stored text differs, so unchanged entries produce no action. The result
 * is always a list, possibly empty.
 */
using Elderen.Data.Contracts.GroupPolicy.Elements;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Elderen.Agent.GroupPolicy.Handlers;
using Elderen.Data.Contracts.GroupPolicy;
using Elderen.Parameters;

namespace Elderen.Agent.GroupPolicy.Handlers
{
    [Export(typeof(IElementHandler<ListElement>))]
    public class ListElementHandler : BaseElementHandler<ListElement>
    {
        protected override IList<IGroupPolicyAction> OnProcessElement(ListElement element, PolicyDefinition policyDefinition, RegistryKey policyKey, object value)
        {
            var items = value as IEnumerable<ParameterValue>;

            // A null value, or any value that is not a sequence of ParameterValue, throws
            // ArgumentException.
            if (!(value is IEnumerable<ParameterValue>))
            {
                throw new ArgumentException($"Expecting {nameof(ParameterValue)}", nameof(value));
            }

            var pvSet = new ParameterValueCollection(items);

            var keyToBeUsed = element.GetEffectiveKey(policyKey);

            // The names are captured once, up front. Because actions only run later, the key does
            // not change while this method decides what to do.
            var existingNames = new HashSet<string>(keyToBeUsed.GetValueNames());

            var hasValuePrefix = !string.IsNullOrEmpty(element.ValuePrefix);

            var actions = new List<IGroupPolicyAction>();

            if (!element.Additive)
            {
                foreach (var existingName in existingNames)
                {
                    // remove entries from key if needed
                    var existingEntryFromList = (hasValuePrefix && existingName.StartsWith(element.ValuePrefix)) ? existingName.Substring(element.ValuePrefix.Length) : existingName;

                    // values not in key should be removed (If prefix has been used should trim this out prior to evaluation)
                    if (!pvSet.Contains(existingEntryFromList))
                    {
                        // The null sub-key makes the delete target keyToBeUsed itself, using the
                        // full stored name, prefix included.
                        actions.Add(ElementHandlerHelper.ApplyDeleteValue(keyToBeUsed, null, existingName));
                    }
                }
            }
            

            foreach (ParameterValue pv in pvSet)
            {
                // For example, prefix "Item" with the name "Foo" gives the value name "ItemFoo".
                var entryName = hasValuePrefix ? element.ValuePrefix + pv.Name : pv.Name;

                if (existingNames.Contains(entryName))
                {
                    var overwriteValueEntry = false;
                    var existingValueKind = keyToBeUsed.GetValueKind(entryName);
                    // Need to overwrite if element value type should be of a different type or if the expandable property has changed
                    if (existingValueKind == RegistryValueKind.Unknown ||
                        ((existingValueKind == RegistryValueKind.ExpandString) &&  !element.Expandable) ||
                        ((existingValueKind == RegistryValueKind.String) && element.Expandable))
                    {
                        overwriteValueEntry = true;
                    }

                    if (!overwriteValueEntry)
                    {
                        // The value is read without expanding environment names, so "%TEMP%\x" is
                        // compared as it is stored. A non-string stored value reads as null and
                        // therefore differs from any non-null wanted value.
                        overwriteValueEntry = !string.Equals(keyToBeUsed.GetValue(entryName, null, RegistryValueOptions.DoNotExpandEnvironmentNames) as string, pv.Value as string);
                    }
	                
                    // need to overwrite only if the value is not what we want it to be and the entry is incorrect
                    if (overwriteValueEntry)
                    {
                        var action = ElementHandlerHelper.ApplyValue(keyToBeUsed, entryName, element.Expandable ? RegistryValueKind.ExpandString : RegistryValueKind.String, pv.Value);
                        if (action != null)
                        {
                            actions.Add(action);
                        }
                    }
                }
                else
                {
                    var action = ElementHandlerHelper.ApplyValue(keyToBeUsed, entryName, element.Expandable ? RegistryValueKind.ExpandString : RegistryValueKind.String, pv.Value);
                    if (action != null)
                    {
                        actions.Add(action);
                    }
                }
            }

            return actions;
        }
    }
}
