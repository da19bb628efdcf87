namespace Zendedex.Context
{
    /// <summary>
    /// A correlation context that owns an id of its own.
    /// </summary>
    public interface ICorrelationContextRoot : ICorrelationContext
    {
    }
}
