/*
 * Wraps a native filtering engine session: Open creates it, and every other method passes its
 * handle to the native add, delete and enumerate calls. Most calls throw on a nonzero result, but
 * a few specific error codes return false instead. Filter conversion pins memory through
 * Filter.ToStruct, and those handles are freed after each add. Provider GUIDs used for enumeration
 * stay pinned in a cache. BeginTransaction groups the calls made on this engine.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Authentication;
using Elderen.Wfp.Win32;

namespace Elderen.Wfp
{
    public class FirewallEngine
    {
        /// <summary>
        /// Maps each provider GUID to one pinned copy, so repeated enumerations reuse the same
        /// pointer. It also keeps the pointer stored in a FilterQuery template valid when that
        /// query opens its enumeration later.
        /// </summary>
        private Dictionary<Guid, GCHandle> _dctGuidGcHandles = new Dictionary<Guid, GCHandle>();
        private nint GetGuidPtr(Guid refGuid)
        {
            if (_dctGuidGcHandles.ContainsKey(refGuid))
            {
                return _dctGuidGcHandles[refGuid].AddrOfPinnedObject();
            }
            
            // Guid is a value type, so Alloc pins a boxed copy, and the returned address points to
            // that copy rather than to the argument.
            var gch = GCHandle.Alloc(refGuid, GCHandleType.Pinned);
            _dctGuidGcHandles[refGuid] = gch;
            return gch.AddrOfPinnedObject();
        }

        private SafeEngineHandle _engineHandle;

        internal SafeEngineHandle Handle => _engineHandle;

        private FirewallEngine(nint engineHandle)
        {
            _engineHandle = new SafeEngineHandle(engineHandle);
        }

        public FirewallTransaction BeginTransaction(TransactionFlags flags = TransactionFlags.None)
        {
            return new FirewallTransaction(this, flags);
        }

        /// <summary>
        /// Error code 0x80320009 returns false; any other nonzero result throws.
        /// </summary>
        public bool AddProvider(Guid providerKey, string companyName, string companyDescription, string serviceName, ProviderFlags flags = ProviderFlags.Persistent)
        {
            Win32Native.FWPM_PROVIDER0 provider = new Win32Native.FWPM_PROVIDER0()
            {
                providerKey = providerKey,
                displayData = new Win32Native.FWPM_DISPLAY_DATA0()
                {
                    name = companyName,
                    description = companyDescription,
                },
                flags = (uint)flags,
                serviceName = serviceName,
            };
            uint res = Win32Native.FwpmProviderAdd0(_engineHandle, ref provider, IntPtr.Zero);
            if (res != 0)
            {
                if (res == 0x80320009) return false;
                throw Marshal.GetExceptionForHR((int)res);
            }

            return true;
        }

        public bool AddSublayer(Guid providerKey, Guid sublayerKey, string sublayerName, SublayerFlags flags = SublayerFlags.None, UInt16 weight = 32767)
        {

            // Pinned for the length of the native call because the sublayer structure holds only a
            // pointer to the provider GUID. The finally frees it on success, on the false return
            // and on an exception.
            GCHandle pinnedProvider = GCHandle.Alloc(providerKey, GCHandleType.Pinned);
            try
            {
                Win32Native.FWPM_SUBLAYER0 sublayer = new Win32Native.FWPM_SUBLAYER0()
                {
                    subLayerKey = sublayerKey,
                    displayData = new Win32Native.FWPM_DISPLAY_DATA0()
                    {
                        name = sublayerName,
                    },
                    flags = (uint) flags,
                    providerKey = pinnedProvider.AddrOfPinnedObject(),
                    weight = weight,
                };
                uint res = Win32Native.FwpmSubLayerAdd0(_engineHandle, ref sublayer, IntPtr.Zero);
                if (res != 0)
                {
                    if (res == 0x80320009) return false;
                    throw Marshal.GetExceptionForHR((int) res);
                }
            }
            finally
            {
                if (pinnedProvider.IsAllocated)
                    pinnedProvider.Free();
            }

            return true;
        }

        public bool RemoveFilter(Guid filterKey)
        {
            uint res = Win32Native.FwpmFilterDeleteByKey0(_engineHandle, ref filterKey);
            if (res != 0)
            {
                if (res == 0x80320003 /*FWP_E_FILTER_NOT_FOUND*/)
                    return false;
                throw Marshal.GetExceptionForHR((int) res);
            }

            return true;
        }
        public UInt64 AddFilter(Filter filter, GenericSecurityDescriptor sd = null)
        {
            // Collects the GCHandles that ToStruct pins. They must outlive FwpmFilterAdd0, and the
            // finally releases them whether the add succeeds or throws.
            List<GCHandle> pinnedObjects = new List<GCHandle>();
            try
            {
                ulong result;
                Win32Native.FWPM_FILTER0 wFilter = new Win32Native.FWPM_FILTER0();
                filter.ToStruct(ref wFilter, pinnedObjects);
                uint res = Win32Native.FwpmFilterAdd0(_engineHandle, ref wFilter, IntPtr.Zero, out result);
                if (res != 0)
                {
                    throw Marshal.GetExceptionForHR((int) res);
                }
                // This is the id assigned by the native call; the method does not update
                // Filter.FilterId.
                return result;
            }
            finally
            {
                foreach (var objectHandle in pinnedObjects)
                {
                    objectHandle.Free();
                }
            }
        }

        public FilterQuery EnumFilters(Guid? providerId, Guid layer)
        {
            var enumTemplate = new Win32Native.FWPM_FILTER_ENUM_TEMPLATE0()
                {
                    providerKey = providerId.HasValue? GetGuidPtr(providerId.Value) : IntPtr.Zero,
                    layerKey = layer,
                    enumType = Win32Native.FWP_FILTER_ENUM_TYPE.FWP_FILTER_ENUM_FULLY_CONTAINED,
                    actionMask = UInt32.MaxValue,
                };
           // No native call happens yet; the enumeration opens only when the returned query is
           // iterated.
           return new FilterQuery(_engineHandle, enumTemplate);
        }

        public static FirewallEngine Open(string sessionName, SessionFlags sessionFlags = SessionFlags.None)
        {
            Win32Native.FWPM_SESSION0 session = new Win32Native.FWPM_SESSION0()
            {
                displayData = new Win32Native.FWPM_DISPLAY_DATA0()
                {
                    name = sessionName,
                },  
                flags = (uint)sessionFlags,
            };
            
            nint engineHandle;
            // A nonzero result throws, so a FirewallEngine is only constructed around a handle
            // that opened successfully.
            uint res = Win32Native.FwpmEngineOpen0(null, 10 /*RPC_C_AUTHN_WINNT*/, IntPtr.Zero, ref session, out engineHandle);

            if (res != 0)
            {
                throw Marshal.GetExceptionForHR((int) res);
            }
            
            return new FirewallEngine(engineHandle);
        }
    }
}
