/*
 * Exposes a HashSet<T> through the IReadOnlySet<T> interface. AsReadOnly wraps the set, and the
 * wrapper passes Count, Contains and enumeration straight through to it.
 */
using System.Collections;
using System.Collections.Generic;

namespace Elderen.Core.Collections.Generic
{
    public sealed class ReadOnlyHashSetWrapper<T> : IReadOnlySet<T>
    {
        /// <summary>
        /// Holds the caller's set itself, not a copy, so later changes to that set show through the
        /// wrapper.
        /// </summary>
        private HashSet<T> _hashSet;

        public ReadOnlyHashSetWrapper(HashSet<T> hashSet)
        {
            // A null set is rejected here, so every member can rely on _hashSet being non-null.
            _hashSet = hashSet ?? throw new System.ArgumentNullException(nameof(hashSet));
        }

        public int Count => _hashSet.Count;

        public bool Contains(T check)
        {
            return _hashSet.Contains(check);
        }
        
        public IEnumerator<T> GetEnumerator()
        {
            return _hashSet.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _hashSet.GetEnumerator();
        }
    }

    public static class IReadOnlyHashSetExtensions
    {
        public static IReadOnlySet<T> AsReadOnly<T>(this HashSet<T> _this)
        {
            return new ReadOnlyHashSetWrapper<T>(_this);
        }
    }
}
