/*
 * Applies an enumeration element by finding the item whose DisplayName equals the supplied string.
 * That item's Value or ValueList is turned into registry actions under the element's effective
 * key. A non-string value, an unknown name, or an item with neither Value nor ValueList throws
 * InvalidOperationException.
 */
using Elderen.Agent.GroupPolicy.Handlers;
using Elderen.Data.Contracts.GroupPolicy;
using Elderen.Data.Contracts.GroupPolicy.Elements;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace Elderen.Agent.GroupPolicy.Handlers
{
    [Export(typeof(IElementHandler<EnumerationElement>))]
    public class EnumerationElementHandler : BaseElementHandler<EnumerationElement>
    {
        protected override IList<IGroupPolicyAction> OnProcessElement(EnumerationElement element, PolicyDefinition policyDefinition, RegistryKey policyKey, object value)
        {
            // A null value also fails this check and throws.
            if (!(value is string))
            {
                throw new InvalidOperationException($"EnumerationElementHandler expects a string value");
            }

            var selectedEnum = (string)value;

            // This travels item's collection rather than using indexing to catch the (should never happen) multiple items with the same name
            var matchingItem = element.Item.FirstOrDefault(i => i.DisplayName == selectedEnum);

            if (matchingItem == null)
            {
                throw new InvalidOperationException($"EnumerationElementHandler was unable to discover Item '{selectedEnum}'");
            }

            // Value is checked first, so an item that has both is applied through Value only and
            // its ValueList is ignored.
            if (matchingItem.Value != null)
            {
                return matchingItem.Value.ApplyToRegistry(element, policyKey);
            }

            if (matchingItem.ValueList != null)
            {
                return matchingItem.ValueList.ApplyToRegistry(element, policyKey);
            }

            throw new InvalidOperationException($"EnumerationElementHandler was unable to discover what to apply");
            
        }
    }
}
