/*
 * Writes a multi-text element as a MultiString value from a string array, passing Soft on from the
 * element. A delete marker yields a delete action. Null or any other type, including an object
 * array that holds strings, throws NotImplementedException. When the helper gives no action, null
 * is returned.
 */
using Elderen.Data.Contracts.GroupPolicy.Elements;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Elderen.Data.Contracts.GroupPolicy;

namespace Elderen.Agent.GroupPolicy.Handlers
{
    [Export(typeof(IElementHandler<MultiTextElement>))]
    public class MultiTextElementHandler : BaseElementHandler<MultiTextElement>
    {
        protected override IList<IGroupPolicyAction> OnProcessElement(MultiTextElement element, PolicyDefinition policyDefinition, RegistryKey policyKey, object value)
        {
            string[] strValue = null;

            if (value is ValueDelete)
            {
                return new List<IGroupPolicyAction>()
                {
                    ElementHandlerHelper.ApplyDeleteValue(policyKey, element.Key, element.ValueName)
                };
            }
            else if (value is string[])
            {
                strValue = (string[])value;
            }

            if (strValue != null)
            {
                var action =  ElementHandlerHelper.ApplyValue(policyKey, element.Key, element.ValueName, RegistryValueKind.MultiString, strValue, element.Soft);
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
                throw new NotImplementedException();
            }

            
        }
    }
}
