namespace Zendedex.Annotations
{
    /// <summary>
    /// Marks a type whose instances do not change after construction; nothing here enforces it.
    /// </summary>
    public interface IImmutable
    {
    }
}
