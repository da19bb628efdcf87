/*
 * Converts a decimal element's setting to an unsigned 32-bit number and writes it as a DWORD or as
 * text. Given the ValueDelete marker, it deletes the value instead. Conversion failures surface as
 * NotImplementedException, which EvaluateSettings logs per element.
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
    [Export(typeof(IElementHandler<DecimalElement>))]
    public class DecimalElementHandler : BaseElementHandler<DecimalElement>
    {
        protected override IList<IGroupPolicyAction> OnProcessElement(DecimalElement element, PolicyDefinition policyDefinition, RegistryKey policyKey, object value)
        {
            uint? v = null;
            IGroupPolicyAction action = null;
            // The ValueDelete marker yields a single delete action for the element's value, and
            // nothing is written.
            if (value is ValueDelete)
            {
                action = ElementHandlerHelper.ApplyDeleteValue(policyKey, element.Key, element.ValueName);
                if (action == null) return null;
                return new List<IGroupPolicyAction>() { action };
            }
            else if (value is ValueDecimal)
            {
                v = ((ValueDecimal)value).Value;
            }
            else if (value is double)
            {
                double dv = (double)value;
                try
                {
                    // Convert.ToUInt32 rounds to the nearest integer with ties to even, so 2.5
                    // gives 2 and 3.7 gives 4. Results below zero or above uint.MaxValue throw
                    // OverflowException.
                    v = Convert.ToUInt32(dv);
                }
                catch (Exception ex)
                {
                    throw new NotImplementedException(string.Format("Decimal Element Handler was unable to convert double value {0}", dv), ex);
                }
            }
            else
            {
                try
                {
                    // Other types go through Convert. A string "42" gives 42 and an int -1 throws,
                    // while a null value converts to 0 and writes 0.
                    v = Convert.ToUInt32(value);
                }
                catch (Exception ex)
                {
                    throw new NotImplementedException(string.Format("Decimal Element Handler was unable to convert value type {0} ({1})", value.GetType(), value.ToString()), ex);
                }
            }
            // StoreAsText writes the digits as a string, so 300 becomes "300"; otherwise 300 is a
            // DWORD. When a Soft element's value already exists, no action is produced and null is
            // returned.
            if (element.StoreAsText)
            {
                action = ElementHandlerHelper.ApplyValue(policyKey, element.Key, element.ValueName, RegistryValueKind.String, v.Value.ToString(), element.Soft);
            }
            else
            {
                action = ElementHandlerHelper.ApplyValue(policyKey, element.Key, element.ValueName, RegistryValueKind.DWord, v.Value, element.Soft);
            }
            if (action == null) return null;
            return new List<IGroupPolicyAction>() { action };
        }
    }
}
