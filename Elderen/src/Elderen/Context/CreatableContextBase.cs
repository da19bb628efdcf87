/*
 * Adds a static factory that builds T through its parameterless constructor. When that constructor
 * chains to the protected parameterless one, the new context is pushed onto T's stack.
 */
using System.Security;


namespace Elderen.Context
{
    public abstract class CreatableContextBase<T> : ContextBase<T> where T : CreatableContextBase<T>, new()
    {
        protected CreatableContextBase() : base()
        {
        }

        protected CreatableContextBase(T contextReference) : base(contextReference)
        {
        }

        public static T CreateContext()
        {
            return new T();
        }
    }
}
