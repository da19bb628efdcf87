/*
 * Runs a given callback when disposed, so a using block can end with custom cleanup.
 */
using System;

namespace Elderen.Agent.Util
{
    /// <summary>
    /// Provides a wrapper around an IDisposable action.
    /// </summary>
    public sealed class Usable : IDisposable
    {
        private readonly Action _action;

        public Usable(Action action)
        {
            _action = action;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Each call to Dispose invokes the action again.
            _action.Invoke();
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
