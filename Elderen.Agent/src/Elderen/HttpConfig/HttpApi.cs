/*
 * Lists, adds and removes http.sys SSL certificate bindings through P/Invoke into httpapi.dll.
 * Every native call runs inside Call, which brackets it with HttpInitialize and HttpTerminate in
 * configuration mode. GetHttpSslConfig enumerates bindings by index, probing each one for its
 * buffer size and then reading it into an SslEntry. SetSslConfig and DeleteSslConfig go through
 * WithKey, which pins a hand-built socket address and hash for the duration of the native call.
 * WriteSockAddr and ReadSockAddr convert between IPEndPoint and the raw Windows socket address
 * layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Elderen.Extensions;

namespace Elderen.HttpConfig
{
    /// <summary>
    /// http.sys SSL certificate bindings through httpapi.dll (HttpQueryServiceConfiguration,
    /// HttpSetServiceConfiguration, HttpDeleteServiceConfiguration).
    /// </summary>
    public static class HttpApi
    {
        /// <summary>
        /// Passed to both HttpInitialize and HttpTerminate in Call; the two flags must match for
        /// the terminate to pair with the initialize.
        /// </summary>
        private const uint HTTP_INITIALIZE_CONFIG = 0x2;
        private const int HttpServiceConfigSSLCertInfo = 1;
        private const int HttpServiceConfigQueryNext = 2;
        private const int NO_ERROR = 0;
        /// <summary>
        /// Expected from the first, zero-length query of each binding; the returned length then
        /// sizes the real buffer.
        /// </summary>
        private const int ERROR_INSUFFICIENT_BUFFER = 122;
        private const int ERROR_NO_MORE_ITEMS = 259;

        /// <summary>
        /// These structs mirror the native layouts field by field; sequential layout maps fields by
        /// position, so their order and types must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct HTTPAPI_VERSION
        {
            public ushort Major;
            public ushort Minor;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct HTTP_SERVICE_CONFIG_SSL_KEY
        {
            public IntPtr pIpPort;
        }

        /// <summary>
        /// Unicode charset with LPWStr makes the string fields marshal as native wide-string
        /// pointers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct HTTP_SERVICE_CONFIG_SSL_PARAM
        {
            public int SslHashLength;
            public IntPtr pSslHash;
            public Guid AppId;
            [MarshalAs(UnmanagedType.LPWStr)] public string pSslCertStoreName;
            public uint DefaultCertCheckMode;
            public int DefaultRevocationFreshnessTime;
            public int DefaultRevocationUrlRetrievalTimeout;
            [MarshalAs(UnmanagedType.LPWStr)] public string pDefaultSslCtlIdentifier;
            [MarshalAs(UnmanagedType.LPWStr)] public string pDefaultSslCtlStoreName;
            public uint DefaultFlags;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct HTTP_SERVICE_CONFIG_SSL_SET
        {
            public HTTP_SERVICE_CONFIG_SSL_KEY KeyDesc;
            public HTTP_SERVICE_CONFIG_SSL_PARAM ParamDesc;
        }

        /// <summary>
        /// With QueryDesc set to QueryNext, dwToken is the zero-based index of the binding to
        /// return.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct HTTP_SERVICE_CONFIG_SSL_QUERY
        {
            public int QueryDesc;
            public HTTP_SERVICE_CONFIG_SSL_KEY KeyDesc;
            public uint dwToken;
        }

        [DllImport("httpapi.dll")]
        private static extern int HttpInitialize(HTTPAPI_VERSION version, uint flags, IntPtr reserved);

        [DllImport("httpapi.dll")]
        private static extern int HttpTerminate(uint flags, IntPtr reserved);

        [DllImport("httpapi.dll")]
        private static extern int HttpQueryServiceConfiguration(IntPtr serviceHandle, int configId,
            ref HTTP_SERVICE_CONFIG_SSL_QUERY inputConfigInfo, int inputConfigInfoLength,
            IntPtr outputConfigInfo, int outputConfigInfoLength, out int returnLength, IntPtr overlapped);

        [DllImport("httpapi.dll")]
        private static extern int HttpSetServiceConfiguration(IntPtr serviceHandle, int configId,
            ref HTTP_SERVICE_CONFIG_SSL_SET configInformation, int configInformationLength, IntPtr overlapped);

        [DllImport("httpapi.dll")]
        private static extern int HttpDeleteServiceConfiguration(IntPtr serviceHandle, int configId,
            ref HTTP_SERVICE_CONFIG_SSL_SET configInformation, int configInformationLength, IntPtr overlapped);

        /// <summary>Every SSL certificate binding of http.sys.</summary>
        public static IList<SslEntry> GetHttpSslConfig()
        {
            var entries = new List<SslEntry>();
            Call(() =>
            {
                // Indexes climb from 0 until the API reports no more items; for example, three
                // bindings give tokens 0, 1 and 2 read, then 3 ends the loop.
                for (uint token = 0; ; token++)
                {
                    var query = new HTTP_SERVICE_CONFIG_SSL_QUERY { QueryDesc = HttpServiceConfigQueryNext, dwToken = token };
                    // Probe call with no buffer: any result other than no-more-items or
                    // insufficient-buffer is thrown as a Win32Exception.
                    var result = HttpQueryServiceConfiguration(IntPtr.Zero, HttpServiceConfigSSLCertInfo, ref query,
                        Marshal.SizeOf(query), IntPtr.Zero, 0, out var length, IntPtr.Zero);
                    if (result == ERROR_NO_MORE_ITEMS)
                    {
                        return;
                    }
                    if (result != ERROR_INSUFFICIENT_BUFFER)
                    {
                        throw new Win32Exception(result);
                    }
                    var buffer = Marshal.AllocHGlobal(length);
                    try
                    {
                        result = HttpQueryServiceConfiguration(IntPtr.Zero, HttpServiceConfigSSLCertInfo, ref query,
                            Marshal.SizeOf(query), buffer, length, out length, IntPtr.Zero);
                        if (result != NO_ERROR)
                        {
                            throw new Win32Exception(result);
                        }
                        // PtrToStructure copies the struct and turns its wide-string pointers into
                        // managed strings; the hash and address are copied out below, so nothing
                        // read from the buffer is used after the finally frees it.
                        var set = (HTTP_SERVICE_CONFIG_SSL_SET)Marshal.PtrToStructure(buffer, typeof(HTTP_SERVICE_CONFIG_SSL_SET));
                        var hash = new byte[set.ParamDesc.SslHashLength];
                        Marshal.Copy(set.ParamDesc.pSslHash, hash, 0, hash.Length);
                        // The hash bytes become an upper-case hex string without separators, e.g.
                        // bytes 0xAB, 0x01 give "AB-01" and then "AB01".
                        entries.Add(new SslEntry(ReadSockAddr(set.KeyDesc.pIpPort), BitConverter.ToString(hash).Replace("-", ""),
                            set.ParamDesc.pSslCertStoreName, set.ParamDesc.AppId)
                        {
                            DefaultCertCheckMode = (SslClientCertCheck)(set.ParamDesc.DefaultFlags & (uint)SslClientCertCheck.NegotiateClientCert)
                        });
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(buffer);
                    }
                }
            });
            return entries;
        }

        internal static void SetSslConfig(SslEntry entry)
        {
            var hash = entry.SslCertThumbprint.FromHexString();
            // WithKey fills the address and hash; the lambda fills the remaining parameters on the
            // same struct through the ref.
            WithKey(entry.EndPoint, hash, (ref HTTP_SERVICE_CONFIG_SSL_SET set) =>
            {
                set.ParamDesc.AppId = entry.AppId;
                set.ParamDesc.pSslCertStoreName = entry.SslCertStoreName;
                // The check mode is written as the whole flags value, so no other flag bits are
                // set on the new binding.
                set.ParamDesc.DefaultFlags = (uint)entry.DefaultCertCheckMode;
                return HttpSetServiceConfiguration(IntPtr.Zero, HttpServiceConfigSSLCertInfo, ref set, Marshal.SizeOf(set), IntPtr.Zero);
            });
        }

        internal static void DeleteSslConfig(IPEndPoint endPoint)
        {
            // Deletion matches on the address only; the empty hash gives a hash length of 0.
            WithKey(endPoint, new byte[0], (ref HTTP_SERVICE_CONFIG_SSL_SET set) =>
                HttpDeleteServiceConfiguration(IntPtr.Zero, HttpServiceConfigSSLCertInfo, ref set, Marshal.SizeOf(set), IntPtr.Zero));
        }

        /// <summary>
        /// A custom delegate is needed because Action cannot take a ref parameter, and the struct
        /// must be passed by ref to the native call.
        /// </summary>
        private delegate int SslSetCall(ref HTTP_SERVICE_CONFIG_SSL_SET set);

        private static void WithKey(IPEndPoint endPoint, byte[] hash, SslSetCall call)
        {
            var sockAddr = WriteSockAddr(endPoint);
            // Both arrays are pinned so the GC cannot move them while native code reads the
            // addresses stored in the struct; both are released in the finally after the call.
            var hashHandle = GCHandle.Alloc(hash, GCHandleType.Pinned);
            var addrHandle = GCHandle.Alloc(sockAddr, GCHandleType.Pinned);
            try
            {
                var set = new HTTP_SERVICE_CONFIG_SSL_SET();
                set.KeyDesc.pIpPort = addrHandle.AddrOfPinnedObject();
                set.ParamDesc.SslHashLength = hash.Length;
                set.ParamDesc.pSslHash = hashHandle.AddrOfPinnedObject();
                Call(() =>
                {
                    var result = call(ref set);
                    if (result != NO_ERROR)
                    {
                        throw new Win32Exception(result);
                    }
                });
            }
            finally
            {
                hashHandle.Free();
                addrHandle.Free();
            }
        }

        /// <summary>
        /// HttpTerminate runs even when the action throws; its result is ignored.
        /// </summary>
        private static void Call(Action action)
        {
            var version = new HTTPAPI_VERSION { Major = 1, Minor = 0 };
            var result = HttpInitialize(version, HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
            if (result != NO_ERROR)
            {
                throw new Win32Exception(result);
            }
            try
            {
                action();
            }
            finally
            {
                HttpTerminate(HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
            }
        }

        /// <summary>A Windows SOCKADDR_IN / SOCKADDR_IN6: family (little-endian), port (network order), address.</summary>
        private static byte[] WriteSockAddr(IPEndPoint endPoint)
        {
            // 28 and 16 bytes are the sizes of SOCKADDR_IN6 and SOCKADDR_IN; 23 and 2 are the
            // Windows AF_INET6 and AF_INET family values, stored in the low byte of a
            // little-endian 16-bit field.
            var v6 = endPoint.AddressFamily == AddressFamily.InterNetworkV6;
            var bytes = new byte[v6 ? 28 : 16];
            var family = v6 ? 23 : 2;
            bytes[0] = (byte)family;
            // Port in network byte order, e.g. 443 = 0x01BB gives bytes[2] = 0x01 and bytes[3] =
            // 0xBB.
            bytes[2] = (byte)(endPoint.Port >> 8);
            bytes[3] = (byte)endPoint.Port;
            // The address starts at offset 4 for IPv4, or at offset 8 for IPv6 after the 4-byte
            // flow info; the remaining bytes stay zero.
            endPoint.Address.GetAddressBytes().CopyTo(bytes, v6 ? 8 : 4);
            return bytes;
        }

        private static IPEndPoint ReadSockAddr(IntPtr sockAddr)
        {
            // Any family other than 23 is read as IPv4.
            var family = Marshal.ReadInt16(sockAddr);
            // Reassembles the network-order port, e.g. bytes 0x01, 0xBB give 443.
            var port = (Marshal.ReadByte(sockAddr, 2) << 8) | Marshal.ReadByte(sockAddr, 3);
            var address = new byte[family == 23 ? 16 : 4];
            Marshal.Copy(sockAddr + (family == 23 ? 8 : 4), address, 0, address.Length);
            return new IPEndPoint(new IPAddress(address), port);
        }
    }
}
