/*
 * Declares immutable and read-only collection contracts: a keyed read-only dictionary, plus
 * immutable dictionary, list and set interfaces. Every modifying member returns a collection of
 * its own interface type instead of void, so callers must keep working with the returned value.
 * The immutable dictionary builds on the IReadOnlyDictionary declared in this same namespace for
 * keyed lookup, and on IReadOnlyCollection for Count.
 */
namespace System.Collections.Immutable {
    public interface IImmutableDictionary<TKey, TValue> : System.Collections.Generic.IReadOnlyCollection<System.Collections.Generic.KeyValuePair<TKey, TValue>>, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<TKey, TValue>>, System.Collections.Immutable.IReadOnlyDictionary<TKey, TValue> {
        System.Collections.Immutable.IImmutableDictionary<TKey, TValue> Add(TKey key, TValue value);
        System.Collections.Immutable.IImmutableDictionary<TKey, TValue> AddRange(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<TKey, TValue>> pairs);
        System.Collections.Immutable.IImmutableDictionary<TKey, TValue> Clear();
        System.Collections.Immutable.IImmutableDictionary<TKey, TValue> Remove(TKey key);
        System.Collections.Immutable.IImmutableDictionary<TKey, TValue> RemoveRange(System.Collections.Generic.IEnumerable<TKey> keys);
        System.Collections.Immutable.IImmutableDictionary<TKey, TValue> SetItem(TKey key, TValue value);
    }
    /// <summary>
    /// Declares Count itself instead of inheriting IReadOnlyCollection, so an
    /// IImmutableList&lt;T&gt; cannot be passed where an IReadOnlyCollection&lt;T&gt; is expected.
    /// </summary>
    public interface IImmutableList<T> : System.Collections.Generic.IEnumerable<T>, Zendedex.Annotations.IAnnotation, Zendedex.Annotations.IThreadSafe {
        int Count { get; }
        System.Collections.Immutable.IImmutableList<T> Add(T value);
        System.Collections.Immutable.IImmutableList<T> AddRange(System.Collections.Generic.IEnumerable<T> items);
        T this[int index] { get; }
    }
    public interface IImmutableSet<T> : System.Collections.Generic.IReadOnlyCollection<T>, System.Collections.Generic.IEnumerable<T> {
        System.Collections.Immutable.IImmutableSet<T> Add(T value);
        bool Contains(T value);
    }
    /// <summary>
    /// Lookup contract that IImmutableDictionary inherits; Keys and Values are exposed only as
    /// enumerables.
    /// </summary>
    public interface IReadOnlyDictionary<TKey, TValue> : System.Collections.Generic.IReadOnlyCollection<System.Collections.Generic.KeyValuePair<TKey, TValue>>, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<TKey, TValue>> {
        TValue this[TKey key] { get; }
        System.Collections.Generic.IEnumerable<TKey> Keys { get; }
        System.Collections.Generic.IEnumerable<TValue> Values { get; }
        bool ContainsKey(TKey key);
        bool TryGetValue(TKey key, out TValue value);
    }
}
