/*
 * Declares ole32 entry points and constants for setting process-wide COM security and for
 * registering, revoking and creating COM class objects. CoInitializeSecurity takes its
 * authentication level, impersonation level and capability values from the constants here.
 * CoRegisterClassObject hands a class factory to COM and returns a cookie, and CoRevokeClassObject
 * needs that cookie to undo the registration. Every call returns an HRESULT, which callers compare
 * with S_OK and the error constants.
 */
using System;
using System.Runtime.InteropServices;

namespace Elderen.Agent.Interop {
    public class ComApi {
        /// <summary>
        /// Guid forms of interface IDs; the string constants further down repeat the text of the
        /// first two, so a change to either must be copied to the other.
        /// </summary>
        public static readonly Guid IID_IClassFactory = new Guid("00000001-0000-0000-C000-000000000046");
        public static readonly Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");
        public static readonly Guid IID_IMarshal = new Guid("00000003-0000-0000-C000-000000000046");
        public static readonly Guid IID_IManagedObject = new Guid("C3FCC19E-A970-11d2-8B5A-00A0C9B7C9C4");
        public static readonly Guid IID_IProvideClassInfo = new Guid("B196B283-BAB4-101A-B69C-00AA00341D07");


        //https://pinvoke.net/default.aspx/ole32.CoInitializeSecurity

        [DllImport("OLE32.DLL")]
        public static extern int CoInitializeSecurity(IntPtr securityDescriptor,        // Points to security descriptor
            int cAuth,                               // Count of entries in asAuthSvc
            IntPtr asAuthSvc,                        // Array of names to register
            IntPtr reserved,
            uint AuthLevel,                    // Specifies the default authentication level for proxies
            uint ImpLevel,                     // Specifies the default impersonation level for proxies
            IntPtr pAuthList,                  // Reserved; must be set to NULL
            uint Capabilities,                 // Additional client and/or server-side capabilities
            IntPtr reserved3                         // Reserved for future use
            );

        public const int RPC_C_AUTHN_LEVEL_PKT_PRIVACY = 6;
        public const int RPC_C_IMP_LEVEL_IDENTIFY = 2;
        public const Int32 CLSCTX_LOCAL_SERVER = 0x4;
        public const int REGCLS_MULTIPLEUSE = 1;
        /// <summary>
        /// The EOAC values are separate bits meant to be ORed into the Capabilities argument, e.g.
        /// EOAC_DISABLE_AAA | EOAC_NO_CUSTOM_MARSHAL gives 0x3000.
        /// </summary>
        public const int EOAC_DISABLE_AAA = 0x1000;    // Disable default activate-as-activator impl.
        public const int EOAC_NO_CUSTOM_MARSHAL = 0x2000;    // Disable custom marshaling
        public const int EOAC_SECURE_REFS = 0x2;          // Enable secure call
        /// <summary>
        /// Failure HRESULTs have the high bit set, so they are larger than int.MaxValue and need an
        /// unchecked cast; the resulting int is negative, which is how a failure shows in the int
        /// return values.
        /// </summary>
        public const int CLASS_E_NOAGGREGATION = unchecked((int)0x80040110);
        public const int E_NOINTERFACE = unchecked((int)0x80004002);

        public const int S_OK = 0;
        /// <summary>
        /// S_FALSE is also a success code, so a result of 1 is not a failure even though it differs
        /// from S_OK.
        /// </summary>
        public const int S_FALSE = 1;

        /// <summary>
        /// lpdwRegister receives the registration cookie; it is the only argument
        /// CoRevokeClassObject takes, so it must be kept for as long as the registration should
        /// last.
        /// </summary>
        [DllImport("ole32.dll")]
        public static extern int CoRegisterClassObject(
                ref Guid rclsid,
                [MarshalAs(UnmanagedType.Interface)]IClassFactory pUnkn,
                CLSCTX dwClsContext,
                int flags,
                out int lpdwRegister
        );

        // CoRevokeClassObject
        // https://accu.org/index.php/journals/548
        // https://msdn.microsoft.com/en-us/library/windows/desktop/ms686016(v=vs.85).aspx
        [DllImport("ole32.dll")]
        public static extern int CoRevokeClassObject(int dwRegister);
        public const string guidIClassFactory = "00000001-0000-0000-C000-000000000046";
        public const string guidIUnknown = "00000000-0000-0000-C000-000000000046";


        /// <summary>
        /// LPStruct marshals each Guid as a pointer to a GUID, which is what the native class-ID
        /// and interface-ID parameters expect; ppv comes back as a raw interface pointer, so no
        /// runtime wrapper is created and the caller owns the reference it carries.
        /// </summary>
        [DllImport("ole32.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int CoCreateInstance(
            [In] [MarshalAs(UnmanagedType.LPStruct)] Guid rclsid,
            IntPtr pUnkOuter,
            CLSCTX dwClsContext,
            [In] [MarshalAs(UnmanagedType.LPStruct)] Guid riid,
            out IntPtr ppv
        );
    }
}
