namespace Zendedex.Annotations
{
    /// <summary>
    /// Marks a type whose instances may be used from several threads at once; nothing here enforces it.
    /// </summary>
    public interface IThreadSafe
    {
    }
}
