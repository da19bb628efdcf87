/*
 * Turns a boolean policy element's true or false setting into registry actions. GroupPolicyAgent
 * resolves this class as IElementHandler<BooleanElement> through its Export attribute and calls it
 * only for enabled policies. The list it returns is merged into that policy's actions.
 */
using Elderen.Agent.GroupPolicy.Handlers.Actions;
using Elderen.Data.Contracts.GroupPolicy;
using Elderen.Data.Contracts.GroupPolicy.Elements;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Elderen.Agent.GroupPolicy.Handlers
{
    [Export(typeof(IElementHandler<BooleanElement>))]
    public class BooleanElementHandler : BaseElementHandler<BooleanElement>
    {
        protected override IList<IGroupPolicyAction> OnProcessElement(BooleanElement element, PolicyDefinition policyDefinition, Microsoft.Win32.RegistryKey policyKey, object value)
        {
            // Null or non-bool values throw here. EvaluateSettings catches the exception per
            // element and logs it as a warning, so only this element is skipped.
            if (!(value is bool))
            {
                throw new InvalidOperationException("BooleanElementHandler expects a bool value");
            }
            // Each branch tries the explicit value first, then the list, then a plain DWORD (1 for
            // true, 0 for false). A boolean element has no soft flag.
            if ((bool)value)
            {
                if (element.TrueValue != null)
                {
                    return element.TrueValue.ApplyToRegistry(element, policyKey);
                }
                else if (element.TrueList != null)
                {
                    return element.TrueList.ApplyToRegistry(policyKey);
                }
                else
                {
                    // With an empty element.Key the value goes under the policy key itself;
                    // otherwise it goes under that HKLM subkey. Because isSoft is null, an
                    // existing value is overwritten.
                    var action = ElementHandlerHelper.ApplyValue(policyKey, element.Key, element.ValueName, RegistryValueKind.DWord, 1, null);
                    if (action == null) return null;
                    return new List<IGroupPolicyAction>() { action };
                }
            }
            else
            {
                if (element.FalseValue != null)
                {
                    return element.FalseValue.ApplyToRegistry(element, policyKey);
                }
                else if (element.FalseList != null)
                {
                    return element.FalseList.ApplyToRegistry(policyKey);
                }
                else
                {
                    var action = ElementHandlerHelper.ApplyValue(policyKey, element.Key, element.ValueName, RegistryValueKind.DWord, 0, null);
                    if (action == null) return null;
                    return new List<IGroupPolicyAction>() { action };
                }
            }
        }
    }
}
