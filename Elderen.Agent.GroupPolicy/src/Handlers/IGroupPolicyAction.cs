/*
 * A deferred registry change that does nothing until ApplyAction is called.
 */
namespace Elderen.Agent.GroupPolicy.Handlers
{
    public interface IGroupPolicyAction
    {
        void ApplyAction();
    }
}
