using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Zendedex.Win32
{
    /// <summary>
    /// P/Invoke declarations and wrappers for reading SIDs and access-token information.
    /// </summary>
    public static class AdvApi
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct TOKEN_USER
        {
            public SID_AND_ATTRIBUTES User;
        }

        /// <summary>
        /// Groups is declared with one element, so marshalling copies only the first entry.
        /// GroupCount tells how many entries the native buffer actually holds.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct TOKEN_GROUPS
        {
            public UInt32 GroupCount;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public SID_AND_ATTRIBUTES[] Groups;
        }

        /// <summary>
        /// With CharSet.Auto, the returned string matches the PtrToStringAuto read below.
        /// </summary>
        [DllImport( "advapi32", SetLastError = true, CharSet = CharSet.Auto )]
        public static extern Boolean ConvertSidToStringSid( IntPtr pSID, out IntPtr ptrSid );

        [DllImport( "advapi32.dll", SetLastError = true )]
        public static extern Boolean GetTokenInformation(
            IntPtr TokenHandle,
            TOKEN_INFORMATION_CLASS TokenInformationClass,
            IntPtr TokenInformation,
            Int32 TokenInformationLength,
            out Int32 ReturnLength );

        /// <summary>
        /// Returns the string form of a SID. Throws Win32Exception carrying the last error when the
        /// call fails.
        /// </summary>
        public static String ConvertSidToStringSid2( IntPtr pSid )
        {
            String retVal;
            IntPtr ptrSid = IntPtr.Zero;
            try
            {
                var result = ConvertSidToStringSid( pSid, out ptrSid );
                if( !result )
                {
                    Int32 err = Marshal.GetLastWin32Error();
                    throw new Win32Exception( err, String.Format( "Error {0} calling ConvertSidToStringSid for {1}", err, pSid ) );
                }

                // Copied into a managed string before the finally block frees the native buffer.
                retVal = Marshal.PtrToStringAuto( ptrSid );
            }
            finally
            {
                if ( ptrSid != IntPtr.Zero )
                {
                    // The API allocates the string with LocalAlloc, so LocalFree releases it. The
                    // zero check skips this when the call failed before allocating.
                    Kernel.LocalFree( ptrSid );
                }
            }

            return retVal;
        }

        /// <summary>
        /// Uses the two-call pattern. The first call, with a null buffer, only reports the required
        /// size in cb; the second fills a buffer of that size. T must match the layout of the info
        /// class, e.g. TOKEN_USER for TokenUser.
        /// </summary>
        public static T GetTokenInformation2<T>( IntPtr token, TOKEN_INFORMATION_CLASS infoClass ) where T : struct
        {
            T retVal;
            int cb;
            GetTokenInformation( token, infoClass, IntPtr.Zero, 0, out cb );

            // The first call is expected to fail. Only a size of zero or less counts as an error
            // here.
            if( cb <= 0 )
            {
                throw new Win32Exception( Marshal.GetLastWin32Error(), "GetTokenInformation failed, unable to discover result length" );
            }
            IntPtr ptr = Marshal.AllocHGlobal( cb );
            try
            {
                if( !GetTokenInformation( token, infoClass, ptr, cb, out cb ) )
                {
                    throw new Win32Exception( Marshal.GetLastWin32Error(), "GetTokenInformation failed, unable to get data" );
                }

                retVal = (T)Marshal.PtrToStructure( ptr, typeof( T ) );
            }
            finally
            {
                if( ptr != IntPtr.Zero )
                {
                    Marshal.FreeHGlobal( ptr );
                }
            }

            return retVal;
        }

        /// <summary>
        /// Same two-call pattern, but the raw bytes go to processData. processData runs before the
        /// native buffer is freed, so SID pointers inside those bytes refer to live memory only
        /// while it runs.
        /// </summary>
        public static void GetTokenInformation3( IntPtr token, TOKEN_INFORMATION_CLASS infoClass, Action<Byte[]> processData )
        {
            Byte[] data;
            int cb;
            GetTokenInformation( token, infoClass, IntPtr.Zero, 0, out cb );

            if( cb <= 0 )
            {
                throw new Win32Exception( Marshal.GetLastWin32Error(), "GetTokenInformation failed, unable to discover result length" );
            }

            IntPtr ptr = Marshal.AllocHGlobal( cb );
            try
            {
                if( !GetTokenInformation( token, infoClass, ptr, cb, out cb ) )
                {
                    throw new Win32Exception( Marshal.GetLastWin32Error(), "GetTokenInformation failed, unable to get data" );
                }

                // cb now holds the length the second call reports as written.
                data = new Byte[cb];

                Marshal.Copy( ptr, data, 0, cb );

                processData( data );
            }
            finally
            {
                if( ptr != IntPtr.Zero )
                {
                    Marshal.FreeHGlobal( ptr );
                }
            }
        }

        #region Structures
        /// <summary>
        /// Sid points into the buffer that held the token information. It is valid only as long as
        /// that buffer is.
        /// </summary>
        [StructLayout( LayoutKind.Sequential )]
        public struct SID_AND_ATTRIBUTES
        {
            public IntPtr Sid;
            public Int32 Attributes;
        }

        /// <summary>
        /// Members are numbered implicitly from 1 in native order, so inserting or reordering an
        /// entry shifts every later value.
        /// </summary>
        public enum TOKEN_INFORMATION_CLASS
        {
            /// <summary>
            /// The buffer receives a TOKEN_USER structure that contains the user account of the token.
            /// </summary>
            TokenUser = 1,

            /// <summary>
            /// The buffer receives a TOKEN_GROUPS structure that contains the group accounts associated with the token.
            /// </summary>
            TokenGroups,

            /// <summary>
            /// The buffer receives a TOKEN_PRIVILEGES structure that contains the privileges of the token.
            /// </summary>
            TokenPrivileges,

            /// <summary>
            /// The buffer receives a TOKEN_OWNER structure that contains the default owner security identifier (SID) for newly created objects.
            /// </summary>
            TokenOwner,

            /// <summary>
            /// The buffer receives a TOKEN_PRIMARY_GROUP structure that contains the default primary group SID for newly created objects.
            /// </summary>
            TokenPrimaryGroup,

            /// <summary>
            /// The buffer receives a TOKEN_DEFAULT_DACL structure that contains the default DACL for newly created objects.
            /// </summary>
            TokenDefaultDacl,

            /// <summary>
            /// The buffer receives a TOKEN_SOURCE structure that contains the source of the token. TOKEN_QUERY_SOURCE access is needed to retrieve this information.
            /// </summary>
            TokenSource,

            /// <summary>
            /// The buffer receives a TOKEN_TYPE value that indicates whether the token is a primary or impersonation token.
            /// </summary>
            TokenType,

            /// <summary>
            /// The buffer receives a SECURITY_IMPERSONATION_LEVEL value that indicates the impersonation level of the token. If the access token is not an impersonation token, the function fails.
            /// </summary>
            TokenImpersonationLevel,

            /// <summary>
            /// The buffer receives a TOKEN_STATISTICS structure that contains various token statistics.
            /// </summary>
            TokenStatistics,

            /// <summary>
            /// The buffer receives a TOKEN_GROUPS structure that contains the list of restricting SIDs in a restricted token.
            /// </summary>
            TokenRestrictedSids,

            /// <summary>
            /// The buffer receives a DWORD value that indicates the Terminal Services session identifier that is associated with the token.
            /// </summary>
            TokenSessionId,

            /// <summary>
            /// The buffer receives a TOKEN_GROUPS_AND_PRIVILEGES structure that contains the user SID, the group accounts, the restricted SIDs, and the authentication ID associated with the token.
            /// </summary>
            TokenGroupsAndPrivileges,

            /// <summary>
            /// Reserved.
            /// </summary>
            TokenSessionReference,

            /// <summary>
            /// The buffer receives a DWORD value that is nonzero if the token includes the SANDBOX_INERT flag.
            /// </summary>
            TokenSandBoxInert,

            /// <summary>
            /// Reserved.
            /// </summary>
            TokenAuditPolicy,

            /// <summary>
            /// The buffer receives a TOKEN_ORIGIN value. 
            /// </summary>
            TokenOrigin,
        }
        #endregion
    }
}
