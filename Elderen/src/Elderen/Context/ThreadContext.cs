using System.Runtime.Remoting.Messaging;

namespace Elderen.Context
{
    /// <summary>
    /// Wraps the CallContext slots of the current thread; unlike the logical slots they do not flow
    /// to other threads or calls.
    /// </summary>
    public static class ThreadContext
    {
        public static object GetData(string name)
        {
            return CallContext.GetData(name);
        }

        /// <summary>
        /// Setting null frees the slot.
        /// </summary>
        public static void SetData(string name, object value)
        {
            if (value == null)
            {
                CallContext.FreeNamedDataSlot(name);
            }
            else
            {
                CallContext.SetData(name, value);
            }
        }
    }
}
