namespace Elderen.Data.Contracts.Agent.ClientItems
{
    /// <summary>
    /// Marks the file filters whose file set is worked out on the agent.
    /// </summary>
    public interface IDynamicFileFilterContract : IFileFilterContract
    {
    }
}
