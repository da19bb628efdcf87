namespace Elderen
{
    /// <summary>
    /// Mutable box around a value, so that a null box can mean "absent" even when T's own default
    /// is a valid value.
    /// </summary>
    public sealed class Ref<T>
    {
        public T Value;

        public Ref()
        {
            Value = default(T);
        }

        public Ref(T value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return string.Format("Ref<{0}>({1})", typeof(T).Name, Value);
        }
    }

    public static class RefExtensions
    {
        /// <summary>
        /// Lets callers print a possibly null box without a null check; a null box renders as
        /// "{null}". Call it as RefExtensions.ToString(box): with instance syntax the box's own
        /// ToString is chosen, which throws on a null box.
        /// </summary>
        public static string ToString<T>(this Ref<T> _this)
        {
            if (_this == null) return "{null}";
            return _this.ToString();
        }
    }
}
