/*
 * Wraps a COM class so managed code can call it. Each extern method forwards to the COM object
 * registered under the class Guid, and no logic or state lives on the managed side. Callers create
 * it with new and use it through ILocalSecurityAgent or LocalSecurityAgent, because no class
 * interface is generated. Strings cross the boundary as BSTRs. The inventory builders and
 * GetProvisionType return their results as strings, and the password-change call combines an agent
 * id, an integer relative id and four more strings.
 */
using System;

namespace Elderen.Agent.LocalSecurity.Interop
{
    /// <summary>
    /// ComImport makes the runtime create the underlying COM object, looked up by the Guid below,
    /// whenever this class is instantiated. FCanCreate marks that coclass as creatable.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport]
    [global::System.Runtime.InteropServices.TypeLibType(global::System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.Guid("1D81C5DA-C065-438F-87FF-9F88068D538D")]
    public class LocalSecurityAgentClass : ILocalSecurityAgent, LocalSecurityAgent
    {
        /// <summary>
        /// The DispId fixes the dispatch identifier that late-bound callers use. extern with
        /// InternalCall leaves the body to the runtime, which routes the call to the COM object,
        /// and a failing HRESULT surfaces as an exception.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1610743808)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SendInventory();

        /// <summary>
        /// This call, like SendInventory and ReprovisionAccounts, takes no arguments and returns
        /// nothing, so its only visible outcome is success or an exception.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1610743809)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void CycleManagedPasswords();

        [global::System.Runtime.InteropServices.DispId(1610743810)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void ReprovisionAccounts();

        /// <summary>
        /// Both generatedPassword and encryptedPassword are passed, along with the provider item id
        /// and the change id. relativeId goes as a plain int while every other argument is
        /// marshalled as a BSTR, and the returned BSTR becomes a managed string.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1610743811)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string AlterLocalUserPasswordViaRid2([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string agentId, int relativeId, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string generatedPassword, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string encryptedPassword, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string passwordEncryptionProviderItemId, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string passwordChangeId);

        /// <summary>
        /// This and the next three Build calls share one shape, an agent id in and a BSTR string
        /// out. The layout of that string is decided entirely by the COM object.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1610743813)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string BuildLocalUserInventory([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string agentId);

        [global::System.Runtime.InteropServices.DispId(1610743814)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string BuildComInventory([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string agentId);

        [global::System.Runtime.InteropServices.DispId(1610743815)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string BuildServiceInventory([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string agentId);

        [global::System.Runtime.InteropServices.DispId(1610743816)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string BuildSharedFolderInventory([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string agentId);

        /// <summary>
        /// Unlike the inventory builders, this call takes only the integer relativeId and no agent
        /// id.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1610743817)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetProvisionType(int relativeId);
    }
}
