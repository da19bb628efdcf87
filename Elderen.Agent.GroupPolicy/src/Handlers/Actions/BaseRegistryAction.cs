/*
 * Base for registry actions: carries the target key and value name, while each subclass supplies
 * ApplyAction.
 */
using Microsoft.Win32;

namespace Elderen.Agent.GroupPolicy.Handlers.Actions
{
    public abstract class BaseRegistryAction : IGroupPolicyAction
    {
        public RegistryKey Key { get; set; }

        public string ValueName { get; set; }

        public abstract void ApplyAction();
    }
}
