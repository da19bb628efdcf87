/*
 * Marks a call path as guarded for a class type by opening a CallContextGuard<TClass> context on
 * that type's stack. Establish refuses to open a second guard while one is active. It returns the
 * guard as an IDisposable, and disposing it ends the guard. The non-generic class forwards each
 * call to the generic one.
 */
using System;
using System.Security;


namespace Elderen.Context
{
    public class CallContextGuard<T> : ContextBase<CallContextGuard<T>> where T : class
    {
        public static bool GuardDoesNotExist<TClass>() where TClass : class
        {
            return CallContextGuard<TClass>.ContextDoesNotExist;
        }
        public static bool GuardDoesExist<TClass>() where TClass : class
        {
            return CallContextGuard<TClass>.ContextExists;
        }
        /// <summary>
        /// The check reads the stack without creating one. The guard must be disposed before
        /// Establish can succeed again for the same TClass.
        /// </summary>
        public static IDisposable EstablishGuard<TClass>() where TClass : class
        {
            if (ContextBase<CallContextGuard<TClass>>.GetCurrentContext() != null)
                throw new InvalidOperationException($"Call context is already guarded for class {typeof(T).FullName}");
            return new CallContextGuard<TClass>();
        }
    }
    public static class CallContextGuard
    {
        public static bool DoesExist<TClass>() where TClass : class
        {
            return CallContextGuard<TClass>.GuardDoesExist<TClass>();
        }
        public static bool DoesNotExist<TClass>() where TClass : class
        {
            return CallContextGuard<TClass>.GuardDoesNotExist<TClass>();
        }
        public static IDisposable Establish<TClass>() where TClass : class
        {
            return CallContextGuard<TClass>.EstablishGuard<TClass>();
        }
    }
}
