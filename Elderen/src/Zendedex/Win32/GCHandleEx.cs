/*
 * Wraps a GCHandle so that a using block frees it: the constructor allocates a handle of the given
 * type, and Dispose frees it.
 */
using System;
using System.Runtime.InteropServices;

namespace Zendedex.Win32
{
    public sealed class GCHandleEx
        : IDisposable
    {
        readonly GCHandle _inner;

        /// <summary>
        /// AddrOfPinnedObject throws InvalidOperationException unless the handle was allocated with
        /// GCHandleType.Pinned.
        /// </summary>
        public IntPtr Pinned => _inner.AddrOfPinnedObject();

        public GCHandleEx(Object value, GCHandleType type)
        {
            _inner = GCHandle.Alloc(value, type);
        }

        public void Dispose()
        {
            _inner.Free();
        }
    }
}
