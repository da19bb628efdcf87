/*
 * Writes a text element as a String value, or as ExpandString when Expandable is set, passing Soft
 * on from the element. A delete marker yields a delete action instead.
 */
using Elderen.Data.Contracts.GroupPolicy.Elements;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Elderen.Agent.GroupPolicy.Handlers;
using Elderen.Data.Contracts.GroupPolicy;

namespace Elderen.Agent.GroupPolicy.Handlers
{
    [Export(typeof(IElementHandler<TextElement>))]
    public class TextElementHandler : BaseElementHandler<TextElement>
    {
        protected override IList<IGroupPolicyAction> OnProcessElement(TextElement element, PolicyDefinition policyDefinition, RegistryKey policyKey, object value)
        {
            string strValue = null;

            // A delete marker returns a one-item list without checking the helper's result for
            // null.
            if (value is ValueDelete)
            {
                return new List<IGroupPolicyAction>()
                {
                    ElementHandlerHelper.ApplyDeleteValue(policyKey, element.Key, element.ValueName)
                };
            }
            else if (value is string)
            {
                strValue = (string)value;
            }

            // An empty string is not null, so it is written as an empty value. Null or a
            // non-string value throws NotImplementedException.
            if (strValue != null)
            {
                // For example, "%ProgramFiles%\App" on an Expandable element is stored as
                // ExpandString, so readers can expand the variable.
                var action = ElementHandlerHelper.ApplyValue(policyKey, element.Key, element.ValueName, element.Expandable ? RegistryValueKind.ExpandString : RegistryValueKind.String, strValue, element.Soft);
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
