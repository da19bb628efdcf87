/*
 * Contract for turning one policy element and its supplied value into registry actions under a
 * policy key.
 */
using Elderen.Data.Contracts.GroupPolicy;
using Elderen.Data.Contracts.GroupPolicy.Elements;
using Microsoft.Win32;
using System.Collections.Generic;

namespace Elderen.Agent.GroupPolicy.Handlers
{
    public interface IElementHandler
    {
        IList<IGroupPolicyAction> ProcessElement(Element element, PolicyDefinition policyDefinition, RegistryKey policyKey, object value);
    }
}
