/*
 * Lazily enumerates filters from an engine using a stored enum template. Each GetEnumerator call
 * opens a fresh native enumeration handle, so every foreach starts over. The Enumerator then
 * fetches one filter per MoveNext, converts it with Filter.ToFilter and frees the native buffer.
 * Disposing the enumerator closes the enumeration handle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Elderen.Wfp.Win32;

namespace Elderen.Wfp
{
    public class FilterQuery : IEnumerable<Filter>
    {
        private Win32Native.FWPM_FILTER_ENUM_TEMPLATE0 _enumTemplate;
        private SafeEngineHandle _engineHandle;
        internal FilterQuery(SafeEngineHandle engineHandle, Win32Native.FWPM_FILTER_ENUM_TEMPLATE0 enumTemplate)
        {
            _engineHandle = engineHandle;
            _enumTemplate = enumTemplate;
        }

        public IEnumerator<Filter> GetEnumerator()
        {
            nint ptr;
            // The template is passed by ref from the field, and a nonzero result becomes an
            // exception here rather than on the first MoveNext.
            uint res = Win32Native.FwpmFilterCreateEnumHandle0(_engineHandle, ref _enumTemplate, out ptr);
            if(res != 0) throw Marshal.GetExceptionForHR((int) res);
            return new Enumerator(_engineHandle, new SafeFilterEnumHandle(_engineHandle, ptr));
        }
        
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Being a struct, copies share the same enumeration handle, and disposing any one copy
        /// closes it for all of them.
        /// </summary>
        [System.Serializable]
        public struct Enumerator : IEnumerator<Filter>
        {
            private Filter current;
            private SafeFilterEnumHandle _enumHandle;
            private SafeEngineHandle _engineHandle;
            internal Enumerator(SafeEngineHandle engineHandle, SafeFilterEnumHandle enumHandle)
            {
                current = null;
                _enumHandle = enumHandle;
                _engineHandle = engineHandle;
            }

            public void Dispose()
            {
                if (!_enumHandle.IsClosed) _enumHandle.Close();
                _enumHandle = null;
                _engineHandle = null;
                current = null;
            }

            public bool MoveNext()
            {
                uint matches;
                nint ptr;
                // Asks for at most one filter per call. Any nonzero result ends enumeration
                // quietly with false instead of throwing.
                uint res = Win32Native.FwpmFilterEnum0(_engineHandle, _enumHandle.DangerousGetHandle(), 1, out ptr, out matches);
                if (res == 0)
                {
                    if (matches > 0)
                    {
                        // The returned pointer addresses an array of filter pointers, and only the
                        // first entry is read. The filter is converted to managed objects before
                        // FwpmFreeMemory0 releases the buffer it lives in.
                        nint ptrvalue = Marshal.ReadIntPtr(ptr);
                        Win32Native.FWPM_FILTER0 value = (Win32Native.FWPM_FILTER0) Marshal.PtrToStructure(ptrvalue, typeof(Win32Native.FWPM_FILTER0));
                        current = Filter.ToFilter(ref value);
                        Win32Native.FwpmFreeMemory0(ref ptr);
                        return true;
                    }
                    return false;
                }
                return false;
            }

            public Filter Current => current;

            object IEnumerator.Current => current;

            /// <summary>
            /// The native enumeration cannot be rewound; calling GetEnumerator again starts a new
            /// one.
            /// </summary>
            void IEnumerator.Reset()
            {
                throw new System.NotSupportedException();
            }
        }
    }
}
