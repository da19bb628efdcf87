/*
 * Writes a long decimal element as a QWord or, when StoreAsText is set, as decimal text. Soft is
 * passed on from the element. The value may be a delete marker, a ValueLongDecimal, a double, or
 * anything that Convert.ToUInt64 accepts. A failed conversion is rethrown as
 * NotImplementedException with the original exception inside.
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
    [Export(typeof(IElementHandler<LongDecimalElement>))]
    public class LongDecimalElementHandler : BaseElementHandler<LongDecimalElement>
    {
        protected override IList<IGroupPolicyAction> OnProcessElement(LongDecimalElement element, PolicyDefinition policyDefinition, RegistryKey policyKey, object value)
        {
            ulong? toStore = null;

            // A delete marker returns at once, so no conversion is attempted.
            if (value is ValueDelete)
            {
                return new List<IGroupPolicyAction>
                {
                    ElementHandlerHelper.ApplyDeleteValue(policyKey, element.Key, element.ValueName)
                };
            }
            else if (value is ValueLongDecimal decimalValue)
            {
                toStore = decimalValue.Value;
            }
            // this may occur if the client (such as powershell) has decided to 'decay' a ulong as a double.
            else if (value is double doubleValue)
            {
                try
                {
                    // Convert.ToUInt64 rounds to the nearest whole number, with ties going to
                    // even, so 2.5 gives 2 and 3.5 gives 4. Values that are negative or too big
                    // throw OverflowException, which is wrapped below.
                    toStore = Convert.ToUInt64(doubleValue);
                }
                catch (Exception ex)
                {
                    throw new NotImplementedException($"Long Decimal Element Handler was unable to convert double value {doubleValue}", ex);
                }
            }
            else
            {
                try
                {
                    // Convert.ToUInt64 returns 0 for null, so a null value stores 0. Strings are
                    // parsed, so "42" gives 42.
                    toStore = Convert.ToUInt64(value);
                }
                catch (Exception ex)
                {
                    throw new NotImplementedException($"Long Decimal Element Handler was unable to convert value type {value.GetType()} ({value.ToString()})", ex);
                }  
            }
            
            IGroupPolicyAction action;
            if (element.StoreAsText)
            {
                // The text form is the plain decimal number, for example 42 becomes "42", written
                // with the String kind.
                action = ElementHandlerHelper.ApplyValue(policyKey, element.Key, element.ValueName, RegistryValueKind.String, toStore.Value.ToString(), element.Soft);
            }
            else
            {
                action = ElementHandlerHelper.ApplyValue(policyKey, element.Key, element.ValueName, RegistryValueKind.QWord, toStore.Value, element.Soft);
            }

            // When the helper gives no action, null is returned rather than an empty list.
            if (action == null)
            {
                return null;
            }

            return new List<IGroupPolicyAction>
            {
                action
            };
        }
    }
}
