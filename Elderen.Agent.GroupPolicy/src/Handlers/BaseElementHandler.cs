/*
 * Connects the non-generic IElementHandler that GroupPolicyAgent calls to typed handlers.
 * ProcessElement casts the element to TElement and forwards it, so an element of another type
 * throws InvalidCastException.
 */
using Elderen.Data.Contracts.GroupPolicy;
using Elderen.Data.Contracts.GroupPolicy.Elements;
using Microsoft.Win32;
using System.Collections.Generic;

namespace Elderen.Agent.GroupPolicy.Handlers
{
    public abstract class BaseElementHandler<TElement> : IElementHandler<TElement>, IElementHandler where TElement : Element
    {
        public IList<IGroupPolicyAction> ProcessElement(Element element, PolicyDefinition policyDefinition, RegistryKey policyKey, object value) => OnProcessElement((TElement)element, policyDefinition, policyKey, value);

        protected abstract IList<IGroupPolicyAction> OnProcessElement(TElement element, PolicyDefinition policyDefinition, RegistryKey policyKey, object value);
    }
}
