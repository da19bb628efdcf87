using System.Runtime.Remoting.Messaging;

namespace Elderen.Context
{
    /// <summary>
    /// Wraps the CallContext slots that stay with the current call on this thread (unlike
    /// Zendedex.Context.LogicalThreadContext, whose slots flow with the logical call).
    /// </summary>
    public static class ThreadContext
    {
        public static object GetData(string name)
        {
            return CallContext.GetData(name);
        }

        public static void SetData(string name, object value)
        {
            CallContext.SetData(name, value);

            if (value == null)
            {
                CallContext.FreeNamedDataSlot(name);
            }
        }
    }
}
