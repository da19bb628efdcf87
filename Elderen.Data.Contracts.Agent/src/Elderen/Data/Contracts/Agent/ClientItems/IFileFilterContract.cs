namespace Elderen.Data.Contracts.Agent.ClientItems
{
    /// <summary>
    /// Marks the application filters that match files.
    /// </summary>
    public interface IFileFilterContract : IApplicationFilterContract
    {
    }
}
