namespace Zendedex
{
    /// <summary>
    /// The outcome of a try-resolution: whether it succeeded and, if so, the value.
    /// </summary>
    public interface IResolutionResult<T>
    {
        bool Resolved { get; }

        T Value { get; }
    }
}
