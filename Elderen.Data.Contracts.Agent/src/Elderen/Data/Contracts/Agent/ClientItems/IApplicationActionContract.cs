namespace Elderen.Data.Contracts.Agent.ClientItems
{
    /// <summary>
    /// Marks the client items that are application actions.
    /// </summary>
    public interface IApplicationActionContract : IClientItemContract
    {
    }
}
