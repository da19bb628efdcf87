/*
 * IUnknown-based COM interface for a client item that can provision itself. Calls go through the
 * vtable in declaration order, so method order must match the COM side. Groups call Provision.
 * Users call ProvisionEx, whose non-empty result is sent as an event.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Elderen.Agent.LocalSecurity.Interop
{
    [ComImport, Guid("47C19F99-A464-4DDF-B1A1-A8FAD2A28E66"),
     InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType(TypeLibTypeFlags.FAggregatable)]
    public interface IProvisionClientItem
    {
        [DispId(1610678272)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Provision();
        [DispId(1610678273)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        string ProvisionEx([MarshalAs(UnmanagedType.BStr)] string agentId);
    }
}
