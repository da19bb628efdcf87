namespace Elderen.Data.Contracts.Agent.ClientItems
{
    /// <summary>
    /// Marks the client items that are application filters.
    /// </summary>
    public interface IApplicationFilterContract : IClientItemContract
    {
    }
}
