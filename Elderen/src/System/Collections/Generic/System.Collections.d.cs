/*
 * Declares a read-only collection contract: enumerable items plus Count.
 */
namespace System.Collections.Generic {
    public interface IReadOnlyCollection<T> : System.Collections.Generic.IEnumerable<T> {
        int Count { get; }
    }
}
