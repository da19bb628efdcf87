/*
 * Writes Value under ValueName in Key with the given registry kind. Nothing is written until
 * ApplyAction is called.
 */
using Elderen.Win32;
using Microsoft.Win32;

namespace Elderen.Agent.GroupPolicy.Handlers.Actions
{
    public class SetRegistryValueAction : BaseRegistryAction
    {
        public object Value { get; set; }

        public RegistryValueKind Kind { get; set; }

        public override void ApplyAction()
        {
            var parent = Key.GetParent(true);
            Key.SetValue(ValueName, Value, Kind);
        }
    }
}
