/*
 * Begins a native transaction on the engine at construction and ends it once, with Commit or
 * Abort. Dispose aborts if neither has succeeded, so leaving a using block without Commit rolls
 * the changes back.
 */
using System;
using System.Runtime.InteropServices;
using Elderen.Wfp.Win32;

namespace Elderen.Wfp
{
    public class FirewallTransaction : IDisposable
    {
        private readonly FirewallEngine _engine;
        private bool _disposed = false;
        internal FirewallTransaction(FirewallEngine engine, TransactionFlags flags = TransactionFlags.None)
        {
            _engine = engine;
            uint res = Win32Native.FwpmTransactionBegin0(_engine.Handle, (uint)flags);
            if (res != 0)
            {
                throw Marshal.GetExceptionForHR((int)res);
            }
        }

        public void Abort()
        {
            if (_disposed || _engine.Handle.IsClosed)
                throw new InvalidOperationException();
            
            uint res = Win32Native.FwpmTransactionAbort0(_engine.Handle);
            if (res != 0)
            {
                throw Marshal.GetExceptionForHR((int)res);
            }

            // The transaction is marked ended only after the native call succeeds, so a failed
            // Abort or Commit leaves it open for a later Dispose to abort.
            _disposed = true;
        }
        
        public void Commit()
        {
            if (_disposed || _engine.Handle.IsClosed)
                throw new InvalidOperationException();
            
            uint res = Win32Native.FwpmTransactionCommit0(_engine.Handle);
            if (res != 0)
            {
                throw Marshal.GetExceptionForHR((int)res);
            }
            
            _disposed = true;
        }

        public void Dispose()
        {
            // Calls Abort, which throws InvalidOperationException if the engine handle is already
            // closed.
            if(!_disposed) Abort();
        }
    }
}
