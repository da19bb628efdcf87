namespace Zendedex.Context
{
    /// <summary>
    /// Creates correlation contexts for the logical call.
    /// </summary>
    public interface ICorrelationContextFactory
    {
        string CurrentCorrelationId { get; }

        ICorrelationContextRoot Create(string id, bool isRoot);

        ICorrelationContextRoot Create(string id);

        ICorrelationContext Get();
    }
}
