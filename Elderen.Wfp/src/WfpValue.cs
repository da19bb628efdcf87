/*
 * Wraps one native FWP_VALUE0, which is a type tag plus a slot. The slot holds small numbers
 * inline and a pointer for wider or variable-size data. When a pointer is needed, the constructors
 * copy the data into a managed object and pin it with one GCHandle so its address stays fixed.
 * Dispose releases that pin, so any pointer inside Value is valid only until then.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using Elderen.Wfp.Win32;


namespace Elderen.Wfp
{
    /// <summary>
    /// Only Dispose frees the pin. If Dispose is never called, the pinned object is never
    /// collected.
    /// </summary>
    public class WfpValue : IDisposable
    {
        private Win32Native.FWP_VALUE0 _value;
        private bool _disposed = false;
        /// <summary>
        /// The 64-bit, double, string, SID and security-descriptor paths allocate this handle. The
        /// scalar paths leave it unallocated.
        /// </summary>
        private GCHandle _pinnedHandle;

        /// <summary>
        /// Repeated calls do nothing because _disposed guards them. IsAllocated skips instances
        /// that never pinned anything. _value is left as it was, so Value still reports the old
        /// pointer after Dispose.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                if (_pinnedHandle != null)
                {
                    if (_pinnedHandle.IsAllocated)
                        _pinnedHandle.Free(); //frees memory
                }
                _disposed = true;
            }
        }

        /// <summary>
        /// Returns a copy of the struct whose pointer still refers to this instance's pinned data.
        /// This object must stay undisposed while native code uses that copy.
        /// </summary>
        internal Win32Native.FWP_VALUE0 Value => _value;

        public WfpValue()
        {
            _value.type = Win32Native.FWP_DATA_TYPE.FWP_EMPTY;
        }

        internal WfpValue(Win32Native.FWP_VALUE0 Value)
        {
            switch (Value.type)
            {
                // Types up to 32 bits live in the slot itself, so copying the pointer-sized member
                // carries them across without reading through it.
                case Win32Native.FWP_DATA_TYPE.FWP_EMPTY:
                case Win32Native.FWP_DATA_TYPE.FWP_UINT8:
                case Win32Native.FWP_DATA_TYPE.FWP_UINT16:
                case Win32Native.FWP_DATA_TYPE.FWP_UINT32:
                case Win32Native.FWP_DATA_TYPE.FWP_INT8:
                case Win32Native.FWP_DATA_TYPE.FWP_INT16:
                case Win32Native.FWP_DATA_TYPE.FWP_INT32:
                case Win32Native.FWP_DATA_TYPE.FWP_FLOAT:
                    _value.type = Value.type;
                    _value.value.intptr = Value.value.intptr;
                    break;
                // Here the slot holds a pointer. The eight bytes are read from it, boxed by
                // GCHandle.Alloc, and pinned, so the new slot points into managed memory.
                case Win32Native.FWP_DATA_TYPE.FWP_UINT64:
                    ulong temp = (ulong)Marshal.ReadInt64(Value.value.intptr);
                    _value.type = Value.type;
                    _pinnedHandle = GCHandle.Alloc(temp, GCHandleType.Pinned);
                    _value.value.intptr = _pinnedHandle.AddrOfPinnedObject();
                    break;
                case Win32Native.FWP_DATA_TYPE.FWP_INT64:
                    long temp2 = Marshal.ReadInt64(Value.value.intptr);
                    _value.type = Value.type;
                    _pinnedHandle = GCHandle.Alloc(temp2, GCHandleType.Pinned);
                    _value.value.intptr = _pinnedHandle.AddrOfPinnedObject();
                    break;
                case Win32Native.FWP_DATA_TYPE.FWP_DOUBLE:
                    object temp3 = Marshal.PtrToStructure(Value.value.intptr, typeof (double));
                    _value.type = Value.type;
                    _pinnedHandle = GCHandle.Alloc(temp3, GCHandleType.Pinned);
                    _value.value.intptr = _pinnedHandle.AddrOfPinnedObject();
                    break;
                // PtrToStringUni reads UTF-16 characters up to the first null. Pinning a string
                // makes AddrOfPinnedObject return its first character's address.
                case Win32Native.FWP_DATA_TYPE.FWP_UNICODE_STRING_TYPE:
                    string temp4 = Marshal.PtrToStringUni(Value.value.intptr);
                    _value.type = Value.type;
                    _pinnedHandle = GCHandle.Alloc(temp4 , GCHandleType.Pinned);
                    _value.value.intptr = _pinnedHandle.AddrOfPinnedObject();
                    break;
                // Any other tag, FWP_SID included, is not copied. The result is an empty value
                // with an all-zero slot.
                default:
                    _value.type = Win32Native.FWP_DATA_TYPE.FWP_EMPTY;
                    break;
            }
        }

        /// <summary>
        /// The scalar constructors set only the tag and one slot member. Nothing is pinned, so
        /// Dispose has nothing to free.
        /// </summary>
        public WfpValue(byte val)
        {
            _value.type = Win32Native.FWP_DATA_TYPE.FWP_UINT8;
            _value.value.uint8 = val;
        }

        public WfpValue(sbyte val)
        {
            _value.type = Win32Native.FWP_DATA_TYPE.FWP_INT8;
            _value.value.int8 = val;
        }

        public WfpValue(UInt16 val)
        {
            _value.type = Win32Native.FWP_DATA_TYPE.FWP_UINT16;
            _value.value.uint16 = val;
        }

        public WfpValue(Int16 val)
        {
            _value.type = Win32Native.FWP_DATA_TYPE.FWP_INT16;
            _value.value.int16 = val;
        }

        public WfpValue(UInt32 val)
        {
            _value.type = Win32Native.FWP_DATA_TYPE.FWP_UINT32;
            _value.value.uint32 = val;
        }

        public WfpValue(Int32 val)
        {
            _value.type = Win32Native.FWP_DATA_TYPE.FWP_INT32;
            _value.value.int32 = val;
        }

        public WfpValue(float val)
        {
            _value.type = Win32Native.FWP_DATA_TYPE.FWP_FLOAT;
            _value.value.float32 = val;
        }

        /// <summary>
        /// Writes the SID into an array of exactly BinaryLength bytes, pins it, and points the slot
        /// at the first byte.
        /// </summary>
        public WfpValue(SecurityIdentifier val)
        {
            _value.type = Win32Native.FWP_DATA_TYPE.FWP_SID;
            byte[] byteForm = new byte[val.BinaryLength];
            val.GetBinaryForm(byteForm, 0);
            _pinnedHandle = GCHandle.Alloc(byteForm, GCHandleType.Pinned);
            _value.value.intptr = _pinnedHandle.AddrOfPinnedObject();
        }

        /// <summary>
        /// Builds one buffer with an FWP_BYTE_BLOB header first and the descriptor bytes after it,
        /// so a single pin covers both. For example, with blobSize 16 and a 20-byte descriptor, the
        /// buffer is 36 bytes. The descriptor starts at offset 16, and the header records size 20
        /// and data at base plus 16. The slot points to the header.
        /// </summary>
        public WfpValue(GenericSecurityDescriptor val)
        {
            _value.type = Win32Native.FWP_DATA_TYPE.FWP_SECURITY_DESCRIPTOR_TYPE;
            int blobSize = Marshal.SizeOf(typeof(Win32Native.FWP_BYTE_BLOB));
            byte[] byteForm = new byte[val.BinaryLength + blobSize];
            val.GetBinaryForm(byteForm, blobSize);
            _pinnedHandle = GCHandle.Alloc(byteForm, GCHandleType.Pinned);
            _value.value.intptr = _pinnedHandle.AddrOfPinnedObject();
            Win32Native.FWP_BYTE_BLOB blob;
            blob.size = (uint)val.BinaryLength;
            blob.data = _value.value.intptr + blobSize;
            Marshal.StructureToPtr(blob, _value.value.intptr, true);
        }

        /// <summary>
        /// Each conversion calls the matching constructor, so a number's C# type picks its tag: a
        /// byte becomes FWP_UINT8 and an int becomes FWP_INT32. The long, ulong, double and string
        /// tags arise only through the internal constructor.
        /// </summary>
        public static implicit operator WfpValue(sbyte val)
        {
            return new WfpValue(val);
        }

        public static implicit operator WfpValue(byte val)
        {
            return new WfpValue(val);
        }

        public static implicit operator WfpValue(UInt16 val)
        {
            return new WfpValue(val);
        }

        public static implicit operator WfpValue(Int16 val)
        {
            return new WfpValue(val);
        }

        public static implicit operator WfpValue(UInt32 val)
        {
            return new WfpValue(val);
        }

        public static implicit operator WfpValue(Int32 val)
        {
            return new WfpValue(val);
        }

        public static implicit operator WfpValue(float val)
        {
            return new WfpValue(val);
        }

        /// <summary>
        /// The result of this conversion, and of the descriptor conversion below it, holds a pin,
        /// so the implicitly created value still needs Dispose.
        /// </summary>
        public static implicit operator WfpValue(SecurityIdentifier val)
        {
            return new WfpValue(val);
        }

        public static implicit operator WfpValue(GenericSecurityDescriptor val)
        {
            return new WfpValue(val);
        }

    }
}
