/*
 * Keeps a stack of active contexts for each context type T, stored in ThreadContext under a key
 * built from T's assembly and full name. Contexts can therefore nest, and GetCurrentContext finds
 * the innermost one. Constructing a context pushes it and records its depth. Dispose pops it when
 * it is on top and clears the slot once the stack is empty. A context built from an existing
 * reference is a clone that is never pushed or popped. Objects registered with AddDisposable are
 * held weakly and disposed along with the context.
 */
using System;
using System.Collections.Generic;
using System.Security;

namespace Elderen.Context
{
    /// <summary>
    /// This is the base for all context classes.  It allows for nested contexts.  
    /// It is imperitive that Dispose be called at some point to ensure that the 
    /// thread context is cleaned up.
    /// </summary>
    public abstract class ContextBase<T> : IDisposable where T : ContextBase<T>
    {
        private static string m_contextLookupConst = null;
        private static object m_syncObject = new object();
        /// <summary>
        /// The key is computed lazily with double-checked locking. It depends only on T, so each
        /// closed type T gets its own stack.
        /// </summary>
        private static string ContextLookupConst
        {
            get
            {
                if (m_contextLookupConst != null)
                    return m_contextLookupConst;

                lock (m_syncObject)
                {
                    if (m_contextLookupConst == null)
                        m_contextLookupConst = typeof(T).Assembly.ToString() + typeof(T).FullName;
                    return m_contextLookupConst;
                }
            }
        }
        protected T m_objContextReference = null;
        protected bool m_bDisposed = false;

        /// <summary>
        /// Returns whether or not a context of this type exists.
        /// </summary>
        public static bool ContextExists
        {
            get
            {
                // A missing stack means no context was ever opened, or the last one was disposed,
                // so it counts as empty.
                Stack<T> stack = (Stack<T>)ThreadContext.GetData(ContextBase<T>.ContextLookupConst);
                if (stack == null)
                    return false;

                return stack.Count > 0;
            }
        }

        /// <summary>
        /// Returns whether no context of this type exists.
        /// </summary>
        public static bool ContextDoesNotExist
        {
            get
            {
                Stack<T> stack = (Stack<T>)ThreadContext.GetData(ContextBase<T>.ContextLookupConst);
                if (stack == null)
                    return true;

                return stack.Count == 0;
            }
        }

        /// <summary>
        /// Weak references let registered objects be collected without waiting for the context.
        /// Collected ones are skipped when disposing.
        /// </summary>
        private List<WeakReference> m_disposables = new List<WeakReference>();

        public ContextBase()
        {
            Stack<T> stack = GetContextStack();
            // Depth is the number of open contexts beneath this one. The outermost context has
            // depth 0, and one opened inside it has depth 1.
            _depth = stack.Count;
            stack.Push((T)this);
        }

        /// <summary>
        /// Clone constructor: the new instance is not pushed and keeps depth 0. Its Dispose only
        /// drops the reference.
        /// </summary>
        public ContextBase(T ContextReference)
        {
            m_objContextReference = ContextReference;
        }

        ~ContextBase()
        {
            if (!m_bDisposed && m_disposables != null)
            {
                string strMessage = "Weak references are found during the DatabaseContextInternal finalization. The objects found are:\n";
                bool found = false;
                foreach (WeakReference r in m_disposables)
                {
                    try
                    {
                        object obj = r.Target;
                        if (obj != null)
                        {
                            strMessage += obj.GetType().ToString() + "\n";
                            found = true;
                        }
                    }
                    catch (InvalidOperationException) { }
                }
            }
        }

        protected void AddDisposable(IDisposable obj)
        {
            // Disposing sets the list to null, so a fresh list is created if registration happens
            // afterwards.
            if (m_disposables == null)
                m_disposables = new List<WeakReference>();

            WeakReference r = new WeakReference(obj);
            m_disposables.Add(r);
        }

        private int _depth;
        public virtual int Depth
        {
            get { return _depth; }
        }

        public virtual void Dispose()
        {
            if (!m_bDisposed)
            {
                //we don't want to pop this if this is a clone
                if (m_objContextReference == null)
                {
                    Stack<T> stack = GetContextStack();
                    // Only the top entry is popped. If this context is not on top, the stack is
                    // left unchanged.
                    if (stack.Peek() == this)
                    {
                        stack.Pop();
                        // Clearing the slot makes ContextExists and GetCurrentContext see no stack
                        // rather than an empty one.
                        if (stack.Count == 0) ThreadContext.SetData(ContextBase<T>.ContextLookupConst, null);
                    }
                }
                else
                    m_objContextReference = null;
                
                GC.SuppressFinalize(this);
            }
            // This runs on every Dispose with the previous disposed state, so overrides can tell a
            // first call (false) from a repeat (true). The base only acts on the first call.
            Disposing(m_bDisposed);
            m_bDisposed = true;
        }


        protected bool Disposed
        {
            get
            {
                return m_bDisposed;
            }
        }

        /// <summary>
        /// Disposes each registered object that is still alive. An InvalidOperationException from
        /// one object is swallowed so the rest still get disposed; other exceptions propagate.
        /// </summary>
        protected virtual void Disposing(bool bDisposed)
        {
            if (!bDisposed && m_disposables != null)
            {
                foreach (WeakReference r in m_disposables)
                {
                    try
                    {
                        object obj = r.Target;
                        if (obj != null)
                            ((IDisposable)obj).Dispose();
                    }
                    catch (InvalidOperationException) { }
                }
                m_disposables = null;
            }
        }

        protected static Stack<T> GetContextStack()
        {
            return GetContextStack(true);
        }

        /// <summary>
        /// With bCreateStack true, an empty stack is created and stored when none exists, so
        /// callers always get a non-null stack.
        /// </summary>
        protected static Stack<T> GetContextStack(bool bCreateStack)
        {
            Stack<T> stack = (Stack<T>)ThreadContext.GetData(ContextBase<T>.ContextLookupConst);
            if ((stack == null) && (bCreateStack == true))
            {
                stack = new Stack<T>();
                ThreadContext.SetData(ContextBase<T>.ContextLookupConst, stack);
            }


            return stack;
        }

        public static T GetCurrentContext()
        {
            // Does not create a stack, so a query never leaves an empty stack behind. Returns the
            // innermost, most recently pushed context, or null when there is none.
            Stack<T> stack = GetContextStack(bCreateStack: false);
            if (stack == null || stack.Count == 0)
                return null;
            return stack.Peek();
        }
    }
}
