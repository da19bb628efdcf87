namespace Elderen.Agent
{
    /// <summary>
    /// Takes only the event args and no sender, like ClientItemsChangedEventHandler.
    /// </summary>
    public delegate void ApplicablePoliciesChangedEventHandler(ApplicablePoliciesChangedEventArgs args);
}
