/*
 * Declares a generic contract for objects that expose a read-only key of type TKey.
 */
namespace Elderen.Collections.Generic
{
    public interface IKeyedObject<TKey>
    {
        TKey KeyValue { get; }
    }
}
