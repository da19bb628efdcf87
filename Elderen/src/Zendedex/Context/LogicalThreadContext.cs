using System.Runtime.Remoting.Messaging;

namespace Zendedex.Context
{
    /// <summary>
    /// Wraps the CallContext logical slots, which flow with the logical call instead of staying on
    /// one thread.
    /// </summary>
    public static class LogicalThreadContext
    {
        public static object GetData(string name)
        {
            return CallContext.LogicalGetData(name);
        }

        public static void SetData(string name, object value)
        {
            CallContext.LogicalSetData(name, value);

            // The above function does not clean up the object when the name slot is set to null
            if (value == null)
            {
                CallContext.FreeNamedDataSlot(name);
            }
        }
    }
}
