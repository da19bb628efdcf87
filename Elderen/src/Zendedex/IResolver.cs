namespace Zendedex
{
    /// <summary>
    /// The resolver components take as a dependency.
    /// </summary>
    public interface IResolver : IResolverComponentContext
    {
    }
}
