/*
 * Lazily computes a value once, on the first read of Value, using double-checked locking on the
 * instance. The result is boxed in a Ref, so a loaded null or default value can be told apart from
 * a value that is not yet loaded. Reset drops the box so the next read runs the initializer again.
 * Dispose disposes a loaded IDisposable value before resetting.
 */
using System;

namespace Elderen
{
    public sealed class SafeLazy<T> : ISafeLazy<T>
    {
        private Ref<T> _value;
        private readonly Func<T> _valueInitializer;

        public bool ValueLoaded => _value != null;
        public T Value
        {
            get
            {
                // The field is read into a local once, so the unlocked fast path and the return
                // use the same box. If the initializer throws, nothing is stored and the next read
                // tries again.
                var loaded = _value;
                if (loaded == null)
                {
                    lock (this)
                    {
                        loaded = _value;
                        if (loaded == null)
                        {
                            _value = loaded = new Ref<T>(_valueInitializer());
                        }
                    }
                }
                return loaded.Value;
            }
        }

        public SafeLazy(Func<T> valueInitializer)
        {
            if (valueInitializer == null) throw new ArgumentNullException("valueInitializer");
            _valueInitializer = valueInitializer;
        }

        /// <summary>
        /// Never runs the initializer: it reports only a value already loaded, and otherwise
        /// returns false with default(T).
        /// </summary>
        public bool TryGetValue(int timeoutMs, out T value)
        {
            var loaded = _value;
            if (loaded != null)
            {
                value = loaded.Value;
                return true;
            }
            value = default(T);
            return false;
        }

        public void Reset()
        {
            _value = null;
        }

        public void Dispose()
        {
            var loaded = _value;
            if (loaded != null)
            {
                (loaded.Value as IDisposable)?.Dispose();
            }
            Reset();
        }
    }
}
