/*
 * COM dual interface of the local security agent, with methods identified by fixed DispIds. The
 * runtime supplies every call through COM, and string results come back as BSTRs. The inventory
 * builders take an agent id string and return XML text.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Elderen.Agent.LocalSecurity.Interop
{
    [ComImport]
    [Guid("14F00CF6-C382-41CE-B938-05268F0006F2")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface ILocalSecurityAgent
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime),
         DispId(1610743808)]
        void SendInventory();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime),
         DispId(1610743809)]
        void CycleManagedPasswords();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1610743810)]
        void ReprovisionAccounts();
        /// <summary>
        /// Takes the generated password and an encrypted copy with the item id of the encryption
        /// provider used. It also takes a change id and returns a BSTR result.
        /// </summary>
        [DispId(1610743811)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        string AlterLocalUserPasswordViaRid2([MarshalAs(UnmanagedType.BStr)] string agentId, int relativeId,
            [MarshalAs(UnmanagedType.BStr)] string generatedPassword,
            [MarshalAs(UnmanagedType.BStr)] string encryptedPassword,
            [MarshalAs(UnmanagedType.BStr)] string passwordEncryptionProviderItemId,
            [MarshalAs(UnmanagedType.BStr)] string changeId);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1610743813)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string BuildLocalUserInventory([MarshalAs(UnmanagedType.BStr)] string agentId);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1610743814)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string BuildComInventory([MarshalAs(UnmanagedType.BStr)] string agentId);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1610743815)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string BuildServiceInventory([MarshalAs(UnmanagedType.BStr)] string agentId);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1610743816)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string BuildSharedFolderInventory([MarshalAs(UnmanagedType.BStr)] string agentId);
        /// <summary>
        /// The returned string is compared ordinally with "Rotation" during provisioning to decide
        /// whether an initial random password is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1610743817)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetProvisionType(int relativeId);
    }
}
